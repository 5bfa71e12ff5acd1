/*
 * A dialog that lets the player pick one clerk for a purpose given by ChooseClerkData.type:
 * travel, research, war or using an item. Start casts initData, sets the two tip texts for that
 * purpose and takes the candidate list from ClerkCtrl. ShowClerkList then drops clerks already
 * chosen, sorts the rest by the purpose's key and tells the circular scroll view how many cells to
 * show. The view calls back into OnRefreshClerk to fill a cell and OnClickClerk on a tap, both
 * with 1-based indices into the filtered list. A tap may first spend an item and apply its effect
 * to the clerk, then sends CHOOSE_CLERK_ID with the clerk id and closes the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameNetCenter;
using Control;
using GameMgr;
using GameMap;
using GameBase;
using GameBase.Type;
using GameUI.Comp;

namespace GameUI
{
    /// <summary>
    /// Passed to the dialog as initData; for USR_ITEM, useList[0] is read as the item id (0 or
    /// below means no item) and useList[1] as how many of it are used.
    /// </summary>
    public class ChooseClerkData
    {
        public chooseClerkType type;
        public List<int> chooseList = new List<int>();      //已经选择的服务员
        public List<int> useList = new List<int>();         //是否要使用物品
    }

    public class UIClerkChooseList: DlgBase
    {
		private ChooseClerkData chooseData;
        public Text tip1;
        public Text tip2;
        public CircularScrollView.UICircularScrollView clerkListView;

        //指定排序后的员工数据
        List<ClerkShowDataList> clerkIdList2;
        //指定所有需要显示的员工数据
        List<ClerkShowDataList> clerkIdList;

        protected override void Awake()
        {
            // The row count is set before Init so it is in place when the view is initialised;
            // Init registers the fill and click callbacks used for every cell.
            clerkListView.m_Row = 3;            
            clerkListView.Init(OnRefreshClerk, OnClickClerk);
        }

        protected override void Start()
        {
            // Dragging stays off while the list is built here and is turned back on in StartEnd.
            clerkListView.dragEnable(false);
            base.Start();

			// initData must be a ChooseClerkData, otherwise the cast throws; chooseList and
			// useList are read from it for the dialog's whole life.
			chooseData = (ChooseClerkData)initData;
            clerkIdList2 = new List<ClerkShowDataList>();
			if (chooseData.type == chooseClerkType.TRAVEL)
			{
                tip1.text = "请选择去游历的员工！";
                tip2.text = "员工体力越高，行囊数量会越多！";
                // Travel and war both take their candidates from GetTravelClerkIdList and differ
                // only in tip text.
                clerkIdList = ControlBase<ClerkCtrl>.GetIntance().GetTravelClerkIdList();
			}
			else if (chooseData.type == chooseClerkType.RESEARCH)
			{
                tip1.text = "请选择负责本次研发的厨师！";
                tip2.text = "厨艺可以提高研发成功的概率！";
                clerkIdList = ControlBase<ClerkCtrl>.GetIntance().GetClerkAttrList();
			}
            else if (chooseData.type == chooseClerkType.WAR)
            {
                tip1.text = "请选择要去攻占的员工！";
                tip2.text = "员工体力越高，战斗力就会越高！";
				clerkIdList = ControlBase<ClerkCtrl>.GetIntance().GetTravelClerkIdList();
			}
            else if (chooseData.type == chooseClerkType.USR_ITEM)
            {
                //使用物品
                if (chooseData.useList[0] > 0)
                {
                    // The item's config row is looked up by id only to put its name into the
                    // prompt.
                    Dictionary<string, LitJson.JsonData> upItem
                               = GameMgr.GameDataConfig.getConfigData("data_item", chooseData.useList[0]);
                    tip1.text = "要给谁使用" + (string)upItem["name"] + "呢？";
                }
                else
                {
                    tip1.text = "";
                }
                tip2.text = "";
				// Item use lists every clerk, not a filtered set.
				clerkIdList = ControlBase<ClerkCtrl>.GetIntance().GetAllClerkDataList();
            }
            // Runs after clerkIdList is set, since ShowClerkList reads it.
            ShowClerkList();
		}

        protected override void StartEnd()
        {
            base.StartEnd();
            clerkListView.dragEnable(true);
        }

        /// <summary>
        /// Rebuilds clerkIdList2 from clerkIdList each call, so the sort never reorders the source
        /// list.
        /// </summary>
        void ShowClerkList()
        {
            clerkIdList2.Clear();
            for (int i = 0; i < clerkIdList.Count; i++)
            {
                // Clerks whose id is in chooseList are left out, so an already chosen clerk cannot
                // be picked again.
                if (!IsClerkSelect(clerkIdList[i].id))
                {
                    clerkIdList2.Add(clerkIdList[i]);
                }
            }

            if (chooseData.type == chooseClerkType.TRAVEL)
			{
                //排序
                clerkIdList2.Sort((a, b) =>
                {
                    // Higher power first, ties by lower id; e.g. (id 3, power 5), (id 1, power 5),
                    // (id 2, power 8) sort as id 2, id 1, id 3.
                    if (a.power == b.power)
                    {
                        return a.id - b.id;
                    }
                    else
                    {
                        return b.power - a.power;
                    }
                });
			}
			else if (chooseData.type == chooseClerkType.RESEARCH)
			{
                //排序
                clerkIdList2.Sort((a, b) =>
                {
                    // Same rule keyed on cook: higher cook first, equal cook by ascending id.
                    if (a.cook == b.cook)
                    {
                        return a.id - b.id;
                    }
                    else
                    {
                        return b.cook - a.cook;
                    }
                });
			}
			else if (chooseData.type == chooseClerkType.WAR)
			{
                //排序
                clerkIdList2.Sort((a, b) =>
                {
                    // Same ordering as travel, since war also ranks by power.
                    if (a.power == b.power)
                    {
                        return a.id - b.id;
                    }
                    else
                    {
                        return b.power - a.power;
                    }
                });
			}
            else if (chooseData.type == chooseClerkType.USR_ITEM)
            {
                ///排序
                clerkIdList2.Sort((a, b) =>
                {
                    // Lower state value first, then higher star; there is no id tie-break, so
                    // clerks equal in both have no fixed order because List.Sort is not stable.
                    if (a.state == b.state)
                    {
                        return b.star - a.star;
                    }
                    else
                    {
                        return a.state - b.state;
                    }
                });
            }

            // Only the count is passed; the view fetches each cell's data through OnRefreshClerk.
            clerkListView.ShowList(clerkIdList2.Count);

            // The empty-list label shows only when every candidate was filtered out or none were
            // given.
            FindObj("txtNone").SetActive(clerkIdList2.Count == 0);
        }

        void OnRefreshClerk(GameObject cell, int index)
        {
            // The scroll view's index starts at 1, so index 1 maps to clerkIdList2[0].
            ClerkShowDataList dataInfo = clerkIdList2[index-1];
            NodeClerk nodeClerk = FindComp<NodeClerk>(cell, "NodeClerk");
            nodeClerk.SetClerkInfo(dataInfo.id);

            if (chooseData.type == chooseClerkType.TRAVEL)
			{
				nodeClerk.SetAttrInfo(dataInfo.power, "体力",AttrDicType.POWER);
			}
			else if (chooseData.type == chooseClerkType.RESEARCH)
			{
                nodeClerk.SetAttrInfo(dataInfo.cook, "厨艺", AttrDicType.COOK);
			}
            else if (chooseData.type == chooseClerkType.WAR)
            {
				nodeClerk.SetAttrInfo(dataInfo.power, "体力", AttrDicType.POWER);
			}
            else if (chooseData.type == chooseClerkType.USR_ITEM)
            {
                // Item use shows no attribute value on the cell.
                nodeClerk.SetAttrInfo(0, "", AttrDicType.LV);
            }
            nodeClerk.SetSelect(IsClerkSelect(dataInfo.id));
        }

        void OnClickClerk(GameObject cell, int index)
        {
            ClerkShowDataList dataInfo = clerkIdList2[index - 1];

            // The item branch runs only when an item id is set; otherwise the click just reports
            // the clerk.
            if (chooseData.type == chooseClerkType.USR_ITEM && chooseData.useList[0] > 0)
            {
                LitJson.JsonData upItem
                    = GameMgr.GameDataConfig.getConfigData("data_item", chooseData.useList[0])["effect_value"];
                // The first effect_value entry holds the effect id at [0] and the amount per item
                // at [1].
                int effectId = (int)upItem[0][0];
                
                //从物品清单扣除
                Control.ControlBase<BagCtrl>.GetIntance().UseBagItem(chooseData.useList[0], chooseData.useList[1]);
                // The bag is charged before this check, so an item whose effect id matches no
                // branch is still spent with no effect.
                if (effectId == 6)
                {
                    //直接加经验                
                    Control.ControlBase<ClerkCtrl>.GetIntance().UpdateClerkExp(dataInfo.id, (int)upItem[0][1] * chooseData.useList[1], TimeMgr.GetIntance().NowMilliseconds());
                }
                else if (effectId == 50)
                {
                    //修改员工心情                
                    Control.ControlBase<ClerkCtrl>.GetIntance().UpdateMood(dataInfo.id, (int)upItem[0][1] * chooseData.useList[1], TimeMgr.GetIntance().NowMilliseconds());
                }
                else if (effectId == 8
                         || effectId == 9
                         || effectId == 10
                         || effectId == 11)
                {
                    // For these effects the item id and count go to ClerkCtrl, which applies the
                    // attribute change itself.
                    Control.ControlBase<ClerkCtrl>.GetIntance().UseAddItemAttr(dataInfo.id, chooseData.useList[0], chooseData.useList[1]);
                }
            }

            //抛出事件
            EventCenter.Send<int>(EventType.CHOOSE_CLERK_ID, dataInfo.id);            
            // The event is sent on every click, with or without an item, and the dialog closes
            // right after, so only one clerk can be picked per opening.
            OnBtnClose();            
        }
        /// <summary>
        /// Linear scan of chooseList; returns true on the first matching id.
        /// </summary>
        bool IsClerkSelect(int mId)
        {
            foreach(int tempId in chooseData.chooseList)
            {
                if (tempId == mId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
