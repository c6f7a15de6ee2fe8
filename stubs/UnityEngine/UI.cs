// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: UI components keep state; pointer events are delivered by EventSystem.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UI event types. UnityEvent runs its inspector-set persistent calls by
    /// reflection, converting arguments where needed, and then the listeners added at runtime.
    /// EventSystem plays pointer gestures on a named object, stepping the engine between drag
    /// steps. The UI components only hold state, and only Button and Toggle act on a click.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        protected readonly List<Delegate> m_Listeners = new List<Delegate>();

        /// <summary>A call set in the inspector (prefab or scene): kept through Instantiate with its target remapped.</summary>
        public void AddPersistentCall(Object target, string method, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, method = method, argument = argument });
        }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                if (!c.target) continue;
                object[] a = c.argument != null ? new[] { c.argument } : args;
                MethodInfo m = c.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == c.method && x.GetParameters().Length == (a?.Length ?? 0));
                if (m == null) throw new MissingMethodException(c.target.GetType().Name, c.method);
                if (a != null)
                    for (int i = 0; i < a.Length; i++)
                        if (a[i] != null && !m.GetParameters()[i].ParameterType.IsInstanceOfType(a[i]))
                            a[i] = a[i] is GameObject g && typeof(Component).IsAssignableFrom(m.GetParameters()[i].ParameterType)
                                ? g.GetComponent(m.GetParameters()[i].ParameterType)
                                : Convert.ChangeType(a[i], m.GetParameters()[i].ParameterType);
                m.Invoke(c.target, a);
            }
            foreach (Delegate d in m_Listeners.ToArray()) d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void Invoke() { InvokeAll(null); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        public bool dragging;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>
    /// Delivers a pointer gesture on an object the host names (no raycast): like ExecuteEvents.ExecuteHierarchy, each event goes to
    /// the nearest object from the target upward that has an enabled handler, and to every enabled handler on it.
    /// Input.mousePosition and the mouse button follow the pointer.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        void OnEnable() { current = this; }

        /// <summary>Whether the mouse is over an enabled UI Graphic that takes raycasts (its rect on the screen through Camera.main).</summary>
        public bool IsPointerOverGameObject()
        {
            Vector2 p = Input.mousePosition;
            Camera cam = Camera.main;
            // Unity answers this by raycasting through the canvas raycasters. Here the rectangle
            // of every enabled raycast-target Graphic is tested instead, with no regard to a
            // CanvasGroup's blocksRaycasts or to sorting order.
            foreach (UI.Graphic g in Object.FindObjectsOfType<UI.Graphic>())
            {
                if (!g.enabled || !g.raycastTarget || g.rectTransform == null || g.GetComponentInParent<Canvas>() == null) continue;
                Rect r = g.rectTransform.rect;
                Vector3 a = g.transform.TransformPoint(new Vector3(r.x, r.y, 0));
                Vector3 b = g.transform.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
                if (cam != null) { a = cam.WorldToScreenPoint(a); b = cam.WorldToScreenPoint(b); }
                if (p.x < Math.Min(a.x, b.x) || p.x > Math.Max(a.x, b.x) || p.y < Math.Min(a.y, b.y) || p.y > Math.Max(a.y, b.y)) continue;
                if (Hit(g.gameObject, p)) return true;
            }
            return false;
        }

        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        static GameObject Send<T>(GameObject target, Action<T> call)
        {
            GameObject go = target != null ? Handler<T>(target) : null;
            if (go == null) return null;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) call(h);
            return go;
        }

        static bool Hit(GameObject go, Vector2 screen)
        {
            foreach (ICanvasRaycastFilter f in go.transform.GetComponentsInParent<ICanvasRaycastFilter>())
                if (!f.IsRaycastLocationValid(screen, Camera.main)) return false;
            return true;
        }

        public static Vector2 ScreenPosition(GameObject go)
        {
            Camera cam = Camera.main;
            Vector3 p = cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
            return new Vector2(p.x, p.y);
        }

        /// <summary>A tap on the object: down, up, click.</summary>
        public static void Click(GameObject go)
        {
            Vector2 p = ScreenPosition(go);
            PointerEventData e = Press(go, p);
            Release(go, e, true);
        }

        static PointerEventData Press(GameObject go, Vector2 p)
        {
            Input.SetMouse(p, true);
            var e = new PointerEventData(current) { position = p, pressPosition = p };
            if (!Hit(go, p)) return e;
            e.pointerPress = Send<IPointerDownHandler>(go, h => h.OnPointerDown(e)) ?? Handler<IPointerClickHandler>(go);
            return e;
        }

        static void Release(GameObject go, PointerEventData e, bool click)
        {
            Input.SetMouse(e.position, false);
            Send<IPointerUpHandler>(e.pointerPress ?? go, h => h.OnPointerUp(e));
            if (click && e.pointerPress != null && Handler<IPointerClickHandler>(go) == e.pointerPress)
                Send<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
        }

        /// <summary>Press on the object and drag the pointer to a screen point in steps, one frame a step, then release.</summary>
        public static void Drag(GameObject go, Vector2 to, int steps)
        {
            Vector2 from = ScreenPosition(go);
            PointerEventData e = Press(go, from);
            Engine.Step();
            GameObject dragObj = Hit(go, from) ? Handler<IDragHandler>(go) : null;
            e.pointerDrag = dragObj;
            Vector2 last = from;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = from + (to - from) * (i / (float)steps);
                Input.SetMouse(p, true);
                e.position = p;
                e.delta = p - last;
                last = p;
                if (i == 1)
                {
                    e.dragging = true;
                    Send<IBeginDragHandler>(dragObj, h => h.OnBeginDrag(e));
                }
                Send<IDragHandler>(dragObj, h => h.OnDrag(e));
                Engine.Step();
            }
            e.delta = Vector2.zero;
            Send<IEndDragHandler>(dragObj, h => h.OnEndDrag(e));
            e.dragging = false;
            Release(go, e, false);
        }
    }
}

namespace UnityEngine
{
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Defaults to ScreenSpaceCamera here, whereas a Canvas added in Unity starts as
        /// ScreenSpaceOverlay.
        /// </summary>
        public RenderMode renderMode = RenderMode.ScreenSpaceCamera;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual Texture mainTexture { get { return null; } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public float fillAmount = 1;
        public bool preserveAspect;
        public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
        public override void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return texture; } }
        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        /// <summary>
        /// A parent CanvasGroup with interactable off does not disable the control here, unlike
        /// Unity's Selectable.
        /// </summary>
        public bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }

    public class Button : Selectable, EventSystems.IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, EventSystems.IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : Events.UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        bool m_IsOn = true;
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                // This stub turns the checkmark graphic on or off, whereas Unity's Toggle fades
                // the graphic's alpha and leaves it enabled.
                if (graphic != null) graphic.enabled = value;
                onValueChanged.Invoke(value);
            }
        }
        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (IsInteractable()) isOn = !isOn;
        }
    }

    public class Shadow : Behaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }
    public class Outline : Shadow { }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}
