/*
 * Plays a one-off effect picked by the integer passed as init data: 1 spawns the build animation,
 * 2 the season-switch animation, and any other value shows nothing. The dialog closes when
 * CLOSE_TIP_EFFECT is raised, since it listens for that event from Awake until OnDestroy.
 */
using DG.Tweening;
using GameMgr;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// 通用tip，特效提示 
    /// </summary>
    public class UITipEffect : DlgBase
    {
        protected override void Awake()
        {
            // Set ahead of base.Awake so the base setup already runs with it.
            bOnly = true;
            base.Awake();
            EventCenter.On(EventType.CLOSE_TIP_EFFECT, OnBtnClose);
        }

        protected override void Start()
        {
            int type = (int)initData;
            if (type == 1)
            {
                ShowBuildEffect();
            }
            else if (type == 2)
            {
                ShowSeasonSwitchAni();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the handler added in Awake, so a later CLOSE_TIP_EFFECT does not reach a
            // destroyed dialog.
            EventCenter.Off(EventType.CLOSE_TIP_EFFECT, OnBtnClose);
        }

        public override void OnBtnSide()
        {
        }

        /// <summary>
        /// 切换季节的过场动画
        /// </summary>
        private void ShowSeasonSwitchAni()
        {
            var szPath= "SeasonSwitchAni";
            var ob = Instantiate(TextrueManager.GetUIObj(szPath));
            // SetParent keeps the world transform, so the next lines reset local rotation, scale
            // and position to put the copy at this dialog's origin.
            ob.transform.SetParent(transform);
            ob.transform.localEulerAngles = Vector3.zero;
            ob.transform.localScale = Vector3.one;
            ob.transform.localPosition = new Vector3(0, 0, 0);
            ob.name = "SeasonSwitchAni";
        }
        /// <summary>
        /// 建造的特效
        /// </summary>
        private void ShowBuildEffect()
        {
            var szPath = "BuildAni";
            var ob = Instantiate(TextrueManager.GetUIObj(szPath));
            ob.transform.SetParent(transform);
            ob.transform.localEulerAngles = Vector3.zero;
            ob.transform.localScale = Vector3.one;
            ob.transform.localPosition = new Vector3(0, 0, 0);
            ob.name = "BuildEffect";
        }


    }
}
