/*
 * Shows the ledger dialog, which switches between a book panel and a purchase panel. The book
 * panel lists one day's income and expense rows in a recycled scroll list and shows a profit
 * figure. It also draws a bar chart of monthly or yearly income, with line segments joining the
 * bar labels, and the tab callback picks monthly or yearly. Start must run SetDayInfo before
 * SetMonSheet, because SetDayInfo stores the year that the monthly chart reads. Chart cells are
 * reused children of panelChart and line segments come from a pool, so each redraw clears and
 * hides them before filling again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameBase;
using GameMap;
using GameMgr;
using GameNetCenter.LocalDataType;
using GameUI.Comp;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Control;

namespace GameUI
{
    public class UIBook : DlgBase
    {
        /// <summary>
        /// Full bar height in chart units: a bar whose value equals the axis maximum is drawn this
        /// tall, and the chart panel is given this height.
        /// </summary>
        const float MaxHeiht = 225f;
        public TabBtn dataTabBtn;
        public CircularScrollView.UICircularScrollView listTip;
        public CircularScrollView.UICircularScrollView dayListView;
        public GameObject content;
        public GameObject line;
        public GameObject panelChart;
        public GameObject panelChartXY;
        public Button btnBook;
        public Button btnPurchase;
        public Image imgBtn;

        private List<int> clerkList;
        /// <summary>
        /// Tip strings for listTip, filled by SetTip and read by OnRefreshTip with 1-based indices.
        /// </summary>
        private List<string> strTipList;
        /// <summary>
        /// Pool of line segment objects. GetLine creates it on first use, with the line template
        /// itself as its first entry.
        /// </summary>
        private List<GameObject> lineList;
        /// <summary>
        /// Year of the day record loaded by SetDayInfo. SetMonSheet asks for that year's monthly
        /// totals, so SetDayInfo must run first.
        /// </summary>
        private int year;
        private bool isYear;
        /// <summary>
        /// Rows for dayListView in display order, read by OnRefreshNode through a 1-based index.
        /// </summary>
        private List<DayInfo> dayInfoList;
        /// <summary>
        /// Shown panel: 0 is book, 1 is purchase. Starting at 1 lets the first OnBtnBook call in
        /// Start pass its guard and switch to the book panel.
        /// </summary>
        private int panelType = 1;

        Color onColor = new Color32(255, 0, 0, 200);
        Color offColor = new Color32(50, 50, 50, 200);
        /// <summary>
        /// Registers the callbacks for the tab control and both scroll lists before Start fills the
        /// lists with ShowList.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            dataTabBtn.Init(onBtnData);
            listTip.Init(OnRefreshTip);
            dayListView.Init(OnRefreshNode);
            ShowDaliData();
        }

        /// <summary>
        /// Dragging stays off while the lists are filled here and is turned back on in StartEnd.
        /// </summary>
        protected override void Start()
        {
            listTip.dragEnable(false);
            dayListView.dragEnable(false);
            base.Start();
            OnBtnBook();
            SetDayInfo();
            SetMonSheet();
            SetTip();
            btnBook.onClick.AddListener(OnBtnBook);
            btnPurchase.onClick.AddListener(OnBtnPurchase);
        }

        protected override void StartEnd()
        {
            base.StartEnd();
            listTip.dragEnable(true);
            dayListView.dragEnable(true);
        }


        /// <summary>
        /// Tab 0 shows the monthly chart; any other index shows the yearly chart.
        /// </summary>
        private void onBtnData(int index)
        {
            if (index == 0)
            {
                SetMonSheet();
            }
            else
            {
                SetYearSheet();
            }
        }

        /// <summary>
        /// Shows the book panel, highlights its tab text and sets the indicator image to normal
        /// scale. It returns early if that panel is already shown.
        /// </summary>
        private void OnBtnBook()
        {
            if (panelType == 0)
            {
                return;
            }
            panelType = 0;
            FindObj("PanelExcel").SetActive(true);
            FindObj("UIPurchase").SetActive(false);
            this.FindComp<Text>(btnBook.gameObject, "Text").color = Constant.ColorTab;
            this.FindComp<Text>(btnPurchase.gameObject, "Text").color = Constant.ColorTip;
            imgBtn.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        private void OnBtnPurchase()
        {
            if (panelType == 1)
            {
                return;
            }
            panelType = 1;
            FindObj("PanelExcel").SetActive(false);
            FindObj("UIPurchase").SetActive(true);
            this.FindComp<Text>(btnBook.gameObject, "Text").color = Constant.ColorTip;
            this.FindComp<Text>(btnPurchase.gameObject, "Text").color = Constant.ColorTab;
            // A negative X scale mirrors the indicator image horizontally; OnBtnBook restores it.
            imgBtn.gameObject.transform.localScale = new Vector3(-1, 1, 1);
        }

        /// <summary>
        /// Keeps the line template hidden, so it shows only once SetLine activates it as a segment.
        /// </summary>
        private void ShowDaliData()
        {
            isYear = false;
            line.SetActive(false);
        }
        /// <summary>
        /// Fills the day rows from today's record during daytime, otherwise from the previous day's
        /// record, then sets the profit line. Row order: income title, one row per dish, seat, tip
        /// and bonus rows, expense title with its three rows, then the other-income and
        /// other-expense titles.
        /// </summary>
        public void SetDayInfo()
        {
            TimeMgr mgr = TimeMgr.GetIntance();
            GameTimeData now = mgr.GetGameTime();
            DailyIncomeData dailyData = null;
            if (now.IsDayTime())
            {
                dailyData = DailyDataCtrl.GetIntance().GetToDayData();
            }
            else
            {
                dailyData = DailyDataCtrl.GetIntance().GetPreDayData();
            }
            year = dailyData.year;
            FindObj("PanelExcel", "nodeDay");
            dayInfoList = new List<DayInfo>();
            // The income title total is menu income plus tips.
            dayInfoList.Add(new DayInfo(1, true, "营业收入", dailyData.inMenu + dailyData.inTips));

            // Each entry is {dish id, entry count, summed sell}, most frequent first. The loop
            // below counts i from 1, so menuList[i - 1] is entry i.
            List<int[]> menuList = GetMenuList(dailyData.menuList);
            float total = 0;
            for (int i = 1; i <= menuList.Count; i++)
            {
                Dictionary<string, JsonData> data = GameMgr.GameDataConfig.getConfigData("data_menu", menuList[i - 1][0]);
                // The row label is the dish name from the data_menu config plus the entry count;
                // the row value is the summed sell.
                DayInfo info = new DayInfo(1, false, (string)data["name"] + "  " + Common.SwitchBigNum(menuList[i - 1][1]) + "份", menuList[i - 1][2]);
                dayInfoList.Add(info);
                total += menuList[i - 1][2];
            }
            int seatsTotal = 0;
            int tipTotal = 0;
            // Seat and tip sums are taken from every DailyMenu record, not from the grouped dish
            // list.
            for (int i = 0; i < dailyData.menuList.Count; i++)
            {
                seatsTotal += dailyData.menuList[i].seat_income;
                tipTotal += dailyData.menuList[i].tips;
            }
            dayInfoList.Add(new DayInfo(1, false, "茶位费:", seatsTotal));
            dayInfoList.Add(new DayInfo(1, false, "小费:", tipTotal));
            // The bonus is the part of menu income not covered by dish sells and seat fees. For
            // example, inMenu 1000, a dish total of 800 and seats of 50 give 150.
            dayInfoList.Add(new DayInfo(1, false, "收益加成:", dailyData.inMenu - total - seatsTotal));
            int total2 = dailyData.outClerk + dailyData.outTable + dailyData.outPurchase;
            // OnRefreshNode shows type 2 rows with a leading minus sign.
            dayInfoList.Add(new DayInfo(2, true, "支出", total2));
            dayInfoList.Add(new DayInfo(2, false, "员工成本", dailyData.outClerk));
            dayInfoList.Add(new DayInfo(2, false, "设施成本", dailyData.outTable));
            dayInfoList.Add(new DayInfo(2, false, "采买成本", dailyData.outPurchase));
            dayInfoList.Add(new DayInfo(1, true, "其他收入:", dailyData.inOther));
            dayInfoList.Add(new DayInfo(2, true, "其他支出:", dailyData.outOther));
            // ShowList takes only the count; OnRefreshNode fills each cell when it is needed.
            dayListView.ShowList(dayInfoList.Count);

            // Profit is menu income minus the three expenses plus the summed tips, and leaves out
            // other income and expense. For example, inMenu 1000, expenses 600 and tips 30 give
            // 430.
            int income = dailyData.inMenu - total2 + tipTotal;
            SetNodeInfoColor("nodeIncome", "利润：", income);
        }

        /// <summary>
        /// Writes a title and an integer value into the named child of nodeDay.
        /// </summary>
        void SetNodeInfoColor(string name, string type, int count)
        {
            GameObject panelIncome = FindObj("PanelExcel", "nodeDay");
            Text txtTitle = this.FindComp<Text>(panelIncome, name, "txtTitle");
            Text txtIncome = this.FindComp<Text>(panelIncome, name, "txtValue");
            txtTitle.text = type;
            txtIncome.text = count.ToString();
        }

        /// <summary>
        /// dayListView calls this for each visible cell with a 1-based index. Each cell holds both
        /// layouts and shows either the title node or the content node, depending on the row.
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
                Text txtName = this.FindComp<Text>(nodeTitle, "txtTitle");
                Text txtCount = this.FindComp<Text>(nodeTitle, "txtValue");
                txtName.text = info.name;
                // Expense rows get a "-" prefix, while the stored value stays positive.
                if (info.type == 2)
                {
                    txtCount.text = "-" + info.value;
                }
                else
                {
                    txtCount.text = info.value.ToString();
                }
            }
            else
            {
                nodeTitle.gameObject.SetActive(false);
                nodeContent.gameObject.SetActive(true);
                Text txtName = this.FindComp<Text>(nodeContent, "txtTitle");
                Text txtCount = this.FindComp<Text>(nodeContent, "txtValue");
                txtName.text = info.name;
                if (info.type == 2)
                {
                    txtCount.text = "-" + info.value;
                }
                else
                {
                    txtCount.text = info.value.ToString();
                }
            }


        }

        /// <summary>
        /// Draws the monthly chart for year. It sorts months ascending, scales the axis to the
        /// largest magnitude, fills or creates one bar cell per month, then starts SetLine to join
        /// the labels.
        /// </summary>
        private void SetMonSheet()
        {
            List<int[]> datalist = DailyDataCtrl.GetIntance().GetMonIncomeList(year);
            // Sorting by month index ascending makes the bars and lines run left to right.
            datalist.Sort((int[] a, int[] b) => { return a[0] - b[0]; });
            double max = 0;
            double min = 0;
            // max and min both start at 0, so max is never negative and min never positive.
            datalist.ForEach(data =>
            {
                max = Math.Max(max, data[1]);
                min = Math.Min(min, data[1]);
            });
            // Scaling by the larger magnitude keeps negative bars in range: values 300 and -800
            // give max 800.
            if (Math.Abs(min) > max)
            {
                max = Math.Abs(min);
            }

            // Rounds max up to a multiple of the step from Common.GetMaxChat. If that step were
            // 100, max 1234 would become ceil(12.34) * 100 = 1300.
            float num = Common.GetMaxChat(max);
            double rtNum = Math.Ceiling(max / num);
            max = rtNum * num;


            GameObject nodeChart = FindObj("PanelExcel", "nodeChart");
            GameObject chart = FindObj(nodeChart, "chart");
            GameObject panelTimeX = FindObj(chart, "panelValueY");
            this.FindComp<Text>(panelTimeX, "txtY" + 0).text = "0";
            // Labels txtY0 to txtY10 sit a tenth of max apart, so with max 1300 they read 0, 130,
            // ..., 1300.
            for (int j = 1; j <= 10; j++)
            {
                this.FindComp<Text>(panelTimeX, "txtY" + j).text = (max / 10 * j).ToString();
            }

            GameObject panel = panelChart;
            int len = datalist.Count;
            // Each bar takes 40 units, with 465 as the minimum width: 12 months give 480, while 5
            // months stay at 465. The scroll content is sized to match.
            int totalWidth = 40 * len;
            float widthValue = totalWidth > 465 ? totalWidth : 465;
            panelChart.GetComponent<RectTransform>().sizeDelta = new Vector3(widthValue, MaxHeiht, 0);
            content.GetComponent<RectTransform>().sizeDelta = new Vector3(widthValue, 252, 0);
            // The child count is read before ClearPanel, and indices beyond it get new clones of
            // the first child.
            int childNum = panelChart.transform.childCount;
            GameObject node = panel.transform.GetChild(0).gameObject;
            // Resets the existing cells so values from an earlier draw are not left behind.
            ClearPanel();
            for (int i = 0; i < len; i++)
            {
                GameObject goNode = null;

                if (i >= childNum)
                {
                    goNode = GameObject.Instantiate(node);
                    goNode.transform.SetParent(panel.transform);
                    goNode.transform.localScale = Vector3.one;
                }
                else
                {
                    goNode = panel.transform.GetChild(i).gameObject;
                }
                goNode.SetActive(true);
                int[] value = datalist[i];
                GameObject nodeData = goNode.gameObject;
                Text txtTime = this.FindComp<Text>(nodeData.gameObject, "txtTime");
                Text txtValue = this.FindComp<Text>(nodeData.gameObject, "txtValue");
                var imgNum = this.FindComp<Image>(nodeData.gameObject, "imgNum");
                imgNum.gameObject.SetActive(true);
                txtTime.text = Common.SwitchBigNum(value[0]) + "月";
                txtValue.text = value[1].ToString();
                // Overflow lets long numbers run past the narrow cell instead of wrapping.
                txtValue.horizontalOverflow = HorizontalWrapMode.Overflow;
                if (value[1] >= 0)
                {
                    // If every value is 0 then max stays 0, so the bar is drawn with zero height.
                    var height = max > 0 ? (float)(value[1] / max * MaxHeiht) : 0f;
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(32, height);
                    imgNum.GetComponent<Image>().color = Color.white;
                    // The value label sits 15 units above the bar top: value 650 with max 1300
                    // gives height 112.5 and the label at 127.5.
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height + 15);
                    txtValue.color = Constant.ColorTab;
                }
                else
                {
                    // Negative values are drawn as red bars of their absolute height. max is at
                    // least the absolute value of min, so it is positive here.
                    var height = (float)(-value[1] / max * MaxHeiht);
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(32, height);
                    imgNum.GetComponent<Image>().color = Color.red;
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height + 15);
                    txtValue.color = Constant.ColorRed;
                }
            }
            // Forces the layout now so cell positions are current before SetLine reads them.
            LayoutRebuilder.ForceRebuildLayoutImmediate(panelChart.GetComponent<RectTransform>());
            StartCoroutine(SetLine(len));
        }

        /// <summary>
        /// Draws the yearly chart the same way as the monthly one, with at most 12 bars and an axis
        /// maximum of at least 1000.
        /// </summary>
        private void SetYearSheet()
        {
            List<int[]> datalist = DailyDataCtrl.GetIntance().GetYearIncomeList();
            // Removes entries from the front until 12 remain, before sorting, so the kept entries
            // are the last 12 in the order GetYearIncomeList returns.
            while (true)
            {
                if (datalist.Count > 12)
                {
                    datalist.RemoveAt(0);
                }
                else
                {
                    break;
                }
            }
            datalist.Sort((int[] a, int[] b) => { return a[0] - b[0]; });
            double max = 0;
            double min = 0;
            datalist.ForEach(data =>
            {
                max = Math.Max(max, data[1]);
                min = Math.Min(min, data[1]);
            });
            if (Math.Abs(min) > max)
            {
                max = Math.Abs(min);
            }

            GameObject nodeChart = FindObj("PanelExcel", "nodeChart");
            float num = Common.GetMaxChat(max);
            GameObject chart = FindObj(nodeChart, "chart");
            double rtNum = Math.Ceiling(max / num);
            // The floor of 1000 keeps small or all-zero yearly totals from giving a zero axis:
            // totals up to 400 still get labels 0 to 1000.
            max = Math.Max(1000, rtNum * num);
            GameObject panelTimeX = FindObj(chart, "panelValueY");
            this.FindComp<Text>(panelTimeX, "txtY" + 0).text = "0";
            for (int j = 1; j <= 10; j++)
            {
                this.FindComp<Text>(panelTimeX, "txtY" + j).text = (max / 10 * j).ToString();
            }

            int childNum = panelChart.transform.childCount;
            int len = datalist.Count;
            int totalWidth = 40 * len;
            float widthValue = totalWidth > 465 ? totalWidth : 465;
            panelChart.GetComponent<RectTransform>().sizeDelta = new Vector3(widthValue, MaxHeiht, 0);
            content.GetComponent<RectTransform>().sizeDelta = new Vector3(widthValue, 252, 0);
            GameObject panel = panelChart;
            GameObject node = panel.transform.GetChild(0).gameObject;
            ClearPanel();
            for (int i = 0; i < len; i++)
            {
                GameObject goNode = null;
                if (i >= childNum)
                {
                    goNode = GameObject.Instantiate(node);
                    goNode.transform.SetParent(panel.transform);
                    goNode.transform.localScale = Vector3.one;
                }
                else
                {
                    goNode = panel.transform.GetChild(i).gameObject;
                }
                goNode.SetActive(true);
                int[] value = datalist[i];
                GameObject nodeData = goNode.gameObject;
                Text txtTime = this.FindComp<Text>(nodeData.gameObject, "txtTime");
                Text txtValue = this.FindComp<Text>(nodeData.gameObject, "txtValue");
                var imgNum = this.FindComp<Image>(nodeData.gameObject, "imgNum");
                imgNum.gameObject.SetActive(true);
                txtTime.text = "第" + Common.SwitchBigNum(value[0]) + "年";
                txtValue.text = value[1].ToString();
                txtValue.horizontalOverflow = HorizontalWrapMode.Overflow;
                if (value[1] >= 0)
                {
                    var height = (float)(value[1] / max * MaxHeiht);
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(32, height);
                    imgNum.GetComponent<Image>().color = Color.white;
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height + 15);
                    txtValue.color = Constant.ColorTab;
                }
                else
                {
                    var height = (float)(-value[1] / max * MaxHeiht);
                    imgNum.GetComponent<RectTransform>().sizeDelta = new Vector2(32, height);
                    imgNum.GetComponent<Image>().color = Color.red;
                    txtValue.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height + 15);
                    txtValue.color = Constant.ColorRed;
                }
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(panelChart.GetComponent<RectTransform>());
            StartCoroutine(SetLine(len));
        }

        /// <summary>
        /// Cells 0 to 11 stay active but are emptied and have their bar image hidden; cells from
        /// index 12 on are hidden. The caller reactivates the cells it fills, so a short list still
        /// shows empty placeholders among the first 12 existing cells.
        /// </summary>
        private void ClearPanel()
        {
            int childNum = panelChart.transform.childCount;
            for (int i = 0; i < childNum; i++)
            {
                GameObject goNode = panelChart.transform.GetChild(i).gameObject;
                if (i >= 12)
                {
                    goNode.SetActive(false);
                }
                else
                {
                    goNode.SetActive(true);
                    Text txtTime = this.FindComp<Text>(goNode.gameObject, "txtTime");
                    Text txtValue = this.FindComp<Text>(goNode.gameObject, "txtValue");
                    this.FindComp<Image>(goNode.gameObject, "imgNum").gameObject.SetActive(false);
                    txtTime.text = "";
                    txtValue.text = "";
                }
            }
        }

        /// <summary>
        /// Joins consecutive value labels with line segments. It hides the old segments and waits
        /// one frame so positions reflect the layout. It then reads each label position 5 units
        /// lower, converted to content space, and stops if there are fewer than two points.
        /// </summary>
        private IEnumerator SetLine(int len)
        {
            HideLine();
            yield return null;
            List<Vector3> posList = new List<Vector3>();
            for (int i = 0; i < len; i++)
            {
                Transform node = panelChart.transform.GetChild(i);
                Text txtValue = this.FindComp<Text>(node.gameObject, "txtValue");
                Vector3 v3 = content.transform.InverseTransformPoint(txtValue.gameObject.transform.position - new Vector3(0, 5, 0));
                posList.Add(v3);
            }
            if (posList.Count <= 1)
            {
                yield break;
            }
            for (int i = 0; i < posList.Count - 1; i++)
            {
                Vector3 start = posList[i];
                Vector3 end = posList[i + 1];
                GameObject goLine = GetLine();
                // Each segment is placed at the later point, made 4 wide and as long as the gap
                // between the two points, then rotated.
                goLine.transform.localPosition = end;
                goLine.GetComponent<RectTransform>().sizeDelta = new Vector2(4, Vector3.Distance(start, end));
                Vector3 offset = start - end;
                double radius = Math.Atan2(offset.y, offset.x);
                double angle = radius * 180 / System.Math.PI;
                // Atan2 gives the direction from end to start; adding 270 (the same as subtracting
                // 90) turns the segment's local up axis that way. A start directly left of end
                // gives 180 + 270 = 450, that is 90 degrees.
                goLine.transform.rotation = Quaternion.Euler(0, 0, (float)angle + 270);
                goLine.SetActive(true);
            }

        }

        /// <summary>
        /// Returns the first inactive pooled segment, or clones the template under content and adds
        /// it to the pool. The caller activates each segment before asking for the next, so calls
        /// within one pass return distinct objects. HideLine must run before a redraw for any reuse
        /// to happen.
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
                if (item.activeSelf == false)
                {
                    return item;
                }
            }
            GameObject go = GameObject.Instantiate(line);
            go.transform.SetParent(content.transform);
            go.transform.localScale = Vector3.one;
            lineList.Add(go);
            return go;
        }

        private void HideLine()
        {
            // Before the first GetLine call the pool does not exist, so there is nothing to hide.
            if (lineList == null)
            {
                return;
            }
            foreach (var item in lineList)
            {
                item.SetActive(false);
            }
        }

        private int GetTotalSell(List<DailyMenu> listData)
        {
            int total = 0;
            foreach (DailyMenu item in listData)
            {
                foreach (MenuInfo info in item.infoList)
                {
                    total += info.sell;
                }
            }
            return total;
        }

        /// <summary>
        /// Groups the MenuInfo entries of all DailyMenu records by id, using a linear search. Each
        /// group is {id, entry count, summed sell}, so two id-7 entries selling 20 and 30 give {7,
        /// 2, 50}. The result is sorted by entry count, highest first.
        /// </summary>
        private List<int[]> GetMenuList(List<DailyMenu> menuList)
        {
            List<int[]> listData = new List<int[]>();
            foreach (DailyMenu item in menuList)
            {
                foreach (MenuInfo info in item.infoList)
                {
                    bool isExit = false;
                    for (int i = 0; i < listData.Count; i++)
                    {
                        if (listData[i][0] == info.id)
                        {
                            listData[i][1]++;
                            listData[i][2] += info.sell;
                            isExit = true;
                            break;
                        }
                    }
                    if (!isExit)
                    {
                        listData.Add(new int[] { info.id, 1, info.sell });
                    }
                }
            }
            listData.Sort((int[] a, int[] b) => { return b[1] - a[1]; });
            return listData;
        }

        /// <summary>
        /// Builds four summary lines, with rich-text color tags around the player name and the
        /// counts, and shows them in listTip.
        /// </summary>
        private void SetTip()
        {
            strTipList = new List<string>();
            string pName = PlayerCtrl.GetIntance().GetPlayerName();
            strTipList.Add("<color=green>" + pName+"</color>" + "目前有" + greenNum(ClerkCtrl.GetIntance().GetClerkLvCount(0)) + "名员工");
            strTipList.Add("<color=green>" + pName + "</color>" + "目前有" + greenNum(MenuCtrl.GetIntance().MenuCount) + "道菜品");
            strTipList.Add("<color=green>" + pName + "</color>" + "目前能同时容纳" + greenNum(TableCtrl.GetIntance().GetTableCount(0)) + "桌客人堂食");
            strTipList.Add("客栈目前有" + greenNum(CustomerCtrl.GetIntance().GetCustomerTotalCount()) + "客户光临过本店");

            listTip.ShowList(strTipList.Count);
        }

        /// <summary>
        /// Wraps a number in a green rich-text color tag.
        /// </summary>
        private string greenNum(int num)
        {
            return "<color=green>" + num + "</color>";
        }

        /// <summary>
        /// listTip calls this with a 1-based index.
        /// </summary>
        private void OnRefreshTip(GameObject cell, int index)
        {
            Text txtIp = this.FindComp<Text>(cell, "Text");
            txtIp.text = strTipList[index - 1];
        }

        private Color haveColor(int id)
        {
            Color color = new Color32();
            Dictionary<string, JsonData> data = GetConfigData("data_team_buff", id);
            JsonData list = data["open_condition"];
            if ((int)data["open_type"] == 1)
            {
                List<int> openID = new List<int>();
                for (int i = 0; i < list.Count; i++)
                {
                    int num = (int)list[i];
                    openID.Add(num);
                }
                if (openID.All(a => { return clerkList.Any(b => { return b == a; }); }))
                {
                    color = onColor;
                }
                else
                {
                    color = offColor;
                }
            }
            else
            {
                Dictionary<int, int> keyValuePairs = new Dictionary<int, int>();
                for (int i = 0; i < clerkList.Count; i++)
                {
                    int id2 = (int)GetConfigData("data_clerk", clerkList[i])["state"];
                    if (keyValuePairs.ContainsKey(id2))
                    {
                        keyValuePairs[id2]++;
                    }
                    else
                    {
                        keyValuePairs.Add(id2, 1);
                    }
                }
                int type = (int)list[0];
                int num = (int)list[1];
                switch (type)
                {
                    case 1:
                        if (keyValuePairs.ContainsKey(1) && keyValuePairs[1] >= num)
                        {
                            color = onColor;
                        }
                        else
                        {
                            color = offColor;
                        }
                        break;
                    case 2:
                        if (keyValuePairs.ContainsKey(2) && keyValuePairs[2] >= num)
                        {
                            color = onColor;
                        }
                        else
                        {
                            color = offColor;
                        }
                        break;
                    case 3:
                        if (keyValuePairs.ContainsKey(3) && keyValuePairs[3] >= num)
                        {
                            color = onColor;
                        }
                        else
                        {
                            color = offColor;
                        }
                        break;
                    case 4:
                        if (keyValuePairs.ContainsKey(4) && keyValuePairs[4] >= num)
                        {
                            color = onColor;
                        }
                        else
                        {
                            color = offColor;
                        }
                        break;
                    default:
                        break;
                }

            }
            return color;
        }

        /// <summary>
        /// One row of the day list: isTitle picks the title layout over the content layout, and
        /// type 2 values are shown negated.
        /// </summary>
        private class DayInfo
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
    }
}
