/*
 * Tip fills a general dialog from the TipData held in initData. It sets the title and content, can
 * relabel both buttons, and shows OK, Cancel or both by btnType. A single button is moved to the
 * centre. Either button closes the dialog and then runs its optional action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// 通用提示框
    /// </summary>
    public class Tip : DlgBase
    {


        public Button btnOk;
        public Button btnCancel;
        public Text txtContent;
        public Text txtTitle;

        /// <summary>
        /// Set in Start from initData and read again by the button handlers.
        /// </summary>
        private TipData tipData;


        // Use this for initialization
        protected override void Start()
        {
            base.Start();

            btnOk.onClick.AddListener(OnBtnOk);
            btnCancel.onClick.AddListener(OnBtnCancel);

            // initData must hold a TipData, since the cast throws for any other type.
            tipData = (TipData)initData;

            txtTitle.text = tipData.title;
            txtContent.text = tipData.content;

            // A null string keeps the label the button already has. The label is the Text on the
            // button's first child.
            if (tipData.sureStr != null)
            {
                ((Transform)btnOk.transform.GetChild(0)).gameObject.GetComponent<Text>().text = tipData.sureStr;
            }
            if (tipData.cancelStr != null)
            {
                ((Transform)btnCancel.transform.GetChild(0)).gameObject.GetComponent<Text>().text = tipData.cancelStr;
            }
            // NORMAL shows both buttons, SURE only OK, and CANCEL only Cancel.
            btnOk.gameObject.SetActive(tipData.btnType == TipBtnType.SURE || tipData.btnType == TipBtnType.NORMAL);
            btnCancel.gameObject.SetActive(tipData.btnType == TipBtnType.CANCEL || tipData.btnType == TipBtnType.NORMAL);
            // A lone button is moved to local (0, -115), centring it on x.
            if (tipData.btnType == TipBtnType.SURE)
            {
                btnOk.transform.localPosition = new Vector3(0, -115, 0);
            }
            else if (tipData.btnType == TipBtnType.CANCEL)
            {
                btnCancel.transform.localPosition = new Vector3(0, -115, 0);
            }
        }

        public void OnBtnOk()
        {
            // The dialog closes before the action runs, and a null action just closes it.
            OnBtnClose();
            if (tipData.sureAction != null)
            {
                tipData.sureAction();
            }
        }

        public void OnBtnCancel()
        {
            // The cancel callback field is spelled cancleAction in TipData.
            OnBtnClose();
            if (tipData.cancleAction != null)
            {
                tipData.cancleAction();
            }
        }
        public override void OnBtnSide()
        {
            base.OnBtnSide();
        }
    }
}
