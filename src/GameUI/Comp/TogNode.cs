/*
 * Two-button switch: only the button matching isOn is visible. Clicking it flips isOn, swaps the
 * visible button and passes the new value to the callback from SetOnChanged. SetTog changes the
 * state without calling the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Comp
{
    public class TogNode : MonoBehaviour
    {
        public Button btnOn;
        public Button btnOff;

        public bool isOn = true;

        Action<bool> togSwitchAct;
        // Start is called before the first frame update
        void Start()
        {
            btnOn.onClick.AddListener(OnBtnOn);
            btnOff.onClick.AddListener(OnBtnOff);
            UpdateBtnVisible();
        }
        
        public void SetOnChanged(Action<bool> act) {
            togSwitchAct = act;
        }

        public void SetTog(bool b) {
            isOn = b;
            UpdateBtnVisible();
        }

        void UpdateBtnVisible() {
            btnOff.gameObject.SetActive(!isOn);
            btnOn.gameObject.SetActive(isOn);
        }

        /// <summary>
        /// The On button is visible only while on, so clicking it switches to off.
        /// </summary>
        void OnBtnOn() {
            isOn = false;
            UpdateBtnVisible();
            togSwitchAct?.Invoke(isOn);
        }

        void OnBtnOff() {
            isOn = true;
            UpdateBtnVisible();
            togSwitchAct?.Invoke(isOn);
        }

        
    }
}
