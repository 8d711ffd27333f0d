// Stand-in for the Unity engine: 2D colliders and bodies; overlap tests send trigger and collision messages (no forces, no motion).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }
    public enum ForceMode2D { Force, Impulse }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class PhysicsMaterial2D : Object {
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public abstract class Collider2D : Behaviour {
        internal bool m_IsTrigger;
        internal Vector2 m_Offset;
        internal PhysicsMaterial2D m_Material;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }
        public float density { get; set; } = 1f;
        public bool usedByEffector { get; set; }
        public Rigidbody2D attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        public Bounds bounds {
            get {
                Box(out Vector2 c, out Vector2 half);
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(half.x * 2f, half.y * 2f, 0f));
            }
        }
        public bool OverlapPoint(Vector2 point) {
            Box(out Vector2 c, out Vector2 half);
            return Math.Abs(point.x - c.x) <= half.x && Math.Abs(point.y - c.y) <= half.y && Contains(c, point);
        }
        public bool IsTouching(Collider2D other) => Physics2D.Overlap(this, other);

        // World centre and half extents of the axis-aligned box around the shape.
        internal abstract void Box(out Vector2 center, out Vector2 half);
        internal virtual bool Contains(Vector2 center, Vector2 p) => true;
        internal Vector2 WorldCenter() => transform.TransformPoint(m_Offset);
    }

    public sealed class BoxCollider2D : Collider2D {
        internal Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }
        public float edgeRadius { get; set; }

        internal override void Box(out Vector2 center, out Vector2 half) {
            Vector3 s = transform.lossyScale;
            center = WorldCenter();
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
        internal override bool Contains(Vector2 center, Vector2 p) => (p - center).sqrMagnitude <= WorldRadius * WorldRadius;
    }

    public sealed class Rigidbody2D : Component {
        internal Vector2 m_Velocity;
        internal float m_AngularVelocity;
        internal float m_GravityScale = 1f;
        internal RigidbodyType2D m_BodyType;
        internal float m_Mass = 1f;
        internal float m_Drag;
        internal float m_AngularDrag = 0.05f;
        internal bool m_Simulated = true;
        internal bool m_Sleeping;
        internal bool m_FixedAngle;
        internal CollisionDetectionMode2D m_Detection;
        internal RigidbodySleepMode2D m_SleepMode = RigidbodySleepMode2D.StartAwake;
        internal RigidbodyConstraints2D m_Constraints;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public bool fixedAngle { get => m_FixedAngle; set => m_FixedAngle = value; }
        public bool freezeRotation { get => (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0; set => m_Constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        public RigidbodyConstraints2D constraints { get => m_Constraints; set => m_Constraints = value; }
        public CollisionDetectionMode2D collisionDetectionMode { get => m_Detection; set => m_Detection = value; }
        public RigidbodySleepMode2D sleepMode { get => m_SleepMode; set => m_SleepMode = value; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }

        public void Sleep() { m_Sleeping = true; m_Velocity = Vector2.zero; m_AngularVelocity = 0f; }
        public void WakeUp() => m_Sleeping = false;
        public bool IsSleeping() => m_Sleeping;
        public bool IsAwake() => !m_Sleeping;
        public void MovePosition(Vector2 p) => position = p;
        public void MoveRotation(float angle) => rotation = angle;
        // No forces are simulated: an impulse only changes the stored velocity.
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode) { if (mode == ForceMode2D.Impulse && m_Mass > 0f) m_Velocity += force / m_Mass; m_Sleeping = false; }
    }

    public class Collision2D {
        internal Collider2D m_Collider;
        internal Collider2D m_OtherCollider;
        internal Vector2 m_RelativeVelocity;

        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
        public Rigidbody2D rigidbody => m_Collider.attachedRigidbody;
        public Rigidbody2D otherRigidbody => m_OtherCollider.attachedRigidbody;
        public GameObject gameObject => m_Collider.gameObject;
        public Transform transform => m_Collider.transform;
        public Vector2 relativeVelocity => m_RelativeVelocity;
        public bool enabled => true;
    }

    public static class Physics2D {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;

        struct Entry {
            public Collider2D c;
            public Vector2 center, half;
        }

        static readonly Dictionary<(int, int), (Collider2D a, Collider2D b)> s_Pairs = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        internal static void Reset() => s_Pairs.Clear();

        internal static bool Overlap(Collider2D a, Collider2D b) {
            a.Box(out Vector2 ca, out Vector2 ha);
            b.Box(out Vector2 cb, out Vector2 hb);
            return Overlap(new Entry { c = a, center = ca, half = ha }, new Entry { c = b, center = cb, half = hb });
        }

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
                    if (ra != null && (ra == rb || !ra.m_Simulated) || rb != null && !rb.m_Simulated) continue;
                    Collider2D x = a.c, y = b.c;
                    if (x.m_Id > y.m_Id) { x = b.c; y = a.c; }
                    now[(x.m_Id, y.m_Id)] = (x, y);
                }
            }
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
                if (a.m_IsTrigger || b.m_IsTrigger) {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                } else if (a.attachedRigidbody != null || b.attachedRigidbody != null) {
                    Vector2 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector2.zero;
                    Vector2 vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector2.zero;
                    Send(a, "OnCollisionEnter2D", new Collision2D { m_Collider = b, m_OtherCollider = a, m_RelativeVelocity = vb - va });
                    Send(b, "OnCollisionEnter2D", new Collision2D { m_Collider = a, m_OtherCollider = b, m_RelativeVelocity = va - vb });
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

        public static Collider2D OverlapPoint(Vector2 point) => OverlapPointAll(point).FirstOrDefault();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => OverlapPointAll(point, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1) =>
            Engine.colliders.Where(c => Usable(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.m_IsTrigger) && c.OverlapPoint(point)).ToArray();
    }
}
