/*
 * Frame for a dialog background with a title and a close button; closing runs closeAct if one is
 * set, and otherwise asks the parent's DlgBase to close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class UIBgdlg : UIBase
    {
        public Text txtTitle;
        public Button btnClose;


        public Action closeAct = null;

        private int m_selectIndex = -1;

        protected override void Start()
        {
            btnClose.onClick.AddListener(closeBtn);
        }

        public void SetTitle(string title)
        {
            txtTitle.text = title;
        }

        void closeBtn()
        {
            if (closeAct != null)
            {
                closeAct();
                return;
            }
            GameObject parent = this.transform.parent.gameObject;
            if (parent == null)
            {
                return;
            }
            // Falls back to the parent DlgBase; nothing happens if the parent has none.
            DlgBase baseComp = parent.GetComponent<DlgBase>();
            if (baseComp != null)
            {
                baseComp.OnBtnClose();
            }
        }
    }
}
