// Stand-in for Unity's 2D physics, as far as the game uses it: bodies move under gravity, velocity and impulses;
// box colliders report OnTriggerEnter2D when they start to overlap. No solid contacts are resolved.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();
        internal static readonly List<Component> s_Components = new List<Component>();   // every body and collider made

        // Bodies and colliders of the scene that are in play now.
        static List<T> Active<T>() where T : Component
        {
            s_Components.RemoveAll(c => !c.IsAlive);
            List<T> list = new List<T>();
            foreach (Component c in s_Components)
            {
                if (!(c is T t) || c.m_GameObject.m_IsAsset || !c.m_GameObject.activeInHierarchy) continue;
                if (c is Behaviour b && !b.m_Enabled) continue;
                list.Add(t);
            }
            return list;
        }

        // One step per frame (EngineHost.Step, before Update).
        internal static void Simulate(float dt)
        {
            // Unlike Unity, which by default steps 2D physics on the fixed timestep, this runs
            // once with whatever dt the frame supplies.
            if (dt <= 0f || s_Components.Count == 0) return;
            foreach (Rigidbody2D body in Active<Rigidbody2D>())
                if (body.IsAlive) body.Integrate(dt);
            CheckTriggers();
        }

        static void CheckTriggers()
        {
            List<Collider2D> colliders = Active<Collider2D>();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null || !ra.simulated) && (rb == null || !rb.simulated)) continue;
                    if (ra != null && ra == rb) continue;
                    if (!Overlap(a.bounds, b.bounds)) continue;
                    (Collider2D, Collider2D) pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(pair);
                    if (s_Touching.Contains(pair)) continue;
                    SendTrigger(a, b);
                    if (a.IsAlive && b.IsAlive) SendTrigger(b, a);
                }
            // Pairs that stopped overlapping are simply dropped, and OnTriggerExit2D and
            // OnTriggerStay2D are never sent, unlike Unity.
            s_Touching.Clear();
            foreach ((Collider2D, Collider2D) p in now) s_Touching.Add(p);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }

        static void SendTrigger(Collider2D self, Collider2D other)
        {
            if (!self.IsAlive || !other.IsAlive) return;
            GameObject go = self.m_GameObject;
            Scene.SendMessage(go, "OnTriggerEnter2D", other);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.m_GameObject != go && body.IsAlive)
                Scene.SendMessage(body.m_GameObject, "OnTriggerEnter2D", other);
        }

        internal static void Reset()
        {
            s_Touching.Clear();
            s_Components.Clear();
            gravity = new Vector2(0f, -9.81f);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] bool m_Simulated = true;
        Vector2 m_Velocity;
        Vector2 m_Force;

        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public float mass { get => m_Mass; set => m_Mass = Math.Max(0.0001f, value); }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            Physics2D.s_Components.Add(this);
        }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_Velocity += force / m_Mass;
            else m_Force += force;
        }

        internal void Integrate(float dt)
        {
            if (!m_Simulated || m_BodyType == RigidbodyType2D.Static) return;
            if (m_BodyType == RigidbodyType2D.Dynamic)
                m_Velocity += (Physics2D.gravity * m_GravityScale + m_Force / m_Mass) * dt;
            m_Force = Vector2.zero;
            Transform t = transform;
            Vector3 p = t.position;
            t.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            Physics2D.s_Components.Add(this);
        }

        // The body on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal virtual Vector2 LocalSize => Vector2.zero;

        // World box (rotation ignored).
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector2 size = LocalSize;
                return new Bounds(t.TransformPoint(m_Offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get => m_Size; set => m_Size = value; }
        internal override Vector2 LocalSize => m_Size;
    }
}
