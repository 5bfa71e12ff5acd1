/*
 * A timed effect that waits two seconds, fades its CanvasGroup out over half a second, then opens
 * the UIGameLvUpEnd popup, destroys itself and sends CLOSE_TIP_EFFECT.
 */
using DG.Tweening;
using UnityEngine;

namespace GameUI
{
    public class BuildEffect : UIBase
    {
        protected override void Start()
        {
            // Invoke finds the method by its string name, so renaming HideNode stops the call.
            Invoke("HideNode", 2.0f);
        }

        void HideNode()
        {
            var img = GetComponent<CanvasGroup>();
            img.DOFade(0f, 0.5f).OnComplete(() =>
            {
                ShowTip();
                Destroy(gameObject);
                EventCenter.Send(EventType.CLOSE_TIP_EFFECT);
            });
        }

        private void ShowTip()
        {
            UIMgr.PopupUI("UIGameLvUpEnd", null);
        }
    }
}
