// Stand-in for UnityEngine.Renderer, SpriteRenderer, ParticleSystem, AudioSource/AudioClip: state kept, nothing drawn or heard.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Material m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }
        public Material material { get => m_Material; set => m_Material = value; }

        // World box of what is drawn (a SpriteRenderer's sprite; nothing drawn: an empty box at the position).
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (this is SpriteRenderer sr && sr.sprite != null)
                {
                    Bounds b = sr.sprite.bounds;
                    Vector3 s = t.lossyScale;
                    return new Bounds(t.TransformPoint(b.center), new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), Mathf.Abs(b.size.z * s.z)));
                }
                return new Bounds(t.position, Vector3.zero);
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] bool m_FlipX;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;

        /// <summary>
        /// This stays true until Stop is called; unlike Unity, a system never finishes on its own
        /// after its duration.
        /// </summary>
        public bool isPlaying => m_Playing;

        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, p => p.m_Playing = true);
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, p => p.m_Playing = false);

        void Each(bool withChildren, System.Action<ParticleSystem> a)
        {
            if (!withChildren) { a(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
        }
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        /// <summary>
        /// This is always 0 here; in Unity it is the clip's duration in seconds.
        /// </summary>
        public float length => 0f;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_Loop;
        bool m_Playing;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        // Silent: a source plays only while it has a clip (and there are no clips to play).
        public bool isPlaying => m_Playing && m_Clip != null && isActiveAndEnabled;

        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
    }
}
