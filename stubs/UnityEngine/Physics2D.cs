// Stand-in for the Unity engine: 2D colliders and bodies; overlap tests send trigger and collision messages (no forces, no motion).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public abstract class Collider2D : Behaviour {
        internal bool m_IsTrigger;
        internal Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Rigidbody2D attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World centre and half extents of the axis-aligned box around the shape.
        internal abstract void Box(out Vector2 center, out Vector2 half);
        internal Vector2 WorldCenter() => transform.TransformPoint(m_Offset);
    }

    public sealed class BoxCollider2D : Collider2D {
        internal Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override void Box(out Vector2 center, out Vector2 half) {
            Vector3 s = transform.lossyScale;
            center = WorldCenter();
            // The box never turns with its object: rotation is ignored, so a rotated BoxCollider2D
            // is tested as if upright, unlike Unity, which rotates the shape.
            half = new Vector2(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y)) * 0.5f;
        }
    }

    public sealed class CircleCollider2D : Collider2D {
        internal float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }
        internal float WorldRadius {
            get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }

        internal override void Box(out Vector2 center, out Vector2 half) {
            center = WorldCenter();
            float r = WorldRadius;
            half = new Vector2(r, r);
        }
    }

    public sealed class Rigidbody2D : Component {
        internal Vector2 m_Velocity;
        internal float m_GravityScale = 1f;
        internal CollisionDetectionMode2D m_Detection;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public bool isKinematic { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get => m_Detection; set => m_Detection = value; }

        public void Sleep() => m_Velocity = Vector2.zero;
        public void WakeUp() { }
    }

    public class Collision2D {
        internal Collider2D m_Collider;

        public GameObject gameObject => m_Collider.gameObject;
    }

    public static class Physics2D {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        struct Entry {
            public Collider2D c;
            public Vector2 center, half;
        }

        static readonly Dictionary<(int, int), (Collider2D a, Collider2D b)> s_Pairs = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        internal static void Reset() => s_Pairs.Clear();

        // Strict: boxes that only touch along an edge do not overlap.
        static bool Overlap(Entry a, Entry b) {
            const float eps = 1e-4f;
            if (Math.Abs(a.center.x - b.center.x) >= a.half.x + b.half.x - eps) return false;
            if (Math.Abs(a.center.y - b.center.y) >= a.half.y + b.half.y - eps) return false;
            var ca = a.c as CircleCollider2D;
            var cb = b.c as CircleCollider2D;
            if (ca != null && cb != null) {
                float r = ca.WorldRadius + cb.WorldRadius - eps;
                return (a.center - b.center).sqrMagnitude < r * r;
            }
            if (ca != null || cb != null) {
                Entry circle = ca != null ? a : b, box = ca != null ? b : a;
                float r = circle.half.x - eps;
                Vector2 d = circle.center - box.center;
                Vector2 near = new Vector2(Mathf.Clamp(d.x, -box.half.x, box.half.x), Mathf.Clamp(d.y, -box.half.y, box.half.y));
                return (d - near).sqrMagnitude < r * r;
            }
            return true;
        }

        static bool Usable(Component c) => c is Collider2D col && !col.m_Destroyed && col.m_Enabled && col.m_GameObject.activeInHierarchy;

        // One fixed step: pairs that start or stop overlapping get OnTriggerEnter2D / OnTriggerExit2D
        // when either is a trigger, or OnCollisionEnter2D when neither is and one has a Rigidbody2D.
        internal static void Step() {
            var list = new List<Entry>();
            foreach (Collider2D col in Engine.colliders) {
                if (!Usable(col)) continue;
                col.Box(out Vector2 center, out Vector2 half);
                list.Add(new Entry { c = col, center = center, half = half });
            }
            list.Sort((x, y) => (x.center.x - x.half.x).CompareTo(y.center.x - y.half.x));
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < list.Count; i++) {
                Entry a = list[i];
                float maxX = a.center.x + a.half.x;
                for (int j = i + 1; j < list.Count; j++) {
                    Entry b = list[j];
                    if (b.center.x - b.half.x >= maxX) break;
                    if (a.c.m_GameObject == b.c.m_GameObject || !Overlap(a, b)) continue;
                    Rigidbody2D ra = a.c.attachedRigidbody, rb = b.c.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    Collider2D x = a.c, y = b.c;
                    if (x.m_Id > y.m_Id) { x = b.c; y = a.c; }
                    now[(x.m_Id, y.m_Id)] = (x, y);
                }
            }
            // Pairs that keep overlapping send nothing on later steps, unlike Unity, which sends
            // OnTriggerStay2D or OnCollisionStay2D every step; object layers are never checked
            // against a collision matrix either.
            var entered = now.Where(kv => !s_Pairs.ContainsKey(kv.Key)).Select(kv => kv.Value).ToList();
            var exited = s_Pairs.Where(kv => !now.ContainsKey(kv.Key)).Select(kv => kv.Value).ToList();
            s_Pairs.Clear();
            foreach (var kv in now) s_Pairs[kv.Key] = kv.Value;

            foreach (var (a, b) in exited) {
                // Exit only for trigger pairs; sent to whichever side is still alive.
                if (!a.m_IsTrigger && !b.m_IsTrigger) continue;
                Send(a, "OnTriggerExit2D", b);
                Send(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in entered) {
                if (!Usable(a) || !Usable(b)) continue;
                // A trigger pair sends its messages even when neither side has a Rigidbody2D,
                // unlike Unity, where at least one of the two colliders needs a body for any
                // contact message.
                if (a.m_IsTrigger || b.m_IsTrigger) {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                } else if (a.attachedRigidbody != null || b.attachedRigidbody != null) {
                    Send(a, "OnCollisionEnter2D", new Collision2D { m_Collider = b });
                    Send(b, "OnCollisionEnter2D", new Collision2D { m_Collider = a });
                }
            }
        }

        // To the scripts on the collider's object, and on its rigidbody's object when that differs.
        static void Send(Collider2D self, string message, object arg) {
            if (self.m_Destroyed || !self.m_GameObject.activeInHierarchy) return;
            var args = new[] { arg };
            Engine.SendMessage(self.m_GameObject, message, args);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.m_GameObject != self.m_GameObject) Engine.SendMessage(rb.m_GameObject, message, args);
        }
    }
}
