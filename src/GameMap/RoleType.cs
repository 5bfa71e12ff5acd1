namespace GameMap
{
    /// <summary>
    /// Owner kind of a RoleBuff (RoleBuff.SetTypeInfo): RoleClerk passes 1, RoleCustomer 2.
    /// </summary>
    public enum RoleType
    {
        CLERK = 1,
        CUSTOMER = 2
    }
}
