// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and
// the Canvas types): components that keep the texts, images, values and listeners the game
// sets; the host reads them to print the screen and presses buttons through onClick; a scroll rect follows a finger dragged across it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public string m_Argument;
    }

    /// <summary>Listeners set in the scene (persistent: a target object and a method name, copied with
    /// the object) and listeners added from code.</summary>
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
        }
        protected void InvokePersistent()
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (!call.m_Target) continue;
                // The scene's arguments, space-separated (Unity's inspector gives one; the host's scene may give more).
                var words = call.m_Argument == null ? new string[0] : call.m_Argument.Split(' ');
                var m = call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .First(x => x.Name == call.m_MethodName && x.GetParameters().Length == words.Length);
                var args = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, words[i])
                    : Convert.ChangeType(words[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                m.Invoke(call.m_Target, args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] UnityAction listeners;
        public void AddListener(UnityAction call) { listeners += call; }
        public void RemoveListener(UnityAction call) { listeners -= call; }
        public void RemoveAllListeners() { listeners = null; }
        public void Invoke() { InvokePersistent(); listeners?.Invoke(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] UnityAction<T0> listeners;
        public void AddListener(UnityAction<T0> call) { listeners += call; }
        public void RemoveListener(UnityAction<T0> call) { listeners -= call; }
        public void RemoveAllListeners() { listeners = null; }
        public void Invoke(T0 arg) { InvokePersistent(); listeners?.Invoke(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int pointerId { get; set; }
    }

    public class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    /// <summary>Finds the raycast-target graphics under a screen point, top-most (last drawn) first.</summary>
    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// Searched for on every read; Unity's current is the EventSystem most recently enabled.
        /// </summary>
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<GameObject>();
            foreach (var g in Engine.SceneObjects().Where(g => g.activeInHierarchy))
            {
                var graphic = g.GetComponent<UI.Graphic>();
                if (graphic == null || !graphic.enabled || !graphic.raycastTarget || !(g.transform is RectTransform rt)) continue;
                if (ScreenRect(rt).Contains(eventData.position)) hits.Add(g);
            }
            // Top-most here means last in scene order; Unity's raycaster also sorts by canvas
            // sortingOrder and depth, which this stub never reads.
            hits.Reverse();
            raycastResults.AddRange(hits.Select(g => new RaycastResult { gameObject = g }));
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        /// <summary>
        /// pointerId is ignored and only the first touch is tested, so with no touch the answer is
        /// false; Unity's parameterless call asks about the mouse pointer.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            if (Input.touchCount == 0) return false;
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.GetTouch(0).position }, results);
            return results.Count > 0;
        }

        // A UI rectangle in screen pixels: the root canvas covers the screen, centred on its origin.
        internal static Rect ScreenRect(RectTransform rt)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var root = rt.root;
            var origin = root is RectTransform ? root.position : Vector3.zero;
            var min = (Vector2)(corners[0] - origin) + new Vector2(Screen.width / 2f, Screen.height / 2f);
            var max = (Vector2)(corners[2] - origin) + new Vector2(Screen.width / 2f, Screen.height / 2f);
            return new Rect(min, max - min);
        }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasRenderer : Component
    {
        public Material m_Material;
        public Mesh m_Mesh;
        /// <summary>
        /// The texture argument is dropped and only the material is kept; Unity's renderer draws
        /// with the texture given.
        /// </summary>
        public void SetMaterial(Material material, Texture texture) { m_Material = material; }
        public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
        public void Clear() { m_Mesh = null; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color m_Color = Color.white;
        public bool m_RaycastTarget = true;
        public Material m_Material;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }


    public class Text : MaskableGraphic
    {
        public string m_Text = "";
        public Font m_Font;
        public int m_FontSize = 14;
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite m_Sprite;
        public Sprite m_OverrideSprite;
        public float m_FillAmount = 1f;
        public Type m_Type;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite ?? m_Sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture m_Texture;
        public Rect m_UVRect = new Rect(0, 0, 1, 1);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }

    public class Selectable : UIBehaviour
    {
        public bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        /// <summary>What a tap on the button does, when it is active and interactable.</summary>
        public void Press() { if (isActiveAndEnabled && interactable) m_OnClick.Invoke(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : Events.UnityEvent<float> { }
        public float m_MinValue, m_MaxValue = 1f, m_Value;
        public SliderEvent m_OnValueChanged = new SliderEvent();
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : Events.UnityEvent<Vector2> { }
        public RectTransform m_Content;
        public RectTransform m_Viewport;
        public bool m_Horizontal = true, m_Vertical = true;
        public ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }
        public void StopMovement() { velocity = Vector2.zero; }

        // A finger that goes down over the scroll rect drags the content along by its horizontal travel while held.
        bool dragging;
        /// <summary>
        /// Only horizontal drags are followed; there is no vertical scrolling, inertia, elastic
        /// bounds or onValueChanged event as in Unity's ScrollRect, and velocity changes only when
        /// set from outside.
        /// </summary>
        void Update()
        {
            if (Input.touchCount == 0) { dragging = false; return; }
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began) dragging = EventSystem.ScreenRect((RectTransform)transform).Contains(touch.position);
            else if (dragging && m_Horizontal && m_Content != null && touch.deltaPosition.x != 0f)
            {
                // Screen pixels are the root canvas's world units; the content moves in its parent's space.
                var space = m_Content.parent;
                var travel = space.InverseTransformPoint(new Vector3(touch.deltaPosition.x, 0f, 0f)) - space.InverseTransformPoint(Vector3.zero);
                m_Content.anchoredPosition += new Vector2(travel.x, 0f);
            }
        }
    }

    public class InputField : Selectable
    {
        public string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    /// <summary>
    /// Does nothing; Unity's fitter resizes its rectangle to the preferred size of its content.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour { }

    /// <summary>
    /// The values are only stored: nothing is scaled and a screen pixel stays one canvas unit,
    /// whereas Unity's scaler sets the canvas's scale factor from them.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public float m_MatchWidthOrHeight;
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
    }
}
