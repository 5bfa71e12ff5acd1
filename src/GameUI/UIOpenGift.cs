/*
 * Offers three gift boxes and grants one reward when any box is clicked. The click draws an entry
 * from the reward_list of data_random_task_reward entry 1 through Common.RandomId, adds it to the
 * bag and calls UseRandomTaskFlower(100). It then opens every box: the clicked box shows the
 * granted reward, and the other two show their own separate draws, which are not granted. Finally
 * UIWishReward pops up and the close button appears.
 */
using GameMgr;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Control;
using GameBase;

namespace GameUI
{
	public class UIOpenGift : DlgBase
	{
		public GameObject giftList;
		int selectIndex;
		public Button btnClose;
		protected override void Start()
		{
			base.Start();
			giftList.SetActive(true);
			this.btnClose.gameObject.SetActive(false);
			for (int i = 1; i <= 3; i++)
			{
				
				GameObject cell=FindObj(giftList,"Cell"+i);
				Button btnBox = FindComp<Button>(cell,"imgBg");
				// Each listener captures its own copy of the index. Capturing i directly would
				// give every box the value 4 once the loop ends.
				int index=i;
				btnBox.onClick.AddListener(()=>{OnBtnBox(index);});
				GameObject imgSelect=FindObj(cell,"imgSelect");
				GameObject rewardList = FindObj(cell, "RewardList");
				imgSelect.SetActive(false);
				rewardList.SetActive(false);
			}

		}

		public override void OnBtnSide()
		{

		}

		void OnBtnBox(int index)
		{
			GameMgr.AudioMgr.GetIntance().playSound(GameMgr.AudioSoundType.LINGQU);
			JsonData itemList=GetConfigData("data_random_task_reward",1)["reward_list"];
			List<int[]> tempItemList = new List<int[]>();
			for(int i=0;i<itemList.Count;i++)
			{
				// Each config entry is copied as a pair. Only element [0] is used later, as the
				// reward id, with an amount of 1.
				tempItemList.Add(new int[2]{(int)itemList[i][0],(int)itemList[i][1]});
			}
			List<itemReward> reList = new List<itemReward>();
			int id = Common.RandomId(tempItemList);
			selectIndex=id;
			itemReward reward = BagCtrl.GetIntance().GetRewardData(tempItemList[id][0],1);
			reList.Add(reward);
			BagCtrl.GetIntance().AddRewardList(reList);
			TaskCtrl.GetIntance().UseRandomTaskFlower(100);

			for (int i = 1; i <= 3; i++)
			{
				GameObject cell=FindObj(giftList,"Cell"+i);
				Button btnBox = FindComp<Button>(cell,"imgBg");
				// Hiding every box's button prevents a second pick.
				btnBox.gameObject.SetActive(false);
				GameObject imgSelect=FindObj(cell,"imgSelect");
				GameObject rewardList = FindObj(cell, "RewardList");
				imgSelect.SetActive(i==index);
				rewardList.SetActive(true);
				if(i==index)
				{
					rewardList.GetComponent<GameUI.Comp.RewardList>().InitListView2(reList);
				}else
				{
					// The unpicked boxes show independent draws, which may repeat the granted item
					// and are never added to the bag.
					int id1 = Common.RandomId(tempItemList);
					itemReward reward1 = BagCtrl.GetIntance().GetRewardData(tempItemList[id1][0],1);
					List<itemReward> reList1 = new List<itemReward>();
					reList1.Add(reward1);
					rewardList.GetComponent<GameUI.Comp.RewardList>().InitListView2(reList1);
				}
				
			}

			WishRewardData data=new WishRewardData();
			data.tipContent="恭喜获得以下奖励：";
			data.title="奖励";
			data.rewardList=reList;

			UIMgr.PopupUI("UIWishReward",data);

			this.btnClose.gameObject.SetActive(true);

		}
	}
}
