/*
 * Order entry for an ID and order type, with count starting at one.
 */
using System;
using ProtoBuf;
namespace GameBase.Type
{
	public class OrderData
	{
		public int id;
		public int orderType;

		public int count;

		public OrderData(int id, int type)
		{
			this.id = id;
			this.orderType = type;

			count = 1;
		}
	}
}
