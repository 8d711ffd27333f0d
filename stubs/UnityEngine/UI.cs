// Stand-in for the Unity engine: UnityEngine.UI, .EventSystems and .Events (no layout, raycasts or drawing).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase {
        internal List<Delegate> m_Listeners = new List<Delegate>();

        // Instantiate: a new event whose listeners on copied objects point at the copies.
        internal UnityEventBase CloneWith(Dictionary<object, object> map) {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in m_Listeners) {
                object target = Cloner.Remap(d.Target, map);
                e.m_Listeners.Add(target != d.Target && target != null ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
            }
            return e;
        }

        protected void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }
        protected Delegate[] Listeners => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (Delegate d in Listeners) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Listeners) ((UnityAction<T0>)d)(arg0); }
    }
}

namespace UnityEngine.EventSystems {
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public class EventSystem : MonoBehaviour {
        internal static EventSystem s_Current;

        // Made on first use when the scene has none.
        public static EventSystem current {
            get {
                // Unity's EventSystem.current is null while the scene has no EventSystem; this
                // stub creates one instead, so code reading current never gets null here.
                if (!s_Current) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set => s_Current = value;
        }
        public int pixelDragThreshold { get; set; } = 10;
    }
}

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour {
        static Material s_DefaultUI;

        internal Color m_Color = Color.white;
        internal Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")));
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic {
        public enum Type { Simple, Filled }

        internal Sprite m_Sprite;
        internal Sprite m_OverrideSprite;
        internal Type m_Type;
        internal float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite ?? m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        // The sprite's size in pixels (at 100 pixels per unit of the canvas).
        public override void SetNativeSize() {
            Sprite s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.sizeDelta = s.rect.size * (100f / s.pixelsPerUnit);
        }
    }

    public class Text : Graphic {
        internal string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Button : MonoBehaviour, IPointerClickHandler {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// eventData is ignored here: Unity's Button reacts only to the left pointer button and
        /// only while interactable, whereas this stub invokes onClick for any call on an active,
        /// enabled button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (isActiveAndEnabled) m_OnClick.Invoke();
        }
    }

    // Positions are kept as numbers; onValueChanged fires in LateUpdate after a change, as the engine does.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        internal RectTransform m_Content;
        internal bool m_Vertical = true;
        internal Vector2 m_Position;
        internal ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Reported;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float horizontalNormalizedPosition { get => m_Position.x; set => m_Position.x = value; }

        void LateUpdate() {
            if (m_Position == m_Reported) return;
            m_Reported = m_Position;
            m_OnValueChanged.Invoke(m_Position);
        }
    }

    public abstract class LayoutGroup : MonoBehaviour {
        internal RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        internal float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class LayoutElement : MonoBehaviour { }

    public class AspectRatioFitter : MonoBehaviour {
        internal float m_AspectRatio = 1f;

        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }
}

namespace UnityEngine.SceneManagement {
    // Imported by the game but not used; the namespace must exist.
    internal static class Placeholder { }
}

namespace UnityEngine.Analytics {
    // Imported by the game but not used; the namespace must exist.
    internal static class Placeholder { }
}
