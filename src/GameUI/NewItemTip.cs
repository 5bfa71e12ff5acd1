/*
 * Animates the small floating notice for a gained bag item, table or collection entry. UITipLayer
 * takes the node from the pool and calls NewItem, which starts the animation and fills the icon,
 * name and count from the config table that data.type selects. When the animation ends, the node
 * goes back to the pool under NewItemNode. The same component is then reused, so every field is
 * rewritten on each call.
 */
using DG.Tweening;
using System.Collections.Generic;
using GameMgr;
using GameUI.Comp;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GameNetCenter.LocalDataType;
using GameBase;

namespace GameUI
{
/// <summary>
/// 提示
/// </summary>
public class NewItemTip:UIBase
{

    private int itemId = 0;

    protected override void Awake()
    {
    }
    
    void StartAni()
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        Sequence ss = DOTween.Sequence();
        ss.SetAutoKill();
        // Scales from zero to 1 in 0.3 s, then fades out over 1.5 s; the drift to local y -300
        // starts at 0.3 s and runs alongside the fade.
        ss.Append(transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        ss.Append(canvasGroup.DOFade(0, 1.5f));
        ss.Insert(0.3f,transform.DOLocalMoveY(-300, 1.5f));
        ss.OnComplete(() =>
        {
            GamePoolManger.GetIntance().RecoverObject("NewItemNode",gameObject);
        }); 
    }

    public void NewItem(NewTipItemData data)
    {
        StartAni();
        itemId = data.id;
        Text txtName = FindComp<Text>("txtName");
        Text txtCount = FindComp<Text>(txtName.gameObject,"txtCount");
        if (data.count>1)
        {
            txtCount.text = "x" + data.count;
        }
        else
        {
            txtCount.text = "";
        }
        Image imgIcon = FindComp<Image>("imgIcon");
        Image imgBg = FindComp<Image>("imgBg");
        // Re-enabled on every call because a pooled node may still have it hidden from an earlier
        // TABLE notice.
        imgBg.gameObject.SetActive(true);
         if (data.type==NewTipItemType.ITEM)
         {
               Dictionary<string, JsonData> configData =
                GameDataConfig.getConfigData("data_item", itemId);
            imgIcon.sprite = GetUISpr("ItemIcon-" + configData["icon"]);
             imgIcon.SetNativeSize();
               txtName.text = configData["name"].ToString();
         }else if (data.type == NewTipItemType.TABLE)
         {
             Dictionary<string, JsonData> configData =
                 GameDataConfig.getConfigData("data_map_res_lv", data.id);
             imgIcon.sprite = Common.GetTableSpr(configData["table_name"].ToString());
             imgIcon.SetNativeSize();
             imgBg.gameObject.SetActive(false);
             txtName.text = configData["name"].ToString();
         }else if (data.type == NewTipItemType.COLLECT)
         {
             Dictionary<string, JsonData> configData =
                 GameDataConfig.getConfigData("data_collection", data.id);
             imgIcon.sprite = GetUISpr("ItemIcon-" + configData["icon"]);
             imgIcon.SetNativeSize();
             txtName.text = configData["name"].ToString();
         }
        
         // Places the count after the name at 30 units per character; a 4-character name puts the
         // count at x = 120.
         txtCount.GetComponent<RectTransform>().anchoredPosition = new Vector2(txtName.text.Length * 30, 0);
     
    }
}
}
