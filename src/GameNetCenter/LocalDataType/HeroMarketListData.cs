/*
 * Protobuf record for the hero market. It holds a list of HeroMarketInfo entries, each a clerk id
 * paired with a time, together with counters and times for watches, refreshes and claimed watch
 * rewards.
 */
namespace GameNetCenter.LocalDataType
{
    using System.Collections.Generic;
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract()]
    public class HeroMarketListData
    {
        [ProtoMember(1)]
        public List<HeroMarketInfo> list = new List<HeroMarketInfo>();
        [ProtoMember(2)]
        public int watchTvTimes;//观看电视的次数
        [ProtoMember(3)]
        public double clearTime;//清理时间
        [ProtoMember(4)]
        public int refreshTimes;//花钱刷新次数
        [ProtoMember(5)]
        public int times;//记录次数
        [ProtoMember(6)]
        public int totalTvTimes;//总次数
        /// <summary>
        /// The list starts empty, so a new record shows no watch rewards claimed.
        /// </summary>
        [ProtoMember(7)]
        public List<int> watchRewardList = new List<int>();//已经领取的观看次数
        [ProtoMember(8)]
        public double lastGetWatchRewardTime;//领取时间
    }

    [Serializable, ProtoContract()]
    public class HeroMarketInfo
    {
        [ProtoMember(1)]
        public double time;
        [ProtoMember(2)]
        public int clerkId;
    }
}
