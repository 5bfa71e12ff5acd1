namespace GameBase.Type
{
    /// <summary>
    /// Handbook entry state (ShowData.isLock); UIHandbook treats 0 as locked.
    /// </summary>
    public enum IsLock
    {
        LOCK = 0,
        UNLOCK = 1
    }
}
