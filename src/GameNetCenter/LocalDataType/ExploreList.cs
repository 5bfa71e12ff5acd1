/*
 * Protobuf-serializable records for exploration state. ExploreList holds the ExploreData entries,
 * a list of task ids and a refresh time. Each ExploreData carries its team ids, start and end
 * times, several counters and a bag of ExploreBagData item counts. ListInt is a plain pair of
 * ints.
 */
using System;
using GameBase.Type;
using GameNetCenter.LocalDataType;
using ProtoBuf;
using System.Collections.Generic;

namespace GameNetCenter.LocalDataType
{
    [Serializable, ProtoContract()]
    public class ListInt
    {
        [ProtoMember(1)]
        public int n1;
        [ProtoMember(2)]
        public int n2;

        /// <summary>
        /// The empty constructor lets the serializer create an instance before it fills n1 and n2
        /// from their tags.
        /// </summary>
        public ListInt()
        {
        }

        public ListInt(int m1, int m2)
        {
            n1 = m1;
            n2 = m2;
        }
    }

    [Serializable, ProtoContract()]
    public class ExploreList
    {
        /// <summary>
        /// The lists are initialized, so a new record serializes with empty lists instead of null.
        /// </summary>
        [ProtoMember(1)]
        public List<ExploreData> list = new List<ExploreData>();
        [ProtoMember(2)]
        public List<int> taskList = new List<int>();
        [ProtoMember(3)]
        public double refreshTime;
    }

    [Serializable, ProtoContract()]
    public class ExploreData
    {
        [ProtoMember(1)]
        public int exploreId;
        [ProtoMember(2)]
        public List<int> teamIdList = new List<int>();
        [ProtoMember(3)]
        public double startTime;
        [ProtoMember(4)]
        public double endTime;
        [ProtoMember(5)]
        public int sta;
        [ProtoMember(6)]
        public int result;
        [ProtoMember(7)]
        public int winRate;
        [ProtoMember(8)]
        public int bagMax;
        [ProtoMember(9)]
        public List<ExploreBagData> bagList = new List<ExploreBagData>();
    }

    [Serializable, ProtoContract()]
    public class ExploreBagData
    {
        [ProtoMember(1)]
        public int id;
        [ProtoMember(2)]
        public int count;
        [ProtoMember(3)]
        public int bag;
    }
}
