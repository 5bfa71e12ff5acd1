/*
 * Screen-space layer for floating map UI: it hands out pooled chat and touch nodes parented under
 * itself and plays money popups at world positions. World points are converted with mainCamera and
 * raised 50 pixels. Each popup counts up from 1 to a value with DOTween, rises, and goes back to
 * the pool when its sequence completes. Other code reaches the layer through the static instance
 * set in Awake.
 */
using UnityEngine;
using GameMgr;
using GameMap;
using DG.Tweening;
using UnityEngine.UI;
using System;
using DG.Tweening.Core;
using GameBase;
using GameUI;

namespace GameMap
{
public class UIMapLayer : MonoBehaviour {

    public Camera mainCamera;
    private static UIMapLayer _intance;

    public static UIMapLayer GetIntance()
    {
        return _intance;
    }

    void Awake() {
        _intance = this;
    }

    void Update () {
		
	}

    /// <summary>
    /// 创建消息节点 用于显示 动态消息效果
    /// </summary>
    public NodeChat GetChatNode()
    {
        // The prefab is loaded on each call and passed to the pool under the key "nodeChat". The
        // node is re-parented here with rotation and scale reset, and its position is left to the
        // caller.
        GameObject prefab = Resources.Load<GameObject>("UI/NodeChat");
        GameObject chatObj = GamePoolManger.GetIntance().getObject("nodeChat", prefab);
        NodeChat node = chatObj.GetComponent<NodeChat>();
        chatObj.transform.SetParent(transform);
        chatObj.transform.localEulerAngles = Vector3.zero;
        chatObj.transform.localScale = new Vector3(1, 1, 1);
        return node;
    }

    /// <summary>
    /// 得到钱的效果
    /// </summary>
    /// <param name="value"></param>
    public void ShowPay(Vector3 pos,int value)
    {
        GameObject mPre = Resources.Load<GameObject>("UI/MoneyAni");
        GameObject moneyAni = GamePoolManger.GetIntance().getObject("moneyAni", mPre);
        moneyAni.SetActive(true);
        moneyAni.transform.SetParent(transform);
        moneyAni.transform.localEulerAngles = Vector3.zero;
        moneyAni.transform.localScale = Vector3.one;
        // The point is converted to screen space and lifted 50 pixels so the popup appears above
        // the object.
        Vector3 worldToGum = mainCamera.WorldToScreenPoint(pos);
        worldToGum.y += 50;
        moneyAni.transform.position = worldToGum;

        Text txt = moneyAni.transform.Find("txtValue").GetComponent<Text>();
        txt.text = "+1";
        CanvasGroup group = moneyAni.GetComponent<CanvasGroup>();
        // Alpha is reset because a popup recycled from ShowPay finishes faded to 0.
        group.alpha = 1;
        var sequence = DOTween.Sequence();
        sequence.SetAutoKill(true);
        // The counter shows the floor of the tweened value, e.g. value 5 shows +1, +2 and so on up
        // to +5 over 0.8 s.
        sequence.Append(DOTween.To(new DOSetter<float>((v) => {
            double mCount = Math.Floor((double)v);
            txt.text = "+" + mCount;
        }), 1, value, 0.8f));
        // Inserted at time 0 so the 80-unit rise runs alongside the count; the 1 s pause and the
        // 0.5 s fade follow the count, and the sequence ends at 2.3 s.
        sequence.Insert(0, moneyAni.transform.DOLocalMoveY(moneyAni.transform.localPosition.y + 80, 0.5f));
        sequence.AppendInterval(1);
        sequence.Append(group.DOFade(0, 0.5f));
        sequence.OnComplete(delegate ()
        {
            // Deactivated and returned under the same key it was taken with, so the next call can
            // reuse it.
            moneyAni.SetActive(false);
            GamePoolManger.GetIntance().RecoverObject("moneyAni", moneyAni);
        });
    }

    public void ShowTip(Vector3 pos,int value) {
        Vector3 worldToGum = mainCamera.WorldToScreenPoint(pos);
        worldToGum.y += 50;

        // The coin effect is instantiated rather than pooled, and OnComplete destroys it.
        GameObject eff = AddMoneyEffect(worldToGum);

        GameObject mPre = Resources.Load<GameObject>("UI/MoneyAni");
        GameObject moneyAni = GamePoolManger.GetIntance().getObject("moneyAni", mPre);
        moneyAni.SetActive(true);
        moneyAni.transform.SetParent(transform);
        moneyAni.transform.localEulerAngles = Vector3.zero;
        moneyAni.transform.localScale = Vector3.one;
        moneyAni.transform.position = worldToGum;

        Text txt = moneyAni.transform.Find("txtValue").GetComponent<Text>();
        txt.text = "+1";
        CanvasGroup group = moneyAni.GetComponent<CanvasGroup>();
        group.alpha = 1;
        var sequence = DOTween.Sequence();
        sequence.SetAutoKill(true);
        sequence.Append(DOTween.To(new DOSetter<float>((v) => {
            double mCount = Math.Floor((double)v);
            txt.text = "+" + mCount;
        }), 1, value, 1));
        // There is no fade here: after the 1 s count and a 1 s pause, the popup is hidden at full
        // alpha.
        sequence.Insert(0, moneyAni.transform.DOLocalMoveY(moneyAni.transform.localPosition.y + 80, 0.3f));
        sequence.AppendInterval(1);
        sequence.OnComplete(delegate ()
        {
            moneyAni.SetActive(false);
            GamePoolManger.GetIntance().RecoverObject("moneyAni", moneyAni);
            GameObject.Destroy(eff);
        });
    }

    public GameObject AddMoneyEffect(Vector3 pos)
    {
        GameObject eff = GameObject.Instantiate(TextrueManager.GetUIObj("Effect_cion"));
        eff.transform.SetParent(transform);
        eff.transform.localPosition = new Vector3(0, 0, 0);
        eff.transform.localEulerAngles = Vector3.zero;
        eff.transform.localScale = Vector3.one;
        eff.name = "effect_cion";
        // Set after the local reset, so this world position wins: 80 above the given screen point,
        // with z at 0.
        eff.transform.position = new Vector3(pos.x, pos.y + 80, 0);
        return eff;
    }

    public UINodeTouchItem GetEventNode()
    {
        GameObject prefab = Resources.Load<GameObject>("UI/UINodeTouch");
        // Same pattern as GetChatNode, with the pool key "UINodeTouch".
        GameObject nodeOjb = GamePoolManger.GetIntance().getObject("UINodeTouch", prefab);
        UINodeTouchItem node = nodeOjb.GetComponent<UINodeTouchItem>();
        nodeOjb.transform.SetParent(transform);
        nodeOjb.transform.localEulerAngles = Vector3.zero;
        nodeOjb.transform.localScale = new Vector3(1, 1, 1);
        return node;
    }
}
}
