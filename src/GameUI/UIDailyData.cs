/*
 * Shows a summary of the previous game day's income and expenses. A detail view adds an itemized
 * scrolling list and a bar-and-line profit chart. SetDayInfo builds dayInfoList, which the scroll
 * view reads back through the OnRefreshNode callback, and it sets year and isYear. SetMonSheet
 * reads year, so OnBtnShowDetail must call SetDayInfo first. When the previous day falls in month
 * 12, the first confirm press swaps in a yearly chart, and a later press closes the dialog and
 * opens the save screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Control;
using DG.Tweening;

namespace GameUI
{
    /// <summary>
    /// Dialog that fills its widgets from DailyDataCtrl, ContestCtrl and the game config tables; it
    /// wires its buttons and scroll view in Awake and fills the summary in Start.
    /// </summary>
    public class UIDailyData : DlgBase
    {
        /// <summary>
        /// One row of the detail list: type 1 rows are income and type 2 rows are expenses, which
        /// are shown with a leading minus sign; isTitle picks the title or the content sub-node of
        /// the cell.
        /// </summary>
        class DayInfo
        {
            public bool isTitle;
            public int type;
            public string name;
            public float value;
            public DayInfo(int type, bool isTitle, string name, float value)
            {
                this.type = type;
                this.isTitle = isTitle;
                this.name = name;
                this.value = value;
            }
        }

        /// <summary>
        /// Pixel height that the largest absolute chart value fills; every bar height and label
        /// offset is scaled against it.
        /// </summary>
        private const float MaxHeiht = 225f;
        public GameObject nodeSum;
        public GameObject nodeDetail;
        public GameObject content;
        public GameObject line;
        public GameObject panelChart;
        public GameObject panelChartXY;
        public Text txtTime;
        public Button btnSure1;
        public Button btnSure2;
        public Button btnDetail;

        /// <summary>
        /// Pool of line segments for the chart, created lazily by GetLine with the template line as
        /// its first element.
        /// </summary>
        private List<GameObject> lineList = null;
        /// <summary>
        /// Set by SetDayInfo when the previous day is in month 12; the next OnBtnSure consumes it
        /// to show the yearly chart instead of closing.
        /// </summary>
        private bool isYear = false;
        /// <summary>
        /// Year of the previous day's data, stored by SetDayInfo and passed to GetMonIncomeList in
        /// SetMonSheet.
        /// </summary>
        private int year = 0;

        public CircularScrollView.UICircularScrollView dayListView;
        /// <summary>
        /// Rows built by SetDayInfo; OnRefreshNode reads them with the scroll view's index minus
        /// one.
        /// </summary>
        private List<UIDailyData.DayInfo> dayInfoList;

        protected override void Awake()
        {
            base.Awake();
            btnSure1.onClick.AddListener(OnBtnSure);
            btnSure2.onClick.AddListener(OnBtnSure);
            btnDetail.onClick.AddListener(OnBtnShowDetail);

            // Registers the cell-fill callback; nothing is drawn until SetDayInfo calls ShowList.
            dayListView.Init(OnRefreshNode);

            isYear = false;
            // The template segment starts hidden so that GetLine can hand it out as a free pooled
            // item.
            line.SetActive(false);
        }
        protected override void Start()
        {
            // The cast throws InvalidCastException if initData is non-null and not a List<int>;
            // the list is not used afterwards.
            List<int> list = (List<int>)initData;
            SetTip();
            SetSumInfo();

            GameMap.GameTimeData gameTime = GameMap.TimeMgr.GetIntance().GetGameTime();
            // Year and month strings are joined with no separator.
            txtTime.text = gameTime.yearStr() + gameTime.monStr();

            // Stretches the imgBg background to the parent canvas rect; the parent must be a
            // RectTransform for the cast to yield a usable value.
            RectTransform contentRt = FindObj("imgBg").GetComponent<RectTransform>();
            RectTransform canvesRt = transform.parent as RectTransform;
            contentRt.sizeDelta = new Vector2(canvesRt.rect.width, canvesRt.rect.height);
        }

        public void SetTip()
        {
            var txtTip = FindComp<Text>("nodeTip", "txtTip");
            Dictionary<int, Dictionary<string, JsonData>> dicTips = GameMgr.GameDataConfig.getConfig("data_game_tips");
            var count = dicTips.Count;
            // Unity's integer Range excludes its upper bound, so the index runs from 1 to count;
            // for 5 tips it is 1..5. The lookup therefore expects keys numbered 1..count, and any
            // gap raises KeyNotFoundException.
            var index = UnityEngine.Random.Range(1, count + 1);
            Dictionary<string, JsonData> data = dicTips[index];
            var sTip = (string)data["desc"];
            var showTip = sTip;
            txtTip.text = showTip;
        }

        private void SetSumInfo()
        {
            nodeSum.SetActive(true);
            nodeDetail.SetActive(false);
            GameNetCenter.LocalDataType.DailyIncomeData dailyData = ControlBase<DailyDataCtrl>.GetIntance().GetPreDayData();

            // Each menuList entry counts as one customer, and the dish count sums their infoList
            // sizes; entries with 2, 1 and 4 dishes give 3 customers and 7 dishes.
            int customerCount = dailyData.menuList.Count;
            int menuCount = 0;

            for (int i = 0; i < dailyData.menuList.Count; i++)
            {
                menuCount += dailyData.menuList[i].infoList.Count;
            }

            // Example: inMenu 500 and inTips 50 give 550 in, expenses of 100+80+120 give 300 out,
            // and the income shown is 250.
            int totalIn = dailyData.inMenu + dailyData.inTips;
            int totalOut = dailyData.outClerk + dailyData.outTable + dailyData.outPurchase; 

            GameObject nodeData = FindObj(nodeSum, "sum");
            FindComp<Text>(nodeData, "nodeCustomer", "txtValue").text = customerCount.ToString();
            FindComp<Text>(nodeData, "nodeMenu", "txtValue").text = menuCount.ToString();
            FindComp<Text>(nodeData, "nodeIn", "txtValue").text = totalIn.ToString();
            FindComp<Text>(nodeData, "nodeOut", "txtValue").text = totalOut.ToString();
            FindComp<Text>(nodeData, "nodeIncome", "txtValue").text = (totalIn - totalOut).ToString();

            // Recomputes the same net value (250 in the example above), which UpdateMaxDayIncome
            // uses to report whether it is a new daily record.
            int sell = dailyData.outTable + dailyData.outClerk + dailyData.outPurchase;
            int exits = dailyData.inMenu + dailyData.inTips - sell;
            var isNew = ControlBase<DailyDataCtrl>.GetIntance().UpdateMaxDayIncome(exits);
            var img = FindComp<Image>(nodeData, "nodeIncome", "imgNew");
            img.gameObject.SetActive(isNew);
            if (isNew)
            {
                // Six yoyo loops of 0.5 s give three fade-out/fade-in cycles, and an even loop
                // count leaves the badge fully visible at the end.
                img.DOFade(0, 0.5f).SetLoops(6,LoopType.Yoyo);
            }
            var nodeNext = FindObj(nodeData, "nodeNext");
            var jsonRank = ControlBase<ContestCtrl>.GetIntance().GetWealthRank();
            Dictionary<int, Dictionary<string, JsonData>> specialConfig = GetConfig("data_stress_spec");
            var nextIndex = 0;
            bool isOver = false;
            // Finds the first config row whose rank equals the current wealth rank and takes its
            // next field; a next of 0 marks the last target, and the node is hidden.
            foreach (var item in specialConfig)
            {
                if ((int)item.Value["rank"]  == jsonRank)
                {
                    nextIndex = (int)item.Value["next"];
                    if (nextIndex == 0)
                    {
                        isOver = true;
                        break;
                    } 
                    break;
                }
            }
            
            if (isOver)
            {
                nodeNext.SetActive(false);
                return;
            }

            nodeNext.SetActive(true);
            // No matching rank row leaves nextIndex at 0 without setting isOver, so the first
            // target (row 1) is shown.
            if (nextIndex == 0)
            {
                nextIndex = 1;
            }

            var cuttrntConfig = GetConfigData("data_stress_spec", nextIndex);
            FindComp<Text>(nodeNext, "txtValue").text = ((int)cuttrntConfig["wealth"]).ToString();

            // If today's net profit reaches the target, the label either says the final target is
            // complete, when that row has no next, or advances to the following row's wealth, and
            // then blinks.
            if (exits >= (int)cuttrntConfig["wealth"])
            {
                if ((int)cuttrntConfig["next"] == 0)
                {
                    FindComp<Text>(nodeNext, "txtValue").text = "";
                    FindComp<Text>(nodeNext).text = "最大目标完成";
                }
                else 
                {
                    var nextConfig = GetConfigData("data_stress_spec", (int)cuttrntConfig["next"]);
                    FindComp<Text>(nodeNext, "txtValue").text = ((int)nextConfig["wealth"]).ToString();
                }
                FindComp<Text>(nodeNext).DOFade(0, 0.5f).SetLoops(6, LoopType.Yoyo);
            }
        }


        /// <summary>
        /// SetDayInfo must run before SetMonSheet because it sets the year that the monthly chart
        /// loads.
        /// </summary>
        private void OnBtnShowDetail()
        {
            SetDayInfo();
            SetMonSheet();
            nodeSum.SetActive(false);
            nodeDetail.SetActive(true);
        }

        public void SetDayInfo()
        {
            GameNetCenter.LocalDataType.DailyIncomeData dailyData = ControlBase<DailyDataCtrl>.GetIntance().GetPreDayData();
            year = dailyData.year;
            // The button label changes to "next step" here, and only OnBtnSure sets isYear back to
            // false.
            if (dailyData.mon == 12)
            {
                isYear = true;
                FindComp<Text>(btnSure2.gameObject, "Text").text = "下一步";
            }

            dayInfoList = new List<DayInfo>();
            // Title row for business income, equal to inMenu plus inTips.
            dayInfoList.Add(new DayInfo(1, true, "营业收入:", dailyData.inMenu + dailyData.inTips));

            // Each entry is [menu id, times ordered, summed sell]; the loop index is 1-based, so
            // entries are read at i - 1.
            List<int[]> listData = GetMenuList(dailyData.menuList);
            float totalMenuIncome = 0f;
            for (int i = 1; i <= listData.Count; i++)
            {
                Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_menu", listData[i - 1][0]);
                var info = new DayInfo(1, false, (string)data["name"] + "  " + GameBase.Common.SwitchBigNum(listData[i - 1][1]) + "份", listData[i - 1][2]);
                dayInfoList.Add(info);
                totalMenuIncome += listData[i - 1][2];
            }
            int totalSeat = 0;
            int totalTip = 0;
            // Adds up seat fees and tips over all orders for the two rows below.
            for (int i = 0; i < dailyData.menuList.Count; i++)
            {
                totalSeat += dailyData.menuList[i].seat_income;
                totalTip += dailyData.menuList[i].tips;
            }

            dayInfoList.Add(new DayInfo(1, false, "茶位费:", totalSeat));
            dayInfoList.Add(new DayInfo(1, false, "小费:", totalTip));
            // Remainder of menu income not covered by dish sales and seat fees; for example,
            // inMenu 500 minus 420 in dishes and 30 in seats gives 50.
            dayInfoList.Add(new DayInfo(1, false, "收益加成:", dailyData.inMenu - totalMenuIncome - totalSeat));

            var totalOut = dailyData.outClerk + dailyData.outTable + dailyData.outPurchase;

            // Type 2 rows, both the expense total and its three parts, are shown with a minus sign
            // by OnRefreshNode.
            dayInfoList.Add(new DayInfo(2, true, "日常支出:", totalOut));
            dayInfoList.Add(new DayInfo(2, false, "员工成本:", dailyData.outClerk));
            dayInfoList.Add(new DayInfo(2, false, "设施成本:", dailyData.outTable));
            dayInfoList.Add(new DayInfo(2, false, "采买成本:", dailyData.outPurchase));
            dayInfoList.Add(new DayInfo(1, true, "其他收入:", dailyData.inOther));
            dayInfoList.Add(new DayInfo(2, true, "其他支出:", dailyData.outOther));

            // The scroll view then calls OnRefreshNode for the visible cells.
            dayListView.ShowList(dayInfoList.Count);

            // Example: inMenu 500 minus expenses 300 plus tips 50 shows 250.
            SetNodeInfoColor("nodeIncome", "营业利润：", dailyData.inMenu - totalOut + totalTip);
        }

        private void SetNodeInfoColor(string name, string type, int count)
        {
            GameObject node = FindObj(nodeDetail, "nodeDay");
            Text txtTitle = FindComp<Text>(node, name, "txtTitle");
            Text txtValue = FindComp<Text>(node, name, "txtValue");

            txtTitle.text = type;
            txtValue.text = count.ToString();
        }

        /// <summary>
        /// The index arrives 1-based, hence dayInfoList[index - 1]. Only one of the two sub-nodes
        /// is active, and its value text is the float's ToString, prefixed with "-" for type 2.
        /// </summary>
        private void OnRefreshNode(GameObject cell, int index)
        {
            GameObject nodeTitle = FindObj(cell, "nodeTitle");
            GameObject nodeContent = FindObj(cell, "nodeContent");

            DayInfo info = dayInfoList[index - 1];
            if (info.isTitle)
            {
                nodeTitle.gameObject.SetActive(true);
                nodeContent.gameObject.SetActive(false);
                Text txtTitle = FindComp<Text>(nodeTitle, "txtTitle");
                Text txtValue = FindComp<Text>(nodeTitle, "txtValue");
                txtTitle.text = info.name;
                if (info.type == 2)
                {
                    txtValue.text = "-" + info.value.ToString();
                    return;
                }
                txtValue.text = info.value.ToString();
                return;
            }

            nodeTitle.gameObject.SetActive(false);
            nodeContent.gameObject.SetActive(true);

            Text txtContentTitle = FindComp<Text>(nodeContent, "txtTitle");
            Text txtContentValue = FindComp<Text>(nodeContent, "txtValue");
            txtContentTitle.text = info.name;
            if (info.type == 2)
            {
                txtContentValue.text = "-" + info.value.ToString();
                return;
            }
            
            txtContentValue.text = info.value.ToString();
        }


        private void SetMonSheet()
        {
            GameObject title = FindObj(nodeDetail, "nodeChart", "nodeTitle");
            FindComp<Text>(title, "txtTitle").text = "月度利润";
            // Entries are [month, profit], sorted ascending by month.
            List<int[]> listData = ControlBase<DailyDataCtrl>.GetIntance().GetMonIncomeList(year);
            listData.Sort(new Comparison<int[]>((a, b) => { return a[0] - b[0]; }));

            // Both bounds start at 0, so the scale always includes zero. The larger absolute value
            // becomes max: profits of 300, -800 and 500 give 800.
            double max = 0;
            double min = 0;
            listData.ForEach((data) =>
            {
                max = Math.Max(max, data[1]);
                min = Math.Min(min, data[1]);
            });

            if (Math.Abs(min) > max)
            {
                max = Math.Abs(min);
            }

            // Rounds max up to a whole number of GetMaxChat steps; with a step of 200, 850 becomes
            // 5 × 200 = 1000.
            float per = GameBase.Common.GetMaxChat(max);
            var perCount = Math.Ceiling(max / per);
            max = perCount * per;

            var panelValue = FindObj(nodeDetail, "nodeChart", "chart");
            var panelY = FindObj(panelValue, "panelValueY");
            // Axis labels txtY0..txtY10 each add a tenth of max, so max 1000 gives 0, 100, ...
            // 1000.
            FindComp<Text>(panelY, $"txtY{0}").text = "0";
            for (int i = 1; i <= 10; i++)
            {
                FindComp<Text>(panelY, $"txtY{i}").text = ((max / 10) * i).ToString();
            }

            GameObject panel1 = panelChart;
            int listCount = listData.Count;
            // Each bar takes 40 units, with a minimum width of 465: 12 months give 480, and 5
            // months stay at 465.
            int sizeWidth = 40 * listCount;
            float maxWidth = sizeWidth > 465 ? sizeWidth : 465;
            panelChart.GetComponent<RectTransform>().sizeDelta = new Vector3(maxWidth, MaxHeiht, 0);
            content.GetComponent<RectTransform>().sizeDelta = new Vector3(maxWidth, 252, 0);
            // childCount is read before ClearPanel, and child 0 serves as the template for any
            // extra bars instantiated below.
            int childCount = panelChart.transform.childCount;
            var panelChart1item = panel1.transform.GetChild(0).gameObject;
            ClearPanel();
            for (int i = 0; i < listCount; i++)
            {
                GameObject item = null;
                // Existing children are reused, and bars beyond the current child count are cloned
                // under the chart panel with unit scale.
                if (i >= childCount)
                {
                    item = UnityEngine.Object.Instantiate(panelChart1item);
                    item.transform.SetParent(panel1.transform);
                    item.transform.localScale = Vector3.one;
                }
                else
                {
                    item = panel1.transform.GetChild(i).gameObject;
                }

                item.gameObject.SetActive(true);
                int[] data = listData[i];
                Text txtTime = FindComp<Text>(item.gameObject, "txtTime");
                Text txtValue = FindComp<Text>(item.gameObject, "txtValue");
                Image imgNum = FindComp<Image>(item.gameObject, "imgNum");
                imgNum.gameObject.SetActive(true);
                txtTime.text = GameBase.Common.SwitchBigNum(data[0]) + "月";
                txtValue.text = data[1].ToString();
                txtValue.horizontalOverflow = HorizontalWrapMode.Overflow;
                // Bar height is |profit| / max × MaxHeiht; 500 against 1000 gives 112.5, with the
                // label 15 units above. Negative values draw the same upward height in red.
                if (data[1] >= 0)
                {
                    float y = (float)(data[1] / max * MaxHeiht);
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(40, y);
                    imgNum.GetComponent<Image>().color = Color.white;
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y + 15);
                    txtValue.color = Color.green;
                }
                else
                {
                    float y = (float)((-data[1]) / max * MaxHeiht);
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(40, y);
                    imgNum.GetComponent<Image>().color = Color.red;
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y + 15);
                    txtValue.color = Color.red;
                }
            }

            // Forces layout now, and SetLine still waits one frame before reading the label
            // positions.
            LayoutRebuilder.ForceRebuildLayoutImmediate(panelChart.GetComponent<RectTransform>());
            StartCoroutine(SetLine(listCount));
        }

        /// <summary>
        /// Works like SetMonSheet, but for yearly profit, with 32-wide bars, colours from
        /// GameBase.Constant and a lower limit of 1000 on the scale.
        /// </summary>
        private void SetYearSheet()
        {
            GameObject title = FindObj(nodeDetail, "nodeChart", "nodeTitle");
            FindComp<Text>(title, "txtTitle").text = "年度利润";
            List<int[]> listData = ControlBase<DailyDataCtrl>.GetIntance().GetYearIncomeList();
            // Removes entries from index 0 until at most 12 remain, before sorting by year.
            while (true)
            {
                if (listData.Count <= 12)
                {
                    break;
                }
                listData.RemoveAt(0);
            }
            listData.Sort(new Comparison<int[]>((a, b) => { return a[0] - b[0]; }));

            double max = 0;
            double min = 0;
            listData.ForEach((data) =>
            {
                max = Math.Max(max, data[1]);
                min = Math.Min(min, data[1]);
            });

            if (Math.Abs(min) > max)
            {
                max = Math.Abs(min);
            }

            float per = GameBase.Common.GetMaxChat(max);
            var panelValue = FindObj(nodeDetail, "nodeChart", "chart");
            var perCount = Math.Ceiling(max / per);
            // Small ranges are raised to 1000; for example, a max of 300 with a step of 100 stays
            // 300 and becomes 1000.
            max = Math.Max(1000, perCount * per);

            var panelY = FindObj(panelValue, "panelValueY");
            FindComp<Text>(panelY, $"txtY{0}").text = "0";
            for (int i = 1; i <= 10; i++)
            {
                FindComp<Text>(panelY, $"txtY{i}").text = ((max / 10) * i).ToString();
            }

            int childCount = panelChart.transform.childCount;
            int listCount = listData.Count;
            int sizeWidth = 40 * listCount;
            float maxWidth = sizeWidth > 465 ? sizeWidth : 465;
            panelChart.GetComponent<RectTransform>().sizeDelta = new Vector3(maxWidth, MaxHeiht, 0);
            content.GetComponent<RectTransform>().sizeDelta = new Vector3(maxWidth, 252, 0);
            GameObject panel1 = panelChart;
            var panelChart1item = panel1.transform.GetChild(0).gameObject;
            ClearPanel();
            for (int i = 0; i < listCount; i++)
            {
                GameObject item = null;
                if (i >= childCount)
                {
                    item = UnityEngine.Object.Instantiate(panelChart1item);
                    item.transform.SetParent(panel1.transform);
                    item.transform.localScale = Vector3.one;
                }
                else
                {
                    item = panel1.transform.GetChild(i).gameObject;
                }

                item.SetActive(true);
                int[] data = listData[i];
                Text txtTime = FindComp<Text>(item, "txtTime");
                Text txtValue = FindComp<Text>(item, "txtValue");
                Image imgNum = FindComp<Image>(item, "imgNum");
                imgNum.gameObject.SetActive(true);
                // The label wraps the year number as "Nth year".
                txtTime.text = "第" + GameBase.Common.SwitchBigNum(data[0]) + "年";
                txtValue.text = data[1].ToString();
                if (data[1] >= 0)
                {
                    float y = (float)(data[1] / max * MaxHeiht);
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(32, y);
                    imgNum.GetComponent<Image>().color = Color.white;
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y + 15);
                    txtValue.color = GameBase.Constant.ColorTab;
                }
                else
                {
                    float y = (float)((-data[1]) / max * MaxHeiht);
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(32, y);
                    imgNum.GetComponent<Image>().color = Color.red;
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, y + 15);
                    txtValue.color = GameBase.Constant.ColorRed;
                }
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(panelChart.GetComponent<RectTransform>());
            StartCoroutine(SetLine(listCount));
        }


        /// <summary>
        /// Blanks the first 12 children and hides their bars, and deactivates any beyond 12. The
        /// chart loops reactivate later children when they have more than 12 entries.
        /// </summary>
        private void ClearPanel()
        {
            int childCount = panelChart.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                var item = panelChart.transform.GetChild(i).gameObject;
                if (i >= 12)
                {
                    item.SetActive(false);
                    continue;
                }

                item.SetActive(true);
                Text txtTime = FindComp<Text>(item.gameObject, "txtTime");
                Text txtValue = FindComp<Text>(item.gameObject, "txtValue");
                Image imgNum = FindComp<Image>(item.gameObject, "imgNum");
                imgNum.gameObject.SetActive(false);
                txtTime.text = "";
                txtValue.text = "";
            }
        }

        /// <summary>
        /// Hides the old segments and waits one frame so the bars' layout is settled. Each label's
        /// world position, 5 units lower, is then converted into content's local space.
        /// </summary>
        private IEnumerator SetLine(int len)
        {
            HideLine();
            yield return null;
            List<Vector3> points = new List<Vector3>();
            for (int i = 0; i < len; i++)
            {
                Transform item = panelChart.transform.GetChild(i);
                var txtData = FindComp<Text>(item.gameObject, "txtValue");
                var pos = content.transform.InverseTransformPoint(txtData.gameObject.transform.position - new Vector3(0, 5, 0));
                points.Add(pos);
            }

            // With fewer than two points there is nothing to connect.
            if (points.Count <= 1)
            {
                yield break;
            }

            for (int i = 0; i < points.Count - 1; i++)
            {
                Vector3 prePoint = points[i];
                Vector3 currentPoint = points[i + 1];

                GameObject item = GetLine();
                item.transform.localPosition = currentPoint;
                item.GetComponent<RectTransform>().sizeDelta = new Vector2(4, Vector3.Distance(prePoint, currentPoint));
                // Turns each segment so its local up axis points from the current point back to
                // the previous one. For prev (0,0) and current (40,30), the length is 50 and atan2
                // gives about -143.1°, so the z rotation is about 126.9°.
                var angle = Math.Atan2(prePoint.y - currentPoint.y, prePoint.x - currentPoint.x) * 180 / Math.PI;
                item.transform.rotation = Quaternion.Euler(0, 0, (float)angle + 270);
                item.SetActive(true);
            }
        }

        /// <summary>
        /// Returns the first inactive pooled segment, or clones the template under content. It
        /// depends on HideLine having deactivated the pool at the start of SetLine.
        /// </summary>
        private GameObject GetLine()
        {
            if (lineList == null)
            {
                lineList = new List<GameObject>();
                lineList.Add(line);
            }

            foreach (var item in lineList)
            {
                if (!item.activeSelf)
                {
                    return item;
                }
            }

            GameObject newItem = UnityEngine.Object.Instantiate(line);
            newItem.transform.SetParent(content.transform);
            newItem.transform.localScale = Vector3.one;
            lineList.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Does nothing before the first GetLine call has created the pool.
        /// </summary>
        private void HideLine()
        {
            if (lineList == null)
            {
                return;
            }

            foreach (var item in lineList)
            {
                item.SetActive(false);
            }
        }

        /// <summary>
        /// Sums the sell values of every dish in every order.
        /// </summary>
        private int GetTotalSell(List<GameNetCenter.LocalDataType.DailyMenu> listData)
        {
            var totalSell = 0;
            foreach (var item in listData)
            {
                foreach (var menu in item.infoList)
                {
                    totalSell += menu.sell;
                }
            }
            return totalSell;
        }

        /// <summary>
        /// Groups dishes by id into [id, count, summed sell] with a linear search. A(10), B(5),
        /// A(10) gives [A,2,20] and [B,1,5].
        /// </summary>
        private List<int[]> GetMenuList(List<GameNetCenter.LocalDataType.DailyMenu> menuList)
        {
            List<int[]> listData = new List<int[]>();
            foreach (var item in menuList)
            {
                foreach (var menu in item.infoList)
                {
                    bool isExits = false;
                    for (int i = 0; i < listData.Count; i++)
                    {
                        if (listData[i][0] == menu.id)
                        {
                            listData[i][1]++;
                            listData[i][2]+= menu.sell;
                            isExits = true;
                            break;
                        }
                    }

                    if (!isExits)
                    {
                        int[] _info = new int[3];
                        _info[0] = menu.id;
                        _info[1] = 1;
                        _info[2] = menu.sell;
                        listData.Add(_info);
                    }
                }
            }

            // Sorts by order count in descending order; List.Sort is unstable, so dishes with
            // equal counts may appear in either order.
            listData.Sort(new Comparison<int[]>((a, b) => { return (b[1] - a[1]); }));

            return listData;
        }

        /// <summary>
        /// Both confirm buttons share this handler. With isYear set, the first press restores the
        /// "confirm" label and shows the yearly chart, leaving the dialog open.
        /// </summary>
        private void OnBtnSure()
        {
            if (isYear)
            {
                isYear = false;
                FindComp<Text>(btnSure2.gameObject, "Text").text = "确认";
                SetYearSheet();
                return;
            }

            OnBtnClose();
            ControlBase<HeroMarketCtrl>.GetIntance().ResetWatchTimes();
            ControlBase<MenuCtrl>.GetIntance().UpdataResearchDay();
            // The save screen opens with the parameters [0, 1] after the dialog closes and the
            // watch-time and research-day counters update.
            var ps = new List<int>();
            ps.Add(0);
            ps.Add(1);
            UIMgr.OpenUI("UISave", ps);
        }
    }
}
