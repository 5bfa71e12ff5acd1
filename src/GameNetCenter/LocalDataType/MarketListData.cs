/*
 * Protobuf records for market state. MarketListData holds separate MarketItemInfo blocks for food,
 * shop and mysterious stock, plus two buy counters. Each block lists MarketDataInfo entries along
 * with a time and a season.
 */
namespace GameNetCenter.LocalDataType
{
    using System.Collections.Generic;
    using ProtoBuf;
    using System;

    [Serializable, ProtoContract()]
    public class MarketListData
    {
        /// <summary>
        /// These blocks start as null, unlike the item lists inside them, so readers must check
        /// them before use.
        /// </summary>
        [ProtoMember(1)]
        public MarketItemInfo foodData;
        [ProtoMember(2)]
        public MarketItemInfo shopData;
        [ProtoMember(3)]
        public int buyCount;
        [ProtoMember(4)]
        public int buyTableCount;
        [ProtoMember(5)]
        public MarketItemInfo mysteriousData;
    }

    [Serializable, ProtoContract()]
    public class MarketItemInfo
    {
        [ProtoMember(1)]
        public double time;
        [ProtoMember(2)]
        public int season;
        [ProtoMember(3)]
        public List<MarketDataInfo> itemList = new List<MarketDataInfo>();
    }

    [Serializable, ProtoContract()]
    public class MarketDataInfo
    {
        [ProtoMember(1)]
        public int id;
        [ProtoMember(2)]
        public int count;
        [ProtoMember(3)]
        public int disc;



        public MarketDataInfo()
        {

        }

        /// <summary>
        /// This constructor sets disc to 100, while the empty one leaves it at 0.
        /// </summary>
        public MarketDataInfo(int mId,int mCount)
        {
            id = mId;
            count = mCount;
            disc = 100;
        }
    }
}
