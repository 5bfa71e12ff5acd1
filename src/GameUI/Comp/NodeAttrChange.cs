/*
 * Floating popup for one gained attribute that cleans itself up: SetAttr fills in the icon, name
 * and a "+value" label. From Start, a DOTween sequence lifts the node 80 units over 1.5 s, then
 * fades its CanvasGroup to 0.1 alpha over 2 s, and destroys the object when the 3.5 s sequence
 * ends.
 */
using DG.Tweening;
using GameBase.Type;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class NodeAttrChange : UIBase
    {
        // Start is called before the first frame update
        protected override void Start()
        {
            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOLocalMoveY(transform.localPosition.y + 80, 1.5f));
            // The fade needs a CanvasGroup on this object, because it fades the whole popup
            // together rather than each graphic.
            CanvasGroup tmpGroup = GetComponent<CanvasGroup>();
            seq.Append(tmpGroup.DOFade(0.1f, 2f));
            seq.SetAutoKill(true);
            seq.OnComplete(() => { Destroy(gameObject); });
            seq.Play();
        }

        public void SetAttr(GameNetCenter.LocalDataType.AttrInfo attrInfo)
        {
            var icon = FindComp<Image>("icon");
            var txtName = FindComp<Text>("txtName");
            var txtValue = FindComp<Text>("txtValue");

            int id = attrInfo.id;
            int v = attrInfo.value;
            txtValue.text = "+" + v.ToString();
            var data_dic = GameMgr.GameDataConfig.getConfigData("data_dic", id);
            txtName.text = (string) data_dic["mean"];
            // Unlike NodeAttr, the icon name from data_dic is used without the "UIPublic-Clerk-"
            // prefix.
            icon.sprite = GameMgr.TextrueManager.GetUISpr((string) data_dic["icon"]);
        }
    }
}
