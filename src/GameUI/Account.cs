/*
 * A Unity UI component that hooks five serialized buttons to its handler methods in Start and
 * registers two string handlers for the TEST1 event on EventCenter, one through Once and one
 * through On. The OK, account and record handlers each read the name input field first and return
 * early when it holds no text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class Account : MonoBehaviour
    {
        public Button btnOk;
        public Button btnCancel;

        public Button btnSelectAcount;
        public Button btnSelectRecord;

        public Button btnSave;

        public InputField nameInput;

        // Start is called before the first frame update
        private void Start()
        {
            // Listeners are attached in Start, so every button field must be assigned in the
            // Inspector before the first frame, or AddListener throws a NullReferenceException.
            btnOk.onClick.AddListener(onBtnOk);
            btnCancel.onClick.AddListener(onBtnCancel);
            btnSelectAcount.onClick.AddListener(onBtnAccount);
            btnSelectRecord.onClick.AddListener(onBtnRecord);
            btnSave.onClick.AddListener(onBtnSave);

            EventCenter.Once<string>(EventType.TEST1, onGetAccount);

            EventCenter.On<string>(EventType.TEST1, onGetAccount2);
        }

        private void onGetAccount(string data)
        {
        }

        private void onGetAccount2(string data)
        {
        }

        // Update is called once per frame
        private void Update()
        {

        }

        public void onBtnOk()
        {
            var name = nameInput.text;
            // Only the exact empty string returns here, so a name of spaces passes the check.
            if (name == "")
            {
                return;
            }
        }

        public void onBtnCancel()
        {

        }

        public void onBtnAccount()
        {
            var name = nameInput.text;
            if (name == "")
            {
                return;
            }
        }

        public void onBtnRecord()
        {
            var name = nameInput.text;
            if (name == "")
            {
                return;
            }
        }

        public void onBtnSave()
        {

        }

    }
}
