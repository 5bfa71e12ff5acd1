/*
 * Shows one clerk's details from config data, for a clerk id passed in ClerkInfoData, either as a
 * bag view or a shop offer. Start reads initData, labels the main button for the mode, then fills
 * base stats, portrait, description, price and team buff icons, all keyed by baseId. Buff buttons
 * are bound in Awake to their position; OnBtnBuff turns that position back into a buff id by
 * repeating SetTeamBuff's walk over the buffs that are shown. The main button buys the clerk
 * through HeroMarketCtrl in shop mode and otherwise just closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameNetCenter;
using Control;
using GameMgr;
using GameMap;
using GameBase;
using GameBase.Type;
using GameUI.Comp;

namespace GameUI
{
	public class ClerkInfoData
	{
		public int clerkId;
		public DlgShowType type;
	}

	public class UIClerkInfo : DlgBase
	{
		public Button btnBuy;

		public GameObject powerGrid;
		public GameObject nodePrice;
		public GameObject nodeBuff;

		public List<Button> buffBtnList;

		ClerkInfoData clerkData;

		int baseId;

		protected override void Awake()
		{
			btnBuy.onClick.AddListener(OnBtnBuy);

			for (int i = 0; i < buffBtnList.Count; i++)
			{
				// Copying i gives each lambda its own value; capturing the shared loop variable
				// would pass buffBtnList.Count to every button.
				int index = i;
				buffBtnList[i].onClick.AddListener(() =>
				{
					OnBtnBuff(index);
				});
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override void Start()
		{
			base.Start();

			clerkData = (ClerkInfoData)initData;
			// Set before any of the Set calls below, which all read baseId.
			baseId = clerkData.clerkId;

			// Any other show type leaves the button label as it is in the prefab.
			if (clerkData.type == DlgShowType.BAG)
			{
				btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "关闭";
			}
			else if (clerkData.type == DlgShowType.SHOP)
			{
				btnBuy.transform.GetChild(0).gameObject.GetComponent<Text>().text = "招揽";
			}

			SetBaseInfo();
			SetShowInfo();
			SetPanelInfo();
			SetPrice();
			SetTeamBuff();
		}

		protected override void Update()
		{
		}

		void SetBaseInfo()
		{
			Dictionary<string, LitJson.JsonData> clerkConfig = ControlBase<ClerkCtrl>.GetIntance().GetClerkConfigInfo(baseId);
			// With no config row the method returns before touching nodeTop, so those fields keep
			// their prefab values.
			if (clerkConfig == null)
			{
				return;
			}

			GameObject nodeTop = FindObj("nodeTop");

			Text txtSalary = FindComp<Text>(nodeTop, "txtSalary");
			
			Image imgMood = FindComp<Image>(nodeTop, "imgMood");

			// Shows the salary for level 1, matching the level-one attributes below.
			int salary = ControlBase<ClerkCtrl>.GetIntance().GetBaseLvSalary(1, baseId);
			txtSalary.text = salary.ToString();
			//心情正常
			imgMood.sprite = Common.GetMoodSprite(MoodType.NORMAL);

			FindComp<Text>(nodeTop, "nodePower", "txtValue").text = "x" + (int)clerkConfig["base_power"];

			//显示一级属性
			List<GameNetCenter.LocalDataType.AttrInfo> addList = new List<GameNetCenter.LocalDataType.AttrInfo>();
			addList.AddRange(ControlBase<ClerkCtrl>.GetIntance().NewAttrList(baseId, 1,1));
			GameObject nodeAttr = FindObj("nodeShow");
			NodeAttr nodeAttrScript = FindObj(nodeAttr, "PanelAttr").GetComponent<NodeAttr>();
			List<GameNetCenter.LocalDataType.AttrInfo> emptyList = new List<GameNetCenter.LocalDataType.AttrInfo>();
			// The second list is empty, so only the base attributes are passed with nothing to
			// add.
			nodeAttrScript.RefreshAttr2(addList, emptyList);
		}

		void SetShowInfo()
		{
			GameObject nodeShow = FindObj("nodeShow");

			NodeClerk nodeClerk = FindComp<NodeClerk>(nodeShow, "NodeClerk");

			nodeClerk.SetClerkInfo(baseId);
		}

		void SetPanelInfo()
		{
			GameObject panelInfo = FindObj("PanelInfo");

			Text txtDesc = FindComp<Text>(panelInfo, "imgDesc", "txtDesc");
			Text txtGoodAt = FindComp<Text>(panelInfo, "imgDesc", "txtGoodAt");

			Dictionary<string, LitJson.JsonData> clerkConfig = ControlBase<ClerkCtrl>.GetIntance().GetClerkConfigInfo(baseId);
			if (clerkConfig == null)
			{
				return;
			}			
			txtDesc.text = (string)clerkConfig["desc"];

			// A good_id of 0 means no specialty, so the line is cleared rather than naming a menu
			// type.
			if ((int)clerkConfig["good_id"] == 0)
			{
				txtGoodAt.text = "";
				return;
			}
			txtGoodAt.text = "擅长菜品:"+Common.GetMenuTypeName((int)clerkConfig["good_id"]);
		}

		void SetTeamBuff()
		{
			// Unlike SetBaseInfo and SetPanelInfo, this reads data_clerk with no null check.
			Dictionary<string, LitJson.JsonData> clerkConfig = GetConfigData("data_clerk", baseId);
			LitJson.JsonData teamBuffList = clerkConfig["team_buff_list"];

			//先全部关闭
			for (int i = 0; i < buffBtnList.Count; i++)
			{
				buffBtnList[i].gameObject.SetActive(false);
			}

			int buffIndex = 0;
			// Only buffs with show not 0 take a button, packed from button 0 in list order; extras
			// beyond the button count are dropped. E.g. buffs [A hidden, B, C] with 2 buttons put
			// B on button 0 and C on button 1.
			for (int i = 0; i < teamBuffList.Count; i++)
			{
				if (buffIndex >= buffBtnList.Count)
				{
					break;
				}
				Dictionary<string, LitJson.JsonData> buffConfig = GameDataConfig.getConfigData("data_team_buff", (int)teamBuffList[i]);

				if ((int)buffConfig["show"] != 0)
				{
					Component buffBtn = buffBtnList[buffIndex];
					//开启显示
					buffBtn.gameObject.SetActive(true);
					//显示图片
					buffBtn.gameObject.GetComponent<Image>().sprite = GetUISpr("ItemIcon-"+(string)buffConfig["icon"]);

					buffIndex++;
				}
			}
		}

		void OnBtnBuff(int index)
		{
			Dictionary<string, LitJson.JsonData> clerkConfig = GetConfigData("data_clerk", baseId);
			LitJson.JsonData teamBuffList = clerkConfig["team_buff_list"];

			int buffId = 0;
			int buffIndex = 0;
			// Uses the same show filter and order as SetTeamBuff, so a button index maps back to
			// its buff; in the example, index 1 yields C.
			for (int i = 0; i < teamBuffList.Count; i++)
			{
				Dictionary<string, LitJson.JsonData> buffConfig = GameDataConfig.getConfigData("data_team_buff", (int)teamBuffList[i]);
				if ((int)buffConfig["show"] != 0)
				{
					if (buffIndex == index)
					{
						buffId = (int)teamBuffList[i];
						break;
					}
					buffIndex++;
				}
			}

			// 0 means no shown buff sits at this index, so nothing opens.
			if (buffId == 0)
			{
				return;
			}

			//打开显示界面
			int value = 0;
			Dictionary<string, LitJson.JsonData> buffConfig2 = GameDataConfig.getConfigData("data_team_buff", buffId);
			int maxValueIndex = buffConfig2["buff"].Count;
			// Takes element [1] of the last entry in the buff array.
			value = (int)buffConfig2["buff"][maxValueIndex - 1][1];

			List<int> teamBuffInfo = new List<int>();
			teamBuffInfo.Add(buffId);
			teamBuffInfo.Add(value);
			teamBuffInfo.Add(1);
			// The popup receives the list [buffId, value, 1].
			UIMgr.PopupUI("UITeamBuffInfo", teamBuffInfo);
		}
			
		void SetPrice()
		{
			if (clerkData.type == DlgShowType.SHOP)
			{
				nodePrice.SetActive(true);

				Text txtValue = FindComp<Text>(nodePrice, "txtValue");
				// The price row is looked up in data_hero_market by the clerk id.
				Dictionary<string, LitJson.JsonData> clerkShopCost = DlgBase.GetConfigData("data_hero_market", clerkData.clerkId);
				txtValue.text = ((int)clerkShopCost["cost"]).ToString();
			}
			else
			{
				nodePrice.SetActive(false);
			}
		}

		void OnBtnBuy()
		{
			if (clerkData.type == DlgShowType.SHOP)
			{
				double dtime = TimeMgr.GetIntance().NowMilliseconds();
				// Only a successful purchase sends HERO_BUY_CLERK and closes; on failure the
				// dialog stays open.
				if (ControlBase<HeroMarketCtrl>.GetIntance().BuyHero(baseId, dtime))
				{
					EventCenter.Send(EventType.HERO_BUY_CLERK);
					OnBtnClose();
				}
			}
			else
			{
				OnBtnClose();
			}
		}
	}
}
