/*
 * Shows inn information in three circular lists: buffs, team buffs and clerks. Clerk ids come from
 * MapOptManager in Start. Buttons switch the buff and team-buff lists between the game's data
 * (ClerkCtrl) and the scene's data (MapOptManager), and clicking a clerk fills the buff list with
 * that clerk's buffs. Every cell callback receives a 1-based index and reads a row of config by id
 * for the displayed name.
 */
using UnityEngine;
using GameUI;
using UnityEngine.UI;
using System.Collections.Generic;



using DG.Tweening;
using Control;

using GameNetCenter;
using GameBase;

namespace GameUI
{
    /**
     * 客栈信息
     */
    public class UIGameInfo : DlgBase
    {

        /// <summary>
        /// Both lists share one view each. Whichever button was pressed last decides whose ids they
        /// hold.
        /// </summary>
        private List<int> teamBuffList;
        private List<int> buffList;

        private List<int> clerkList;

        public UnityEngine.UI.Button btnTeam;
        public UnityEngine.UI.Button btnBuff;

        public UnityEngine.UI.Button btnSceneTeam;
        public UnityEngine.UI.Button btnSceneBuff;

        public CircularScrollView.UICircularScrollView buffListView;
        public CircularScrollView.UICircularScrollView teamBuffListView;
        public CircularScrollView.UICircularScrollView clerkListView;
        protected override void Awake()
        {
            base.Awake();

            // Both lists start empty, so the views can refresh before any button has been pressed.
            teamBuffList = new List<int>();
            buffList = new List<int>();

            buffListView.Init(OnRefreshBuffCell);
            teamBuffListView.Init(OnRefreshTeamBuffCell);
            clerkListView.Init(OnRefreshClerk, OnClickClerk);

            btnTeam.onClick.AddListener(this.ShowTeamBuff);
            btnBuff.onClick.AddListener(this.ShowGameBuff);

            btnSceneTeam.onClick.AddListener(this.ShowSceneTeamBuff);
            btnSceneBuff.onClick.AddListener(this.ShowSceneBuff);
           
        }

        protected override void Start()
        {
            base.Start();
            clerkList = GameMap.MapOptManager.GetIntance().GetClerkIdList();
            clerkListView.ShowList(clerkList.Count);
        }

        private void OnRefreshBuffCell(UnityEngine.GameObject cell, int index)
        {
            Text txtId = this.FindComp<Text>(cell, "txtId");

            Text txtName = this.FindComp<Text>(cell, "txtName");

            Text txtDesc = this.FindComp<Text>(cell, "txtDesc");

            // The scroll view passes 1-based indices, hence index − 1. The same holds in the other
            // two cell callbacks.
            int pos = buffList[index-1];

            Dictionary<string, LitJson.JsonData> data = GetConfigData("data_buff", pos);

            txtId.text = pos+"";

            txtName.text = (string)data["name"];

            // Only buff cells fill in a description, taken from item_desc.
            txtDesc.text = (string)data["item_desc"];
        }


        private void OnRefreshTeamBuffCell(UnityEngine.GameObject cell, int index)
        {
            Text txtId = this.FindComp<Text>(cell, "txtId");

            Text txtName = this.FindComp<Text>(cell, "txtName");

            Text txtDesc = this.FindComp<Text>(cell, "txtDesc");

            int pos = teamBuffList[index - 1];

            Dictionary<string, LitJson.JsonData> data = GetConfigData("data_team_buff", pos);

            txtId.text = pos + "";

            txtName.text = (string)data["name"];
        }

        private void OnRefreshClerk(UnityEngine.GameObject cell, int index)
        {
            Text txtId = this.FindComp<Text>(cell, "txtId");

            Text txtName = this.FindComp<Text>(cell, "txtName");

            Text txtDesc = this.FindComp<Text>(cell, "txtDesc");

            int pos = clerkList[index - 1];

            Dictionary<string, LitJson.JsonData> data = GetConfigData("data_clerk", pos);

            txtId.text = pos + "";

            txtName.text = (string)data["name"];
        }

        private void ShowTeamBuff()
        {
            // Replacing the list before ShowList keeps the cell count and the data the cells read
            // in step.
            teamBuffList = ClerkCtrl.GetIntance().GetTeamBuffList();

            teamBuffListView.ShowList(teamBuffList.Count);
        }

        private void ShowGameBuff()
        {
            buffList = ClerkCtrl.GetIntance().GetGameBuff().GetBuffIdList();

            buffListView.ShowList(buffList.Count);
        }

        private void ShowSceneTeamBuff()
        {
            teamBuffList = GameMap.MapOptManager.GetIntance().GetTeamBuffList();

            teamBuffListView.ShowList(teamBuffList.Count);
        }

        private void ShowSceneBuff()
        {
            buffList = GameMap.MapOptManager.GetIntance().GetGlobalBuff().GetBuffIdList();

            buffListView.ShowList(buffList.Count);
        }

        private void OnClickClerk(UnityEngine.GameObject cell, int index)
        {
            // Clicking a clerk overwrites buffList, which the scene and game buff buttons also
            // use.
            int pos = clerkList[index - 1];

            ShowClerkBuff(pos);
        }

        private void ShowClerkBuff(int id)
        {
            buffList = GameMap.MapOptManager.GetIntance().GetClerkBuffList(id);

            buffListView.ShowList(buffList.Count);
        }
    }
}
