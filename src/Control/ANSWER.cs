namespace Control
{
    /// <summary>
    /// data_clerk_talk keys, passed as int to Common.GetClerkTalk.
    /// </summary>
    public static class ANSWER
    {
        public const int PURCHASE_NO_GOOD = 10;     //采购失败，没买到货
    }
}
