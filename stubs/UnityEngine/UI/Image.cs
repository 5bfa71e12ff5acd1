// Stands in for UnityEngine.UI.Image: sprite and fill amount kept; SetNativeSize sizes the rect to the sprite.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetVerticesDirty();
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_FillAmount == v)
                    return;
                m_FillAmount = v;
                SetVerticesDirty();
            }
        }

        // The rect takes the sprite's pixel size (one canvas unit per pixel); no sprite, no change.
        public void SetNativeSize()
        {
            if (m_Sprite == null)
                return;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
            SetVerticesDirty();
        }
    }
}
