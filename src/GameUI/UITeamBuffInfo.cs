/*
 * Shows a team buff's name, icon, description, tiered member buffs and opening condition. Start
 * unpacks initData into three ints, then SetBaseInfo fills everything from data_team_buff. The
 * CLERK and WAR branches run the same steps. They differ in the config fields and buff table they
 * read, and in how they highlight the current tier.
 */
using UnityEngine;
using GameUI;
using GameNetCenter.LocalDataType;
using System.Collections.Generic;
using Control;
using GameMgr;
using LitJson;
using UnityEngine.UI;
using GameBase;

namespace GameUI
{
    public class UITeamBuffInfo : DlgBase
    {
        public Image buffIcon;
        public Text txtName;
        public Text txtDesc;
        public Text txtClerk;
        public List<GameObject> nodeBuff;

        private int teamBuffId;
        private int buffId;
        private buffType type;

        protected override void Start()
        {
            base.Start();
            // initData must be a List<int> with at least three entries, in the order team buff id,
            // highlighted buff id, buff type.
            List<int> list = (List<int>)initData;
            teamBuffId = list[0];
            buffId = list[1];
            type = (buffType)list[2];
            SetBaseInfo();
        }

        void SetBaseInfo() {
            var teamBuff= GameDataConfig.getConfigData("data_team_buff", teamBuffId);
            txtName.text = (string)teamBuff["name"];
            buffIcon.sprite = GetUISpr("ItemIcon-" + (string)teamBuff["icon"]);
            if (type == buffType.CLERK)
            {
                txtDesc.text = (string)teamBuff["desc"];
                // Each entry in buff is a pair: the first value is printed in parentheses and the
                // second is a data_buff id. For example, [3, 101] shows "(3)" followed by buff
                // 101's effect.
                JsonData list = teamBuff["buff"];
                List<string> strList = new List<string>();
                int role_buff_id = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    role_buff_id = (int)list[i][1];
                    var buff = GetConfigData("data_buff", role_buff_id);
                    // Each tier needs a nodeBuff slot at the same index.
                    GameObject obj = nodeBuff[i];
                    obj.SetActive(true);
                    Text txt = FindComp<Text>(obj, "txtDesc");
                    string desc = (string)buff["effect"];
                    // The tier whose id matches buffId is marked by setting the Text component's
                    // color to green.
                    if (role_buff_id == buffId)
                    {
                        txt.color = new Color(16 / 255f, 132 / 255f, 0);
                    }
                    txt.text = string.Format("({0}){1}", (int)list[i][0],desc); 
                }
                // Hides the slots beyond the tier list, so only the first list.Count slots stay
                // visible.
                for (int i = 0; i < nodeBuff.Count; i++)
                    nodeBuff[i].SetActive(list.Count > i);
                JsonData condition = teamBuff["open_condition"];
                int condition_type = (int)teamBuff["open_type"];
                List<string> condition_desc = new List<string>();
                // open_type 1 holds clerk ids, shown as names joined by commas. Type 2 holds a
                // role state id in its first entry, shown inside a fixed sentence. Type 4 holds
                // groups of clerk ids, each group bracketed, e.g. [A,B],[C]. Any other type leaves
                // txtClerk unchanged.
                if (condition_type == 1)
                {
                    for (int i = 0; i < condition.Count; i++)
                    {
                        var clerk = GetConfigData("data_clerk", (int)condition[i]);
                        condition_desc.Add((string)clerk["name"]);
                    }
                    txtClerk.text = string.Join(",", condition_desc);
                }
                else if (condition_type == 2)// 员工状态
                {
                    txtClerk.text = "收集相应数量的" + Common.GetRoleStateName((int)condition[0]) + "员工触发";
                }
                else if (condition_type == 4)//多员工
                {
                    for (int j = 0; j < condition.Count; j++)
                    {
                        List<string> listName = new List<string>();
                        for (int i = 0; i < condition[j].Count; i++)
                        {
                            var clerk = GetConfigData("data_clerk", (int)condition[j][i]);

                            listName.Add((string)clerk["name"]);
                        }
                        string n = "[" + string.Join(",", listName) + "]";
                        condition_desc.Add(n);
                    }
                    txtClerk.text = string.Join(",", condition_desc);
                }
            }
            else if (type == buffType.WAR)
            {
                var buffData = GetConfigData("data_war_buff", buffId);

                txtDesc.text = (string)teamBuff["item_desc"];
                // The WAR branch reads item_desc and war_buff instead, and looks each tier up in
                // data_war_buff.
                JsonData list = teamBuff["war_buff"];
                List<string> strList = new List<string>();
                int role_buff_id = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    role_buff_id = (int)list[i][1];
                    var buff = GetConfigData("data_war_buff", role_buff_id);

                    GameObject obj = nodeBuff[i];
                    obj.SetActive(true);
                    Text txt = FindComp<Text>(obj, "txtDesc");
                    string desc = (string)buff["effect"];
                    if (role_buff_id == buffId)
                    {
                        // This branch highlights by wrapping the effect text in green rich-text
                        // markup rather than coloring the Text component.
                        desc = Common.ColorText("green", desc);
                    }
                    txt.text = string.Format("({0}){1}", (int)list[i][0],desc); 
                }
                for (int i = 0; i < nodeBuff.Count; i++)
                    nodeBuff[i].SetActive(list.Count > i);
                // The open_type handling matches the CLERK branch.
                JsonData condition = teamBuff["open_condition"];
                int condition_type = (int)teamBuff["open_type"];
                List<string> condition_desc = new List<string>();
                if (condition_type == 1)
                {
                    for (int i = 0; i < condition.Count; i++)
                    {
                        var clerk = GetConfigData("data_clerk", (int)condition[i]);
                        condition_desc.Add((string)clerk["name"]);
                    }
                    txtClerk.text = string.Join(",", condition_desc);
                }
                else if (condition_type == 2)// 员工状态
                {
                    txtClerk.text = "收集相应数量的" + Common.GetRoleStateName((int)condition[0]) + "员工触发";
                }
                else if (condition_type == 4)//多员工
                {
                    for (int j = 0; j < condition.Count; j++)
                    {
                        List<string> listName = new List<string>();
                        for (int i = 0; i < condition[j].Count; i++)
                        {
                            var clerk = GetConfigData("data_clerk", (int)condition[j][i]);
                            listName.Add((string)clerk["name"]);
                        }
                        string n = "[" + string.Join(",", listName) + "]";
                        condition_desc.Add(n);
                    }
                    txtClerk.text = string.Join(",", condition_desc);
                }
            }
        }
    }

}
