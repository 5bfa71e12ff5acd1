/*
 * Serializable records for one order: CustomerMenuData ties the dishes, cook, clerk, table,
 * earnings and status together, and MenuInfo describes each dish in foodList. Both use
 * protobuf-net tags, so the member numbers fix the stored layout.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
namespace GameBase.Type
{
	[Serializable]
	[ProtoContract]
	public class CustomerMenuData
	{
		/// <summary>
		/// Tag numbers, not field names, identify members on the wire, so renumbering one breaks
		/// reading data written earlier.
		/// </summary>
		[ProtoMember(1)]
		public int foodIndex;
		[ProtoMember(2)]
		public List<MenuInfo> foodList;
		[ProtoMember(3)]
		public int cookId;

		[ProtoMember(4)]
		public int customerIndex;//用餐单位ID
		[ProtoMember(5)]
		public int customerId;
		[ProtoMember(6)]
		public int senderId;//哪个客户送的礼
		
	
		[ProtoMember(7)]
		public int clerkId;
		
		[ProtoMember(8)]
		public float clerkGlam; //服务员魅力
		
		[ProtoMember(9)]
		public int tableId;
		
		[ProtoMember(10)]
		public int tableResId;
		[ProtoMember(11)]
		public int flower;
		
		[ProtoMember(12)]
		public int seat_income;
		
		[ProtoMember(13)]
		public int menuIncome;
		
		[ProtoMember(14)]
		public int tips;
		

		
		[ProtoMember(15)]
		public MenuStatus sta;


		/// <summary>
		/// It only overwrites sta and has no checks or other effects.
		/// </summary>
		public void UpdateStatus(MenuStatus sta)
		{
			this.sta = sta;
		}
	}
	
	[Serializable]
	[ProtoContract]
	public class MenuInfo
	{
		[ProtoMember(1)]
		public int id;

		[ProtoMember(2)]
		public int sell;

		[ProtoMember(3)]
		public int count;
		
		[ProtoMember(4)]
		public Dictionary<string, float> menuAttr;
		
		[ProtoMember(5)]
		public int goodType;
		
		[ProtoMember(6)]
		public int orderType;
	}
}
