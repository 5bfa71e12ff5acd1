/*
 * Plain holder pairing a type code, a string and an item ID.
 */
namespace GameBase.Type {
	public class MainTipType
	{
		public int type;
		public string s;
		public int itemId;
	}
}
