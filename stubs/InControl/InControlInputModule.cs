// Stand-in for InControl.InControlInputModule (InControl's UI input module; not rebuilt): submit and move from the
// gamepad (or the actions the game assigns), and, when allowMouseInput, pointer hover/press/click from the mouse.
// Cancel has no receiver in the stand-in UI (no ICancelHandler), so CancelAction is only stored.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace InControl
{
    public class InControlInputModule : BaseInputModule
    {
        private const float MoveThreshold = 0.5f;

        public bool allowMouseInput = true;
        public bool focusOnMouseHover;

        public PlayerAction SubmitAction { get; set; }
        public PlayerAction CancelAction { get; set; }

        private sealed class DefaultActions : PlayerActionSet
        {
            public readonly PlayerAction submit, cancel;
            public readonly PlayerTwoAxisAction move;

            public DefaultActions()
            {
                submit = CreatePlayerAction("Submit");
                submit.AddDefaultBinding(InputControlType.Action1);
                cancel = CreatePlayerAction("Cancel");
                cancel.AddDefaultBinding(InputControlType.Action2);
                var left = CreatePlayerAction("Left");
                var right = CreatePlayerAction("Right");
                var down = CreatePlayerAction("Down");
                var up = CreatePlayerAction("Up");
                left.AddDefaultBinding(InputControlType.DPadLeft);
                left.AddDefaultBinding(InputControlType.LeftStickLeft);
                right.AddDefaultBinding(InputControlType.DPadRight);
                right.AddDefaultBinding(InputControlType.LeftStickRight);
                down.AddDefaultBinding(InputControlType.DPadDown);
                down.AddDefaultBinding(InputControlType.LeftStickDown);
                up.AddDefaultBinding(InputControlType.DPadUp);
                up.AddDefaultBinding(InputControlType.LeftStickUp);
                move = CreateTwoAxisPlayerAction(left, right, down, up);
            }
        }

        private DefaultActions defaults;
        private PointerEventData pointer;
        private GameObject pressed;
        private bool mouseWasDown, moveHeld;
        private float moveRepeatTimer;

        protected override void Awake()
        {
            base.Awake();
            defaults = new DefaultActions();
        }

        protected override void OnDestroy()
        {
            defaults?.Destroy();
            base.OnDestroy();
        }

        // Called by the game through SendMessage after (re)activation: what is already held does not count as new.
        private void UpdateInputState()
        {
            mouseWasDown = InputSource.Mouse(Mouse.LeftButton) > 0f;
            moveHeld = defaults != null && defaults.move.Value.magnitude > MoveThreshold;
            moveRepeatTimer = OneAxisInputControl.FirstRepeatDelay;
        }

        public override void Process()
        {
            var es = eventSystem;
            if (es == null || defaults == null)
            {
                return;
            }
            if (allowMouseInput)
            {
                ProcessMouse(es);
            }
            var selected = es.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }
            if ((SubmitAction ?? defaults.submit).WasPressed)
            {
                ExecuteEvents.Execute<ISubmitHandler>(selected, new BaseEventData(es), (h, d) => h.OnSubmit(d));
            }
            ProcessMove(es, selected);
        }

        private void ProcessMove(EventSystem es, GameObject selected)
        {
            var dir = defaults.move.Value;
            if (dir.magnitude <= MoveThreshold)
            {
                moveHeld = false;
                return;
            }
            if (moveHeld)
            {
                moveRepeatTimer -= Time.unscaledDeltaTime;
                if (moveRepeatTimer > 0f)
                {
                    return;
                }
                moveRepeatTimer = OneAxisInputControl.RepeatDelay;
            }
            else
            {
                moveHeld = true;
                moveRepeatTimer = OneAxisInputControl.FirstRepeatDelay;
            }
            // The selection is changed directly and no AxisEventData reaches IMoveHandler.
            // InControl's module instead sends a move event and leaves navigation to the selected
            // object's own OnMove.
            var from = selected.GetComponent<Selectable>();
            var target = from != null ? FindSelectable(from, dir) : null;
            if (target != null)
            {
                es.SetSelectedGameObject(target.gameObject);
            }
        }

        // Unity's navigation: explicit targets, else the nearest interactable Selectable in that direction
        // (Horizontal/Vertical modes restrict the axis).
        private static Selectable FindSelectable(Selectable from, Vector2 dir)
        {
            bool horizontal = System.Math.Abs(dir.x) >= System.Math.Abs(dir.y);
            var nav = from.navigation;
            if (nav.mode == Navigation.Mode.Explicit)
            {
                return horizontal ? (dir.x < 0 ? nav.selectOnLeft : nav.selectOnRight) : (dir.y < 0 ? nav.selectOnDown : nav.selectOnUp);
            }
            if ((nav.mode & (horizontal ? Navigation.Mode.Horizontal : Navigation.Mode.Vertical)) == 0)
            {
                return null;
            }
            // Scores like Unity's Selectable.FindSelectable, with the dot product divided by the
            // squared distance. Unlike Unity, it measures from transform positions rather than
            // rect edges and ignores wrap-around.
            var axis = horizontal ? new Vector3(System.Math.Sign(dir.x), 0f, 0f) : new Vector3(0f, System.Math.Sign(dir.y), 0f);
            var origin = from.transform.position;
            Selectable best = null;
            float bestScore = 0f;
            foreach (var s in Selectable.s_Selectables)
            {
                if (s == from || s == null || !s.IsInteractable() || s.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                var offset = s.transform.position - origin;
                float dot = Vector3.Dot(axis, offset);
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }

        private void ProcessMouse(EventSystem es)
        {
            // Only the left button's hover, press and click are handled, with no drag, scroll or
            // other buttons. InControl's module runs full pointer handling like Unity's
            // StandaloneInputModule.
            var p = Input.mousePosition;
            if (pointer == null)
            {
                pointer = new PointerEventData(es);
            }
            pointer.position = new Vector2(p.x, p.y);
            pointer.button = PointerEventData.InputButton.Left;
            es.RaycastAll(pointer, m_RaycastResultCache);
            var raycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
            pointer.pointerCurrentRaycast = raycast;
            var hit = raycast.gameObject;

            if (hit != pointer.pointerEnter)
            {
                var root = FindCommonRoot(pointer.pointerEnter, hit);
                for (var t = pointer.pointerEnter != null ? pointer.pointerEnter.transform : null; t != null && t.gameObject != root; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, pointer, ExecuteEvents.pointerExitHandler);
                }
                pointer.pointerEnter = hit;
                for (var t = hit != null ? hit.transform : null; t != null && t.gameObject != root; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
                }
                var hovered = hit != null ? HandlerOf<Selectable>(hit) : null;
                if (focusOnMouseHover && hovered != null)
                {
                    var s = hovered.GetComponent<Selectable>();
                    if (s.IsInteractable())
                    {
                        es.SetSelectedGameObject(hovered);
                    }
                }
            }

            bool down = InputSource.Mouse(Mouse.LeftButton) > 0f;
            if (down && !mouseWasDown && hit != null)
            {
                pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(hit, pointer, (h, d) => h.OnPointerDown((PointerEventData)d))
                    ?? HandlerOf<IPointerClickHandler>(hit);
            }
            else if (!down && mouseWasDown && pressed != null)
            {
                var wasPressed = pressed;
                pressed = null;
                ExecuteEvents.Execute<IPointerUpHandler>(wasPressed, pointer, (h, d) => h.OnPointerUp((PointerEventData)d));
                var click = hit != null ? HandlerOf<IPointerClickHandler>(hit) : null;
                if (click != null && click == wasPressed)
                {
                    ExecuteEvents.Execute(click, pointer, ExecuteEvents.pointerClickHandler);
                }
            }
            mouseWasDown = down;
        }

        private static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<Component>())
                {
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }
    }
}
