// Stand-in for UnityEngine.Canvas and CanvasGroup: values kept, nothing drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] int m_SortingOrder;
        float m_ScaleFactor = 1f;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; PlaceRoot(); } }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        // A root screen-space canvas is sized by the screen divided by this (see RectTransform.rect); CanvasScaler sets it.
        public float scaleFactor
        {
            get => m_ScaleFactor;
            set
            {
                m_ScaleFactor = value > 0f ? value : 1f;
                PlaceRoot();
            }
        }

        // As in Unity, a root screen-space canvas sits at the screen centre with its scale factor as scale,
        // so world positions of UI objects are screen pixels.
        void PlaceRoot()
        {
            GameObject go = m_GameObject;
            if (go == null || go.m_IsAsset || go.m_Transform.m_Parent != null || m_RenderMode == RenderMode.WorldSpace) return;
            Transform t = go.m_Transform;
            t.m_LocalPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            t.m_LocalScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
        }

        // The screen size in canvas units, when this canvas drives its RectTransform.
        internal bool DrivesSize(out Vector2 size)
        {
            size = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            return m_RenderMode != RenderMode.WorldSpace && m_GameObject.m_Transform.m_Parent == null;
        }

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            PlaceRoot();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }
}
