// Stand-in for the Unity engine: UnityEngine.UI, .EventSystems and .Events (no layout, raycasts or drawing).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine {
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class Font : Object {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase {
        internal List<Delegate> m_Listeners = new List<Delegate>();

        public void RemoveAllListeners() => m_Listeners.Clear();
        public int GetPersistentEventCount() => 0;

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
        protected void Remove(Delegate d) {
            int i = m_Listeners.FindLastIndex(x => x.Equals(d));
            if (i >= 0) m_Listeners.RemoveAt(i);
        }
        protected Delegate[] Listeners => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (Delegate d in Listeners) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Listeners) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Listeners) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class AbstractEventData {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject { get => m_EventSystem?.currentSelectedGameObject; set => m_EventSystem?.SetSelectedGameObject(value); }
    }

    public class PointerEventData : BaseEventData {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject lastPress { get; set; }
        public float pressure { get; set; } = 1f;
    }

    public class EventSystem : UIBehaviour {
        internal static EventSystem s_Current;
        GameObject m_Selected;

        public EventSystem() { if (s_Current == null) s_Current = this; }

        // Made on first use when the scene has none.
        public static EventSystem current {
            get {
                if (!s_Current) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set => s_Current = value;
        }
        public int pixelDragThreshold { get; set; } = 10;
        public bool sendNavigationEvents { get; set; } = true;
        public GameObject currentSelectedGameObject => m_Selected;
        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
    }

    public static class ExecuteEvents {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IDropHandler> dropHandler => (h, d) => h.OnDrop((PointerEventData)d);
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
            bool any = false;
            foreach (T h in target.GetComponents<T>()) { functor(h, eventData); any = true; }
            return any;
        }
    }
}

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour {
        static Material s_DefaultUI;

        internal Color m_Color = Color.white;
        internal Material m_Material;
        internal bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")));
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        public virtual Material materialForRendering => material;
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual Texture mainTexture => null;

        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        // No fading: the target is applied at once.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = m_Color; c.a = alpha; m_Color = c; }
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => m_Color = targetColor;
    }

    public abstract class MaskableGraphic : Graphic {
        internal bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Image : MaskableGraphic {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        internal Sprite m_Sprite;
        internal Sprite m_OverrideSprite;
        internal Type m_Type;
        internal float m_FillAmount = 1f;
        internal FillMethod m_FillMethod = FillMethod.Radial360;
        internal int m_FillOrigin;
        internal bool m_FillClockwise = true;
        internal bool m_PreserveAspect;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite ?? m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
        public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public bool hasBorder => false;
        public override Texture mainTexture => overrideSprite?.texture;

        // The sprite's size in pixels (at 100 pixels per unit of the canvas).
        public override void SetNativeSize() {
            Sprite s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.sizeDelta = s.rect.size * (100f / s.pixelsPerUnit);
        }
    }

    public class RawImage : MaskableGraphic {
        internal Texture m_Texture;
        internal Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
        public override Texture mainTexture => m_Texture;
    }

    public class Text : MaskableGraphic {
        internal string m_Text = "";
        internal Font m_Font;
        internal int m_FontSize = 14;
        internal FontStyle m_FontStyle;
        internal TextAnchor m_Alignment;
        internal bool m_RichText = true;
        internal bool m_BestFit;
        internal float m_LineSpacing = 1f;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public bool supportRichText { get => m_RichText; set => m_RichText = value; }
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
        public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }
        public float preferredWidth => m_Text.Length * m_FontSize * 0.5f;
        public float preferredHeight => m_FontSize * 1.2f;
    }

    public class Selectable : UIBehaviour {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        internal bool m_Interactable = true;
        internal Graphic m_TargetGraphic;
        internal Transition m_Transition = Transition.ColorTint;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public virtual bool IsInteractable() => m_Interactable;
        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (isActiveAndEnabled && m_Interactable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        internal bool m_IsOn;
        internal ToggleEvent m_OnValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool isOn {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); }
        }
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (isActiveAndEnabled && m_Interactable) isOn = !isOn;
        }
    }

    // Positions are kept as numbers; onValueChanged fires in LateUpdate after a change, as the engine does.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        internal RectTransform m_Content;
        internal RectTransform m_Viewport;
        internal bool m_Horizontal = true;
        internal bool m_Vertical = true;
        internal bool m_Inertia = true;
        internal MovementType m_MovementType = MovementType.Elastic;
        internal Vector2 m_Position;
        internal Vector2 m_Velocity;
        internal ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Reported;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 normalizedPosition { get => m_Position; set => m_Position = value; }
        public float horizontalNormalizedPosition { get => m_Position.x; set => m_Position.x = value; }
        public float verticalNormalizedPosition { get => m_Position.y; set => m_Position.y = value; }
        public void StopMovement() => m_Velocity = Vector2.zero;

        void LateUpdate() {
            if (m_Position == m_Reported) return;
            m_Reported = m_Position;
            m_OnValueChanged.Invoke(m_Position);
        }
    }

    public abstract class LayoutGroup : UIBehaviour {
        internal RectOffset m_Padding = new RectOffset();
        internal TextAnchor m_ChildAlignment;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        internal float m_Spacing;
        internal bool m_ChildForceExpandWidth = true;
        internal bool m_ChildForceExpandHeight = true;
        internal bool m_ChildControlWidth = true;
        internal bool m_ChildControlHeight = true;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class LayoutElement : UIBehaviour {
        internal bool m_IgnoreLayout;
        internal float m_MinWidth = -1f, m_MinHeight = -1f, m_PreferredWidth = -1f, m_PreferredHeight = -1f, m_FlexibleWidth = -1f, m_FlexibleHeight = -1f;

        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
    }

    public class AspectRatioFitter : UIBehaviour {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        internal AspectMode m_AspectMode;
        internal float m_AspectRatio = 1f;

        public AspectMode aspectMode { get => m_AspectMode; set => m_AspectMode = value; }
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
