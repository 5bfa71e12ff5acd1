/*
 * Declares the saved records for one travel session, with TravelData as the root that holds
 * status, four times, resource counters, map fields and lists of the smaller classes below. Team
 * members, bag items, stored goods and commerce shop entries each have their own class. Every
 * class carries both Serializable and ProtoContract, so the same objects work with .NET
 * serialization and with protobuf-net, and each ProtoMember number is that field's tag in the
 * stored data.
 */
using GameBase.Type;
using ProtoBuf;
using System;
using System.Collections.Generic;
namespace Control
{
	/*
        travelSita  status
        0-正常（无操作）
        1-准备，滞留
        2-进行中(第一个通知)，出发
        3-进行中（第二个通知）滞留
        4-进行中（其他）
        5-待结束 回来了
        6 暂时不用
        7 强制替换(程序作为中间状态用，不存储)
        8 防止中途退出第一次没有调用
    */
	[Serializable]
	[ProtoContract]
	public class TravelData
	{
        /// <summary>
        /// The ProtoMember numbers here and in every class below identify fields in stored data, so
        /// renumbering or reusing one makes older saved records load into the wrong fields.
        /// </summary>
        [ProtoMember(1)]
        public TravelStatus sta;
        /// <summary>
        /// The four times are doubles that start at zero on a new record; this class gives them no
        /// unit.
        /// </summary>
        [ProtoMember(2)]
        public double startTime = 0;
        [ProtoMember(3)]
        public double goTime = 0;
        [ProtoMember(4)]
        public double doTime = 0;
        [ProtoMember(5)]
        public double backTime = 0;
        /// <summary>
        /// List fields start as empty instances, so code can add to a newly constructed record
        /// without checking for null.
        /// </summary>
        [ProtoMember(6)]
        public List<TravelTeamData> clerkList = new List<TravelTeamData>();
        [ProtoMember(7)]
        public int budget = 0;
        [ProtoMember(8)]
        public int cion = 0;
        [ProtoMember(9)]
        public int power = 0;
        [ProtoMember(10)]
        public int maxStore = 0;
        [ProtoMember(11)]
        public List<TravelBagData> bagList = new List<TravelBagData>();
        [ProtoMember(12)]
        public int maxBag = 0;
        [ProtoMember(13)]
        public int state; //0正常 1旅行商路 2旅行外卖 3旅行订单
        [ProtoMember(14)]
        public List<int> stateList = new List<int>();
        [ProtoMember(15)]
        public int pos = 0; //地图上用的   当前位置 (旅行不用)
        [ProtoMember(16)]
        public bool posDone = false;//地图上用的第一次没有完成（为false）（旅行不用）
        [ProtoMember(17)]
        public int posType; //地图上用的  走的类型  商旅  外卖(为0) 订单  (旅行不用)
        [ProtoMember(18)]
        public int taskId = 0; //地图上用的  接的任务id   (旅行不用)
        /// <summary>
        /// storeList holds StoreData entries, the stock carried with its cost.
        /// </summary>
        [ProtoMember(19)]
        public List<StoreData> storeList = new List<StoreData>();
        [ProtoMember(20)]
        public List<CommerceShop> commerceList = new List<CommerceShop>();
        /// <summary>
        /// Both commerce lists use the same CommerceShop shape but are kept as separate lists.
        /// </summary>
        [ProtoMember(21)]
        public List<CommerceShop> commerceMarketList = new List<CommerceShop>();
        [ProtoMember(22)]
        public int totalCommerceIncome = 0;//    总共商路盈利
        [ProtoMember(23)]
        public int totalUpSellTimes = 0;//总共上架次数
        [ProtoMember(24)]
        public int travelTimes = 0;//  历史最长路线id
        [ProtoMember(25)]
        public int commerceIncome = 0;//  本次商路盈利
        [ProtoMember(26)]
        public int travelWeiTimes = 0;//     走的次数
        [ProtoMember(27)]
        public int travelShuTimes = 0;//     走的次数
        [ProtoMember(28)]
        public int travelWuTimes = 0;//     走的次数
    }
	//旅行完成订单类型（这些数据同时是存储）
	[Serializable]
	[ProtoContract]
	public class TravelCompleteTypeData
	{
        [ProtoMember(1)]
        public int id ;    //订单还是发和商俊
        [ProtoMember(2)]
        public int count ;
	}
	//查询队伍数据
	[Serializable]
	[ProtoContract]
	public class TravelTeamData
	{
        [ProtoMember(1)]
        public int clerkId;
        /// <summary>
        /// FREE is the default when no earlier status has been set.
        /// </summary>
        [ProtoMember(2)]
        public ClerkWorkStatus preSta = ClerkWorkStatus.FREE;//队伍之前状态  旅行队伍之前的状态 
        [ProtoMember(3)]
        public int power = 0; //队伍体力消耗记录
	}
	//查询背包数据
	[Serializable]
	[ProtoContract]
	public class TravelBagData
	{
        [ProtoMember(1)]
        public int id;
        [ProtoMember(2)]
        public int count; 
        [ProtoMember(3)]
        public int type;  //背包类型 0商品 1食物 2钱币
	}
	/// <summary>
	/// CommerceShop is the entry type for both commerceList and commerceMarketList in TravelData.
	/// </summary>
	[Serializable]
	[ProtoContract]
	public class CommerceShop
	{
        [ProtoMember(1)]
        public int shopId ;   
        [ProtoMember(2)]
        public int count ;
        [ProtoMember(3)]
        public int price;
        /// <summary>
        /// prePrice is kept next to price so that the two values can be compared.
        /// </summary>
        [ProtoMember(4)]
        public int prePrice;//用于状态显示
        [ProtoMember(5)]
        public int rateType;//趋势
	}
	//储备
	[Serializable]
	[ProtoContract]
	public class StoreData
	{
        [ProtoMember(1)]
        public int shopId;
        [ProtoMember(2)]
        public int price;
        [ProtoMember(3)]
        public int count;
        /// <summary>
        /// totalCost is stored as its own value and is not worked out from price and count in this
        /// class.
        /// </summary>
        [ProtoMember(4)]
        public int totalCost;//总花销
	}
}
