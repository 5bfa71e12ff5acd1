/*
 * Keeps a per-name usage count in a dictionary: AddResCount starts a new name at 1 or increments
 * it, and SubResCount lowers a name it already holds.
 */
namespace GameUI
{
	using System.Collections.Generic;
	
	public class ResMgr
	{
		private ResMgr _intance;

		public ResMgr GetIntance()
		{
			if (_intance == null) 
			{
				_intance = new ResMgr ();
			}

			return _intance;
		}

		private Dictionary <string, int> resDic = new Dictionary<string, int>();

		public ResMgr()
		{
			resDic = new Dictionary<string, int> ();
		}

		public static void UseRes(string name)
		{
		}

		public static void UnUseRes(string name)
		{
		}

		public void AddResCount(string name)
		{
			if (resDic.ContainsKey (name)) {
				resDic [name]++;
			} else {
				resDic [name] = 1;
			}
		}

		/// <summary>
		/// Unknown names are ignored, and a count that would drop below zero is held at 0, so the
		/// entry stays in the dictionary at zero instead of being removed.
		/// </summary>
		public void SubResCount(string name)
		{
			if (resDic.ContainsKey (name)) {
				resDic [name] --;

				if (resDic [name] <= 0) {
					resDic [name] = 0;
				}
			}
		}

		public void ClearRes()
		{
			foreach (KeyValuePair<string,int> kvp in resDic) 
			{
				int count = kvp.Value;
			}
		}
	}
}
