using UnityEngine;

namespace GameUI.Comp
{
    /// <summary>
    /// Notice effect on a button (the BtnAni1-3 prefabs): pulses its scale until destroyed.
    /// </summary>
    public class BtnAni : MonoBehaviour
    {
        // One pulse lasts period seconds and grows the node by up to scale.
        public float period = 1f;
        public float scale = 0.1f;

        private Vector3 baseScale = Vector3.one;
        private float aniTime = 0f;

        void Start()
        {
            baseScale = transform.localScale;
        }

        void Update()
        {
            aniTime += Time.deltaTime;
            float k = Mathf.Abs(Mathf.Sin(aniTime / period * Mathf.PI));
            transform.localScale = baseScale * (1f + scale * k);
        }

        /// <summary>
        /// Restarts the pulse from its beginning.
        /// </summary>
        public void ResetAni()
        {
            aniTime = 0f;
            transform.localScale = baseScale;
        }
    }
}
