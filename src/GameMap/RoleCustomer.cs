/*
 * Models one restaurant guest on the tile map, driven by a behavior tree whose actions and
 * conditions are picked by config keys. The tree's actions call into this class to find a seat,
 * order, eat, pay and leave. Each stage stamps a wait time and turns it into evaluation "flowers"
 * that are summed into the like score. A leader guest keeps a list of friend guests who share its
 * entry and exit cells and act on orders it writes into their order fields, so the leader must
 * pass on each step before a friend can follow. State crosses save and load through
 * protobuf-tagged mirrors: SaveObj copies runtime cell positions into serializable ones and
 * ReloadObj rebuilds them and the visuals. The static exit lanes, like-word table and object pools
 * are shared by all guests and must be built before use.
 */
using System;
using System.Collections.Generic;
using LitJson;
using ProtoBuf;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GameMap{
	/// <summary>
	/// The ProtoMember numbers below are the keys in saved data, so changing or reusing a number
	/// stops earlier saves from loading into the right fields.
	/// </summary>
	[ProtoContract]
	[Serializable]
	public class RoleCustomer : RoleBase
	{
		//// 数据库存储
		[ProtoMember(1)]
		public int customerIndex = 0;
		[ProtoMember(2)]
		public string seatId = "";
		[ProtoMember(3)]
		public bool bOnSeat = false;
		[ProtoMember(4)]
		public int money = 500;
		[ProtoMember(5)]
		public bool moneyEnough = true;
		[ProtoMember(6)]
		public bool isCustomer { get; set; }
		[ProtoMember(7)]
		public bool isRandomCustomer { get; set; }
		[ProtoMember(8)]
		public int stressId = 0; //是关联的压力事件 
		[ProtoMember(9)]
		public bool isFriend{ get; set; }
		[ProtoMember(10)]
		public bool bCheckEnter;
		[ProtoMember(11)]
		public GameBase.Type.CustomerType customerType;
		[ProtoMember(12)]
		public GameBase.Type.CustomerStatus customerSta= GameBase.Type.CustomerStatus.ENTER;
		[ProtoMember(13)]
		List<SVector3Int> sBornList = new List<SVector3Int>();
		//// 临时对象，用于界面显示
		[NonSerialized]
		public static List<List<Vector3Int>> outPosList;
		[NonSerialized]
		public static Dictionary<GameBase.Type.CustomerType, string> likeDic;

		[NonSerialized]
		public static GameMgr.ClassPool<RoleCustomer> rolePool = new GameMgr.ClassPool<RoleCustomer>();
		[NonSerialized]
		public static GameMgr.ClassPool<RoleCustomer> friendPool = new GameMgr.ClassPool<RoleCustomer>();

		/// <summary>
		/// Both speeds are shared statics, so changing one affects every guest on the next Move*
		/// call.
		/// </summary>
		public static float OUTDAY_SPEED = 1f;
		public static float NORMALSPEED = 1f;

		[NonSerialized]
		List<Vector3Int> bornList = new List<Vector3Int>();//可以更新用的
		[ProtoMember(14)]
		SVector3Int sOrderPos = null;
		[NonSerialized]
		Vector3Int orderPos;
		[ProtoMember(15)]
		SVector3Int waitPos = new SVector3Int(); //行动途中到达的现在位置
		[ProtoMember(16)]
		bool bCusume = false;
		[ProtoMember(17)]
		ConsumType ctype;
		[ProtoMember(18)]
		public double orderEndTime = 0d;
		/// <summary>
		/// Has no ProtoMember tag, so the protobuf contract does not carry it; friends read it from
		/// their leader in GetEatTime.
		/// </summary>
		public double eatEndTime = 0d;
		[ProtoMember(20)]
		private double waitSeatTime = 0;//等待入座
		[ProtoMember(21)]
		private double waitClerkTime = 0;//等待服务生
		[ProtoMember(22)]
		private double waitFoodTime = 0;//等待上食物
		[ProtoMember(23)]
		private double waitPayTime = 0;//等待结账

		[ProtoMember(24)]
		List<GameNetCenter.LocalDataType.FlowerData> flowerList = new List<GameNetCenter.LocalDataType.FlowerData>();//花相关信息数据

		[ProtoMember(25)]
		int parentType;

		//友客算法部分
		[ProtoMember(26)]
		List<RoleCustomer> friendList = new List<RoleCustomer>();

		[ProtoMember(27)]
		RoleCustomer leader;//领队这边是客数量，和队员这边行为

		[ProtoMember(28)]
		public FriendOrderType order = FriendOrderType.NONE;

		[ProtoMember(29)]
		public FriendOrderType curOrder = FriendOrderType.NONE;

		[ProtoMember(30)]
		public bool isInOrder = false;

		[ProtoMember(31)]
		int friendCount = 0;
		[ProtoMember(32)]
		bool friendCreated = false;

		/// <summary>
		/// Builds the static lanes only on the first call; InitBornPosList indexes them without a
		/// null check, so this must run before any guest is initialised.
		/// </summary>
		public static void InitMapOutPosList()
		{
			if (outPosList == null)
			{
				outPosList = new List<List<Vector3Int>>();
				List<Vector3Int> outPos1 = new List<Vector3Int>();
				outPos1.Add(new Vector3Int(1, 49, 0));
				outPos1.Add(new Vector3Int(1, 50, 0));
				outPos1.Add(new Vector3Int(1, 51, 0));
				outPos1.Add(new Vector3Int(1, 52, 0));

				List<Vector3Int> outPos2 = new List<Vector3Int>();
				outPos2.Add(new Vector3Int(9 , 10, 0));
				outPos2.Add(new Vector3Int(10, 10, 0));
				outPos2.Add(new Vector3Int(11, 10, 0));
				outPos2.Add(new Vector3Int(12, 10, 0));
                
				List<Vector3Int>  outPos3= new List<Vector3Int>();
				outPos3.Add(new Vector3Int(47, 49, 0));
				outPos3.Add(new Vector3Int(47, 50, 0));
				outPos3.Add(new Vector3Int(47, 51, 0));
				outPos3.Add(new Vector3Int(47, 52, 0));

				// The add order sets the lane indices the rest of the code uses: the y=10 row is
				// lane 0, the x=1 column lane 1, the x=47 column lane 2.
				outPosList.Add(outPos2);
				outPosList.Add(outPos1);
				outPosList.Add(outPos3);
			}
		}

		//角色对象池
		public static RoleCustomer GetRole()
		{
			// Lazily recreates the pool after ClearRolePool has set it to null.
			if (rolePool == null)
			{
				rolePool = new GameMgr.ClassPool<RoleCustomer>();
			}

			return rolePool.New();
		}

		public static void RecoverRole(RoleCustomer role)
		{
			if (rolePool == null)
			{
				rolePool = new GameMgr.ClassPool<RoleCustomer>();
			}

			rolePool.Recover(role);
		}

		public static void ClearRolePool()
		{
			rolePool = null;
		}

		//对象池操作
		public static RoleCustomer GetFriend()
		{
			if (friendPool == null)
			{
				friendPool = new GameMgr.ClassPool<RoleCustomer>();
			}

			return friendPool.New();
		}

		public static void RecoverFriend(RoleCustomer role)
		{
			if (friendPool == null)
			{
				friendPool = new GameMgr.ClassPool<RoleCustomer>();
			}

			friendPool.Recover(role);
		}

		public static void ClearFriendPool()
		{
			friendPool = null;
		}


		/// <summary>
		/// Built on first use: each data_customer_type row names an attr_key, which is looked up in
		/// data_dic for its "word". A key missing from data_dic throws when indexed, and later
		/// calls never rebuild the table.
		/// </summary>
		public static void InitLikeDic()
		{
			if (likeDic == null)
			{
				Dictionary<int, Dictionary<string, JsonData>> wordDic = GameMgr.GameDataConfig.getConfig("data_dic");
				likeDic = new Dictionary<GameBase.Type.CustomerType, string>();
				foreach (KeyValuePair<int, Dictionary<string, JsonData>> item in GameMgr.GameDataConfig.getConfig("data_customer_type"))
				{
					int key = (int) item.Value["attr_key"];
					Dictionary<string, JsonData> wordData = (Dictionary<string, JsonData>) wordDic[key];
					likeDic.Add((GameBase.Type.CustomerType) item.Key, (string) wordData["word"]);
				}
			}
		}

		//一般角色初始化
		public override void InitRoleInfo(int customerBaseId)
		{
			// Pooled objects keep old values, so every per-visit flag is reset here before the
			// tree starts.
			bClerk = false;
			InitLikeDic();
			// 先初始化基础
			base.InitRoleInfo(customerBaseId);
			//下面初始化
			//从数据库找数据 
			baseId                                                                     = customerBaseId;
			Dictionary<string, JsonData>        baseData = GameMgr.GameDataConfig.getConfigData("data_customer", baseId);
			customerType = (GameBase.Type.CustomerType) (int) baseData["customer_type"];
			money                                                                      = (int) baseData["base_money"];
			moneyEnough                                                                = true;
			bCheckEnter = false;
			isInOrder = false;
			bCusume = false;
			friendCount = 0;
			friendCreated = false;
			order = FriendOrderType.NONE;
			curOrder = FriendOrderType.NONE;
			parentType = 1;
			// Friends run the friend tree and keep their current customerIndex; others draw the
			// next index, which CreateRole below needs for the node name.
			if (isFriend)
			{
				SetBehaviorId("friend_start");
			}
			else
			{
				
				SetBehaviorId("customer_start");
				customerIndex = MapOptManager.GetIntance().cIndex++;
			}
			InitSpriteFrame("customer-"+(string) baseData["res_name"]);

			CreateRole("customer_"+customerIndex);
			ResetSpriteMat((int) baseData["color"]);
			InitBuff(); 
			ResetAttr();
			customerSta = GameBase.Type.CustomerStatus.ENTER;
			UpdateSpeed(1f);
			// Friends get no born cells of their own; AddFriendRole later gives them the leader's
			// list.
			if (!isFriend)
			{
                InitBornPosList();
                
			}
			ConsumEnd();
			//第二帧开始运行
			PETimer.GetIntance().AddFrameTask(() => { StartPlay(); }, 1);
			// Runs last so that friendCreated reflects the friendCount reset above.
			InitFriendList();
		}

		/// <summary>
		/// Friends bypass this override through StartFriendPlay, which calls the base version
		/// directly.
		/// </summary>
		protected override void StartPlay()
		{
			if (isFriend)
			{
				return;
			}
			else
			{
				base.StartPlay();
			}
		}

		/// <summary>
		/// Spawns at bornList[0], so InitBornPosList (or the leader's list for friends) must have
		/// filled it first.
		/// </summary>
		protected override void InitRebornPos()
		{
			cellX = bornList[0].x;
			cellY = bornList[0].y;
			base.InitRebornPos();
			
		}

		/// <summary>
		/// Each call with true adds like × the global "good_money" value to money again; for
		/// example like 3 and good_money 100 raise a base of 500 to 800.
		/// </summary>
		public void SetIsCustomer(bool b)
		{
			isCustomer = b;
			if (isCustomer)
			{
				var cData = Control.CustomerCtrl.GetIntance().GetCustomerInfo(baseId);
				if (cData != null)
				{
					money += cData.like * GameBase.Common.GetGlobalValue("good_money");
				}
				if (mRoleNode)
				{
					mRoleNode.gameObject.name = "customer_" + customerIndex;
				}
			}
		}

		//清除
		public override void Clear()
		{
			// A stress id still set here means the guest leaves before paying, so the stress talk
			// is reported as not completed.
			if (stressId > 0)
			{
				Control.StressCtrl.GetIntance().CompleteTalk(stressId, false);
			}

			base.Clear();
			if (flowerList != null)
			{
				flowerList.Clear();
			}

			if (friendList != null)
			{
				friendList.Clear();
			}
			leader = null;
			ClearBuff();
			// ConsumEnd and ClearSeat free the consumption state and the seat; ClearSeat also
			// marks the seat EMPTY and removes the menu.
			ConsumEnd();
			ClearSeat();
		}

		//重载
		public override void ReloadObj()
		{
			// Rebuilds runtime fields from the saved mirrors before anything else reads them.
			// Friends are then re-registered, re-linked to this leader, handed its bornList and
			// reloaded before the leader's own visuals are recreated.
			if (sOrderPos != null)
			{
				orderPos = new Vector3Int(sOrderPos.x, sOrderPos.y, sOrderPos.z);
			}
			bornList = new List<Vector3Int>();
			foreach (SVector3Int data in sBornList)
			{
				bornList.Add(new Vector3Int(data.x, data.y, data.z));
			}
			//更新友客的进场位置
			foreach (var friend in friendList)
			{
				GameMap.MapMain.GetIntance().AddCustomerFriend(friend);
				friend.leader = this;
				friend.bornList = bornList;
				friend.ReloadObj();
			}
			
			Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_customer", baseId);
			InitSpriteFrame("customer-"+(string) baseData["res_name"]);
			CreateRole("customer_"+customerIndex);
			ResetSpriteMat((int) baseData["color"]);
			base.ReloadObj();
			// Replays the saved parent so a seated guest is re-attached to its seat and the seat
			// marked SEAT again.
			switchParent(parentType);
			InitBuff();
			ResetAttr();
			// Restores visuals that depend on saved state: the special marker for stress guests
			// and the tea for guests waiting for food.
			if (stressId > 0)
			{
				ShowSpec();
			}

			if (customerSta == GameBase.Type.CustomerStatus.WAIT_EAT)
			{
				ShowTea();
			}
		}

		/// <summary>
		/// Mirrors ReloadObj: runtime cells are copied into serializable ones, and each friend
		/// saves itself before the base class saves this role.
		/// </summary>
		public override void SaveObj()
		{
			sOrderPos = SVector3Int.Clone(orderPos);

			if (sBornList == null)
			{
				sBornList = new List<SVector3Int>();
			}
			else
			{
				sBornList.Clear();
			}
			foreach (Vector3Int data in bornList)
			{
				sBornList.Add(SVector3Int.Clone(data));
			}
			//友客存储
			foreach (var friend in friendList)
			{
				friend.SaveObj();
			}
			base.SaveObj();
		}

		/// <summary>
		/// Only customers and stress guests show it; the bar fraction is aprovExp over the level's
		/// exp, e.g. 30 of 120 gives 0.25, replacing the passed exp.
		/// </summary>
		public override void ShowLike(int score, float exp)
		{
			if (isCustomer || stressId>0)
			{
				var data = Control.CustomerCtrl.GetIntance().GetCustomerInfo(baseId);
				if (data != null)
				{
					var data2 = GameMgr.GameDataConfig.getConfigData("data_customer_like_lv", data.like);
					base.ShowLike(score, (float) data.aprovExp / (int) data2["exp"]);
				}
				else
				{
					base.ShowLike(score, 0f);
				}
			}
		}

		/// <summary>
		/// The first score recorded for an EvalType wins; later calls for the same type return
		/// early, so a zero recorded on a forced exit cannot be improved.
		/// </summary>
		public void AddFlower(EvalType type, int score)
		{
			if (flowerList == null)
			{
				flowerList = new List<GameNetCenter.LocalDataType.FlowerData>();
			}

			foreach (var data in flowerList)
			{
				if (data.type == (int) type)
				{
					return;
				}
			}

			GameNetCenter.LocalDataType.FlowerData flower = new GameNetCenter.LocalDataType.FlowerData();
			flower.type = (int) type;
			flower.score = score;
			flower.talkIndex = FlowerSayIndex(type, score);
			flowerList.Add(flower);
			// The love effect shows only for positive scores that FlowerSayIndex accepted, i.e.
			// scores at or above the type's max_score with a tip text.
			if (score > 0 && flower.talkIndex>0)
			{
				var role = mRoleNode;
				role?.ShowLove();
			}
		}

		/// <summary>
		/// Each threshold adds its score independently. With eff_value 10000, eff_value2 5000 and
		/// both scores 1, a wait of 3000 gives 2, 7000 gives 1 and 12000 gives 0.
		/// </summary>
		private int EvalEffValue(EvalType type, double time)
		{
			int res = 0;
			Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_eval", (int) type);
			if (time < (int) baseData["eff_value"])
			{
				res += (int) baseData["score1"];
			}

			if (time < (int) baseData["eff_value2"])
			{
				res += (int) baseData["score2"];
			}

			return res;
		}

		/// <summary>
		/// Index 1 returns score1, index 2 score2 and any other index 0.
		/// </summary>
		private int GetEvalEffScore(EvalType type, int index)
		{
			int res = 0;
			Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_eval", (int) type);
			if (index == 1)
			{
				return (int)baseData["score1"];
			}else if (index == 2)
			{
				return (int)baseData["score2"];
			}
			return res;
		}
		/// <summary>
		/// Returns the score itself only for 0 (tip_2) or at least max_score (tip_1) when that tip
		/// text is non-empty; everything else, including a missing config row, is -1.
		/// </summary>
		private int FlowerSayIndex(EvalType type, int score)
		{
			Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_eval", (int) type);
			if (baseData == null)
			{
				return -1;
			}
			string flwoerStr = "";
			if (score == 0)
			{
				flwoerStr = (string) baseData["tip_2"];
			}
			else if (score >= (int) baseData["max_score"])
			{
				flwoerStr = (string) baseData["tip_1"];
			}
			else
			{
				return -1;
			}

			if (flwoerStr.Length == 0)
			{
				return -1;
			}
			return score;
		}
		/// <summary>
		/// The talk text holds variants separated by ';' and one is picked at random; a score
		/// between 0 and max_score leaves the text empty and nothing is said.
		/// </summary>
		private void FlowerSay(int type, int score)
		{
			Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_eval", type);
			if (baseData == null)
			{
				return;
			}
			string flwoerStr = "";
			if (score == 0)
			{
				flwoerStr = (string) baseData["talk_2"];
			}
			else if (score >= (int) baseData["max_score"])
			{
				flwoerStr = (string) baseData["talk_1"];
			}

			if (flwoerStr.Length == 0)
			{
				return;
			}

			string[] flwoerTalk = flwoerStr.Split(';');
			int ran = UnityEngine.Random.Range(0, flwoerTalk.Length);
			Say(flwoerTalk[ran]);
		}

		/// <summary>
		/// Indexes a random flower entry, so it relies on flowerList holding at least one entry;
		/// the like total goes to DailyDataCtrl together with the whole list.
		/// </summary>
		private void AddLike(int like)
		{
			int ran = UnityEngine.Random.Range(0, flowerList.Count);
			GameNetCenter.LocalDataType.FlowerData flowerData = flowerList[ran];
			FlowerSay(flowerData.type, flowerData.score);
			Control.DailyDataCtrl.GetIntance().AddLike(like, baseId, flowerList);
		}

		/// <summary>
		/// Scales the base like value by five buff multipliers, one per target type. Rates of 10,
		/// 0, 0, 20 and 0 percent give 1.1 × 1.2 = 1.32, so a base of 50 becomes 66. The returned
		/// exp is that value times the menu's good type.
		/// </summary>
		private int UpdateCustomerCis(ref int goodType)
		{
			GameBase.Type.CustomerMenuData menu = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
			int likeKey = MapOptManager.GetIntance().GetTableAttr(menu.tableId, likeDic[customerType]);
			float baseAttr = 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.CUSTOMER_ID)/100f;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.NEAR)/100f ;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.CUSTOMER_LAYER_TYPE)/100f;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.STATE_TYPE)/100f ;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.ALL)/100f ;
			
			int cis = System.Convert.ToInt32(Control.CustomerCtrl.GetIntance().LikeCalculateNew(baseId, menu.foodList) * baseAttr);
			if (stressId>0)
			{
				Control.StressCtrl.GetIntance().CompleteStressCheck(stressId, cis, nowTime);
				stressId = 0;
			}
			GameNetCenter.LocalDataType.CustomerData customerData = Control.CustomerCtrl.GetIntance().GetCustomerInfo(baseId);
			int curExp = customerData.aprovExp;
			int curLike = customerData.like;
			Dictionary<string, JsonData> cData = GameMgr.GameDataConfig.getConfigData("data_customer_like_lv", customerData.like);
			goodType = GetMenuGoodType();
			int addExp = cis * goodType;
			// ExpUp runs only while the current like level is not marked as maximum.
			if ((int) cData["bmax"] == 0)
			{
				ExpUp(curExp, cis, (int)cData["exp"], goodType);
			}
			
			Control.CustomerCtrl.GetIntance().UpdateCustomerCis(baseId, addExp, customerIndex);
			Control.ContestCtrl.GetIntance().AddVote(baseId, addExp);
			return addExp;
		}

		/// <summary>
		/// Same scaling as UpdateCustomerCis but for a friend's share of the leader's menu: no
		/// stress report, no contest vote, and a fixed 100 in place of the level exp for ExpUp.
		/// </summary>
		public void UpdateCustomerCisFriend(GameBase.Type.CustomerMenuData menu)
		{
			float baseAttr = 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.CUSTOMER_ID)/100f;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.NEAR)/100f ;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.CUSTOMER_LAYER_TYPE)/100f;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.STATE_TYPE)/100f ;
			baseAttr *= 1+GetCustomerLikeRate(baseId, GameBase.Type.BuffTargetType.ALL)/100f ;
			int cis = System.Convert.ToInt32(Control.CustomerCtrl.GetIntance().LikeCalculateNew(baseId, menu.foodList) * baseAttr);
			GameNetCenter.LocalDataType.CustomerData customerData = Control.CustomerCtrl.GetIntance().GetCustomerInfo(baseId);
			int curExp = customerData.aprovExp;
			int curLike = customerData.like;
			Dictionary<string, JsonData> cData = GameMgr.GameDataConfig.getConfigData("data_customer_like_lv", customerData.like);
			int goodType = GetMenuGoodType();
			int addExp = cis * goodType;
			if ((int) cData["bmax"] == 0)
			{
				ExpUp(curExp, cis, 100, goodType);
			}
			
			Control.CustomerCtrl.GetIntance().UpdateCustomerCis(baseId, addExp, customerIndex);
		}

		/// <summary>
		/// Percentages from the map's global buffs and from the clerks' game buffs are added
		/// together.
		/// </summary>
		int GetCustomerLikeRate(int customerId, GameBase.Type.BuffTargetType type)
		{
			return MapOptManager.GetIntance().GetGlobalBuff().GetCustomerLikeRate(customerId, type) + Control.ClerkCtrl.GetIntance().GetGameBuff().GetCustomerLikeRate(customerId, type);
		}
		//点击行为
		public override void Click()
		{
			// A first click, or one more than 1000 after the previous, makes the guest speak and
			// show its like bar. A second click within 1000 opens the guest dialog. For example,
			// clicks at 5000 and 5600 open the dialog, and a further click at 7000 speaks again.
			base.Click();
			if (clickTime == 0.0f)
			{
				FlowerSay(7, 1);
				clickTime = sceneTime;
				ShowLike(CalculateFlower(), 0);
			}
			else if (sceneTime - clickTime > 1000)
			{
				FlowerSay(7, 1);
				clickTime = sceneTime;
				ShowLike(CalculateFlower(), 0);
			}
			else
			{
				clickTime = sceneTime;
				GameUI.CustomerInfoData data = new GameUI.CustomerInfoData();
				data.customerId = baseId;
				data.showType = GameUI.DlgShowType.MAP;
				data.money = money;
				data.stressId = stressId;
				data.customerIndex = customerIndex;
				GameUI.UIMgr.PopupUI("UICustomer", data);
			}
		}

		/// <summary>
		/// The buff manager is created once and kept; type 2 with baseId selects customer buffs,
		/// and the skill list comes from the guest's config row.
		/// </summary>
		public void InitBuff()
		{
			if (buffMgr == null)
			{
				buffMgr = new RoleBuff();
			}

			buffMgr.SetTypeInfo(2, baseId);
			Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_customer", baseId);
			_addBuff(baseData["skill_list"]);
		}

		//技能成就  
		private void _addBuff(JsonData list)
		{
			// Each skill buff is owned by the key "customer_" + customerIndex, the same key
			// ClearBuff removes.
			if (list.Count > 0)
			{
				for (int i = 0; i < list.Count; i++)
				{
					int id = (int) list[i];
					buffMgr.AddBuffCustomer(id, nowTime, "customer_"+customerIndex);
				}
			}
		}

		//一般臨時buff
		public override void ClearBuff()
		{
			if (buffMgr != null)
			{
				buffMgr.ClearBuff("customer_"+customerIndex);
			}
		}

		/// <summary>
		/// Rebuilds roleAttr from empty on each call: the guest's own attributes and self buffs
		/// come first, then global and clerk buffs for each target type, then speed is reapplied.
		/// The add and scale steps are interleaved in this order, so moving a step changes the
		/// values each scale is applied to.
		/// </summary>
		public override void ResetAttr()
		{
			base.ResetAttr();
			roleAttr.Clear();
			GameBase.Common.AddAttr(Control.CustomerCtrl.GetIntance().GetCustomerAttr(baseId), roleAttr);
			GameBase.Common.AddAttr(buffMgr.GetCustomerAttrBuff(this.baseId, GameBase.Type.BuffTargetType.SELF), roleAttr);
			GameBase.Common.SacleAttr(buffMgr.GetClerkAttrRateBuff(this.baseId, GameBase.Type.BuffTargetType.SELF) / 100f, roleAttr);
			ResetCustomerkAttrBuff(this.baseId, GameBase.Type.BuffTargetType.CUSTOMER_ID, roleAttr);
			ResetCustomerkAttrBuff(this.baseId, GameBase.Type.BuffTargetType.NEAR, roleAttr);
			ResetCustomerkAttrBuff(this.baseId, GameBase.Type.BuffTargetType.CUSTOMER_LAYER_TYPE, roleAttr);
			ResetCustomerkAttrBuff(this.baseId, GameBase.Type.BuffTargetType.STATE_TYPE, roleAttr);
			ResetCustomerkAttrBuff(this.baseId, GameBase.Type.BuffTargetType.ALL, roleAttr);
			UpdateSpeed(moveRate);
		}

		/// <summary>
		/// Adds the flat buffs from both sources, then scales by the sum of both rate percentages,
		/// e.g. 10 and 5 give 0.15.
		/// </summary>
		void ResetCustomerkAttrBuff(int id, GameBase.Type.BuffTargetType type, Dictionary<string, float> attrInfo)
		{
			GameBase.Common.AddAttr(MapOptManager.GetIntance().GetGlobalBuff().GetCustomerAttrBuff(id, type), attrInfo);
			GameBase.Common.AddAttr(Control.ClerkCtrl.GetIntance().GetGameBuff().GetCustomerAttrBuff(id, type), attrInfo);

			int a = MapOptManager.GetIntance().GetGlobalBuff().GetCustomerAttrRateBuff(id, type);
			int b = Control.ClerkCtrl.GetIntance().GetGameBuff().GetCustomerAttrRateBuff(id, type);
			GameBase.Common.SacleAttr((a + b) / 100f, attrInfo);
		}
		//获取移动速度
		public override float GetMoveSpeed()
		{
			// The speed attribute is a percent bonus: baseSpeed 2 with speed 50 gives 3.
			return baseSpeed * (1 + AttrValue("speed") / 100.0f);
		}
		//外面的位置
		public Vector3Int GetOutPos()
		{
			// The exit cell; it needs bornList to hold two entries.
			return bornList[1];
		}

		/// <summary>
		/// Each way fills a spawn cell and an exit cell on different lanes. Way 0 spawns on lane 0
		/// and leaves by the same cell index on lane 1 or by one of the first two cells of lane 2.
		/// Way 1 spawns on lane 1 and leaves by the same index on lane 0. Way 2 spawns on one of
		/// the first two cells of lane 2 and leaves by a random lane 0 cell.
		/// </summary>
		public void InitBornPosList()
		{
			if (bornList == null)
			{
				bornList = new List<Vector3Int>();
			}

			bornList.Clear();
			int way = GameBase.Common.RandomNum(0, 3);
		
			if (way == 0)
			{
				int ranIndex=Random.Range(0, 4);
				bornList.Add(outPosList[0][ranIndex]);
				if (Random.Range(0.0f, 1.0f) > 0.5f)
				{
					bornList.Add(outPosList[1][ranIndex]);
				}
				else
				{
					int index2 = Random.Range(0, 2);
					bornList.Add(outPosList[2][index2]);
				}
			}
			else if (way == 1)
			{
				int ranIndex=Random.Range(0, 4);
				bornList.Add(outPosList[1][ranIndex]);
				bornList.Add(outPosList[0][ranIndex]); 
			}else if (way == 2)
			{
				int index = Random.Range(0, 2);
				bornList.Add(outPosList[2][index]); 
				int ranIndex=Random.Range(0, 4);
				bornList.Add(outPosList[0][ranIndex]); 
			}
		}

		//座位位置
		public Vector3Int GetSeatPos()
		{
			// Vector3Int.zero stands for "no seat found"; callers compare against zero to detect
			// it.
			var seat = MapOptManager.GetIntance().GetSeat(seatId);
			if (seat)
			{
				return seat.GetCellPos();
			}
			
			return Vector3Int.zero;
		}
		//原始位置世界坐标
		public Vector3 GetSeatWorldPos()
		{
			var seat = MapOptManager.GetIntance().GetSeat(seatId);
			if (seat)
			{
				return seat.GetWorldPos();
			}
			
			return Vector3.zero;
		}
		//位置
		public Vector3Int GetSeatStandPos()
		{
			var seat = MapOptManager.GetIntance().GetSeat(seatId);
			if (seat)
			{
				return seat.GetCellStandPos();
			}
			
			return Vector3Int.zero;
		}

		/// <summary>
		/// Type 1 attaches the role to its seat, marks it SEAT and updates the seat's order view;
		/// type 2 moves it to the world layer, frees the seat and clears seatId. Any other type is
		/// only recorded.
		/// </summary>
		public override void switchParent(int type)
		{
			parentType = type;
			var seat = MapOptManager.GetIntance().GetSeat(seatId);
			if (type == 1)
			{
				// Only a null id is skipped here; an empty id still reaches the seat lookup, which
				// then returns nothing.
				if (seatId != null)
				{
					if (seat != null)
					{
						MoveToSeat(seat);
						MapOptManager.GetIntance().UpdateSeatStatus(seatId, SeatStatus.SEAT);
						UpdateOrderByParent(seat);
					}
					
				}

				
			}
			else if (type == 2)
			{
				if (MapObjectManager.GetIntance().GetWorldParent())
				{
					MoveToWorld(seat);
				}
				MapOptManager.GetIntance().UpdateSeatStatus(seatId,SeatStatus.EMPTY);
				seatId = "";
			}
			base.switchParent(type);
		}

		/// <summary>
		/// Reserves one empty seat for the leader and one per friend, all PRE_SEAT and all tagged
		/// with the leader's customerIndex. The table must have FriendCount + 1 empty seats, since
		/// each GetEmptySeat result is used directly.
		/// </summary>
		public void DistTable(MapTables table)
		{
			var seat = table.GetEmptySeat();
			seat.SetCustomer(customerIndex, baseId);
			seat.UpdateStatus(SeatStatus.PRE_SEAT);
			seatId = seat.seatId;
			customerSta = GameBase.Type.CustomerStatus.MV_SEAT;
			foreach (var friend in friendList)
			{
				seat = table.GetEmptySeat();
				seat.SetCustomer(customerIndex, friend.baseId);
				seat.UpdateStatus(SeatStatus.PRE_SEAT);
				friend.seatId = seat.seatId;
			}
		}
		
		//友客部分
		private void InitFriendList()
		{
			// Friends, and leaders that expect no friends, count as complete at once; other
			// leaders wait for AddFriendRole to reach friendCount.
			if (friendList == null)
			{
				friendList = new List<RoleCustomer>();
			}

			if (isFriend)
			{
				friendCreated = true;
				return;
			}

			if (friendCount == 0)
			{
				friendCreated = true;
			}
		}
		
		/// <summary>
		/// A leader already marked for removal ignores new friends. Each accepted friend shares the
		/// leader's bornList instance and starts its own tree a frame later.
		/// </summary>
		public void AddFriendRole(RoleCustomer friend)
		{
			//check 删除使用 
			if (canRemove)
			{
				return;
			}
			friend.leader = this;
			friend.bornList = this.bornList;
			friend.StartFriendPlay();
			friendList.Add(friend);
			if (friendList.Count == friendCount)
			{
				friendCreated = true;
			}
		}
		
		public int FriendCount
		{
			get { return friendList.Count; }
		}
		/// <summary>
		/// The lambda's base.StartPlay calls RoleBase's version and skips this class's override,
		/// which returns early for friends.
		/// </summary>
		public void StartFriendPlay()
		{
			PETimer.GetIntance().AddFrameTask(() => { base.StartPlay(); }, 1);
		}

		void RemoveFriend()
		{
			foreach (var friend in friendList)
			{
				friend.RemoveSelf();
			}
		}
		/// <summary>
		/// Leaders only. forceOut is copied so friends leave early together with the leader; the
		/// order waits in each friend's order field until the friend's tree calls NextOrder.
		/// </summary>
		void OrderFriend(FriendOrderType order)
		{
			if (isFriend)
			{
				return;
			}

			foreach (var friend in friendList)
			{
				friend.forceOut = forceOut;
				friend.order = order;
			}
		}
		void OrderFriend(FriendOrderType order,Vector3Int pos)
		{
			if (isFriend)
			{
				return;
			}

			foreach (var friend in friendList)
			{
				friend.forceOut = forceOut;
				friend.order = order;
				friend.orderPos = pos;
			}
		}
		public void NextOrder()
		{
			curOrder = order;
			order = FriendOrderType.NONE;
		}

		public void EndOrder()
		{
			curOrder = FriendOrderType.NONE;
			isInOrder = false;
		}
		/// <summary>
		/// A following friend idles within 0.3 world units of the leader. Otherwise it lerps toward
		/// the leader by the GetMvDistance fraction, which closes part of the remaining gap each
		/// frame. It updates its cell and facing whenever it crosses into a new tile.
		/// </summary>
		protected override void FrameMove()
		{
			if (isFriend && curOrder == FriendOrderType.FLOW && leader!=null)
			{
				if (Vector3.Distance(rolePos, leader.rolePos) < 0.3f)
				{
					PlayAni(GameBase.Type.RoleAniState.IDLE);
					return;
				}
                    
				PlayAni(GameBase.Type.RoleAniState.WALK);
				float pd = GetMvDistance();
				rolePos = Vector3.Lerp(rolePos, leader.rolePos, pd);
				if (mRoleNode != null)
				{
					mRoleNode.transform.position = rolePos;
				}

				//跟新格子坐标
				Vector3Int cell = GetTileMap().GetGridCell(rolePos);
				if (cellX != cell.x || cellY != cell.y)
				{
					cellX = cell.x;
					cellY = cell.y;
					// GridChange also runs CheckEnter, so friends pass the door check as they
					// move.
					GridChange();
					//设置朝向  
					ResetRotation(leader.rotation);
				}
				return;
			}
			else
			{
				base.FrameMove();
			}
		}

		/// <summary>
		/// Holds the whole tree until friendCreated is true.
		/// </summary>
		public override void BehaviorTick(double now)
		{
			if (friendCreated)
			{
				base.BehaviorTick(now);
			}
		}
		/// <summary>
		/// Collects table indices once per friend_rate entry whose first value the table accepts,
		/// so a table that matches several entries is more likely to be drawn. Tables A and B with
		/// matches [A, B, A] give A a 2/3 chance. The result is null when no table matches.
		/// </summary>
		public MapTables GetFriendTable(List<MapTables> tableList)
		{
			JsonData list = GameMgr.GameDataConfig.getConfigData("data_customer", baseId)["friend_rate"];
			List<int> index = new List<int>();
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = 0; j < tableList.Count; j++)
				{
					if (tableList[j].customerCheck((int)list[i][0]))
					{
						index.Add(j);
					}
				}
			}

			if (index.Count == 0)
			{
				return null;
			}
			else if (index.Count == 1)
			{
				return tableList[index[0]];
			}
			int id = Random.Range(0, index.Count);
			return tableList[index[id]];
		}

		/// <summary>
		/// Missing config and action types other than MOVE or ACTION give a plain BTAction;
		/// otherwise the action may be wrapped by the decorator named in decort_type.
		/// </summary>
		protected override GameMap.CBehavior.Behavior CreateBTAction(string id)
		{
			GameMap.CBehavior.BTAction action = null;
			Dictionary<string, JsonData> actData = GameMgr.GameDataConfig.GetIntance().getBehaviorConfigData("data_behavior_action", id);
			if (actData == null)
			{
				action = new GameMap.CBehavior.BTAction();
				return action;
			}
			RoleActionType actType = (RoleActionType) (int) actData["act_type"];
			switch (actType)
			{
				case RoleActionType.MOVE:
					action = new BTAction_Walk(actData);
					action.blackboard = treeBuilder.behaviorTree.blackboard;
					action.rootRole = this;
					break;
				case RoleActionType.ACTION:
					action = new BTAction_THING(actData);
					action.blackboard = treeBuilder.behaviorTree.blackboard;
					action.rootRole = this;
					break;
				default:
					return new GameMap.CBehavior.BTAction();
			}

			int decortype = (int) actData["decort_type"];
			GameMap.CBehavior.Behavior b = CreateDtp(decortype, action);
			if (b != null)
			{
				return b;
			}

			return action;
		}

		//消费类型
		public void InitConsumType()
		{
			ctype = ConsumType.EAT;
		}

		public void ConsumEnd()
		{
			ctype = ConsumType.NONE;
		}

		/// <summary>
		/// Marks the menu PAY, which IsUnpay then detects, and sets bCusume so IsMoneyEnough blocks
		/// another round.
		/// </summary>
		public void CustomerSumeEnd()
		{
			ctype = ConsumType.NONE;
			bCusume = true;
			MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex).sta = GameBase.Type.MenuStatus.PAY;
		}

		public void FindSeat()
		{
			customerSta = GameBase.Type.CustomerStatus.WAIT_SEAT;
			waitSeatTime = sceneTime;
		}

		//移动目标
		public Vector3Int MoveSeat()
		{
			// Forced-out guests use OUTDAY_SPEED. Moving to the seat orders friends ONSEAT, and
			// the leader returns the seat's standing cell.
			if (forceOut)
			{
				UpdateSpeed(OUTDAY_SPEED);
			}
			else
			{
				UpdateSpeed(NORMALSPEED);
			}
			OrderFriend(FriendOrderType.ONSEAT);
			return GetSeatStandPos();
		}

		public Vector3Int MoveDoor()
		{
			if (forceOut)
			{
				UpdateSpeed(OUTDAY_SPEED);
			}
			else
			{
				UpdateSpeed(NORMALSPEED);
			}
			// Friends receive the door cell as their FLOW target while the leader heads there too.
			OrderFriend(FriendOrderType.FLOW, GetDoorPos());
			return GetDoorPos();
		}

		public Vector3Int MoveOutDoor()
		{
			if (forceOut)
			{
				UpdateSpeed(OUTDAY_SPEED);
			}
			else
			{
				UpdateSpeed(NORMALSPEED);
			}
			// Friends are sent to the inner door cell while the leader walks to the outer door
			// cell.
			OrderFriend(FriendOrderType.FLOW, GetDoorPos());
			return GetOutDoorPos();
		}

		public Vector3Int MoveOut()
		{
			// The speed changes only when the guest is forced out outside daytime; otherwise the
			// current speed is kept.
			if (forceOut && !TimeMgr.GetIntance().GetGameTime().IsDayTime())
			{
				UpdateSpeed(OUTDAY_SPEED);
			}
			OrderFriend(FriendOrderType.FLOW);
			return GetOutPos();
		}

		public override Vector3Int MovePayPos()
		{
			if (forceOut)
			{
				UpdateSpeed(OUTDAY_SPEED);
			}
			else
			{
				UpdateSpeed(NORMALSPEED);
			}

			// Friends go to a separate pay cell and give no orders; only the leader orders its
			// friends to PAY.
			if (isFriend)
			{
				return MapTileManager.FriendPayPos;
			}
			Vector3Int payPos = MapTileManager.PayPos;
			OrderFriend(FriendOrderType.PAY);
			return payPos;
		}

		public Vector3Int MoveWaitPos()
		{
			Vector3Int pos = default(Vector3Int);
			waitPos.CloneTo(ref pos);
			return pos;
		}

		public Vector3Int FriendMove()
		{
			if (forceOut)
			{
				UpdateSpeed(OUTDAY_SPEED);
			}
			else
			{
				UpdateSpeed(NORMALSPEED);
			}
			return orderPos;
		}

		public void ResetWaitPos(Vector3Int mWaitPos)
		{
			waitPos.Reset(mWaitPos);
		}

		/// <summary>
		/// Clearing waitPos makes IsNewWaitPos false, and the rotation is set to face the seat
		/// side.
		/// </summary>
		public void WaitMvEnd()
		{
			waitPos.Reset(Vector3Int.zero);
			ResetRotation(RoleDirect.TOP_LEFT);
		}

		public void WaitMvPayEnd()
		{
			waitPos.Reset(Vector3Int.zero);
			ResetRotation(RoleDirect.BOTTOM_LEFT);
		}

		//座位相关
		public void NoticeWatier()
		{
			// Starts the clerk-wait timer that StartOrder scores, and registers the guest as
			// seated with MapOptManager.
			waitClerkTime = sceneTime;
			MapOptManager.GetIntance().OnSeat(customerIndex);
			customerSta = GameBase.Type.CustomerStatus.WAIT_ORDER;
			MapOptManager.GetIntance().UpdateSeatStatus(seatId, SeatStatus.SEAT);
		}

		public void ClearSeat()
		{
			MapOptManager.GetIntance().UpdateSeatStatus(seatId, SeatStatus.EMPTY);
			seatId = "";
			RemoveMenu();
		}

		/// <summary>
		/// Detaches the role from its seat (freeing the seat) before telling friends to leave their
		/// seats.
		/// </summary>
		public void OffSeat()
		{
			switchParent(2);
			bOnSeat = false;
			OrderFriend(FriendOrderType.OFFSEAT);
		}

		public void OnSeat()
		{
			switchParent(1);
			bOnSeat = true;
		}

		/// <summary>
		/// 移动的动作
		/// </summary>
		public class BTAction_Walk : GameMap.CBehavior.BTAction
		{
			public BTAction_Walk(Dictionary<string, JsonData> actData) : base(actData)
			{
			}

			/// <summary>
			/// Without a path the action just waits 1000 ms and then plays the next animation. With
			/// a path, _endTime 0 means success when movement stops. The seat walk appends the
			/// seat's world position as its end point, and returns before starting the move when no
			/// seat is found.
			/// </summary>
			public override void OnInitialize()
			{
				base.OnInitialize();
				_startTime = TimeMgr.GetIntance().NowStampMilliseconds();
				int curM = (int) actData["ani_type"];
				RoleCustomer tt = (RoleCustomer) rootRole;
				tt.PlayAni((GameBase.Type.RoleAniState) curM);
				Vector3Int tarPos = GetTargetPos();
				if (!tt.InitMovePath(tarPos))
				{
					_endTime = 1000;
					int nextM = (int) actData["next_ani_type"];
					tt.PlayAni((GameBase.Type.RoleAniState) nextM);
				}
				else
				{
					_endTime = 0;
					if ((string) actData["bkey"] == "act_mv_seat") //重载要用到 设置世界坐标
					{
						Vector3 lastP = tt.GetSeatWorldPos();
						if (lastP.Equals(Vector3.zero))
						{
							return;
						}

						tt.AddEndMovePos(lastP);
					}

					tt.AddStartMovePos(rootRole.GetRolePos());
					tt.StartMove();
				}
			}

			public override GameMap.CBehavior.Status Update()
			{
				// Friend walks drive FrameMove themselves and finish once the leader has queued
				// any order other than NONE or FLOW.
				if ((string) actData["bkey"] == "act_friend_mv")
				{
					RoleCustomer tt = (RoleCustomer) rootRole;
					tt.FrameMove();
					if (tt.order != FriendOrderType.NONE && tt.order != FriendOrderType.FLOW)
					{
						return GameMap.CBehavior.Status.SUSCESS;
					}

					return GameMap.CBehavior.Status.RUNNING;
				}

				// _endTime is an elapsed-time limit here, compared with the time since _startTime.
				if (_endTime > 0.001f)
				{
					if (TimeMgr.GetIntance().NowStampMilliseconds() - _startTime >= _endTime)
					{
						return GameMap.CBehavior.Status.SUSCESS;
					}
				}
				else
				{
					if (!rootRole.inMove)
					{
						return GameMap.CBehavior.Status.SUSCESS;
					}
				}

				return GameMap.CBehavior.Status.RUNNING;
			}

			public override void OnTerminate(GameMap.CBehavior.Status status)
			{
				if (NowStatus == GameMap.CBehavior.Status.SUSCESS)
				{
					int nextAni = (int) actData["next_ani_type"];
					rootRole.PlayAni((GameBase.Type.RoleAniState) nextAni);
				}

				base.OnTerminate(status);
			}

			/// <summary>
			/// Maps the action's bkey to the Move* method that also sets speed and friend orders;
			/// an unknown key falls back to a fixed cell.
			/// </summary>
			public Vector3Int GetTargetPos()
			{
				RoleCustomer tt = (RoleCustomer) rootRole;
				string key = (string) actData["bkey"];
				if (key == "act_mv_door")
				{
					return tt.MoveDoor();
				}else if (key == "act_mv_out_door")
				{
					return tt.MoveOutDoor();
				} 
				else if (key == "act_mv_seat")
				{
					return tt.MoveSeat();
				}
				else if (key == "act_mv_out")
				{

					return tt.MoveOut();
				}else if (key == "act_friend_mv")
				{
					 
					return tt.FriendMove();
				}
				else if (key == "act_mv_pay")
				{
					return tt.MovePayPos();
				}else if (key == "act_mv_wait")
				{
					return tt.MoveWaitPos();
				}

				return new Vector3Int(10, 31, 0);
			}
		}

		/// <summary>
		/// 动作
		/// </summary>
		public class BTAction_THING : CBehavior.BTAction
		{
			public BTAction_THING(Dictionary<string, JsonData> actData) : base(actData)
			{
			}

			/// <summary>
			/// _endTime is an absolute stamp (start plus time_out); doThingStart may replace it
			/// before Update first runs.
			/// </summary>
			public override void OnInitialize()
			{
				base.OnInitialize();
				int curAct = (int) actData["ani_type"];
				if (curAct > 0)
				{
					rootRole.PlayAni((GameBase.Type.RoleAniState) curAct);
				}
				_startTime = TimeMgr.GetIntance().NowStampMilliseconds();
				_endTime = _startTime + (long) actData["time_out"];
				doThingStart();
			}

			public override GameMap.CBehavior.Status Update()
			{
				var tt = (RoleCustomer) rootRole;
				if (TimeMgr.GetIntance().NowStampMilliseconds() >= _endTime)
				{
					// End effects run once, just before success is reported.
					doThingEnd();
					return GameMap.CBehavior.Status.SUSCESS;
				}

				return GameMap.CBehavior.Status.RUNNING;
			}

			public override void OnTerminate(CBehavior.Status status)
			{
				if (NowStatus == CBehavior.Status.SUSCESS)
				{
					int nextAni = (int) actData["next_ani_type"];
					if (nextAni > 0)
					{
						rootRole.PlayAni((GameBase.Type.RoleAniState) nextAni);
					}
				}

				base.OnTerminate(status);
			}
			/// 动作结束结算处理
			private void doThingEnd()
			{
				// Runs the end effect for the key: seating, leaving the seat, ordering, paying,
				// event payment or removal.
				RoleCustomer tt = (RoleCustomer) rootRole;
				string key = (string) actData["bkey"];
				if (key == "act_on_seat")
				{
					tt.OnSeat();
				}
				else if (key == "act_off_seat")
				{
					tt.OffSeat();
				}
				else if (key == "act_order")
				{
					tt.OrderMenu();
				}
				else if (key == "act_pay")
				{
					tt.PayEnd();
				}
				else if (key == "act_event_pay")
				{
					tt.EventPay();
					tt.ResetRotation(RoleDirect.TOP_LEFT);
				}else if (key == "act_dispose")
				{
					tt.RemoveSelf();
				}
			}
			/// <summary>
			///  动作开始处理
			/// </summary>
			private void doThingStart()
			{
				// act_order adds the order duration to the start stamp, while act_eat and act_pay
				// take absolute values from GetEatTime and PayMenu, which already add sceneTime.
				RoleCustomer tt = (RoleCustomer) rootRole;
				string key = (string) actData["bkey"];
				switch (key)
				{
					case "act_find_seat":
						tt.FindSeat();
						break;
					case "act_on_seat":
						break;
					case "act_notice_waiter":
						tt.NoticeWatier();
						break;
					case "act_order":
						_endTime = tt.GetOrderTime()+_startTime;
						tt.StartOrder();
						break;
					case "act_eat":
						_endTime = tt.GetEatTime();
						tt.Eat();
						break;
					case "act_off_seat":
						break;
					case "act_pay":
						_endTime = tt.PayMenu();
						break;
					case "act_out":
						tt.OutShop();
						break;
					case "act_consume":
						tt.InitConsumType();
						break;
					case "act_consume_end":
						tt.CustomerSumeEnd();
						break;
					case "act_next_order":
						tt.NextOrder();
						break;
					case "act_order_end":
						tt.EndOrder();
						break;
					case "wait_mv_end":
						tt.WaitMvEnd();
						break;
					case "wait_mv_pay_end":
						
						tt.WaitMvPayEnd();
						break;
				}
			}
		}

		/// <summary>
		/// 事件等待动作
		/// </summary>
		public class BTAction_EVENT : GameMap.CBehavior.BTAction
		{
			/// <summary>
			/// Plays the act_type animation and succeeds on the first Update, then switches to
			/// next_act_type when it ends.
			/// </summary>
			public BTAction_EVENT(Dictionary<string, JsonData> actData) : base(actData)
			{
			}

			public override void OnInitialize()
			{
				base.OnInitialize();
				int actType = (int) actData["act_type"];
				rootRole.PlayAni((GameBase.Type.RoleAniState) actType);
			}

			public override GameMap.CBehavior.Status Update()
			{
				return GameMap.CBehavior.Status.SUSCESS;
			}

			public override void OnTerminate(GameMap.CBehavior.Status status)
			{
				int nextActType = (int) actData["next_act_type"];
				rootRole.PlayAni((GameBase.Type.RoleAniState) nextActType);
				base.OnTerminate(status);
			}
		}

				#region 行为逻辑
		/// <summary>
		/// Missing condition config yields a default condition named "to_false", and an unlisted id
		/// yields the default with no decorator. CreateRetCondition entries return a Status, so
		/// they can keep the node RUNNING while waiting.
		/// </summary>
		protected override GameMap.CBehavior.Behavior CreateBTCondition(string id)
		{
			Dictionary<string, JsonData> condData = GameMgr.GameDataConfig.GetIntance().getBehaviorConfigData("data_behavior_condition", id);
			if (condData == null)
			{
				return treeBuilder.CreateCondition(defaultCondition, "to_false");
			}

			GameMap.CBehavior.BTCondition cond = null;
			switch (id)
			{
				case "to_false":
					cond = treeBuilder.CreateCondition(defaultFalseCondition, id);
					break;
				case "to_sucess":
					cond = treeBuilder.CreateCondition(defaultSucessCondition, id);
					break;
				//场景
				case "is_enter":
					cond = treeBuilder.CreateCondition(IsEnterStore, id);
					break;
				case "is_enter_check":
					cond = treeBuilder.CreateRetCondition(IsEnterCheck, id);
					break;
				case "is_have_seat":
					cond = treeBuilder.CreateCondition(IsSeatEmpty, id);
					break;
				case "wait_seat":
					cond = treeBuilder.CreateRetCondition(WaitSeat, id);
					break;
				case "is_new_wait_pos":
					cond = treeBuilder.CreateCondition(IsNewWaitPos, id);
					break;
				case "is_on_seat":
					cond = treeBuilder.CreateCondition(IsOnSeat, id);
					break;
				case "is_off_seat":
					cond = treeBuilder.CreateCondition(IsNotOnSeat, id);
					break;
				case "wait_recept":
					cond = treeBuilder.CreateRetCondition(IsHasWaiter, id);
					break;
				case "wait_food":
					cond = treeBuilder.CreateRetCondition(IsCanEat, id);
					break;
				case "is_money_ok":
					cond = treeBuilder.CreateCondition(IsMoneyEnough, id);
					break;
				case "is_daytime":
					cond = treeBuilder.CreateCondition(IsOpenTime, id);
					break;
				case "is_attr_ok":
					cond = treeBuilder.CreateCondition(IsAttrEnough, id);
					break;
				case "is_event_ok":
					cond = treeBuilder.CreateCondition(IsEventEnd, id);
					break;
				case "is_customer":
					cond = treeBuilder.CreateCondition(IsCustomer, id);
					break;
				case "is_not_customer":
					cond = treeBuilder.CreateCondition(IsNotCustomer, id);
					break;
				case "is_unconsume":
					cond = treeBuilder.CreateCondition(IsUnConsume, id);
					break;
				case "is_eat":
					cond = treeBuilder.CreateCondition(IsEating, id);
					break;
				case "is_stay":
					cond = treeBuilder.CreateCondition(IsStay, id);
					break;
				case "is_play":
					cond = treeBuilder.CreateCondition(IsWatchPlay, id);
					break;
				case "is_unpay":
					cond = treeBuilder.CreateCondition(IsUnpay, id);
					break;
				case "is_can_pay":
					cond = treeBuilder.CreateCondition(IsCanPay, id);
					break;
				case "wait_pay":
					cond = treeBuilder.CreateRetCondition(IsReadyPay, id);
					break;
				//orderMGR
				case "is_has_order":
					cond = treeBuilder.CreateCondition(IsHasOrder, id);
					break;
				case "is_not_order":
					cond = treeBuilder.CreateCondition(IsNoneOrder, id);
					break;
				case "is_not_inorder":
					cond = treeBuilder.CreateCondition(IsNotInOrder, id);
					break;
				case "is_mv_order":
					cond = treeBuilder.CreateCondition(IsMvOrder, id);
					break;
				case "is_eat_order":
					cond = treeBuilder.CreateCondition(IsEatOrder, id);
					break;
				case "is_onseat_order":
					cond = treeBuilder.CreateCondition(IsOnseatOrder, id);
					break;
				case "is_offseat_order":
					cond = treeBuilder.CreateCondition(IsOffseatOrder, id);
					break;
				case "is_out_order":
					cond = treeBuilder.CreateCondition(IsOutOrder, id);
					break;
				case "is_pay_order":
					cond = treeBuilder.CreateCondition(IsPayOrder, id);
					break;
				default:
					return treeBuilder.CreateCondition(defaultCondition, id);
			}

			int condtype = (int) condData["decort_type"];
			GameMap.CBehavior.Behavior b = CreateDtp(condtype, cond);
			if (b != null)
			{
				return b;
			}

			return cond;
		}

		/// <summary>
		/// //是否到入场时间
		/// </summary>
		/// <param name="board"></param>
		/// <returns></returns>
		bool IsEnterStore(GameMap.CBehavior.Blackboard board, string key)
		{
			// Evaluating this for a customer also registers the entry with MapOptManager each time
			// it passes.
			if (isCustomer)
			{
				MapOptManager.GetIntance().EnterCustomer(this);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Success means "do not enter" (removed, or checked and not a customer); failure means the
		/// guest is a customer and takes the entering branch.
		/// </summary>
		GameMap.CBehavior.Status IsEnterCheck(GameMap.CBehavior.Blackboard board, string key)
		{
			if (canRemove)
			{
				return GameMap.CBehavior.Status.SUSCESS;
			}
			//是否检测过 ，没检查过就不能跳转，顶层循环会进行检查
			if (!bCheckEnter)
			{
				return GameMap.CBehavior.Status.RUNNING;
			}

			if (isCustomer)
			{
				return GameMap.CBehavior.Status.FAILURE;
			}
			return GameMap.CBehavior.Status.SUSCESS;
		}

		private bool IsCustomer(GameMap.CBehavior.Blackboard board, string key)
		{
			return isCustomer;
		}
		bool IsNotCustomer(GameMap.CBehavior.Blackboard board, string key)
		{
			return !isCustomer;
		}
		/// <summary>
		/// 是否有座位
		/// </summary>
		/// <param name="board"></param>
		/// <returns></returns>
		bool IsSeatEmpty(GameMap.CBehavior.Blackboard board, string key)
		{
			// An already assigned seat counts as no wait and gets the best WAIT_SEAT score; when
			// two or more guests are already without seats, task 12011 is reported.
			if (seatId != null && seatId != "")
			{
				int res = EvalEffValue(EvalType.WAIT_SEAT, 0);
				AddFlower(EvalType.WAIT_SEAT, res);
				return true;
			}
			if(MapOptManager.GetIntance().emptyCustomerCount()>=2)
				Control.TaskCtrl.GetIntance().AddTask(12011);
			return false;
		}
        
		/// <summary>
		/// 入座处理
		/// </summary>
		/// <param name="board"></param>
		/// <param name="key"></param>
		GameMap.CBehavior.Status WaitSeat(GameMap.CBehavior.Blackboard board, string key)
		{
			// Keeps waiting while guests may still enter; after that the guest is forced out, and
			// later forced checks also fail.
			if (forceOut)
			{
				return GameMap.CBehavior.Status.FAILURE;
			}
			if (seatId != null && seatId != "")
			{
				int res = EvalEffValue(EvalType.WAIT_SEAT, sceneTime - waitSeatTime);
				AddFlower(EvalType.WAIT_SEAT, res);
				return GameMap.CBehavior.Status.SUSCESS;
			}

			if (TimeMgr.GetIntance().GetGameTime().IsEnterTime())
			{
				return GameMap.CBehavior.Status.RUNNING;
			}
			forceOut = true;
			return GameMap.CBehavior.Status.FAILURE;
		}
        
		bool IsNewWaitPos(GameMap.CBehavior.Blackboard board, string key)
		{
			return !waitPos.EqualTo(Vector3Int.zero) ;
		}
		/// <summary>
		/// 等待客人点餐
		/// </summary>
		/// <param name="board"></param>
		/// <returns></returns>
		GameMap.CBehavior.Status IsHasWaiter(GameMap.CBehavior.Blackboard board, string key)
		{
			// A forced exit records a zero ORDER flower, which blocks any later ORDER score.
			if (forceOut)
			{
				AddFlower(EvalType.ORDER, 0);
				return GameMap.CBehavior.Status.FAILURE;
			}
			if (customerSta == GameBase.Type.CustomerStatus.ORDER )
			{
				return GameMap.CBehavior.Status.SUSCESS;
			}

			if (TimeMgr.GetIntance().GetGameTime().IsDayTime())
			{
				return GameMap.CBehavior.Status.RUNNING;
			}
			forceOut = true;
			return GameMap.CBehavior.Status.FAILURE;
		}
		/// <summary>
		/// Food has arrived once foodIndex is positive; the flower reflects how long since
		/// StartWaitFood.
		/// </summary>
		GameMap.CBehavior.Status IsCanEat(GameMap.CBehavior.Blackboard board, string key)
		{
			if (forceOut)
			{
				AddFlower(EvalType.WAIT_FOOD, 0);
				return GameMap.CBehavior.Status.FAILURE;
			}

			if (foodIndex > 0)
			{
				int res = EvalEffValue(EvalType.WAIT_FOOD, sceneTime - waitFoodTime);
				AddFlower(EvalType.WAIT_FOOD, res);
				return GameMap.CBehavior.Status.SUSCESS;
			}

			if (TimeMgr.GetIntance().GetGameTime().IsDayTime())
			{
				return GameMap.CBehavior.Status.RUNNING;
			}
			
			forceOut = true;
			return GameMap.CBehavior.Status.FAILURE;
		}

		/// <summary>
		/// With no cashier the guest marks its own menu ready to pay; otherwise it waits for the
		/// cashier to do so.
		/// </summary>
		GameMap.CBehavior.Status IsReadyPay(GameMap.CBehavior.Blackboard board, string key)
		{
			GameBase.Type.CustomerMenuData menu = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
			if (!MapOptManager.GetIntance().HasCashier())
			{
				menu.sta = GameBase.Type.MenuStatus.REAY_PAY;
				return GameMap.CBehavior.Status.SUSCESS;
			}
			if(menu.sta ==  GameBase.Type.MenuStatus.REAY_PAY)
			{
				
				return GameMap.CBehavior.Status.SUSCESS;
			}
			else
			{
				return GameMap.CBehavior.Status.RUNNING;	
			}
		}

		bool IsEating(GameMap.CBehavior.Blackboard board, string key)
		{
			return ctype == ConsumType.EAT;
		}
		bool IsStay(GameMap.CBehavior.Blackboard board, string key)
		{
			return ctype == ConsumType.STAY;
		}
		bool IsWatchPlay(GameMap.CBehavior.Blackboard board, string key)
		{
			return ctype == ConsumType.WATCH;
		}

		/// <summary>
		/// The time argument is not used; only the state and the wait stamp change.
		/// </summary>
		public void StartWaitFood(float time)
		{
			customerSta = GameBase.Type.CustomerStatus.WAIT_EAT;
			waitFoodTime = sceneTime;
		}

		bool IsEventEnd(GameMap.CBehavior.Blackboard board, string key)
		{
			return true;
		}

		bool IsOpenTime(GameMap.CBehavior.Blackboard board, string key)
		{
			return TimeMgr.GetIntance().GetGameTime().IsEnterTime();
		}

		/// <summary>
		/// Needs enough money (at least 60), no empty order so far, and no finished consumption
		/// round.
		/// </summary>
		bool IsMoneyEnough(GameMap.CBehavior.Blackboard board, string key)
		{
			if (forceOut)
			{
				return false;
			}

			return moneyEnough && !bCusume &&  !(money<60);
		}

		bool IsAttrEnough(GameMap.CBehavior.Blackboard board, string key)
		{
			return true;
		}

		/// <summary>
		/// A forced exit ends any consumption first, so the check then passes.
		/// </summary>
		bool IsUnConsume(GameMap.CBehavior.Blackboard board, string key)
		{
			if (forceOut)
			{
				ConsumEnd();
			}
			return ctype == ConsumType.NONE;
		}

		bool IsOnSeat(GameMap.CBehavior.Blackboard board, string key)
		{
			return bOnSeat;
		}

		/// <summary>
		/// Tests the seat id, not bOnSeat, so it becomes true as soon as switchParent(2) clears the
		/// id.
		/// </summary>
		bool IsNotOnSeat(GameMap.CBehavior.Blackboard board, string key)
		{
			return seatId == "";
		}

		/// <summary>
		/// The short-circuit avoids a menu lookup while no food index is assigned.
		/// </summary>
		bool IsUnpay(GameMap.CBehavior.Blackboard board, string key)
		{
			return (foodIndex > 0)  && MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex).sta == GameBase.Type.MenuStatus.PAY;
		}

		/// <summary>
		/// Same as IsReadyPay but as a yes/no check that does not wait.
		/// </summary>
		bool IsCanPay(GameMap.CBehavior.Blackboard board, string key)
		{
			GameBase.Type.CustomerMenuData menu = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
			if (!MapOptManager.GetIntance().HasCashier())
			{
				menu.sta = GameBase.Type.MenuStatus.REAY_PAY;
				return true;
			}
			if(menu.sta ==  GameBase.Type.MenuStatus.REAY_PAY)
			{
				
				return true;
			}
			return false;
		}

		bool IsNoneOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			return curOrder == FriendOrderType.NONE;
		}

		bool IsHasOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			return curOrder != FriendOrderType.NONE;
		}

		bool IsNotInOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			return !isInOrder;
		}

		/// <summary>
		/// Each order check marks isInOrder when it matches, so IsNotInOrder stays false until
		/// EndOrder.
		/// </summary>
		bool IsMvOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			if (curOrder == FriendOrderType.FLOW)
			{
				isInOrder = true;
				return true;
			}
			return false;
		}

		bool IsOffseatOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			if (curOrder == FriendOrderType.OFFSEAT)
			{
				isInOrder = true;
				return true;
			}
			return false;
		}

		bool IsOnseatOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			if (curOrder == FriendOrderType.ONSEAT)
			{
				isInOrder = true;
				return true;
			}
			return false;
		}

		bool IsEatOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			if (curOrder == FriendOrderType.EAT)
			{
				isInOrder = true;
				return true;
			}
			return false;
		}
		
		bool IsOutOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			if (curOrder == FriendOrderType.OUT)
			{
				isInOrder = true;
				return true;
			}
			return false;
		}

		bool IsPayOrder(GameMap.CBehavior.Blackboard board, string key)
		{
			if (curOrder == FriendOrderType.PAY)
			{
				isInOrder = true;
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Scores the clerk wait, then clerk mood. A positive clerk eval buff is used directly;
		/// otherwise mood below GENERAL gives 0, GENERAL up to HAPPY gives 1 and HAPPY or above
		/// gives 2.
		/// </summary>
		public void StartOrder()
        {
            int evalValue = EvalEffValue(EvalType.ORDER, sceneTime-waitClerkTime);
            AddFlower(EvalType.ORDER, evalValue);
            int staffValue = MapOptManager.GetIntance().GetClerkEvalBuff(customerIndex);
            if (staffValue > 0)
            {
                AddFlower(EvalType.CLERK_MOOD, staffValue);
            }else{
                GameBase.Type.MoodType type = MapOptManager.GetIntance().GetClerkMoodByCustomer(customerIndex);
                int staffFlower = 0;
                if (type < GameBase.Type.MoodType.GENERAL)
                {
                    staffFlower = 0;
                }else{
                    if (type >= GameBase.Type.MoodType.GENERAL)
                    {
                        staffFlower = staffFlower + 1;
                    }
                    if (type >= GameBase.Type.MoodType.HAPPY)
                    {
                        staffFlower = staffFlower + 1;
                    }
                }
                AddFlower(EvalType.CLERK_MOOD, staffFlower);
            }

            ShowTea();
            //任务检测
            Control.TaskCtrl.GetIntance().OrderCountTaskUpdate(MapOptManager.GetIntance().menuIndex+1);
        }

		/// <summary>
		/// Base price is the table's seat price times the group size, scaled by both income buffs.
		/// A price of 20 with two friends is 60, and buffs of 10 and 5 percent make it 69. An empty
		/// order ends consumption and marks money as not enough.
		/// </summary>
		public void OrderMenu()
		{
			List<GameBase.Type.OrderData> listOrder = new List<GameBase.Type.OrderData>();
			float goodChange = MapOptManager.GetIntance().GetCustomerClerkAttr(customerIndex,"elo");
			int tableid = MapOptManager.GetIntance().GetTableId(seatId);
            int basePrice = Control.TableCtrl.GetIntance().GetTableSeatPrice(tableid) * (1 + friendList.Count);
			
            basePrice = System.Convert.ToInt32((1 + (Control.ClerkCtrl.GetIntance().GetGameBuff().GetIncomeBuff() + MapOptManager.GetIntance().GetGlobalBuff().GetIncomeBuff()) / 100f) * basePrice);
			Control.MenuCtrl.GetIntance().NewOrderPre(listOrder,baseId);
			if (listOrder.Count == 0)
			{
				moneyEnough = false;
				ConsumEnd();
				return;
			}
			float glam = MapOptManager.GetIntance().GetCustomerClerkAttr(customerIndex,"glam");
			GameBase.Type.CustomerMenuData menu = MapOptManager.GetIntance().CreateMenu(listOrder, baseId, customerIndex, tableid, basePrice);
			menu.sta = GameBase.Type.MenuStatus.ORDER_DONE;
			StartWaitFood(0f);
			MapOptManager.GetIntance().AcceptDone(customerIndex, menu.foodIndex);
			RemoveMenu();
			SayFood(menu.foodList);
			TipsCheck(glam,menu);
		}

		/// <summary>
		/// Tip chance is tip_base_rate/100 plus the menu tip rate plus glam/400; for example 10,
		/// 0.05 and glam 40 give 0.25.
		/// </summary>
		void TipsCheck(float glam,GameBase.Type.CustomerMenuData menu)
		{
			float baseRate = GameBase.Common.GetGlobalValue("tip_base_rate") / 100f + Control.MenuCtrl.GetIntance().GetMenuTipRate(menu.foodList) + glam / 400f;
			float ran = Random.Range(0f, 1f);
			int tipsMul = 1;
			if (ran < baseRate)
			{
				JsonData data = GameMgr.GameDataConfig.GetIntance().getBehaviorConfigData("data_global", "tips_food_rate")["value_list"];
				// Each row is [minimum glam, multiplier, chance per 10000]; the loop stops at the
				// first row whose glam is not reached or whose roll fails, and keeps the last
				// multiplier it passed.
				for (int i = 0; i < data.Count; i++)
				{
					if (glam < (int) data[i][0])
					{
						break;
					}

					if (Random.Range(0f, 1f) >= (int) data[i][2] / 10000f)
					{
						break;
					}

					tipsMul = (int) data[i][1];
				}

				int price = 0;
				foreach (var foodInfo in menu.foodList)
				{
					price += foodInfo.sell;
				}

				// For example, a seat income of 60 and dishes selling 30 and 40 with multiplier 2
				// give a tip of 260.
				int tips = (menu.seat_income + price) *tipsMul;
				menu.tips = tips;
				Control.PlayerCtrl.GetIntance().AddMoney(tips);
				Control.CustomerCtrl.GetIntance().AddCustomerTips(baseId, tips);
				GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.CION);
				AddFlower(EvalType.TIPS,GetEvalEffScore(EvalType.TIPS,1));
				ShowTips(tips);
			}
			
		}
		
		public void ShowTips(int tips)
		{
			UIMapLayer.GetIntance().ShowTip(rolePos,tips);
			AddEffect("Effect_tips", 3000f);
			GoodTip(3);
		}

		/// <summary>
		/// The icon comes from the first dish, so the menu must hold at least one food entry.
		/// </summary>
		public void OnFood(GameBase.Type.CustomerMenuData menu)
		{
			menu.sta = GameBase.Type.MenuStatus.EAT;
			AddMenu(menu.foodIndex);
			customerSta = GameBase.Type.CustomerStatus.EAT;
			int menuId = menu.foodList[0].id;
			IDictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_menu", menuId);
			ShowIcon("ItemIcon-"+(string)data["icon"]);
		}
		/// <summary>
		/// Shows the icon on this guest's seat and then on each friend's own seat; a guest without
		/// a seat shows nothing and its friends are skipped.
		/// </summary>
		public override void ShowIcon(string icon)
		{
			MapSeat seat = MapOptManager.GetIntance().GetSeat(seatId);
			if (seat == null)
			{
				return;
			}
			seat.ShowFood(icon);
			foreach (var friend in friendList)
			{
				friend.ShowIcon(icon);
			}
		}
		public void ShowTea()
		{
			MapSeat seat = MapOptManager.GetIntance().GetSeat(seatId);
			if (seat == null)
			{
				return;
			}
			seat.ShowTea();
			foreach (var friend in friendList)
			{
				friend.ShowTea();
			}
		}

		/// <summary>
		/// Friends are told to eat first. A good-food menu gets the effect and task update plus
		/// score1, while any other menu gets only the menu's eval bonus, truncated to an int.
		/// </summary>
		public void Eat()
		{
			OrderFriend(FriendOrderType.EAT);
			GameBase.Type.CustomerMenuData menu = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
			float flower = Control.MenuCtrl.GetIntance().GetMenuEvalAdd(menu.foodList);
			if (GetMenuGoodType() > 1)
			{
				AddEffect("Effect_goodFood", 0f);
				GoodTip(2);
				Control.TaskCtrl.GetIntance().GoodFoodCountUpdate(MapOptManager.GetIntance().GetGoofFoodCount());
				AddFlower(EvalType.GOOD_FOOD, GetEvalEffScore(EvalType.GOOD_FOOD,1)+(int)flower);
				Control.CustomerCtrl.GetIntance().AddCustomerEatMenu(baseId, menu.foodList.Count, true);
			}
			else
			{
				AddFlower(EvalType.GOOD_FOOD, (int)flower);
				Control.CustomerCtrl.GetIntance().AddCustomerEatMenu(baseId, menu.foodList.Count, false);
			}
			LikeStoryUpdate();
        }

		/// <summary>
		/// Returns the good type of the first dish above 1, otherwise 1.
		/// </summary>
		int GetMenuGoodType()
		{
			GameBase.Type.CustomerMenuData menu = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
			for (int i = 0; i < menu.foodList.Count; i++)
			{
				if (menu.foodList[i].goodType > 1)
				{
					return menu.foodList[i].goodType;
				}
			}

			return 1;
		}
		
		public void ReadyPay()
		{
		}

		public void EventPay()
		{
			waitPayTime = sceneTime;
			MapOptManager.GetIntance().UnPayMenu(foodIndex);
		}

		/// <summary>
		/// Settles like exp, flowers and coin, then returns an absolute end time 1000 after
		/// sceneTime for a good-food menu, otherwise 500.
		/// </summary>
		public double PayMenu()
		{
			GameBase.Type.CustomerMenuData menu = MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
			customerSta = GameBase.Type.CustomerStatus.BUY;
            int goodType = 1;
			int cis = UpdateCustomerCis(ref goodType);
			int flower = CalculateFlower();
			AddLike(flower);
			int coin = MapOptManager.GetIntance().PayMenu(menu, flower, cis);
			UIMapLayer.GetIntance().ShowPay(rolePos,coin);
            if (goodType > 1)
            {
	            return 1000+sceneTime;
            }
			return 500+sceneTime;
		}

		public void PayEnd()
		{
			DelEffect();
			MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex).sta = GameBase.Type.MenuStatus.COMPLETE;
			RemoveMenu();
		}
		/// <summary>
		/// With no flowers the base constant is returned; otherwise scores are summed and capped at
		/// 10, so 3, 4 and 5 give 10.
		/// </summary>
		private int CalculateFlower()
		{
			if (flowerList == null || flowerList.Count == 0)
			{
				return (int) GameBase.Constant.CUSTOMER_EVAL_BASE;
			}

			int res = 0;
			foreach (GameNetCenter.LocalDataType.FlowerData item in flowerList)
			{
				res += item.score;
			}

			if (res >= 10)
			{
				res = 10;
			}

			return res;
		}
		public void OutShop()
		{
			
			isCustomer = false;
			MapOptManager.GetIntance().DailyInventCheck();
		}

		/// <summary>
		/// Friends remove themselves in turn through RemoveFriend; canRemove also makes
		/// AddFriendRole reject new friends.
		/// </summary>
		public void RemoveSelf()
		{
			MapOptManager.GetIntance().DelCustomer(this);
			canRemove = true;
			RemoveFriend();
		}

		/// <summary>
		/// A friend finishes 1000 before its leader's stored eatEndTime, or 50000 after now without
		/// a leader; a leader stores eat_time plus sceneTime.
		/// </summary>
		private double GetEatTime()
		{
			int eatTime = GameBase.Common.GetGlobalValue("eat_time");
			if (isFriend)
			{
				if (leader != null)
				{
					return leader.eatEndTime - 1000;
				}

				return sceneTime + 500 * 100;
			}
			MapOptManager.GetIntance().GetMenuByFoodIndex(foodIndex);
			eatEndTime = eatTime + sceneTime;
			return eatEndTime;
		}
		private double GetOrderTime()
		{
			float speedAdd = MapOptManager.GetIntance().GetCustomerClerkAttr(customerIndex,"speed");
			orderEndTime = Control.CustomerCtrl.GetIntance().OrderTimeCalculate(1000, speedAdd);
			return orderEndTime;
		}
		/// <summary>
		/// Unlocks the guest's next story when the like level reaches like_lv and all conditions
		/// pass. Types: 1 another guest on the map with enough like, 2 player level, 3 an on-duty
		/// clerk of enough level, 4 the current wish, 5 a completed wish, 6 a tablemate with enough
		/// like. Any failed condition returns without change.
		/// </summary>
		private void LikeStoryUpdate()
		{
			Control.CustomerCtrl ctrl = Control.CustomerCtrl.GetIntance();
			int storyId = ctrl.GetCustomerStoryId(baseId);
			if (storyId == 0)
			{
				return;
			}
			var cd = ctrl.GetCustomerInfo(baseId);
			int like = cd.like;
			Dictionary<string, LitJson.JsonData> storyData = GameMgr.GameDataConfig.getConfigData("data_customer_story", storyId);
			if ((int) storyData["like_lv"] > like)
			{
				return;
			}

			//条件是否满足
			if (storyData["condition"].Count > 0)
			{
				for (int i = 0; i < storyData["condition"].Count; i++)
				{
					LitJson.JsonData subCond = storyData["condition"][i];
					int cType = (int) subCond[0];
					if (cType == 1)
					{
						var cus2 = MapOptManager.GetIntance().GetCustomerById((int) subCond[1]);
						if (cus2 == null)
						{
							return;
						}

						if (ctrl.GetCustomerInfo((int) subCond[1]).like < (int) subCond[2])
						{
							return;
						}
					}
					else if (cType == 2)
					{
						if (Control.PlayerCtrl.GetIntance().GetGameLv() < (int) subCond[1])
						{
							return;
						}
					}
					else if (cType == 3)
					{
						GameNetCenter.LocalDataType.ClerkData curClerk = Control.ClerkCtrl.GetIntance().GetStaClerkInfo((int) subCond[1]);
						if (curClerk == null || curClerk.sta != GameBase.Type.ClerkWorkStatus.ON_WORK)
						{
							return;
						}

						if (curClerk.lv < (int) subCond[2])
						{
							return;
						}
					}
					else if (cType == 4)
					{
						Control.WishData data = Control.WishCtrl.GetIntance().GetProWish();
						if (data == null || (int) subCond[1] != data.wishId)
						{
							return;
						}
					}
					else if (cType == 5)
					{
						if (!Control.WishCtrl.GetIntance().IsComplete((int) subCond[1]))
						{
							return;
						}
					}
					else if (cType == 6)
					{
						if (!MapOptManager.GetIntance().GetTableCustomer(seatId, (int) subCond[1]))
						{
							return;
						}

						if (ctrl.GetCustomerInfo((int) subCond[1]).like < (int) subCond[2])
						{
							return;
						}
					}
				}
			}
			ctrl.UpdateStory(baseId);
			if ((string) storyData["talk"] != "")
			{
				if ((int) storyData["talk_id"] == (int) storyData["customer_id"])
				{
					Say((string) storyData["talk"]);
				}
				else
				{
					var role = MapOptManager.GetIntance().GetCustomerById((int) storyData["talk_id"]);
					if (role != null)
					{
						role.Say((string) storyData["talk"]);
					}
				}
			}

			if ((string) storyData["desc"] != "")
			{
				EventCenter.Send<int,string,int>(EventType.UI_MAIN_TIP,4, (string) storyData["desc"], 0 );
				Control.CustomerCtrl.GetIntance().AddStoryTalk((int) storyData["talk_id"],storyId, nowTime);
                
			}

			// Chains on to the next story if it needs the same like level, so several stories at
			// one level can unlock together.
			NextStoryCheck((int) storyData["like_lv"]);
		}


		private void NextStoryCheck(int like)
		{
			int storyId = Control.CustomerCtrl.GetIntance().GetCustomerStoryId(baseId);
			if (storyId == 0)
			{
				return;
			}

			Dictionary<string, LitJson.JsonData> storyData = GameMgr.GameDataConfig.getConfigData("data_customer_story", storyId);

			if ((int) storyData["like_lv"] == like)
			{
				LikeStoryUpdate();
			}
		}
		protected override void GridChange()
		{
			base.GridChange();
			CheckEnter();
		}

		/// <summary>
		/// Runs once, within three rows of the outer door: with the door at y=20 that is rows 17 to
		/// 23. Stress guests always enter. Others must arrive during entry time, with tables
		/// present and the guest type allowed, fewer than 15 waiting guests and seats for the whole
		/// group. isRandomCustomer then decides.
		/// </summary>
		public void CheckEnter()
		{
			if (bCheckEnter)
			{
				return;
			}

			int doorPos = GetOutDoorPos().y;
			//靠近才判断
			if (cellY >= doorPos - 3 && cellY <= doorPos + 3)
			{
				//检测过了，不到位置就检测一次
				bCheckEnter = true;
				if (stressId > 0)
				{
					ShowSpec();
					SetIsCustomer(true);
					ShowLike(0, 0);
					EventCenter.Send<string>(EventType.UI_TIP, "特殊顾客出现了");
					return;
				}
				// 判断顾客是否进入
				if (!isFriend)
				{
					if (TimeMgr.GetIntance().GetGameTime().IsEnterTime() && !MapOptManager.GetIntance().IsTableNone() && Control.CustomerCtrl.GetIntance().IsCustomer(baseId))
					{
						if (MapOptManager.GetIntance().emptyCustomerCount() >= 15)
						{
							SetIsCustomer(false);
							return;
						}

						if (!MapOptManager.GetIntance().SeatCountCheck(FriendCount + 1))
						{
							SetIsCustomer(false);
							return;
						}

						if (isRandomCustomer)
						{
							SetIsCustomer(true);
						}
						else
						{
							SetIsCustomer(false);
						}
					}
				}
			}
		}
	}
}
