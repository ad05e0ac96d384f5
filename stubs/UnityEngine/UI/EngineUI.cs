// Stand-in host hooks for the Unity UI event system (no Unity counterpart): find, click, submit and select UI objects.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        private static bool IsUIObject(GameObject go)
        {
            foreach (var c in UIUtil.Components(go))
            {
                if (c is Selectable || c is IPointerClickHandler || c is ISubmitHandler || c is IPointerDownHandler)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsUIInteractable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !UIUtil.BlocksRaycastsAllowed(go.transform))
            {
                return false;
            }
            var s = go.GetComponent<Selectable>();
            return s == null || (s.isActiveAndEnabled && s.IsInteractable());
        }

        public static GameObject FindUI(string name)
        {
            GameObject fallback = null;
            foreach (var go in GameObjects())
            {
                if (go == null || go.name != name || !go.activeInHierarchy || !IsUIObject(go))
                {
                    continue;
                }
                if (IsUIInteractable(go))
                {
                    return go;
                }
                if (fallback == null)
                {
                    fallback = go;
                }
            }
            return fallback;
        }

        public static EventSystem EnsureEventSystem()
        {
            var es = EventSystem.current;
            if (es == null)
            {
                es = new GameObject("EventSystem").AddComponent<EventSystem>();
            }
            return es;
        }

        private static void UIHover(GameObject target, PointerEventData data)
        {
            var chain = new List<GameObject>();
            for (var t = target ? target.transform : null; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            foreach (var old in UIUtil.s_Hovered.ToArray())
            {
                if (old != null && !chain.Contains(old))
                {
                    ExecuteEvents.Execute(old, data, ExecuteEvents.pointerExitHandler);
                }
            }
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                if (!UIUtil.s_Hovered.Contains(chain[i]))
                {
                    ExecuteEvents.Execute(chain[i], data, ExecuteEvents.pointerEnterHandler);
                }
            }
            UIUtil.s_Hovered.Clear();
            UIUtil.s_Hovered.AddRange(chain);
            data.hovered.AddRange(chain);
            data.pointerEnter = target;
        }

        // A mouse click at the object's place, as the player's mouse gives it: a UI object at its rect's centre, a world
        // object where the camera of an event raycaster shows it (the mouse moves there). What is drawn over the place
        // takes the click: a full-screen backdrop above it, else for a world object the first collider the raycasters hit.
        // Returns the object that took the click, or null when the place holds nothing that takes it.
        public static GameObject ClickAt(GameObject target)
        {
            var rt = target.transform as RectTransform;
            if (rt != null)
            {
                GameObject cover = UIUtil.Backdrop(rt);
                if (cover != null)
                {
                    Click(cover);
                    return cover;
                }
                return Click(target) ? target : null;
            }
            foreach (var raycaster in BaseRaycaster.s_Raycasters.ToArray())
            {
                var cam = raycaster ? raycaster.GetComponent<Camera>() : null;
                if (cam == null || !raycaster.isActiveAndEnabled)
                {
                    continue;
                }
                Vector3 point = cam.WorldToScreenPoint(target.transform.position);
                if (point.x < 0f || point.y < 0f || point.x > Screen.width || point.y > Screen.height)
                {
                    continue;
                }
                Input.mousePosition = new Vector3(point.x, point.y, 0f);
                GameObject taken = UIUtil.Backdrop(null);
                if (taken != null)
                {
                    Click(taken);
                    return taken;
                }
                var hits = new List<RaycastResult>();
                raycaster.Raycast(new PointerEventData(EventSystem.current) { position = point }, hits);
                hits.Sort((a, b) => a.distance.CompareTo(b.distance));
                if (hits.Count > 0)
                {
                    return Click(hits[0].gameObject) ? hits[0].gameObject : null;
                }
            }
            return null;
        }

        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !UIUtil.BlocksRaycastsAllowed(go.transform))
            {
                return false;
            }
            var es = EventSystem.current;
            var data = new PointerEventData(es) { button = PointerEventData.InputButton.Left };
            var rt = go.transform as RectTransform;
            if (rt != null)
            {
                rt.GetScreenRect(out var min, out var max);
                data.position = (min + max) * 0.5f;
            }
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go };
            UIHover(go, data);

            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject)
            {
                es.SetSelectedGameObject(null, data);
            }
            // Press, release and click all happen inside this one call, and nothing is sent for
            // dragging. Unity's StandaloneInputModule spreads them over the frames the button is
            // held and, on press, sends initializePotentialDrag to the drag handler.
            var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (pressed == null)
            {
                pressed = clickHandler;
            }
            data.pointerPress = pressed;
            data.eligibleForClick = true;
            if (pressed == null || !go.activeInHierarchy)
            {
                return false;
            }
            // Whether it responds is decided before the click: the click itself may turn it off (a tab, a last step).
            var s = pressed.GetComponent<Selectable>();
            bool interactable = s == null || s.IsInteractable();
            ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            bool clicked = false;
            if (pressed == clickHandler && data.eligibleForClick && pressed.activeInHierarchy)
            {
                clicked = ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            }
            data.pointerPress = null;
            if (!interactable)
            {
                return false;
            }
            return clicked || clickHandler == null;
        }

        public static void Submit()
        {
            var es = EventSystem.current;
            var go = es != null ? es.currentSelectedGameObject : null;
            if (go != null && go.activeInHierarchy)
            {
                ExecuteEvents.Execute(go, new BaseEventData(es), ExecuteEvents.submitHandler);
            }
        }

        public static void Select(GameObject go)
        {
            EnsureEventSystem().SetSelectedGameObject(go);
        }
    }
}
