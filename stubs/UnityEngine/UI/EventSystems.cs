// Stand-in for UnityEngine.EventSystems (Unity UI package: EventSystem, input modules, raycasters, event data, ExecuteEvents; not rebuilt).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        internal bool used => m_Used;
        internal void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        internal EventSystem eventSystem => m_EventSystem;
        internal GameObject selectedObject => m_EventSystem ? m_EventSystem.currentSelectedGameObject : null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public List<GameObject> hovered = new List<GameObject>();
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public GameObject pointerEnter { get; set; }
        public Vector2 position { get; set; }
        internal GameObject pointerPress;
        internal bool eligibleForClick;
    }

    public struct RaycastResult
    {
        private GameObject m_GameObject;
        internal int sortingOrder, depth;
        internal float distance;
        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        internal static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        internal static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        internal static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        internal static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        internal static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        internal static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return list;
            }
            foreach (var c in UIUtil.Components(go))
            {
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    list.Add(h);
                }
            }
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = GetHandlers<T>(target);
            foreach (var h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    UnityEngine.StandIn.Engine.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        internal static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => GetHandlers<T>(go).Count > 0;

        internal static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();
        private GameObject m_CurrentSelected;
        private BaseInputModule m_CurrentInputModule;
        private bool m_SelectionGuard;

        static void ResetStandIn() { s_EventSystems.Clear(); }

        public static EventSystem current
        {
            get => s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            set
            {
                int i = s_EventSystems.IndexOf(value);
                if (i >= 0)
                {
                    s_EventSystems.RemoveAt(i);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public BaseInputModule currentInputModule => m_CurrentInputModule;
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        internal bool alreadySelecting => m_SelectionGuard;

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + (selected ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            UIUtil.GraphicRaycast(eventData.position, raycastResults);
            foreach (var r in BaseRaycaster.s_Raycasters.ToArray())
            {
                if (r && r.isActiveAndEnabled)
                {
                    r.Raycast(eventData, raycastResults);
                }
            }
            // Results are ordered by sortingOrder descending, then distance, then depth, whereas
            // Unity first compares the raycasters' cameras and sorting layers and puts depth ahead
            // of distance.
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder)
                : a.distance != b.distance ? a.distance.CompareTo(b.distance) : b.depth.CompareTo(a.depth));
        }

        /// <summary>
        /// This does a fresh raycast at the mouse position, whereas Unity asks the current input
        /// module whether the last known pointer is over an object.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            var results = new List<RaycastResult>();
            var p = Input.mousePosition;
            RaycastAll(new PointerEventData(this) { position = new Vector2(p.x, p.y) }, results);
            return results.Count > 0;
        }

        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            BaseInputModule next = null;
            foreach (var c in UIUtil.Components(gameObject))
            {
                if (c is BaseInputModule m && m.isActiveAndEnabled)
                {
                    next = m;
                    break;
                }
            }
            if (next != m_CurrentInputModule)
            {
                ChangeEventModule(next);
                return;
            }
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.Process();
            }
        }

        // Unity's private message target: the game sends it with SendMessage to switch input modules.
        private void ChangeEventModule(BaseInputModule module)
        {
            if (m_CurrentInputModule == module)
            {
                return;
            }
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
            }
            if (module != null)
            {
                module.ActivateModule();
            }
            m_CurrentInputModule = module;
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        private EventSystem m_EventSystem;

        protected EventSystem eventSystem => m_EventSystem ? m_EventSystem : (m_EventSystem = GetComponent<EventSystem>());

        protected override void Awake()
        {
            base.Awake();
            m_EventSystem = GetComponent<EventSystem>();
        }

        public abstract void Process();
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var r in candidates)
            {
                if (r.gameObject != null)
                {
                    return r;
                }
            }
            return new RaycastResult();
        }

        protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
        {
            if (g1 == null || g2 == null)
            {
                return null;
            }
            for (var t1 = g1.transform; t1 != null; t1 = t1.parent)
            {
                for (var t2 = g2.transform; t2 != null; t2 = t2.parent)
                {
                    if (t1 == t2)
                    {
                        return t1.gameObject;
                    }
                }
            }
            return null;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();
        static void ResetStandIn() { s_Raycasters.Clear(); }

        internal abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Raycasters.Add(this);
        }

        protected override void OnDisable()
        {
            s_Raycasters.Remove(this);
            base.OnDisable();
        }
    }

    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        private LayerMask m_EventMask = -1;
        public LayerMask eventMask { get => m_EventMask; set => m_EventMask = value; }

        internal override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = GetComponent<Camera>();
            if (cam == null)
            {
                return;
            }
            var ray = cam.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, 0f));
            // Only the nearest hit is kept, with no distance limit and with sortingOrder
            // int.MinValue so it sorts behind other results, whereas Unity's PhysicsRaycaster
            // returns every hit within the camera's clip range, each with its distance.
            if (Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity, m_EventMask.value) && hit.collider != null)
            {
                resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject, sortingOrder = int.MinValue });
            }
        }
    }

    public class Physics2DRaycaster : PhysicsRaycaster
    {
        internal override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = GetComponent<Camera>();
            if (cam == null)
            {
                return;
            }
            var p = cam.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
            foreach (var c in Collider2D.s_Enabled.ToArray())
            {
                var b = c.bounds;
                // Each collider is tested by checking the point against its axis-aligned bounds,
                // so a rotated box also catches points in the corners of its bounding box, whereas
                // Unity intersects the ray with the collider's real shape.
                if (c.isActiveAndEnabled && (eventMask.value & (1 << c.gameObject.layer)) != 0
                    && Math.Abs(p.x - b.center.x) <= b.extents.x && Math.Abs(p.y - b.center.y) <= b.extents.y)
                {
                    resultAppendList.Add(new RaycastResult { gameObject = c.gameObject, sortingOrder = int.MinValue + 1, distance = b.center.z - p.z });
                }
            }
        }
    }
}
