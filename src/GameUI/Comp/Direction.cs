namespace GameUI.Comp
{
    /// <summary>
    /// Layout direction of a TabBtn's tabs.
    /// </summary>
    public enum Direction
    {
        HORIZONTAL = 0,
        VERTICAL
    }
}
