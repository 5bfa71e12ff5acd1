namespace GameMap
{
    /// <summary>
    /// Parent of a role passed to RoleBase.switchParent: RoleCustomer uses 1 for its seat and 2
    /// (WALK) for the map, where the order follows the cell.
    /// </summary>
    public enum MapGridType
    {
        WALK = 2
    }
}
