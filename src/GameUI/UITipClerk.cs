/*
 * A result popup shown after a clerk action: job change, training, salary change or dismissal.
 * Start unpacks initData, then SetTitle, SetRole and SetTip fill in the title, the portrait and
 * mood, and a message for that type with a speech bubble. The third initData entry means different
 * things for different types. Only the training branch builds extra rows, one attribute row per
 * item effect.
 */
using UnityEngine;
using GameUI;
using GameUI.Comp;
using GameBase;
using LitJson;
using System.Collections.Generic;
using Control;
using GameMgr;
using UnityEngine.UI;
using GameNetCenter.LocalDataType;

namespace GameUI
{
    public class UITipClerk : DlgBase
    {
        ClerkTipType tipType;
        int clerkId;
        bool salayUp;
        int itemId;

        protected override void Awake()
        {
            FindComp<Button>("btnClose").onClick.AddListener(OnBtnClose);
        }

        protected override void Start()
        {
            base.Start();
            // initData is a List<object>: tip type, clerk id, then a bool for SALAYR (true means
            // the salary went up) or an item id for UPGRADE. The other types read only the first
            // two entries.
            List<object> list = (List<object>)initData;
            tipType = (ClerkTipType)list[0];
            clerkId = (int)list[1];
            if (tipType == ClerkTipType.SALAYR)
            {
                salayUp = (bool)list[2];
            }
            else if (tipType == ClerkTipType.UPGRADE)
            {
                itemId = (int)list[2];
            }
            SetTitle();
            SetRole();
            SetTip();
        }

        void SetTitle() {
            string title = "";
            // A type outside these four cases leaves the title empty.
            switch (tipType)
            {
                case ClerkTipType.POST:
                    title = "转职成功";
                    break;
                case ClerkTipType.UPGRADE:
                    title = "培训完成";
                    break;
                case ClerkTipType.SALAYR:
                    title = "调薪完成";
                    break;
                case ClerkTipType.FIRE:
                    title = "解雇成功";
                    break;
            }
            FindComp<UIBgdlg>("UIBg").SetTitle(title);
        }

        void SetRole() {
            var clerkData = GameDataConfig.getConfigData("data_clerk", clerkId);
            Text txtName = FindComp<Text>("txtName");
            Image imgRole = FindComp<Image>("imgRole");
            Image imgMood = FindComp<Image>("imgMood");
            txtName.text = (string)clerkData["name"];
            // FIRE skips the GetClerkInfo lookup and hides the mood icon. The other types read
            // moodType from the clerk record.
            if (tipType == ClerkTipType.FIRE)
            {
                imgMood.gameObject.SetActive(false);
            }
            else
            {
                ClerkData clerk = ClerkCtrl.GetIntance().GetClerkInfo(clerkId);
                imgMood.gameObject.SetActive(true);

                imgMood.sprite = Common.GetMoodSprite((GameBase.Type.MoodType)clerk.moodType);
            }
            imgRole.gameObject.GetComponent<RoleAni>().SetClerkInfo(clerkId);
        }

        /// <summary>
        /// Shows the speech bubble, which each branch of SetTip calls with its own line.
        /// </summary>
        void Say(string str) {
            GameObject nodeSay = FindObj("imgSay");
            nodeSay.SetActive(true);
            Text txtSay = FindComp<Text>(nodeSay,"txtSay");
            txtSay.text = str;
        }

