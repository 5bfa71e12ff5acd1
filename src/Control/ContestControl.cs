/*
 * Declares protobuf-net message classes, also marked Serializable, that carry contest, fight,
 * match, reward and war-opening data. ContestDataList nests the others, so deserializing it fills
 * the whole tree in one pass. Each field's ProtoMember number is its wire tag. Those tags, not the
 * field names or their order, must match whatever the data is exchanged with, so renumbering or
 * reusing a tag breaks reading of existing payloads.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Control;
using ProtoBuf;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Control
{
    /// <summary>
    /// Top-level message whose nested objects (data, fightData, matchData, warOpen) stay null when
    /// the payload omits them. resultList starts empty, so callers can iterate it without a null
    /// check, and protobuf-net appends received items to that existing list.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class ContestDataList
    {
        [ProtoMember(1)]
        public ContestData data;
        [ProtoMember(2)]
        public List<ContestData> resultList = new List<ContestData>();
        [ProtoMember(3)]
        public FightDataList fightData;
        [ProtoMember(4)]
        public MatchData matchData;
        [ProtoMember(5)]
        public WarOpen warOpen;
    }
    [Serializable]
    [ProtoContract]
    public class ContestData
    {
        [ProtoMember(1)]
        public int type;//0 王位争夺比赛 1顺位个人赛 2王者赛
        [ProtoMember(2)]
        public Double startTime;
        [ProtoMember(3)]
        public Double endTime;
        [ProtoMember(4)]
        public Double hideTime;
        [ProtoMember(5)]
        public int state;
        [ProtoMember(6)]
        public int result;
        [ProtoMember(7)]
        public int id;
        [ProtoMember(8)]
        public int votes;//投票
    }

    [Serializable]
    [ProtoContract]
    public class FightDataList
    {
        [ProtoMember(1)]
        public Double startTime;
        [ProtoMember(2)]
        public int id;
        [ProtoMember(3)]
        public List<FightData> list = new List<FightData>();
        /// <summary>
        /// The 999 initializer is the value left when the payload carries no rank, because
        /// protobuf-net runs the constructor and only overwrites fields present on the wire.
        /// </summary>
        [ProtoMember(4)]
        public int rank = 999;
        [ProtoMember(5)]
        public FightTask task;
        [ProtoMember(6)]
        public List<itemReward> rewardList = new List<itemReward>();//赛制奖励
    }
    [Serializable]
    [ProtoContract]
    public class FightTask
    {
        [ProtoMember(1)]
        public int id;
        [ProtoMember(2)]
        public int sta;
    }
    [Serializable]
    [ProtoContract]
    public class FightData
    {
        [ProtoMember(1)]
        public int id;
        [ProtoMember(2)]
        public int result;
        [ProtoMember(3)]
        public int sta;
        [ProtoMember(4)]
        public bool reward;
    }
    [Serializable]
    [ProtoContract]
    public class MatchData
    {
        [ProtoMember(1)]
        public int pickScore;
        [ProtoMember(2)]
        public int duelScore;
        [ProtoMember(3)]
        public int talentScore;
    }

    [Serializable]
    [ProtoContract]
    public class itemReward
    {
        [ProtoMember(1)]
        public int rewardId;
        [ProtoMember(2)]
        public int id;
        [ProtoMember(3)]
        public int count;
        [ProtoMember(4)]
        public int rewardCount;
        [ProtoMember(5)]
        public int type;
    }

    [Serializable]
    [ProtoContract]
    public class WarOpen
    {
        [ProtoMember(1)]
        public int stateCount;//部队状态数量
        [ProtoMember(2)]
        public int memberCount;//部员总人数
        /// <summary>
        /// Tag 3 is read into the TravelStatus enum; the blank line after the attribute does not
        /// detach it from the field below.
        /// </summary>
        [ProtoMember(3)]

        public TravelStatus sta;//(0未掌旗,1集合,2出征,3驻守,4撤退，5结束)
        [ProtoMember(4)]
        public double startTime;//开战时间
        [ProtoMember(5)]
        public double goTime;//出征时间
        [ProtoMember(6)]
        public double doTime;//驻守时间
        [ProtoMember(7)]
        public double backTime;//撤退时间
        [ProtoMember(8)]
        public int warCount;//战力
        /// <summary>
        /// Unlike the lists in the other classes, clerkList and effectList have no initializer, so
        /// they are null when the payload sends no entries and must be null-checked before use.
        /// </summary>
        [ProtoMember(9)]
        public List<TravelTeamData> clerkList;//队员
        [ProtoMember(10)]
        public int schemeId;//方案id
        [ProtoMember(11)]
        public int totalWar;//总兵力
        [ProtoMember(12)]
        public int foeTotalWar;//敌方总兵力
        [ProtoMember(13)]
        public int totalCost;//总消耗
        [ProtoMember(14)]
        public int result;//战损
        [ProtoMember(15)]
        public int isExist;
        [ProtoMember(16)]
        public int rate;
        [ProtoMember(17)]
        public List<int> effectList;
    }
}
