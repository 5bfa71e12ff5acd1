using System.Collections.Generic;

namespace GameMap.CBehavior
{
    /// <summary>
    /// Untyped base of the blackboard entries, so entries of any type share one table.
    /// </summary>
    public interface IItemBlackboardData
    {
    }

    /// <summary>
    /// 行为树黑板: named data shared by all nodes of one tree.
    /// </summary>
    public class Blackboard
    {
        private Dictionary<string, IItemBlackboardData> dataDic = new Dictionary<string, IItemBlackboardData>();

        /// <summary>
        /// Adding under a key already present replaces the old entry.
        /// </summary>
        public void AddData(string key, IItemBlackboardData data)
        {
            dataDic[key] = data;
        }

        /// <summary>
        /// Sets the value of a typed entry. A missing entry, or one of another type, is replaced by a
        /// new entry holding the value.
        /// </summary>
        public void UpdateData<T>(string key, T data)
        {
            IItemBlackboardData item;
            if (dataDic.TryGetValue(key, out item) && item is IItemBlackboardData<T>)
            {
                ((IItemBlackboardData<T>)item).Data = data;
                return;
            }
            dataDic[key] = new ItemBlackboardData<T>(data);
        }

        public void Clear()
        {
            dataDic.Clear();
        }

        private class ItemBlackboardData<T> : IItemBlackboardData<T>
        {
            public T Data { get; set; }
            public ItemBlackboardData(T data)
            {
                Data = data;
            }
        }
    }
}
