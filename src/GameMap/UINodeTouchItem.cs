/*
 * Screen-space marker that follows a world transform and shows either a purchase button or a
 * short-lived tip. Update places it at the target's screen position, scaled by the touch layer's
 * camera scale. ShowNode decides which child to show, and a GTimer task hides the tip after 2500
 * ms.
 */
using Control;
using GameBase;
using GameMgr;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

namespace GameMap
{
public class UINodeTouchItem : MonoBehaviour {
    public GameObject nodePurchase; //采购节点
    public GameObject nodeTip;//提示节点

    private Transform target;

    private Camera mainCamara;
    private RectTransform rectTrans;
    /// <summary>
    /// -1 means there is no pending hide task.
    /// </summary>
    private int tipTimeId = -1;
    // Use this for initialization
    void Start () {
        mainCamara = Camera.main;
        rectTrans = GetComponent<RectTransform>();

        //设置确定按钮
        nodePurchase.transform.Find("btnBuy").gameObject.GetComponent<Button>().onClick.AddListener(OnBtnBuy);
    }
	
	// Update is called once per frame
	void Update () {
        // Without a target, the marker stays where it was last placed.
        if (target == null)
        {
            return;
        }
        Vector3 v3 = mainCamara.WorldToScreenPoint(target.position);
        rectTrans.position = v3;
        rectTrans.localScale = Vector3.one * TouchLayer.GetIntane().GetCameraScale();
    }

    public void SetTarget(Transform t) {
        target = t;
    }

    //隐藏所有节点
    public void HideNode() {
        nodePurchase.SetActive(false);
        nodeTip.SetActive(false);
    }

    public void Clear() {
        // Only positive ids are cancelled; resetting to -1 makes the next ShowTip add a fresh
        // task.
        if (tipTimeId > 0)
        {
            GTimer.GetIntance().DeleteTimeTask(tipTimeId);
            tipTimeId = -1;
        }
    }

    public void ShowNode(int id,MapObjectType type) {
        switch (type)
        {
            case MapObjectType.FRUIT:
            case MapObjectType.VEGETABLE:
            case MapObjectType.RIVER:
            case MapObjectType.MARKET:
            case MapObjectType.PURCHASE:
            case MapObjectType.TOMB:
                break;
            case MapObjectType.OTHER:
                ShowTip(id, type); break;
            default:
                break;
        }
    }

    public void ShowPurchase() {
        nodePurchase.SetActive(true);
    }

    void OnBtnBuy()
    {
        // A non-null purchase status means the player already went today; the second check refuses
        // when no clerk is out purchasing.
        if (ClerkCtrl.GetIntance().GetPurchaseSta() != null)
        {
            EventCenter.Send<string>(EventType.UI_TIP, "今天已经亲自去买过了哦！");
            return;
        }

        if (ClerkCtrl.GetIntance().GetPurchaseItemCount() <= 0)
        {
            EventCenter.Send<string>(EventType.UI_TIP, "今天没有员工出门采买");
            return;
        }

        UIMgr.PopupUI("UIPurchaseSelf");
    }

    private void ShowTip(int id,MapObjectType type) {
        nodeTip.gameObject.SetActive(true);
        nodeTip.transform.Find("txtTip").GetComponent<Text>().text = "点击场景";
        // The task callback resets tipTimeId itself, so after expiry a new task is added; while
        // one is pending, it is replaced through ReplaceTimeTask instead of adding a second.
        if (tipTimeId == -1)
        {
            tipTimeId = GTimer.GetIntance().AddTimeTask(() =>
            {
                nodeTip.gameObject.SetActive(false);
                tipTimeId = -1;
            }, 2500, PETimeUnit.Millisecond, 1);
        }
        else {
            GTimer.GetIntance().ReplaceTimeTask(tipTimeId, () => {
                nodeTip.gameObject.SetActive(false);
                tipTimeId = -1;
            }, 2500, PETimeUnit.Millisecond, 1);
        }
    }
}
}
