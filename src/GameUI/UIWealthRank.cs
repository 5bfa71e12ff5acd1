/*
 * Shows a nine-slot wealth ranking board built from the data_stress_spec table, with the player's
 * own slot marked and each other slot shown as ranked above or below the player. SetRankInfo
 * rebuilds the id list and reads the player's rank, then redraws every slot through RefreshRank;
 * it runs in Start and again on each WEALTH_UPDATE event. SetRankBtn runs once in Start, after
 * SetRankInfo, and binds each slot's button to the id then held in rankList. Every click opens
 * UIWealthRankTip with a table id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameBase;
using Control;
using GameMgr;
using LitJson;
using DG.Tweening;
namespace GameUI
{
    public class UIWealthRank : DlgBase
    {
        public GameObject nodeRank;
        /// <summary>
        /// Shared overlay for the player's own slot; RefreshRank moves it onto the cell whose rank
        /// matches.
        /// </summary>
        GameObject nodeMy;
        /// <summary>
        /// A single marker moved onto any cell whose fight status is non-zero; when several cells
        /// qualify, it ends on the last one refreshed.
        /// </summary>
        GameObject nodeFight;
        /// <summary>
        /// Table id of the slot whose rank equals the player's; RefreshRank sets it and
        /// OnBtnFightMy reads it.
        /// </summary>
        int myFightId;
        private int selfRank = 999;
        List<int> rankList;
        protected override void Awake()
        {
            // OnDestroy removes this listener so a destroyed dialog gets no calls.
            EventCenter.On(EventType.WEALTH_UPDATE, SetRankInfo);
            base.Awake();
            nodeFight = FindObj(nodeRank, "btnFight");
            nodeMy = FindObj(nodeRank, "nodeMy");
        }

        protected override void OnDestroy()
        {
            EventCenter.Off(EventType.WEALTH_UPDATE, SetRankInfo);
            base.OnDestroy();
        }

        protected override void Start()
        {
            base.Start();
            SetRankInfo();
            SetRankBtn();
        }

        protected override void StartEnd()
        {
            base.StartEnd();
        }

        void RefreshRank(GameObject cell, int index)
        {
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtRank = FindComp<Text>(cell, "txtRank");
            Image imgLock = FindComp<Image>(cell, "imgLock");
            
            // index is 1-based, so cell 1 reads rankList[0]; the table needs at least nine rows or
            // this indexing throws.
            int id = rankList[index - 1];
            Dictionary<string, JsonData> dataConfig = GetConfigData("data_stress_spec",id);
            txtRank.text = (int)dataConfig["rank"]+"";
            txtName.color = GameBase.Constant.ColorBlack;
            txtName.text = (string)dataConfig["name"];
            // Cells are redrawn on every update, so gray, lock and visibility are reset here
            // before the branches below change them.
            Common.GrayObj(cell,false);
            imgLock.gameObject.SetActive(true);
            cell.gameObject.SetActive(true);
            int rank = (int)dataConfig["rank"];
            if (rank == selfRank)
            {
                //我的客栈
                imgLock.gameObject.SetActive(false);
                cell.gameObject.SetActive(false);
                // The real cell is hidden and the overlay is drawn at its position, 20 units
                // lower.
                nodeMy.transform.localPosition = cell.transform.localPosition + new Vector3(0, -20, 0);
                nodeMy.gameObject.SetActive(true);
                Image imgMediumAge = FindComp<Image>(nodeMy);
                Text txtMyRank = FindComp<Text>(nodeMy, "txtRank");
                Text txtMyName = FindComp<Text>(nodeMy, "txtName");
                Image imgStar = FindComp<Image>(nodeMy, "imgStar");
                int gameLv = PlayerCtrl.GetIntance().GetGameLv();
                Dictionary<string, JsonData> dataGameMap = GameMgr.GameDataConfig.getConfigData("data_map_lv", gameLv);
                imgMediumAge.sprite = GetUISpr("UIMain-"+(string)dataGameMap["lv_icon2"]);
                imgMediumAge.SetNativeSize();
                txtMyRank.text = (int)dataConfig["rank"]+"";
                txtMyName.color = GameBase.Constant.ColorGreen2;
                txtMyName.text = PlayerCtrl.GetIntance().GetPlayerName();
                if (selfRank <= 3)
                {
                    imgStar.sprite = GetUISpr("UIWealthRank-FengYunBang_9");
                }
                else
                {
                    imgStar.sprite = GetUISpr("UIWealthRank-FengYunBang_8");
                }
                myFightId = id;
            }
            else if (rank > selfRank)
            {
                // Reached when the slot's rank number is larger than the player's, e.g. rank 7
                // against selfRank 5: no lock and a grayed cell.
                imgLock.gameObject.SetActive(false);
                Common.GrayObj(cell,true);
            }
            else
            {
                // Smaller rank number than the player's, e.g. rank 2 against 5: the lock stays
                // shown.
                imgLock.gameObject.SetActive(true);
            }
            // Any non-zero status moves the fight marker onto this cell and hides its lock,
            // overriding the branch above.
            int sta = ContestCtrl.GetIntance().FightSta(id);
            if (sta != 0)
            {
                if (sta == 2)
                {
                    nodeFight.transform.localPosition = cell.transform.localPosition;
                }
                else
                {
                    nodeFight.transform.localPosition = cell.transform.localPosition;
                }
                imgLock.gameObject.SetActive(false);
            }
        }

        void SetRankInfo()
        {
            // Keys are collected in the dictionary's enumeration order and then reversed, so the
            // last key enumerated fills slot 1.
            rankList = new List<int>();
            foreach(KeyValuePair<int,Dictionary<string,JsonData>> data in GetConfig("data_stress_spec"))
            {
                rankList.Add(data.Key);
            }
            rankList.Reverse();
            // Read before the loop because RefreshRank compares each row's rank with it.
            selfRank = ContestCtrl.GetIntance().GetWealthRank();
            // Hidden first so it reappears only if some row matches the player's rank.
            nodeMy.gameObject.SetActive(false);
            for (int i = 1; i <= 9; i++)
            {
                GameObject nodeX = FindObj(nodeRank, "nodeRank" + i);
                RefreshRank(nodeX, i);
            }
        }

        void SetRankBtn()
        {
            for (int i = 1; i <= 9; i++)
            {
                GameObject nodeX = FindObj(nodeRank, "nodeRank" + i);
                Button btnX = FindComp<Button>(nodeX);
                // Declared inside the loop so each closure keeps its own id. Ids are fixed here,
                // and later refreshes do not rebind them.
                int id = rankList[i - 1];
                btnX.onClick.AddListener(
                    ()=>{
                        OnBtnFight(id);
                    }
                );
            }
            Button btnMy = FindComp<Button>(nodeMy);
            btnMy.onClick.AddListener(OnBtnFightMy);
        }

        void OnBtnFightMy()
        {
            UIMgr.PopupUI("UIWealthRankTip", myFightId);
        }

        void OnBtnFight(int fightId)
        {
            UIMgr.PopupUI("UIWealthRankTip", fightId);
        }
    }
}
