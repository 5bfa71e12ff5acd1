namespace Control
{
    /// <summary>
    /// Last int of CLERK_HANDBOOK, the clerk record to update (MainLayer.ClerkHandbookData). Plain
    /// ints, so a Send infers the same &lt;int, int, int, int&gt; as the listener.
    /// </summary>
    public static class HandbookType
    {
        public const int TRAVEL = 4;    //游历次数
    }
}
