/*
 * Runs a scripted task conversation as a dialog. Every talk entry configured for the task is
 * collected and ordered by step, then shown one at a time in a panel picked by the entry's talk
 * type: typed text, a fading multi-line note, a tip, or a set of choice buttons whose cost is
 * checked and paid before advancing. The shared index field drives the sequence. The Show button,
 * the choice buttons and tween callbacks move it forward. When the index passes the last entry,
 * the dialog closes and the task is completed with the last chosen option.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections.Generic;
using LitJson;
using Control;
using GameBase;
using GameMap;
namespace GameUI
{
    public  class UITaskTalk  : DlgBase
    {
        /// <summary>
        /// Toggled as the "ready to advance" marker: while it is active, a tap on btnShow advances
        /// instead of finishing the typing animation.
        /// </summary>
        public Image btnNext;
        public Button btnShow;
        public Button btn1;
        public Button btn2;
        public Button btn3;
        /// <summary>
        /// The running text or fade tween. Null when nothing is animating, so the Show and Next
        /// handlers can finish it early with Complete.
        /// </summary>
        public Tweener txtTweener;
        TaskTalkData talkData;
        /// <summary>
        /// Each element is {talk config id, step}, sorted by step in ascending order.
        /// </summary>
        List<int[]> talkList;
        int index;
        /// <summary>
        /// The choice passed to CompleteTask when the talk ends. It stays 1 unless a choice button
        /// sets it.
        /// </summary>
        int selectType=1;
        /// <summary>
        /// Reads the task id from initData, builds the ordered talk list, and shows the first
        /// entry. It then stretches this dialog to fill its parent by anchoring it to the parent's
        /// top and left edges with the parent's full height and width.
        /// </summary>
        protected override void Start()
        {
            talkData = (TaskTalkData)initData;
            talkList = GetTalkList(talkData.taskId);
            Dictionary<string, JsonData> taskDic = GameMgr.GameDataConfig.getConfigData("data_task", talkData.taskId);
            index = 0;
            NextTalk();
            RectTransform parent = transform.parent as RectTransform;
            RectTransform rect =GetComponent<RectTransform>();
            rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, parent.rect.height);
            rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, parent.rect.width);
        }
        public override void RefreshDlg(object data) { }
        /// <summary>
        /// Shows the entry at index. Past the end it finishes the task and sends the
        /// travel-talk-end event; EndTalk runs first, so the dialog close is requested before the
        /// event goes out. Every panel is hidden first so only the entry's own panel shows. For
        /// PLAYER nothing is shown, so no panel becomes visible for that entry.
        /// </summary>
        void NextTalk()
        {
            if (index >= talkList.Count)
            {
                EndTalk();
                EventCenter.Send(EventType.TRAVEL_TALK_END);
                return;
            }
            HideOther();
            btnNext.gameObject.SetActive(false);
            btnShow.gameObject.SetActive(true);
            int id = talkList[index][0];
            Dictionary<string, JsonData> talkConfig = GameMgr.GameDataConfig.getConfigData("data_task_talk", id);
            TaskTalkType type=(TaskTalkType)(int)talkConfig["talk_type"];
            switch (type)
            {
                case TaskTalkType.SYSTEM:
                    SystemTalk((string)talkConfig["desc"],"系统", TaskTalkType.SYSTEM);
                    break;
                case TaskTalkType.FARMER:
                    SystemTalk((string)talkConfig["desc"],"市集", TaskTalkType.FARMER);
                    break;
                case TaskTalkType.CITY_NOTICE:
                    BoardTalk((string)talkConfig["desc"], TaskTalkType.CITY_NOTICE);
                    break;
                case TaskTalkType.MASTER:
                    MasterTalk((string)talkConfig["desc"]);
                    break;
                case TaskTalkType.CLERK:
                    ClerkTalk((string)talkConfig["desc"], (int)talkConfig["role_id"]);
           
                    break;
                case TaskTalkType.CUSTOMER:
                    // A non-negative descIndex picks one ';'-separated piece of the desc. For
                    // example, desc "a;b;c" with descIndex 1 shows "b".
                    if (talkData.descIndex >= 0)
                    {
                        string[] descList = ((string)talkConfig["desc"]).Split(';');
                        CustomerTalk(descList[talkData.descIndex], (int)talkConfig["role_id"]);
                    }
                    else
                    {
                        CustomerTalk((string)talkConfig["desc"], (int)talkConfig["role_id"]);
                    }
                    break;
                case TaskTalkType.TIP:
                    TipTalk((string)talkConfig["desc"]);
                    break;
                case TaskTalkType.SELECT:
                    TipSelect((string)talkConfig["desc"]);
                    break;
                case TaskTalkType.NOTE:
                    ShowNote((string)talkConfig["desc"]);
                    break;
                case TaskTalkType.PLAYER:
                    break;
            }     
        }

        /// <summary>
        /// While a note is playing, a tap only completes the current line fade. Its OnComplete then
        /// starts the next line, so each tap skips one line rather than leaving the note.
        /// </summary>
        void OnBtnNext()
        {
            if (isLetter)
            {
                if (txtTweener != null) txtTweener.Complete();
                return;
            }
            index++;
            NextTalk();
        }
        /// <summary>
        /// A two-step tap: the first tap finishes the typing and reveals btnNext, and a tap while
        /// btnNext is visible advances to the next entry.
        /// </summary>
        void OnBtnShow()
        {
            if (btnNext.gameObject.activeInHierarchy)
            {
                OnBtnNext();
                return;
            }        
            if (txtTweener != null) txtTweener.Complete();
            btnNext.gameObject.SetActive(true);
        }
        void TweenComplete()
        {
            txtTweener = null;
            btnNext.gameObject.SetActive(true);
        }
        /// <summary>
        /// The negative x mirrors the portrait horizontally at 1.5 times its size.
        /// </summary>
        static Vector3 headScale = new Vector3(-1.5f, 1.5f, 1.5f);
        /// <summary>
        /// Types the HTML-converted text out linearly, taking 0.1 seconds per unit of the original
        /// string's length. For example, a length of 30 gives 3 seconds. When the tween finishes,
        /// TweenComplete clears the tweener and shows btnNext.
        /// </summary>
        void TweenText(Text txt,string str)
        {
            txt.text = "";
            string format = Common.convHtml(str);
            float time = Common.GetStrLen(str) * 0.1f;
            txtTweener = txt.DOText(format, time);
            txtTweener.OnComplete(TweenComplete).SetEase(Ease.Linear);
        }
        void SystemTalk(string str,string title, TaskTalkType mtype)
        {
            GameObject systemNode = FindObj("nodeSystem");
            Text txt = FindComp<Text>(systemNode, "txtChat");
            systemNode.SetActive(true);
            FindComp<Text>(systemNode, "imgTitle", "Text").text = title;
            // When the previous entry had the same type, the panel is already on screen, so it
            // skips the pop-in. For the first entry, index - 1 is -1 and IsSameType returns false,
            // so the panel always animates in.
            if (IsSameType(index - 1, mtype))
            {
                systemNode.transform.localScale = Vector3.one;
                TweenText(txt, str);
                return;
            }
       
            // btnShow is hidden during the 0.2-second scale-in so a tap cannot finish text that
            // has not started typing yet.
            btnShow.gameObject.SetActive(false);
            systemNode.transform.localScale = Vector3.zero;
            systemNode.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).OnComplete(() =>
            {
                btnShow.gameObject.SetActive(true);
                TweenText(txt, str);
            }).SetEase(Ease.OutExpo);
        }
        void BoardTalk(string str, TaskTalkType mtype)
        {
            GameObject systemNode = FindObj("nodeBoard");
            Text txt = FindComp<Text>(systemNode, "txtChat");
            systemNode.SetActive(true);
            if (IsSameType(index - 1, mtype))
            {
                systemNode.transform.localScale = Vector3.one;
                TweenText(txt, str);
                return;
            }

            btnShow.gameObject.SetActive(false);
            systemNode.transform.localScale = Vector3.zero;
            systemNode.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).OnComplete(() =>
            {
                btnShow.gameObject.SetActive(true);
                TweenText(txt, str);
            }).SetEase(Ease.OutBack);
        }
        /// <summary>
        /// Uses the fixed portrait and name in the shared nodeOther panel, with no pop-in animation
        /// and no check on the previous type.
        /// </summary>
        void MasterTalk(string str)
        {
            GameObject systemNode = FindObj("nodeOther");
            systemNode.SetActive(true);
            Text txt = FindComp<Text>(systemNode, "txtChat");
            TweenText(txt, str);
            txt = FindComp<Text>(systemNode, "txtName");
            txt.text = "小黑";
            Image img = FindComp<Image>(systemNode, "imgHead");
            img.sprite= GameMgr.TextrueManager.GetResSpr("UIStart-xiaohei");
            img.SetNativeSize();
      
            img.transform.localScale = headScale;

        }
        void ClerkTalk(string str, int id)
        {
            GameObject systemNode = FindObj("nodeOther");
            systemNode.SetActive(true);
            Text txt = FindComp<Text>(systemNode, "txtChat");
              Image img = FindComp<Image>(systemNode, "imgHead");
          
            // A positive id loads name, portrait and tint from the clerk table. Otherwise a
            // default portrait with tint 0 and a generic name is used.
            if (id>0)
            {
                Dictionary<string, JsonData> staffConfig = GameMgr.GameDataConfig.getConfigData("data_clerk", id);
                TweenText(txt, str);
                img.sprite=Common.GetClerkRoleSpr((string)staffConfig["res_name"]);          
                img.SetNativeSize();
                Common.SetImageMatColor(img, (int)staffConfig["color"]);        
                img.transform.localScale = headScale;
                txt = FindComp<Text>(systemNode, "txtName");
                txt.text = (string)staffConfig["name"];
            }
            else
            {
                TweenText(txt, str);
                img.sprite= GameMgr.TextrueManager.GetResSpr("UIStart-xiaohei");
                img.SetNativeSize();
                Common.SetImageMatColor(img, 0);
                    img.transform.localScale = headScale;
                txt = FindComp<Text>(systemNode, "txtName");
                txt.text = "员工";
            }
        }
        void CustomerTalk(string str, int customerId)
        {
            // For this task id, the configured role id is replaced by the map manager's first
            // customer base id.
            if (talkData.taskId == 10021)
            {             
                customerId = MapOptManager.GetIntance().GetFirstCustomerBaseId();
            }
            GameObject systemNode = FindObj("nodeOther");
            systemNode.SetActive(true);
            Text txt = FindComp<Text>(systemNode, "txtChat");
            Image img = FindComp<Image>(systemNode, "imgHead");

            // Same layout as ClerkTalk, but taken from the customer table. The portrait image is
            // also switched back on in this branch.
            if (customerId > 0)
            {
                Dictionary<string, JsonData> customerConfig = GameMgr.GameDataConfig.getConfigData("data_customer", customerId);
                TweenText(txt, str);
                img.sprite = Common.GetCustomerRoleSpr((string)customerConfig["res_name"]);
                img.SetNativeSize();
                Common.SetImageMatColor(img, (int)customerConfig["color"]);
                    img.transform.localScale = headScale;
                img.gameObject.SetActive(true);
                txt = FindComp<Text>(systemNode, "txtName");
                txt.text = (string)customerConfig["name"];
            }
            else
            {
                TweenText(txt, str);
                img.sprite = GameMgr.TextrueManager.GetResSpr("xiaohei");
                img.SetNativeSize();
                Common.SetImageMatColor(img, 0);
                    img.transform.localScale = headScale;
                txt = FindComp<Text>(systemNode, "txtName");
                txt.text = "顾客";
            }
        }
        /// <summary>
        /// Tip text is set at once, with no typing tween, so btnNext is shown immediately (or right
        /// after the pop-in).
        /// </summary>
        void TipTalk(string str)
        {
            GameObject systemNode = FindObj("nodeTip");
            Text txt = FindComp<Text>(systemNode, "txtChat");
            systemNode.SetActive(true);
            if (IsSameType(index - 1, TaskTalkType.TIP))
            {
                systemNode.transform.localScale = Vector3.one;
                string format = Common.convHtml(str);
                txt.text = format;
                btnNext.gameObject.SetActive(true);
                return;
            }
            btnShow.gameObject.SetActive(false);
            systemNode.transform.localScale = Vector3.zero;
            systemNode.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).OnComplete(() =>
            {
                btnShow.gameObject.SetActive(true);
                string format = Common.convHtml(str);
                txt.text = format;
                btnNext.gameObject.SetActive(true);
            }).SetEase(Ease.OutExpo);
        }

        /// <summary>
        /// Shows the prompt and one button for each non-empty select_A/B/C array, with the array's
        /// first element as the label. btnShow stays hidden, so only a choice button can move past
        /// this entry.
        /// </summary>
        void TipSelect(string str)
        {
            GameObject systemNode = FindObj("nodeSelect");
            systemNode.SetActive(true);
            Text txt = FindComp<Text>(systemNode, "txtChat");
            string format = Common.convHtml(str);
            txt.text = format;
            btnShow.gameObject.SetActive(false);
            // The config is read again here because only the desc string is passed in, and the
            // select arrays are needed too.
            int id = talkList[index][0];
            Dictionary<string, JsonData> talkConfig = GameMgr.GameDataConfig.getConfigData("data_task_talk",id);
         
            btn1.gameObject.SetActive(talkConfig["select_A"].Count>0);
            btn2.gameObject.SetActive(talkConfig["select_B"].Count>0);
            btn3.gameObject.SetActive(talkConfig["select_C"].Count>0);
            if (talkConfig["select_A"].Count>0)
            {
                btn1.transform.GetChild(0).GetComponent<Text>().text= (string)talkConfig["select_A"][0];
            }
            if (talkConfig["select_B"].Count>0)
            {
                btn2.transform.GetChild(0).GetComponent<Text>().text = (string)talkConfig["select_B"][0];
            }
            if (talkConfig["select_C"].Count>0)
            {
                btn3.transform.GetChild(0).GetComponent<Text>().text = (string)talkConfig["select_C"][0];
            }
        }
        /// <summary>
        /// True while ShowNote is fading lines in. OnBtnNext checks it so a tap completes a fade
        /// instead of advancing.
        /// </summary>
        bool isLetter = false;
        /// <summary>
        /// Fades the note image in over 2.5 seconds, then fades in each '\n'-separated line in
        /// turn. Each line goes into a child named "Text" plus its position (Text0, Text1, ...), so
        /// the node needs at least as many such children as lines.
        /// </summary>
        void ShowNote(string str)
        {
            isLetter = true;
            GameObject systemNode = FindObj("nodeNote");
            systemNode.SetActive(true);
            Image img = FindComp<Image>(systemNode);
            btnShow.gameObject.SetActive(false);
            string[] strList = str.Split(new char[] { '\n'});
            GameObject txtNode = FindObj(systemNode, "Image");
            int i = 0;
            Action showtxtAction = null;
            // A recursive closure: each fade's OnComplete calls it again, and i counts the lines
            // already started. Once i reaches the line count, it restores the buttons, clears the
            // tweener and isLetter, and the note then behaves like ordinary finished text.
            showtxtAction = () =>
            {
                if (i == strList.Length)
                {
                    btnShow.gameObject.SetActive(true);
                    txtTweener = null;
                    btnNext.gameObject.SetActive(true);
                    isLetter = false;
                    return;
                }
                Text txt = txtNode.transform.Find("Text" + i).gameObject.GetComponent<Text>();
                string format = Common.convHtml(strList[i]);
                txt.lineSpacing = 0.8f;
                // The last line's Text is resized to 40 by 100 before it is shown.
                if (i==strList.Length-1)
                {
                    txt.GetComponent<RectTransform>().sizeDelta = new Vector2(40,100);
                }
                txt.text = format;
                txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 0f);
                txtTweener = txt.DOFade(1f,1.5f);
                // Every line after the first waits 1 second before its 1.5-second fade.
                if (i>0)
                {
                    txtTweener.SetDelay(1f);
                }
                txtTweener.OnComplete(() => showtxtAction()).SetEase(Ease.Linear);
                i++;
            };
            // Starts the first line, then shows btnShow, so taps during the line fades are routed
            // through OnBtnShow to OnBtnNext.
            Action ShowTxt = () =>
            {
                showtxtAction();
                btnShow.gameObject.SetActive(true);
            };
            img.color = new Color(1f,1f,1f,0f);
           img.DOFade(1f,2.5f).OnComplete(()=> ShowTxt());       
        }

        /// <summary>
        /// Each choice handler pays or checks its condition first and does nothing if that fails.
        /// It then records the choice for CompleteTask and advances.
        /// </summary>
        void OnBtnB()
        {
            if (!conditionCheck(2)) return;

            selectType =2;
            OnBtnNext();
        }
        void OnBtnA()
        {
            if (!conditionCheck(1)) return;
            selectType = 1;
            // For this task id, choice A does not advance. The index is stepped back one and that
            // earlier entry is shown again, after the condition has already been paid.
            if (talkData.taskId ==103)
            {           
                index--;
                NextTalk();
                return;
            }
            OnBtnNext();
        }
        void OnBtnC()
        {
            if (!conditionCheck(3)) return;
            selectType = 3;
            OnBtnNext();
        }
        /// <summary>
        /// Wires the Show and choice buttons. btnNext is not given a listener here; advancing goes
        /// through OnBtnShow.
        /// </summary>
        protected override void Awake()
        {
            btnShow.onClick.AddListener(OnBtnShow);
            btnNext.gameObject.SetActive(false);
            btn1.onClick.AddListener(OnBtnA);
            btn2.onClick.AddListener(OnBtnB);
            btn3.onClick.AddListener(OnBtnC);      
        }
        /// <summary>
        /// Returns whether the chosen option may be taken, and pays its cost when it is. The
        /// option's array has the layout [label, kind, id, amount]; with only a label, nothing is
        /// checked. Kind 1 spends an item: coin-type items (base_type 1) come from travel coins for
        /// task type 4, and otherwise from player money, which is also logged as a daily task cost.
        /// Other items come from the travel bag for task type 4 and from the main bag otherwise.
        /// Kind 2 needs the travel clerks' total of attribute id to reach amount. Kind 3 always
        /// passes, and any other kind fails.
        /// </summary>
        bool conditionCheck(int select)
        {
            Dictionary<string, JsonData> taskConfig = GameMgr.GameDataConfig.getConfigData("data_task", talkData.taskId);
            int id = talkList[index][0];
            Dictionary<string, JsonData> talkConfig = GameMgr.GameDataConfig.getConfigData("data_task_talk", id);
            JsonData condition =null;
            if (select==1)
            {
                 condition =talkConfig[ "select_A"];
            }
            else if(select == 2)
            {
                condition = talkConfig["select_B"];
            }
            else if (select == 3)
            {
                condition = talkConfig["select_C"];
            }
            if (condition.Count > 1)
            {

                // Example: ["label", 1, itemId, 50] needs 50 of itemId and removes them on
                // success. On failure it sends a shortage tip and returns false, leaving index
                // unchanged.
                if ((int)condition[1] == 1)
                {
                    int itemId = (int)condition[2];
                    int count = (int)condition[3];
                    int base_type= (int)GameMgr.GameDataConfig.getConfigData("data_item", itemId)["base_type"];
                    if (base_type==1)
                    {

                        if ((int)taskConfig["task_type"] == 4)
                        {
                            if (TravelCtrl.GetIntance().GetTravelCion() >= count)
                            {          
                                TravelCtrl.GetIntance().UseCion(count);
                                return true;
                            }
                            else
                            {
                                EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                                return false;
                            }
                        }
                        if (PlayerCtrl.GetIntance().GetMoney() >= (int)condition[3])
                        {
                            PlayerCtrl.GetIntance().UseMoney(count, true);
                            DailyDataCtrl.GetIntance().AddOtherCost(GameBase.Type.DailyOtherType.TASK, count);
                            return true;
                        }
                        else
                        {
                            EventCenter.Send<string>(EventType.UI_TIP, "铜钱不足");
                            return false;
                        }
                    }else if((int)taskConfig["task_type"] == 4)
                    {
                        if (TravelCtrl.GetIntance().TravelBagCount(itemId,GameBase.Type.RewardType.ITEM)>=count)
                        {
                            TravelCtrl.GetIntance().UseBagItem(itemId,count , GameBase.Type.RewardType.ITEM);
                            return true;
                        }
                        else
                        {
                            EventCenter.Send<string>(EventType.UI_TIP, "道具不足");
                            return false;
                        }
                    }
                    else
                    {
                        if (BagCtrl.GetIntance().GetItemCount(itemId)>=count)
                        {
                            BagCtrl.GetIntance().UseBagItem(itemId, count);
                            return true;
                        }
                        else
                        {
                            EventCenter.Send<string>(EventType.UI_TIP, "道具不足");
                            return false;
                        }
                    }
                  
                }
                else if ((int)condition[1] == 2)
                {
                    
                    // This test only passes for task type 4. Any other task type, or a total below
                    // the amount, falls through to the attribute-shortage tip and false.
                    if ((int)taskConfig["task_type"] == 4)
                    {

                        if (TravelCtrl.GetIntance().ClerkAttrTotal((int)condition[2]) >= (int)condition[3])
                        {
                            return true;
                        }
                    }

                    string attrName = Common.GetAttrName((int)condition[2]);
                    EventCenter.Send<string>(EventType.UI_TIP, string.Format("游历员工{0}不足", attrName));
                    return false;
                }
                else if ((int)condition[1] == 3)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }

        }
        /// <summary>
        /// Hides all six panels so each entry starts from a blank dialog. A panel added for a new
        /// talk type also has to be hidden here.
        /// </summary>
        void HideOther()
        {
            GameObject systemNode = FindObj("nodeSystem");
            systemNode.SetActive(false);
            systemNode = FindObj("nodeOther");
            systemNode.SetActive(false);
            systemNode = FindObj("nodeTip");
            systemNode.SetActive(false);
            systemNode = FindObj("nodeSelect");
            systemNode.SetActive(false);
            systemNode = FindObj("nodeNote");
            systemNode.SetActive(false);
            systemNode = FindObj("nodeBoard");
            systemNode.SetActive(false);
        }
        /// <summary>
        /// Closes the dialog and completes the task with the last selectType.
        /// </summary>
        void EndTalk()
        {
            OnBtnClose();
            TaskCtrl.GetIntance().CompleteTask(talkData.taskId, selectType);
        }
        /// <summary>
        /// Scans the whole talk table for entries whose task_id matches, then sorts them by step.
        /// For example, steps 3, 1, 2 become 1, 2, 3. With no matches the list is empty, and
        /// NextTalk ends the talk at once.
        /// </summary>
        List<int[]> GetTalkList(int taskId)
        {
            List<int[]> dataList = new List<int[]>();
            Dictionary<int, Dictionary<string, JsonData>> talkDic = GameMgr.GameDataConfig.getConfig("data_task_talk");
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> obj in talkDic)
            {
                if ((int)obj.Value["task_id"] == taskId)
                {
                    dataList.Add(new int[] { obj.Key  ,(int)obj.Value["step"] });
                }
            }
            dataList.Sort((int[] a, int[] b) => {
                return a[1] - b[1];
            });
            return dataList;
        }
        /// <summary>
        /// Compares the stored talk type of the entry at indexId with mType. An out-of-range index
        /// counts as different, which forces the pop-in animation.
        /// </summary>
        bool IsSameType(int indexId, TaskTalkType mType)
        {
            if (indexId >= talkList.Count || indexId < 0) return false;
            int id = talkList[indexId][0];
            Dictionary<string, JsonData> talkConfig = GameMgr.GameDataConfig.getConfigData("data_task_talk", id);
            return (int)talkConfig["talk_type"] == (int)mType;
        }
        /// <summary>
        /// Sends the task-talk-end event whenever the dialog is destroyed, however it was closed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Send(EventType.TASK_TALK_END);
        }
    }
}
