using UnityEngine;


namespace GameMap.CBehavior
{
    /// <summary>
    /// 行为操作的状态
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// NONE is 0 and the default; then SUSCESS 1, RUNNING 2, FAILURE 3, ABORTED 4.
        /// </summary>
        NONE,
        SUSCESS,
        RUNNING,
        FAILURE,
        ABORTED
    }

    /// <summary>
    /// 复合节点的方式
    /// </summary>
    public enum Policy
    {
        ONE,    // 同步一次
        ALL     // 同步所有
    }

    /// <summary>
    /// 行为典接口
    /// </summary>
    public interface IBehavior
    {
        /// <summary>
        /// 初始化
        /// </summary>
        void OnInitialize();


        /// <summary>
        /// 更新
        /// </summary>
        /// <returns>处理返回状态</returns>
        Status Update();


        /// <summary>
        /// 完结
        /// </summary>
        /// <param name="status"></param>
        void OnTerminate(Status status);
    };

    /// <summary>
    /// This extends the non-generic interface, so a typed entry fits wherever IItemBlackboardData
    /// is expected.
    /// </summary>
    public interface IItemBlackboardData<T> : IItemBlackboardData
    {
        T Data { get; set; }
    }
}