        void SetTip() {
            var clerkData = GameDataConfig.getConfigData("data_clerk", clerkId);
            Text txtTip = FindComp<Text>("txtTip");
            GameObject nodeAttr = FindObj("AttrTip");
            GameObject nodeSalary = FindObj("salaryTip");
            // The clerk name wrapped in green rich text, reused by each message.
            string clerkname = Common.ColorText("green", (string)clerkData["name"]);
            if (tipType == ClerkTipType.POST)
            {
                ClerkData clerk = ClerkCtrl.GetIntance().GetClerkInfo(clerkId);
                txtTip.gameObject.SetActive(true);
                nodeAttr.SetActive(false);
                nodeSalary.SetActive(false);
                string postName = ClerkCtrl.GetIntance().GetPostName(clerk.post);
                txtTip.text = clerkname + "转职成为" + Common.ColorText("green", postName);
                Say("无论在哪个岗位都会散发光和热");
            }
            else if (tipType == ClerkTipType.FIRE)
            {
                txtTip.gameObject.SetActive(true);
                nodeAttr.SetActive(false);
                nodeSalary.SetActive(false);
                txtTip.text = clerkname + "已经被解雇";
                Say("说好的一起发财呢");
            }
            else if (tipType == ClerkTipType.SALAYR)
            {
                txtTip.gameObject.SetActive(false);
                nodeAttr.SetActive(false);
                nodeSalary.SetActive(true);
                Text txt = nodeSalary.GetComponent<Text>();
                if (salayUp)
                {
                    txt.text = clerkname + "的薪资"+ Common.ColorText("green", "上升") +"为";
                    Say("还是老板大方，谢谢老板");
                }
                else
                {
                    txt.text = clerkname + "的薪资" + Common.ColorText("red","下降") + "为";
                    Say("黑心老板，压榨员工");
                }
                // Shows the clerk's salary as ClerkCtrl reports it at the time the popup opens.
                FindComp<Text>(nodeSalary, "txtSalary").text = ClerkCtrl.GetIntance().GetClerkSalary(clerkId).ToString();
            }
            else if (tipType == ClerkTipType.UPGRADE)
            {
                Say("加油，又是美好的一天");
                txtTip.gameObject.SetActive(false);
                nodeAttr.SetActive(false);
                // All three nodes are hidden first; nodeAttr is shown again only for effect_type
                // 1.
                nodeSalary.SetActive(false);
                var itemData = GameDataConfig.getConfigData("data_item", itemId);

                
                // effect_value is a list of [attribute id, amount] pairs. Each pair makes one row
                // showing the clerk's current value and "+amount". Example: [[3, 5]] gives one row
                // with attribute 3's value and "+5".
                if ((int)itemData["effect_type"] == 1)
                {
                    nodeAttr.SetActive(true);
                    List<AttrInfo> list = ClerkCtrl.GetIntance().GetClerkAttr(clerkId);
                    JsonData data = itemData["effect_value"];
                    // The prefab is loaded once and then instantiated once per pair, as a child of
                    // nodeAttr.
                    GameObject cell = Resources.Load<GameObject>("UI/NodeAttr");
                    for (int i = 0; i < data.Count; i++)
                    {
                        GameObject nodeAddAttr=GameObject.Instantiate<GameObject>(cell);
                        nodeAddAttr.transform.SetParent(nodeAttr.transform);
                        // SetParent keeps the world transform by default, so the local rotation
                        // and scale are reset to identity afterwards.
                        nodeAddAttr.transform.localEulerAngles = Vector3.zero;
                        nodeAddAttr.transform.localScale = Vector3.one;
                        Image imgIcon = FindComp<Image>(nodeAddAttr, "icon");
                        Text txtAttrName = FindComp<Text>(nodeAddAttr, "txtName");
                        Text txtValue = FindComp<Text>(nodeAddAttr, "txtValue");
                        Text txtValueChange = FindComp<Text>(nodeAddAttr, "txtValueChange");

                        // The attribute id also keys data_dic, which supplies the row's name and
                        // icon.
                        int dict = (int)data[i][0];
                        var dicData = GameDataConfig.getConfigData("data_dic", dict);


                        txtValueChange.text = "+" + ((int)data[i][1]).ToString();
                        txtValueChange.color = Color.green;
                        txtValue.text = GetNowValue(list, dict).ToString();

                        txtAttrName.text = (string)dicData["mean"];
                        imgIcon.sprite = TextrueManager.GetUISpr("UIPublic-Clerk-" + ((string)dicData["icon"]));
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that returns the value of the first entry with the given id, or 0 when the
        /// clerk has no such attribute.
        /// </summary>
        int GetNowValue(List<AttrInfo> list, int id)
        {
            foreach(AttrInfo info in list)
            {
                if (info.id == id)
                {
                    return info.value;
                }
            }
            return 0;
        }
    }
}
