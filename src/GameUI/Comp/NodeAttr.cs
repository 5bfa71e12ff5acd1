/*
 * Fills attribute rows under this transform, one child cell per attribute. Each cell is named
 * "cell_<index>" and is reused when a child of that name already exists; otherwise it is cloned
 * from nodeCell, which is loaded from Resources "UI/NodeAttr" when not assigned. RefreshAttr takes
 * raw JSON pairs. RefreshAttr2 shows a signed change next to each value, and RefreshAttr3 shows a
 * before and after pair. Both of those keep only attributes that ClerkCtrl reports as clerk base
 * attributes. SetPressTip runs over the cells after they are filled and hands each cell's name
 * text to its icon's BtnPressNode.
 */
using System.Collections.Generic;
using GameBase.Type;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class NodeAttr : UIBase
    {
        public GameObject nodeCell;

        // Start is called before the first frame update
        protected override void Start()
        {
        }

        /// <summary>
        /// valueList is a JSON array of [id, value] pairs. Row i goes into cell_i, and each id is
        /// looked up in data_dic for the display name and the "UIPublic-Clerk-" icon. The change
        /// label is hidden here.
        /// </summary>
        public void RefreshAttr(JsonData valueList)
        {
            if (nodeCell == null)
                nodeCell = Resources.Load<GameObject>("UI/NodeAttr");

            for (int i = 0; i < valueList.Count; i++)
            {
                GameObject go;
                if (transform.Find("cell_" + i) == null)
                {
                    // A new cell gets zero rotation and unit scale after parenting, so the
                    // parent's rotation and scale do not distort it. The name is set so a later
                    // refresh finds the cell and reuses it.
                    go = GameObject.Instantiate<GameObject>(nodeCell);
                    go.transform.SetParent(transform);
                    go.transform.localEulerAngles = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    go.name = "cell_" + i;
                }
                else
                {
                    go = transform.Find("cell_" + i).gameObject;
                }

                Image icon = FindComp<Image>(go, "icon");
                Text txtName = FindComp<Text>(go, "txtName");
                Text txtValue = FindComp<Text>(go, "txtValue");
                Text txtValueChange = FindComp<Text>(go, "txtValueChange");

                int id = (int) valueList[i][0];
                int value = (int) valueList[i][1];
                txtValue.text = value.ToString();
                txtValueChange.gameObject.SetActive(false);

                var data_dic = GameMgr.GameDataConfig.getConfigData("data_dic", id);
                txtName.text = (string) data_dic["mean"];
                icon.sprite = GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-" + (string) data_dic["icon"]);
                icon.SetNativeSize();
            }
        }

        /// <summary>
        /// valueListAdd holds the deltas to show for each attribute id. Rows that pass the
        /// base-attribute filter are packed into cell_0, cell_1, … in order of valueList, whatever
        /// their source index.
        /// </summary>
        public void RefreshAttr2(List<GameNetCenter.LocalDataType.AttrInfo> valueList,
            List<GameNetCenter.LocalDataType.AttrInfo> valueListAdd)
        {
            // Linear search that returns the first delta whose id matches. A missing id yields 0,
            // which hides the change label, the same as an explicit delta of 0.
            int GetValuePre(int id)
            {
                for (int i = 0; i < valueListAdd.Count; i++)
                {
                    if (valueListAdd[i].id == id)
                    {
                        return valueListAdd[i].value;
                    }
                }

                return 0;
            }

            if (nodeCell == null)
                nodeCell = Resources.Load<GameObject>("UI/NodeAttr");

            // n counts only the rows shown, so skipped attributes leave no gap in the cell names.
            int n = 0;
            for (int i = 0; i < valueList.Count; i++)
            {
                int id = valueList[i].id;
                if (Control.ClerkCtrl.GetIntance().ISClerkBaseAttr((AttrDicType) id))
                {
                    GameObject go;
                    if (transform.Find("cell_" + n) == null)
                    {
                        go = GameObject.Instantiate<GameObject>(nodeCell);
                        go.transform.SetParent(transform);
                        go.transform.localEulerAngles = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                        go.name = "cell_" + n;
                    }
                    else
                    {
                        go = transform.Find("cell_" + n).gameObject;
                    }

                    Image icon = FindComp<Image>(go, "icon");
                    Text txtName = FindComp<Text>(go, "txtName");
                    Text txtValue = FindComp<Text>(go, "txtValue");
                    Text txtValueChange = FindComp<Text>(go, "txtValueChange");

                    int value = valueList[i].value;
                    txtValue.text = value.ToString();
                    int valuePre = GetValuePre(id);
                    // A delta of 5 shows "+5". A delta of -3 shows "-3", because ToString already
                    // adds the minus sign.
                    if (valuePre != 0)
                    {
                        txtValueChange.gameObject.SetActive(true);
                        if (valuePre > 0)
                        {
                            txtValueChange.text = "+" + valuePre;
                        }
                        else
                        {
                            txtValueChange.text = valuePre.ToString();
                        }
                    }
                    else
                    {
                        txtValueChange.gameObject.SetActive(false);
                    }

                    var data_dic = GameMgr.GameDataConfig.getConfigData("data_dic", id);
                    txtName.text = (string) data_dic["mean"];
                    icon.sprite = GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-" + (string) data_dic["icon"]);
                    icon.SetNativeSize();
                    n = n + 1;
                }
            }
        }

        /// <summary>
        /// Same filtering and cell packing as RefreshAttr2. Here the cell shows the earlier value
        /// from valueListPre in "txtPre" and the current value in "txtNow", so the prefab must have
        /// those two labels.
        /// </summary>
        public void RefreshAttr3(List<GameNetCenter.LocalDataType.AttrInfo> valueListPre,
            List<GameNetCenter.LocalDataType.AttrInfo> valueList)
        {
            // Returns the first earlier value with a matching id, or 0 when the id is absent, so a
            // new attribute shows 0 as its earlier value.
            int GetValuePre(int id)
            {
                for (int i = 0; i < valueListPre.Count; i++)
                {
                    if (valueListPre[i].id == id)
                    {
                        return valueListPre[i].value;
                    }
                }

                return 0;
            }

            if (nodeCell == null)
                nodeCell = Resources.Load<GameObject>("UI/NodeAttr");

            int n = 0;
            for (int i = 0; i < valueList.Count; i++)
            {
                int id = valueList[i].id;
                if (Control.ClerkCtrl.GetIntance().ISClerkBaseAttr((AttrDicType) id))
                {
                    GameObject go;
                    if (transform.Find("cell_" + n) == null)
                    {
                        go = GameObject.Instantiate<GameObject>(nodeCell);
                        go.transform.SetParent(transform);
                        go.transform.localEulerAngles = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                        go.name = "cell_" + n;
                    }
                    else
                    {
                        go = transform.Find("cell_" + n).gameObject;
                    }

                    Image icon = FindComp<Image>(go, "icon");
                    Text txtName = FindComp<Text>(go, "txtName");
                    Text txtValuePre = FindComp<Text>(go, "txtPre");
                    Text txtValue = FindComp<Text>(go, "txtNow");

                    int value = valueList[i].value;
                    txtValue.text = value.ToString();
                    txtValuePre.text = GetValuePre(id).ToString();
                    var data_dic = GameMgr.GameDataConfig.getConfigData("data_dic", id);
                    txtName.text = (string) data_dic["mean"];
                    icon.sprite = GameMgr.TextrueManager.GetUISpr("UIPublic-Clerk-" + (string) data_dic["icon"]);
                    icon.SetNativeSize();
                    n = n + 1;
                }
            }
        }

        /// <summary>
        /// Call this after a RefreshAttr method, because it reads the name already written into
        /// each cell's txtName. Cells whose icon has no BtnPressNode are skipped.
        /// </summary>
        public void SetPressTip(GameObject parent)
        {
            int cout = transform.childCount;

            for (int i = 0; i < cout; i++)
            {
                var child = transform.GetChild(i);
                var icon = FindObj(child.gameObject, "icon");
                var txtName = FindComp<Text>(child.gameObject, "txtName");
                var btnPress = icon.GetComponent<BtnPressNode>();
                if (btnPress != null)
                {
                    btnPress.SetTipStr(txtName.text, parent);
                }
            }
        }
    }
}
