namespace GameUI
{
    /// <summary>
    /// 通用Tip弹窗的数据
    /// </summary>
    public class NewTipItemData
    {
        /// <summary>
        /// Item config id shown by the tip.
        /// </summary>
        public int id; //道具的Item id
        public NewTipItemType type; //类型
        public int count; //数量
    }
}
