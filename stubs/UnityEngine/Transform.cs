// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local and world values).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        /// <summary>
        /// lossyScale here multiplies the parents' scales axis by axis and ignores rotation, so a
        /// rotated parent with non-uniform scale gives other values than Unity's lossyScale, which
        /// takes rotation into account.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 w = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent == null ? w : m_Parent.TransformPoint(w);
        }
        public Vector3 InverseTransformPoint(Vector3 p) {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            Vector3 l = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(l.x, m_LocalScale.x), Div(l.y, m_LocalScale.y), Div(l.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub,
        /// whereas Unity throws a UnityException for a child index out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];
        public bool IsChildOf(Transform p) {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true;
            return false;
        }
        // A name, or a "child/grandchild" path below this transform.
        public Transform Find(string n) {
            Transform cur = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (Transform c in cur.m_Children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == this) return;
            if (p != null && p.IsChildOf(this)) throw new InvalidOperationException("Cannot parent a transform to its own child");
            GameObject go = m_GameObject;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays) {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool now = go.activeInHierarchy;
            if (!was && now) Engine.ActivateTree(go);
            else if (was && !now) Engine.DeactivateTree(go);
        }

        internal virtual void CopyTransform(Transform s) {
            m_LocalPosition = s.m_LocalPosition;
            m_LocalRotation = s.m_LocalRotation;
            m_LocalScale = s.m_LocalScale;
        }
    }

    // Anchors are treated as collapsed at the parent's centre: anchoredPosition is the local x,y.
    public sealed class RectTransform : Transform {
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform() { }

        public Vector2 anchoredPosition {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set { m_LocalPosition.x = value.x; m_LocalPosition.y = value.y; }
        }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        internal override void CopyTransform(Transform s) {
            base.CopyTransform(s);
            if (s is RectTransform r) {
                m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot;
            }
        }
    }
}
