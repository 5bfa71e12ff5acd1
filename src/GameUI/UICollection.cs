/*
 * Shows one collection entry from config data in two views: a story played as chat bubbles with a
 * typewriter effect, and an info view with icon, name, customer and description. Start reads the
 * entry id and show mode from initData and begins the story. Say, TweenText, TweenComplete and
 * NextSay form a loop that advances talkIndex one line at a time until the talk list runs out, and
 * then the info button appears. txtTweener is non-null only while a line is typing, and OnBtnNext
 * uses that to skip ahead. In BAG mode the arrow buttons request another entry, and RefreshDlg
 * restarts the story from line zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameNetCenter;
using LitJson;
using System;
using System.Collections;

namespace GameUI
{
    public class UICollection : DlgBase
    {
        private int baseId;
        private DlgShowType showType;

        private Button btnRight;
        private Button btnLeft;

        public GameObject nodeInfo;
        public GameObject nodeStory;
        public Button btnShowInfo;
        public Button btnNext;

        public GameObject content;
        public Text txtDesc; //描述文本
        private Tweener txtTweener;

        /// <summary>
        /// Indexes talkList; the line at talkIndex is drawn in the chat node numbered talkIndex +
        /// 1.
        /// </summary>
        private int talkIndex;//对话脚标
        /// <summary>
        /// Each entry is {story row key, step}, sorted by step in GetTalkList.
        /// </summary>
        private List<int[]> talkList;//对话列表

        protected override void Awake()
        {
            btnRight = FindComp<Button>(nodeInfo, "nodeShow", "btnRight");
            btnLeft = FindComp<Button>(nodeInfo, "nodeShow", "btnLeft");
            btnRight.onClick.AddListener(OnBtnRight);
            btnLeft.onClick.AddListener(OnBtnLeft);
            btnShowInfo.onClick.AddListener(OnBtnShowInfo);
            btnNext.onClick.AddListener(OnBtnNext);
        }

        protected override void Start()
        {
            base.Start();
            // initData must be a List<int> holding at least the entry id followed by a DlgShowType
            // value.
            List<int> initDataList = (List<int>)initData;
            baseId = initDataList[0];
            showType = (DlgShowType)initDataList[1];

            btnRight.gameObject.SetActive(showType == DlgShowType.BAG);
            btnLeft.gameObject.SetActive(showType == DlgShowType.BAG);

            ShowStory();
        }

        public override void RefreshDlg(System.Object data)
        {
            // Refreshes are ignored outside BAG mode, the only mode in which the arrow buttons are
            // visible.
            if (showType != DlgShowType.BAG)
            {
                return;
            }
            base.RefreshDlg(data);
            List<int> initDataList = (List<int>)initData;
            baseId = initDataList[0];
            talkIndex = 0;
            ShowStory();
        }

        #region 切换下一个图鉴

        private void OnBtnRight()
        {
            // The argument is the paging direction, +1 for the next entry and -1 for the previous
            // one.
            EventCenter.Send(EventType.UIBTN_NEXT_COLLECTION_HANDBOOK, 1);
        }

        private void OnBtnLeft()
        {
            EventCenter.Send(EventType.UIBTN_NEXT_COLLECTION_HANDBOOK, -1);
        }

        #endregion

        /// <summary>
        /// 显示宠物故事信息
        /// </summary>
        private void OnBtnShowInfo()
        {
            nodeInfo.gameObject.SetActive(true);
            nodeStory.gameObject.SetActive(false);
            btnShowInfo.gameObject.SetActive(true);
            SetNodeShow();

            ResetDesc();
        }

        //解锁状态信息
        private void SetNodeShow()
        {
            GameObject node = FindObj(nodeInfo, "nodeShow");
            Text txtName = FindComp<Text>(node, "txtName");
            Image img = FindComp<Image>(node, "imgHead");
            Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_collection", baseId);

            img.sprite = GameMgr.TextrueManager.GetUISpr("ItemIcon-" + (string)baseData["icon"]);   //图片
            img.SetNativeSize();

            txtName.text = (string)baseData["name"];                           //名字
            FindComp<Text>(node, "txtCustomer").text = (string)baseData["customer"];   //相遇客人
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            ResetDesc();
        }

        //重置描述
        private void ResetDesc()
        {
            Dictionary<string, JsonData> baseData = GameMgr.GameDataConfig.getConfigData("data_collection", baseId);
            txtDesc.text = (string)baseData["desc1"];

            // The resize runs as a deferred frame task so that the height read from txtDesc comes
            // from the new text after layout.
            GTimer.GetIntance().AddFrameTask(() =>
            {
                resetContentSize();

            }, 2, 1);
        }

        private void resetContentSize()
        {
            RectTransform txtRect = txtDesc.GetComponent<RectTransform>();

            // The width is fixed at 460, and the height is the text height plus 20, so text 300
            // tall gives content 320 tall; the text then fades to full alpha over one second.
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(460, txtRect.sizeDelta.y + 20);
            txtDesc.DOFade(1, 1);
        }

        #region 图鉴故事切换
        private void OnBtnNext()
        {
            // Between lines, or after the story ends, no tween exists and the click does nothing.
            if (txtTweener == null)
                return;

            // Completing the tween shows the whole line at once and fires OnComplete, so a skipped
            // line still advances through TweenComplete.
            txtTweener.Complete();
        }
        //显示和风格白物语
        private void ShowStory()
        {
            nodeInfo.gameObject.SetActive(false);
            nodeStory.gameObject.SetActive(true);
            btnShowInfo.gameObject.SetActive(false);

            int prevCount = talkList == null ? 0 : talkList.Count;
            talkList = GetTalkList(baseId);

            //隐藏chat
            GameObject nodeChat = FindObj(nodeStory, "nodeChat");
            // Chat nodes are numbered from 1 and matched to talk lines; those left from a longer
            // previous story are hidden too, and missing nodes are skipped.
            for (int i = 1; i <= Mathf.Max(prevCount, talkList.Count); i++)
            {
                GameObject chat = FindObj(nodeChat, "chat" + i);
                if (chat)
                    chat.SetActive(false);
            }
            Say();
        }

        //开始对话
        private void Say()
        {
            int pageIndex = talkIndex;
            // Past the last line the story is finished and the info button that ShowStory hid is
            // shown again.
            if (pageIndex >= talkList.Count)
            {
                btnShowInfo.gameObject.SetActive(true);
                return;
            }
            GameObject nodeChat = FindObj(nodeStory, "nodeChat");
            GameObject chat = FindObj(nodeChat, "chat" + (pageIndex + 1));
            Text txt = FindComp<Text>(chat, "Text");
            Image img = FindComp<Image>(chat, "imgRole");
            chat.SetActive(true);
            int taskId = talkList[pageIndex][0];
            Dictionary<string, JsonData> baseData = GetConfigData("data_collection_story", taskId);
            TweenText(txt, (string)baseData["talk"]);
            Dictionary<string, JsonData> roleData = GetConfigData("data_customer", (int)baseData["role_id"]);

            img.sprite = GameBase.Common.GetCustomerRoleSpr((string)roleData["res_name"]);
            img.SetNativeSize();
            // Even-indexed lines mirror the role image horizontally, while odd ones keep the
            // normal scale, so index 0 is flipped, index 1 is not, and so on.
            if (pageIndex % 2 == 0)
            {
                img.transform.localScale = new Vector3(-1.5f, 1.5f, 1.5f);
            }
            else
            {
                img.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
        }

        //打字机动画
        private void TweenText(Text txt, string str)
        {
            txt.text = "";
            string convStr = GameBase.Common.convHtml(str);
            // The duration is 0.1 s per unit of GetStrLen on the raw string, so a length of 30
            // types over 3 seconds at a linear pace.
            float len = GameBase.Common.GetStrLen(str) * 0.1f;
            txtTweener = txt.DOText(convStr, len).OnComplete(TweenComplete).SetEase(Ease.Linear);
        }

        private void TweenComplete()
        {
            // Cleared first so that OnBtnNext does nothing during the half-second pause before the
            // next line.
            txtTweener = null;
            talkIndex++;
            StartCoroutine(NextSay());
        }
        IEnumerator NextSay()
        {
            yield return new WaitForSeconds(0.5f);
            Say();
        }

        //获取文本列表按顺序
        private List<int[]> GetTalkList(int taskId)
        {
            List<int[]> list = new List<int[]>();
            // Scans the whole story table and keeps the rows whose talk_id equals the collection
            // id.
            foreach (KeyValuePair<int, Dictionary<string, JsonData>> kv in GameMgr.GameDataConfig.getConfig("data_collection_story"))
            {
                if ((int)kv.Value["talk_id"] != taskId)
                {
                    continue;
                }
                list.Add(new int[] { kv.Key, (int)kv.Value["step"] });
            }

            // Ascending by step, so rows with steps 3, 1, 2 play as 1, 2, 3.
            list.Sort((int[] a, int[] b) =>
            {
                return a[1] - b[1];
            });
            return list;
        }

        #endregion

    }


}
