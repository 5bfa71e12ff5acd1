/*
 * Runs a staged contest dialog between the player and a configured opponent, keyed by the copy id
 * passed in as the dialog's init data. Start picks either the intro talk or the opponent card, and
 * each later stage is reached through a button click or a DOTween completion callback: Start2 to
 * Start5 lay out the arena, Fight1 to Fight3 present a round, and ShowScore1, ShowScore2,
 * SayResult and FightEnd score it. Hit points, the shuffled round order and the current scores are
 * fields shared across these callbacks, so the stages have to run in this chain. When either side
 * reaches zero, ShowResult shows either the rewards or a list of lost categories, and close or
 * Jump report the outcome to ContestCtrl.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameMgr;
using Control;
using GameNetCenter.LocalDataType;
using LitJson;
using GameBase;
using CircularScrollView;

namespace GameUI
{
    public class UIStressCopy : DlgBase
    {
		/// <summary>
		/// Category of the current round, 1 to 5, taken from DisorderArr; Fight1, Fight2,
		/// ShowScore1, ShowScore2 and GetTimesType all switch on it.
		/// </summary>
		private int times;
		/// <summary>
		/// Round order of the five categories; DisorderIndex shuffles it once in Awake, so each
		/// category comes up at most once per match.
		/// </summary>
		private int[] DisorderArr = {1,2,3,4,5};
		/// <summary>
		/// Number of rounds started so far, used both as the next index into DisorderArr and as the
		/// 1-based round label.
		/// </summary>
		private int timesIndex;
		private int copyId;

		/// <summary>
		/// Pool of customer ids that GetNextCustomerId draws from without replacement and refills
		/// once it is empty.
		/// </summary>
		private List<int> customerList = new List<int>();

		/// <summary>
		/// Player score for the current round; score2 is the opponent's.
		/// </summary>
		private int score1;
		private int score2;

		public UICircularScrollView listRewardView;
		
		

		public GameObject nodeStart;
		public GameObject nodeGame;
		public GameObject nodeBegan;
		public GameObject imgStart;
		public GameObject imgTable;

		public Button btnNext;

		public GameObject nodeHp1;
		public GameObject nodeHp2;
		public GameObject nodeScore1;
		public GameObject nodeScore2;
        public Text txTimes;
        public Text txtType;
		public GameObject fightContent;
		public GameObject nodeResult;


		private string name1;
		private string name2;

		/// <summary>
		/// Hit points per side; each lost round takes one, ShowHp draws them as up to three pips,
		/// and the match ends when either side reaches zero.
		/// </summary>
		private int hp1 = 3;
		private int hp2 = 3;

		/// <summary>
		/// Decides what btnNext does next: 1 starts a new round through Fight1, and 2 reveals the
		/// verdict through Fight3.
		/// </summary>
		private int fightIndex;

		/// <summary>
		/// Wires the buttons, hides every stage except the start node, and shuffles the round order
		/// once before any round can be played.
		/// </summary>
		protected override void Awake()
        {
			btnNext.onClick.AddListener(OnBtnNext);
			// The result's button claims the reward (or takes the loss) through close().
			FindComp<Button>(nodeResult, "btnClose").onClick.AddListener(close);

			fightContent.SetActive(false);
			nodeGame.SetActive(false);
			nodeResult.SetActive(false);
			nodeStart.SetActive(true);
			btnNext.gameObject.SetActive(false);

			listRewardView.Init(RefreshRewardView, ClickRewardItem);
			DisorderIndex();
		}

		public override void OnBtnSide()
		{
		}

		protected override void Start()
        {
            failDataList = new List<FailData>();
			txTimes.text = "";
            txtType.text = "";

			// initData carries the copy id that serves as the key into data_stress_spec for every
			// lookup below.
			copyId=(int)initData;
			// State 0 shows the intro talk with start and skip buttons first; any other state goes
			// straight to the opponent card.
			if (ContestCtrl.GetIntance().GetFightSta(copyId) == 0)
			{
				Start1();
			}
			else
            {
				Start2();
            }
		}

		/// <summary>
		/// Fills the intro tip with the first line of the talk list that talk_start references;
		/// btnStart moves on to Start2, and btnJump skips the contest as a loss.
		/// </summary>
		private void Start1()
        {
			var data = GetConfigData("data_stress_spec", copyId);
			
			var btnStart = FindComp<Button>(nodeStart, "nodeTip", "btnStart");
			var btnJump = FindComp<Button>(nodeStart, "nodeTip", "btnJump");
			btnStart.onClick.AddListener(Start2);
			btnJump.onClick.AddListener(Jump);

			var txtChat = FindComp<Text>(nodeStart, "nodeTip", "txtChat");
			List<int[]> talkIds = UIEndTalk.GetTalkList((int) data["talk_start"]);
			int talkId = talkIds[0][0];
			var chatData = GameDataConfig.getConfigData("data_talk", talkId);
			int type = (int) chatData["talk_type"];
			string talk = (string) chatData["talk"];
			txtChat.text = Common.convHtml(talk);
		}

		/// <summary>
		/// Shows the opponent's name and line from data_stress_spec; its start button begins the
		/// arena animation in Start3.
		/// </summary>
		private void Start2()
        {
			nodeStart.SetActive(false);
			nodeGame.SetActive(true);

			//隐藏后续
			var nodeOther = FindObj(nodeGame, "nodeOther");
			var nodeBegin = FindObj(nodeGame, "nodeBegin");
			var nodeContent = FindObj(nodeGame, "nodeContent");
			nodeOther.SetActive(true);
			nodeBegin.SetActive(false);
			nodeContent.SetActive(false);
			//展示对手信息
			var data = GetConfigData("data_stress_spec", copyId);
			var txtChat = FindComp<Text>(nodeOther, "txtChat");
			var txtName = FindComp<Text>(nodeOther, "txtName");
			var btnStart = FindComp<Button>(nodeOther, "btnStart");
			txtChat.text = (string) data["talk"];
			txtName.text = (string) data["name"];
			btnStart.onClick.AddListener(Start3);
			
		}

		private void Start3()
        {
			var nodeOther = FindObj(nodeGame, "nodeOther");
			var nodeBegin = FindObj(nodeGame, "nodeBegin");
			var nodeContent = FindObj(nodeGame, "nodeContent");
			nodeOther.SetActive(false);
			nodeBegin.SetActive(true);
			nodeContent.SetActive(false);
			//播放动画
			var nodeStart = FindObj(nodeBegin, "imgStart");
			var imgFight = FindObj(nodeStart, "imgFight");
			// Timeline: the banner drops to y 80 over 0 to 1s, both hp panels slide in together
			// over 1 to 1.5s because hp2 is inserted at 1, imgFight drops over 1.5 to 2s, and
			// after a 0.5s pause Start4 runs at 2.5s.
			Sequence sequence = DOTween.Sequence();
			sequence.SetAutoKill(true);
			
			nodeStart.SetActive(true);
			nodeStart.transform.localPosition=new Vector3(0,800,0);
			nodeHp1.transform.localPosition=new Vector3(-800,85);
			nodeHp2.transform.localPosition=new Vector3(800,85);
			imgFight.transform.localPosition=new Vector3(0,800);

			sequence.Append(nodeStart.transform.DOLocalMoveY(80, 1));
			sequence.Append(nodeHp1.transform.DOLocalMoveX(-150, .5f));
			sequence.Insert(1,nodeHp2.transform.DOLocalMoveX(150, .5f));
			sequence.Append(imgFight.transform.DOLocalMoveY(0, .5f));
			sequence.AppendInterval(.5f);
			sequence.OnComplete(()=>{
				Start4();
			});

			// Hit points are reset here, so both sides start the first round at 3.
			hp1 = 3;
			hp2 = 3;
			ShowHp();
			var txtName1 = FindComp<Text>(nodeHp1, "txtName");
			name1 = PlayerCtrl.GetIntance().GetPlayerName();
			txtName1.text = name1;
			
			var data = GetConfigData("data_stress_spec", copyId);
			var txtName2 = FindComp<Text>(nodeHp2, "txtName");
			name2 = (string) data["name"];
			txtName2.text = name2;
		}

		/// <summary>
		/// Moves the hp panels and the banner to the top and slides the table in; Start5 waits only
		/// for the table's 1.5s tween, the longest of the four.
		/// </summary>
		private void Start4()
        {
			nodeHp1.transform.DOLocalMove(new Vector3(-180, 440, 0), 1);
			nodeHp2.transform.DOLocalMove(new Vector3(180, 440, 0), 1);
			imgStart.gameObject.transform.DOLocalMoveY(420, 1);
			imgTable.transform.DOLocalMoveX(0, 1.5f).OnComplete(()=>{
				Start5();
			});
		}

		private void Start5()
        {
			// Old scores are cleared before the score panels slide in from off screen, and the
			// first round starts only when the right panel's 1s tween completes.
			ClearNodeScore();
			fightContent.SetActive(true);
			txTimes.gameObject.SetActive(false);
			nodeScore1.transform.localPosition = new Vector3(-800,0,0);
			nodeScore2.transform.localPosition = new Vector3(800,0,0);
			nodeScore1.transform.DOLocalMoveX(-160,1);
			nodeScore2.transform.DOLocalMoveX(160,1).OnComplete(()=>{
				fightIndex = 1;
				Fight1();
			});
		}

		private void ClearNodeScore()
        {
			var txtScore1 = FindComp<Text>(nodeScore1, "txtScore");
			var txtScore2 = FindComp<Text>(nodeScore2, "txtScore");
			txtScore1.text = "";
			txtScore2.text = "";
        }

		/// <summary>
		/// btnNext is reused for two steps of each round, chosen by fightIndex; any other value
		/// does nothing.
		/// </summary>
		private void OnBtnNext()
        {
			switch (fightIndex)
			{
				case 1:
					Fight1();
					break;
				case 2:
					Fight3();
					break;
			}
        }

		/// <summary>
		/// Starts a round: picks the next category from the shuffled order, labels it, and slides
		/// that category's customer in, after which Fight2 types the customer's line.
		/// </summary>
		private void Fight1()
        {
            btnNext.gameObject.SetActive(false);
			ClearNodeScore();
            txTimes.gameObject.SetActive(true);
            // Example: with DisorderArr {3,1,5,2,4}, the first call sets times to 3 and timesIndex
            // to 1, so the label reads round 1 and the category is 3. At most five rounds can run,
            // because after four rounds without a loser each side has lost two and the fifth ends
            // the match, so the index stays inside the array.
            times = DisorderArr[timesIndex];
            timesIndex++;
            txTimes.transform.localPosition=new Vector3(0,800,0);
			txTimes.text = "第" + timesIndex + "轮";
            string name="招牌菜";
            int roleId=0;
            // Each category maps to a fixed customer id in data_customer, whose sprite plays the
            // judge; an unexpected value leaves roleId at 0.
            switch (times)
            {
                case 1:
                    name = "招牌菜比拼";
                    roleId = 111;
                    break;
                case 2:
                    name = "采买之争";
                    roleId = 121;
                    break;
                case 3:
                    name = "服务水准";
                    roleId = 131;
                    break;
                case 4:
                    name = "厨艺对决";
                    roleId = 141;
                    break;
                case 5:
                    name = "效率为王";
                    roleId = 161;
                    break;
                default:
                    name = "";
                    break;
            }
            txtType.text = name;
            txTimes.transform.DOLocalMoveY(300, 1.0f);
			var nodeRole = FindObj(fightContent, "nodeRole");
			var imgSay = FindObj(nodeRole, "imgSay");
            var imgRole = FindComp<Image>(nodeRole, "imgRole");
            nodeRole.transform.localPosition = new Vector3(800, -380, 0);
            nodeRole.SetActive(true);
            imgSay.gameObject.SetActive(false);
            var customerData = GetConfigData("data_customer", roleId);
            imgRole.sprite = Common.GetCustomerRoleSpr((string) customerData["res_name"]);
            imgRole.SetNativeSize();
            nodeRole.transform.DOLocalMoveX(0, 1f).OnComplete(()=>{
                Fight2();
            
            });
        }
		/// <summary>
		/// Permutes DisorderArr in place by swapping each position with a random position anywhere
		/// in the array, so the result still holds the values 1 to 5 once each.
		/// </summary>
		private void DisorderIndex()
        {
			for (int i = 0; i < DisorderArr.Length; i++)
            {
				int index = UnityEngine.Random.Range(0, DisorderArr.Length);
				var value = DisorderArr[i];
                DisorderArr[i] = DisorderArr[index];
				DisorderArr[index] = value;
            }
        }

		/// <summary>
		/// Returns a random id from the pool and removes it, so all five ids are handed out once
		/// before the pool refills and they can repeat.
		/// </summary>
		public int GetNextCustomerId()
        {
			if (customerList.Count==0)
			{
				customerList.Add(111);
				customerList.Add(121);
				customerList.Add(131);
				customerList.Add(141);
				customerList.Add(161);
			}
			int index=UnityEngine.Random.Range(0,customerList.Count);
			int id = customerList[index];
            customerList.RemoveAt(index);
            return id;

        }

        /// <summary>
        /// Records what the player lost in the current category for the defeat screen: a name plus
        /// an icon key that ShowResult loads.
        /// </summary>
        private void GetTimesType()
        {
			FailData failData = new FailData();
			int type = 0;
			switch (times)
			{
				case 1:
					failData.name = "招牌菜设置";
					break;
				case 2:
					failData.name = "提升口才";
					type = 9;
					break;
				case 3:
					failData.name = "提升魅力";
					type = 11;
					break;
				case 4:
					failData.name = "提升厨艺";
					type = 10;
					break;
				case 5:
					failData.name = "提升效率";
					type = 8;
					break;
				default:
					failData.name = "";
					break;
			}
			// Category 1 leaves type at 0 and shows a random dish from the player's menu; the
			// other categories use type as a key into data_dic for a clerk icon.
			if (type==0)
            {
				var idList = MenuCtrl.GetIntance().GetIdList();
				var foodId = idList[UnityEngine.Random.Range(0, idList.Count)];
				var foodData = GameDataConfig.getConfigData("data_menu", foodId);
				failData.icon = "ItemIcon-"+(string) foodData["icon"];
			}
			else
            {
				var foodData = GameDataConfig.getConfigData("data_dic",type);
				failData.icon = "UIPublic-Clerk-" + (string) foodData["icon"];
            }
			failDataList.Add(failData);
        }

        /// <summary>
        /// Types the customer's line for the category over 2s, then shows btnNext with fightIndex 2
        /// so that the next click reveals the verdict.
        /// </summary>
        private void Fight2()
        {
			var nodeRole = FindObj(fightContent, "nodeRole");
			var imgSay = FindObj(nodeRole, "imgSay");
			imgSay.gameObject.SetActive(true);
			var txtSay = FindComp<Text>(imgSay, "txtSay");
			txtSay.text = "";
            string content = "比赛开始";
			switch (times)
			{
				case 1:
					content = "要看出一家客栈的水平，肯定得先看看它的招牌菜如何！";
					break;
				case 2:
					content = "采买要是不行，客栈的食材肯定好不到哪去！";
					break;
				case 3:
					content = "我就喜欢看漂亮的大哥哥大姐姐们！";
					break;
				case 4:
					content = "厨师的厨艺，才是一家客栈的根本！";
					break;
				case 5:
					content = "无论是战场还是饭桌，效率，才是王道！";
					break;
				default:
					content = "要看出一家客栈的水平，肯定得先看看它的招牌菜如何！";
					break;
			}
			txtSay.DOText(content, 2, true).OnComplete(()=>{
                btnNext.gameObject.SetActive(true);
                fightIndex = 2;
			});
        }

		private void Fight3()
        {
			// btnNext is hidden while the verdict line types, so it cannot be clicked twice, and
			// then the scoring chain starts.
			btnNext.gameObject.SetActive(false);
			var nodeRole = FindObj(fightContent, "nodeRole");
			var imgSay = FindObj(nodeRole, "imgSay");
			imgSay.gameObject.SetActive(true);
			var txtSay = FindComp<Text>(imgSay, "txtSay");
			txtSay.text = "";
            string content = "所以我的选择是---";
			txtSay.DOText(content, 1, true).OnComplete(()=>{
				Fight4();
			});
        }

		private void Fight4()
        {
			ShowScore1();
		}

		private void ShowScore1()
        {
			Text txtScore1 = FindComp<Text>(nodeScore1, "txtScore");
			txtScore1.text = "0";
			var data = GetConfigData("data_stress_spec", copyId);
            // The random fallback (50 to 99, because the integer upper bound is exclusive) is
            // replaced for each category 1 to 5 by the player's matching stat from the menu or
            // clerk controllers.
            score1 = UnityEngine.Random.Range(50, 100);
            if (times == 1)
            {
                score1 = MenuCtrl.GetIntance().GetMainFoodPrice();
            }
            else if (times == 2)
            {
                score1 = ClerkCtrl.GetIntance().GetPurchaseScore();
            }
            else if (times == 3)
            {
                score1 = ClerkCtrl.GetIntance().GetWaiterScore();
            }
            else if (times == 4)
            {
                score1 = ClerkCtrl.GetIntance().GetCookerScore();
            }
            else if (times == 5)
            {
                score1 = ClerkCtrl.GetIntance().GetClerkAllSpeed();
            }
			// Counts the displayed score up from 0 to score1 over 1.5s and floors the tweened
			// float so only whole numbers appear; the opponent's count starts only after this one
			// finishes.
			Sequence sequence1 = DOTween.Sequence();
			sequence1.SetAutoKill(false);
			sequence1.Append(DOTween.To((v) =>
			{
				double value = Math.Floor(v);
				txtScore1.text = value.ToString();
			}, 0, score1, 1.5f));
			sequence1.OnComplete(()=>{
				ShowScore2();
			});
		}
		
		private void ShowScore2()
        {
			Text txtScore2 = FindComp<Text>(nodeScore2, "txtScore");
			txtScore2.text = "0";
			var data = GetConfigData("data_stress_spec", copyId);
			// The opponent score comes from the copy's fight_N pair, with the minimum included and
			// the maximum excluded; for example, a fight_2 of [60, 80] gives 60 to 79 in category
			// 2.
			int score = UnityEngine.Random.Range((int)data["fight_" + times][0], (int)data["fight_" + times][1]);
			this.score2 = score;
			Sequence sequence2 = DOTween.Sequence();
			sequence2.SetAutoKill(false);
			sequence2.Append(DOTween.To((v) =>
			{
				double value = Math.Floor(v);
				txtScore2.text = value.ToString();
			}, 0, score, 1.5f));
			sequence2.OnComplete(()=>{
				SayResult();
			});
		}

		/// <summary>
		/// Ties go to the player: score1 &gt;= score2 names the player, and on a tie both win
		/// markers are shown.
		/// </summary>
		private void SayResult()
        {
			var content = "";
			if (score1 >= score2)
			{
				content += name1;
			}
			else
            {
				content += name2;
				
			}
			
			var nodeRole = FindObj(fightContent, "nodeRole");
			var imgSay = FindObj(nodeRole, "imgSay");
			imgSay.gameObject.SetActive(true);
			var txtSay = FindComp<Text>(imgSay, "txtSay");
			txtSay.text = "";
			txtSay.DOText(content, 1, true).OnComplete(()=>{
				FightEnd();
			});
			
			var imgWin1 = FindObj(nodeScore1, "imgWin");
			var imgWin2 = FindObj(nodeScore2, "imgWin");
			imgWin1.SetActive(score1>= score2);
			imgWin2.SetActive(score2>= score1);
			
		}

		/// <summary>
		/// The loser drops one hit point, and only the player's losses are recorded for the defeat
		/// screen. The tie rule matches SayResult, so the named winner and the hit point taken
		/// always agree.
		/// </summary>
		private void FightEnd()
        {
			if (score1 >= score2)
			{
				hp2--;
				
			}
			else
            {
				hp1--;
				GetTimesType();
			}

			// Either side at zero ends the match; otherwise btnNext is offered again with
			// fightIndex 1 for the next round.
			if (hp1<=0||hp2<=0)
            {
				ShowResult();
            }
			else
			{
                btnNext.gameObject.SetActive(true);
                fightIndex = 1;
			}
			ShowHp();
		}

		/// <summary>
		/// Pip i (p1 to p3) stays visible while the side's hp is at least i; for example, hp 2
		/// shows p1 and p2 and hides p3.
		/// </summary>
		private void ShowHp()
		{
			var node1 = FindObj(nodeHp1, "hp");
			for (int i = 1; i <= 3; i++)
			{
				var p = node1.transform.Find("p" + i);
				p.gameObject.SetActive(hp1>=i);
			}
			var node2 = FindObj(nodeHp2, "hp");
			for (int i = 1; i <= 3; i++)
			{
				var p = node2.transform.Find("p" + i);
				p.gameObject.SetActive(hp2>=i);
			}
		}

		/// <summary>
		/// The player won if hp1 is still above zero. The panel scales up from zero over 0.3s, and
		/// the fight area is hidden only when that finishes.
		/// </summary>
		private void ShowResult()
        {
            btnNext.gameObject.SetActive(false);
			nodeResult.transform.localScale=Vector3.zero;
			nodeResult.SetActive(true);
			var imgSucess = FindObj(nodeResult, "imgSucess");
			var imgFail = FindObj(nodeResult, "imgFail");
			if (hp1>0)
            {
				imgSucess.SetActive(true);
				imgFail.SetActive(false);
				AudioMgr.GetIntance().playSound(AudioSoundType.SUCESS);
				InitReward();
			}
			else
            {
				imgSucess.SetActive(false);
				imgFail.SetActive(true);
				var nodeSay = FindObj(imgFail, "txtResult");
				var objFailData = FindObj(imgFail, "failData");
				// Clones the hidden failData template once per lost round under txtResult, so a 1
				// to 3 defeat lists three categories.
				for (int i = 0; i < failDataList.Count; i++)
				{
					var data = failDataList[i];
					var cell=UnityEngine.Object.Instantiate(objFailData);
					cell.transform.SetParent(nodeSay.transform);
					cell.transform.localScale=Vector3.one;
					cell.SetActive(true);
					var icon = FindComp<Image>(cell, "icon");
					var txtName = FindComp<Text>(cell, "txtName");
					icon.sprite= TextrueManager.GetUISpr(data.icon);
					txtName.text = data.name;
				}

			}
			nodeResult.transform.DOScale(new Vector3(1, 1, 1), .3f).OnComplete(() => {
				fightContent.SetActive(false);
            }).SetEase(Ease.OutExpo);


        }

		/// <summary>
		/// Converts the copy's reward_list into item rewards, shows them in the list, and hands the
		/// same list to ContestCtrl.
		/// </summary>
		private void InitReward()
        {
			LitJson.JsonData reward = GetConfigData("data_stress_spec", copyId)["reward_list"];
			itemList = BagCtrl.GetIntance().GetRewardData(reward);
			listRewardView.ShowList(itemList.Count);

			ContestCtrl.GetIntance().SetRewardList(itemList);

		}
		
		
		  /// <summary>
		  /// The scroll view passes 1-based indexes, hence index - 1; the shown count is the item
		  /// count times rewardCount.
		  /// </summary>
		  private void RefreshRewardView(GameObject cell, int index)
		 {
			 var imgIcon = FindComp<Image>(cell, "imgIcon");
			 var txtCount = FindComp<Text>(cell, "txtCount");
			 var txtName = FindComp<Text>(cell, "txtName");
			 var id = itemList[index - 1].id;
			 var type = itemList[index - 1].type;
			 var count = itemList[index - 1].count * itemList[index - 1].rewardCount;
			 var rewardId = itemList[index - 1].rewardId;
			 
			 BagCtrl.GetIntance().RefreshRewardList(txtName,txtCount,imgIcon,id,type,count,rewardId);
		 }
		 
		 /// <summary>
		 /// Uses the same 1-based lookup and count as RefreshRewardView and forwards them to
		 /// BagCtrl's click handler.
		 /// </summary>
		 private void ClickRewardItem(GameObject cell, int index)
		 {
			 var id = itemList[index - 1].id;
			 var type = itemList[index - 1].type;
			 var count = itemList[index - 1].count * itemList[index - 1].rewardCount;
			 var rewardId = itemList[index - 1].rewardId;
			 BagCtrl.GetIntance().OnClickReward(id, type, count, rewardId);
		 }
		 /// <summary>
		 /// One lost category on the defeat screen: a sprite key for TextrueManager and a display
		 /// name.
		 /// </summary>
		 private class FailData
		 {
			 public string icon;
			public string name;
		 }
		 
        /// <summary>
        /// Created fresh in Start, so each new dialog begins with an empty list.
        /// </summary>
        private List<FailData> failDataList;
		
        private List<itemReward> itemList;

		//点击领取奖励
		public void close()
		{
			OnBtnClose();
			ContestCtrl.GetIntance().EndFight(hp1>0);
		}

		/// <summary>
		/// Skipping from the intro closes the dialog and reports the contest as lost.
		/// </summary>
		private void Jump()
        {
			OnBtnClose();
			ContestCtrl.GetIntance().EndFight(false);
        }
    }
}
