namespace GameUI
{
    /// <summary>
    /// Data for the customer info node.
    /// </summary>
    public class CustomerInfoData {
        public int customerIndex;//客人index
        public int customerId;//客人id
        public int money;//攒了多少钱
        public DlgShowType showType;//状态

        public int stressId;//怒气值
        public int pageIndex;//配图

    }
}
