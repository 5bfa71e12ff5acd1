/*
 * UIAddTest is a test dialog for adding game data by hand. A dropdown picks a config table, the
 * scroll list shows its rows, and Add passes the selected row's id to the matching controller.
 * Other buttons level the player, add or complete a task by id, add customer experience and open
 * test games. The test region walks config tables and prints ids that refer to missing rows. List
 * selection is 1-based, and 0 means nothing is selected.
 */
using System;
using System.Collections.Generic;
using CircularScrollView;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIAddTest : DlgBase
    {
        /// <summary>
        /// Cell indices passed to OnRefreshCell start at 1, so row n of idList is shown at index
        /// n+1.
        /// </summary>
        public UICircularScrollView listItem;
        /// <summary>
        /// Rows of the table chosen in the dropdown, refilled by InitList.
        /// </summary>
        public List<Dictionary<string, JsonData>> idList;

        public Button btnAdd;
        public Button btnUp;
        public Button btnTask;
        public Button btnTaskComplete;

        public Dropdown dropType;

        public InputField inputCount;
        public InputField inputTask;
        public InputField inputExp;
        public Button btnCustomerExp;

        protected override void Awake()
        {
            listItem.Init(OnRefreshCell);
            dropType.onValueChanged.AddListener(OnDropChange);
            btnAdd.onClick.AddListener(OnBtnAdd);
            btnUp.onClick.AddListener(OnBtnUp);
            btnTask.onClick.AddListener(OnBtnTask);
            btnTaskComplete.onClick.AddListener(CompleteTask);
            btnCustomerExp.onClick.AddListener(AddCustomerExp);

            // The three game buttons are found by name among this object's children.
            FindComp<Button>(this.gameObject, "btnGame1").onClick.AddListener(OnBtnGame1);
            FindComp<Button>(this.gameObject, "btnGame2").onClick.AddListener(OnBtnGame2);
            FindComp<Button>(this.gameObject, "btnGame3").onClick.AddListener(OnBtnGame3);

        }

        protected override void Start()
        {
            // Setting value 0 fires onValueChanged only when the value changes, so the first list
            // is filled directly as well.
            dropType.value = 0;
            OnDropChange(dropType.value);
        }

        /// <summary>
        /// Maps the dropdown index to a table and to addType. For example, index 3 loads data_menu,
        /// so Add then calls MenuCtrl.AddMenuItem. Other indexes leave the current list unchanged.
        /// </summary>
        public void OnDropChange(int i)
        {
            switch (i)
            {
                case 0:
                    InitList("data_item", 0);
                    break;
                case 1:
                    InitList("data_clerk", 1);
                    break;
                case 2:
                    InitList("data_customer", 2);
                    break;
                case 3:
                    InitList("data_menu", 3);
                    break;
                case 4:
                    InitList("data_map_res_lv", 4);
                    break;
                case 5:
                    InitList("data_reward", 5);
                    break;
                default:break;
            }
        }
        /// <summary>
        /// Records which table is shown; OnBtnAdd and AddCustomerExp branch on it.
        /// </summary>
        int addType = 0;
        /// <summary>
        /// The same list object is reused, cleared and filled with each row of the table in
        /// enumeration order. Selection resets to 0 and the count to "1" before the list is
        /// redrawn.
        /// </summary>
        void InitList(string name, int type)
        {
            if (idList == null)
            {
                idList = new List<Dictionary<string, JsonData>>();
            }
            idList.Clear();
            foreach (var table in GameMgr.GameDataConfig.getConfig(name))
            {
                idList.Add(table.Value);
            }
            listItem.SelectIndex = 0;
            inputCount.text = "1";
            listItem.ShowList(idList.Count);
            addType = type;
            listItem.ScrollToTop();
        }

        /// <summary>
        /// With a 1-based index, index 1 reads idList[0]. Only the selected cell shows its
        /// highlight.
        /// </summary>
        private void OnRefreshCell(GameObject cell, int index)
        {
            var config = idList[index - 1];
            Text txtName = FindComp<Text>(cell, "txtName");
            Text txtDesc = FindComp<Text>(cell, "txtDesc");
            Image imgSel = FindComp<Image>(cell, "imgSelect");
            txtName.text = (string) config["name"];
            imgSel.gameObject.SetActive(index == listItem.SelectIndex);
        }

        /// <summary>
        /// With no selection nothing is added. An empty count box means 1, and other text goes
        /// through Convert.ToInt32. For example, SelectIndex 3 adds idList[2]["id"]. The count
        /// reaches the bag, table and reward calls only; clerks, customers and menus take just the
        /// id.
        /// </summary>
        private void OnBtnAdd()
        {
            if (listItem.SelectIndex < 1)
            {
                return;
            }
            int count = 1;
            if (inputCount.text != "")
            {
                count = Convert.ToInt32(inputCount.text);
            }
            int addId = (int)idList[listItem.SelectIndex - 1]["id"];
            switch (addType)
            {
                case 0:
                    Control.BagCtrl.GetIntance().AddBagItem(addId, count, true);
                    break;
                case 1:
                    Control.ClerkCtrl.GetIntance().AddNewClerk(addId);
                    break;
                case 2:
                    Control.CustomerCtrl.GetIntance().AddCustomer(addId);
                    break;
                case 3:
                    Control.MenuCtrl.GetIntance().AddMenuItem(addId);
                    break;
                case 4:
                    Control.TableCtrl.GetIntance().AddTableBagItem(addId, count);
                    break;
                case 5:
                    Control.BagCtrl.GetIntance().AddReward(addId, count, true);
                    break;
            }
        }

        private void OnBtnUp()
        {
            Control.PlayerCtrl.GetIntance().TestLvUp();
        }

        /// <summary>
        /// An empty task box is ignored.
        /// </summary>
        private void OnBtnTask()
        {
            if (inputTask.text == "")
            {
                return;
            }
            int taskId = Convert.ToInt32(inputTask.text);
            Control.TaskCtrl.GetIntance().AddTask(taskId);
        }

        /// <summary>
        /// Same check as OnBtnTask, but completes the task instead of adding it.
        /// </summary>
        void CompleteTask()
        {
            if (inputTask.text == "")
            {
                return;
            }
            int taskId = Convert.ToInt32(inputTask.text);
            Control.TaskCtrl.GetIntance().CompleteTask(taskId);
        }

        /// <summary>
        /// Game button 1 grants every reward through testReward.
        /// </summary>
        private void OnBtnGame1()
        {
            testReward();
        }

        private void OnBtnGame2()
        {
            UIMgr.OpenUI("UIPick", 0);
        }
        
        private void OnBtnGame3()
        {
            UIMgr.OpenUI("UIStressCopy", 1);
        }

        /// <summary>
        /// Works only while the customer table is shown and a row is selected. The amount comes
        /// from Convert.ToInt32 on the exp box.
        /// </summary>
        public void AddCustomerExp()
        {
            if (addType != 2 || listItem.SelectIndex < 1)
            {
                return;
            }
            int addId = (int)idList[listItem.SelectIndex - 1]["id"];
            int addValue = Convert.ToInt32(inputExp.text);
            Control.CustomerCtrl.GetIntance().UpdateCustomerCis(addId, addValue);
        }

        #region test
        
        /// <summary>
        /// Walks each clerk's skill_list, where an entry holds a first value and then a list of
        /// skill ids. It prints and stops the whole check at the first entry whose first value is
        /// above 4, or whose skill id finds no data_buff row.
        /// </summary>
        public void testClerkSkill()
        {
            foreach (var clerk in GetConfig("data_clerk"))
            {
                var skill_list = clerk.Value["skill_list"];
                for (int i = 0; i < skill_list.Count; i++)
                {
                    if ((int)skill_list[i][0] > 4)
                    {
                        print("error========");
                        return;
                    }
                    for (int j = 0; j < skill_list[i][1].Count; j++)
                    {
                        int skillId = (int)skill_list[i][1][j];
                        var config = GetConfigData("data_buff", skillId);
                        if (config == null)
                        {
                            print("skillEror ======== id ="+skillId);
                            print("clerkId ======== id ="+(string)clerk.Value["name"]);
                            return;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Talk id 0 is accepted at once. Any other id needs a data_talk row with a matching
        /// talk_id, found by a linear scan; if none matches, the id is printed and false is
        /// returned.
        /// </summary>
        private bool talkCheck(int talkId)
        {
            if (talkId == 0)
            {
                return true;
            }

            foreach (var talk in GameMgr.GameDataConfig.getConfig("data_talk"))
            {
                if ((int)talk.Value["talk_id"] == talkId)
                {
                    return true;
                }
            }
            print("talk error +" + talkId);
            return false;
        }
        
        /// <summary>
        /// The local check prints the first id in an array that has no data_task row. Its result is
        /// ignored, so all four next_id fields of every task are checked. Reward ids are checked
        /// against data_reward except for task types 7, 8 and 9.
        /// </summary>
        public void testTask()
        {
            bool taskCheck(JsonData data)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if(GetConfigData("data_task", (int) data[i]) == null)
                    {
                        print("task error " + (int) data[i]);
                        return false;
                    }
                }

                return true;
            }
            foreach (var task in GetConfig("data_task"))
            {
                taskCheck(task.Value["next_id"]);
                taskCheck(task.Value["next_id_A"]);
                taskCheck(task.Value["next_id_B"]);
                taskCheck(task.Value["next_id_C"]);
                var rewardList = task.Value["reward_list"];
                if ((int)task.Value["task_type"] != 7 &&
                    (int)task.Value["task_type"] != 8 &&
                    (int)task.Value["task_type"] != 9)
                {
                    for (int j = 0; j < rewardList.Count; j++)
                    {
                        if (GetConfigData("data_reward", (int) rewardList[j][0]) == null)
                        {
                            print("reward error " + (int) rewardList[j][0]);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Grants one of each reward, using the table keys as reward ids.
        /// </summary>
        public void testReward()
        {
            foreach (var reward in GameMgr.GameDataConfig.getConfig("data_reward"))
            {
                Control.BagCtrl.GetIntance().AddReward(reward.Key, 1, true);
            }
        }

        /// <summary>
        /// For each customer, the second value of each good_reward entry is a wish id. A missing
        /// wish stops the whole check, while the wish's talk_start and talk_end are only reported
        /// by talkCheck. The second value of each menu_open entry must then match a data_menu row,
        /// or the check stops.
        /// </summary>
        public void testCustomer()
        {
            foreach (var customer in GetConfig("data_customer"))
            {
                var goodRewd = customer.Value["good_reward"];
                print("test customer ======== id ="+(string)customer.Value["name"]);
                for (int i = 0; i < goodRewd.Count; i++)
                {
                    int wishId = (int) goodRewd[i][1];
                    var wishData = GetConfigData("data_wish_task", wishId);
                    if (wishData == null)
                    {
                        print("wish id ======== id ="+wishId);
                        print("customer ======== id ="+(string)customer.Value["name"]);
                        return;
                    }
                    int talkId = (int) wishData["talk_start"];
                    talkCheck(talkId);
                    talkId = (int) wishData["talk_end"];
                    talkCheck(talkId);
                }

                goodRewd = customer.Value["menu_open"];
                for (int i = 0; i < goodRewd.Count; i++)
                {
                    int menuId = (int) goodRewd[i][1];
                    var menuData = GetConfigData("data_menu", menuId);
                    if (menuData == null)
                    {
                        print("menuId ======== id ="+menuId);
                        print("customer ======== id ="+(string)customer.Value["name"]);
                        return;
                    }
                }
            }
        }
        #endregion
    }
}
