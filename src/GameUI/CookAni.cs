/*
 * A research progress bar that hides itself on Awake and listens on EventCenter for research time
 * updates, fit completion and option changes, removing those listeners in OnDestroy. An OPT_CHANGE
 * of false hides it, and true sets a flag so the next update with positive progress shows it
 * again. Each update takes a progress fraction from MenuCtrl for the slider and a whole-number
 * percentage. A finished fit destroys it and passes id, type and finish to a UITipResearch popup
 * as a list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Control;

namespace GameUI
{
    public class CookAni : UIBase
    {
        public Slider pro;

        public Text txtPro;

        private bool isChange = false;

        protected override void Awake()
        {
            this.gameObject.SetActive(false);
            EventCenter.On<double>(EventType.MENU_RESEARCH_UPDATA, ResearchTime);
            EventCenter.On<int, int, int>(EventType.MENU_FIT_FINISH, OnFitFinish);
            EventCenter.On<bool>(EventType.OPT_CHANGE, OptMgrChange);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.Off<double>(EventType.MENU_RESEARCH_UPDATA, ResearchTime);
            EventCenter.Off<int, int, int>(EventType.MENU_FIT_FINISH, OnFitFinish);
            EventCenter.Off<bool>(EventType.OPT_CHANGE, OptMgrChange);
        }

        private void ResearchTime(double time)
        {
            var sex = ControlBase<MenuCtrl>.GetIntance().UpdataResearchTime(time);
            if (sex > 0 && isChange)
            {
                this.gameObject.SetActive(true);
                isChange = false;
            }
            // Values above 0.99 snap to 1, so 0.995 shows 100% rather than the floored 99%.
            if (sex > 0.99)
            {
                sex = 1.0f;
            }
            pro.value = sex;
            var percent = Mathf.FloorToInt(sex * 100);
            txtPro.text = percent + "%";
        }

        private void OnFitFinish(int id,int type, int finish)
        {
            Destroy(this.gameObject);
            List<int> list = new List<int>();
            list.Add(id);
            list.Add(type);
            list.Add(finish);
            UIMgr.PopupUI("UITipResearch", list);
        }

        private void OptMgrChange(bool b)
        {
            if(!b)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                isChange = true;
            }
        }
    }
}
