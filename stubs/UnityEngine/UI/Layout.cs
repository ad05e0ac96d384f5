// Stand-in for UnityEngine.UI layout (LayoutGroup, Horizontal/VerticalLayoutGroup, ContentSizeFitter, LayoutRebuilder, LayoutUtility), CanvasScaler and ScrollRect (Unity UI package; not rebuilt).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value ?? new RectOffset(); }
        internal abstract float Preferred(int axis);
    }

    /// <summary>
    /// Only measures its children; unlike Unity's layout groups, it never sets their positions or
    /// sizes.
    /// </summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
        internal abstract bool vertical { get; }

        internal override float Preferred(int axis)
        {
            bool along = (axis == 1) == vertical;
            float total = 0f;
            int n = 0;
            foreach (Transform child in transform)
            {
                var rt = child as RectTransform;
                if (rt == null || !rt.gameObject.activeSelf)
                {
                    continue;
                }
                bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
                float size = control ? LayoutUtility.GetPreferredSize(rt, axis) : (axis == 0 ? rt.rect.width : rt.rect.height);
                total = along ? total + size : Math.Max(total, size);
                n++;
            }
            if (along && n > 1)
            {
                total += m_Spacing * (n - 1);
            }
            return total + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public HorizontalLayoutGroup() { }
        internal override bool vertical => false;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public VerticalLayoutGroup() { }
        internal override bool vertical => true;
    }

    /// <summary>
    /// Empty in this stub, so nothing is resized, unlike Unity, which fits the RectTransform to its
    /// preferred or minimum size.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public ContentSizeFitter() { }
    }

    public class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing here, so no layout is recalculated, unlike Unity, which rebuilds the whole
        /// layout under the root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public static class LayoutUtility
    {
        internal static float GetPreferredSize(RectTransform rect, int axis)
        {
            float best = 0f;
            if (rect == null)
            {
                return best;
            }
            foreach (var c in UIUtil.Components(rect.gameObject))
            {
                if (c is Graphic g && g.enabled)
                {
                    best = Math.Max(best, axis == 0 ? g.preferredWidth : g.preferredHeight);
                }
                else if (c is LayoutGroup lg && lg.enabled)
                {
                    best = Math.Max(best, lg.Preferred(axis));
                }
            }
            return best;
        }

        public static float GetPreferredWidth(RectTransform rect) => GetPreferredSize(rect, 0);
        public static float GetPreferredHeight(RectTransform rect) => GetPreferredSize(rect, 1);
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_ScaleFactor = 1f;

        public CanvasScaler() { }

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }

        internal void Apply(Canvas canvas)
        {
            if (!canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
            {
                return;
            }
            float scale = m_ScaleFactor;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
            {
                float sx = Screen.width / m_ReferenceResolution.x, sy = Screen.height / m_ReferenceResolution.y;
                // MatchWidthOrHeight uses the width ratio alone, so a 1600×900 screen against the
                // 800×600 reference gives 2. Unity instead blends the width and height ratios by
                // its match weight.
                scale = m_ScreenMatchMode == ScreenMatchMode.Expand ? Math.Min(sx, sy)
                    : m_ScreenMatchMode == ScreenMatchMode.Shrink ? Math.Max(sx, sy) : sx;
            }
            else if (m_UiScaleMode == ScaleMode.ConstantPhysicalSize)
            {
                // Fixed at 1 here, unlike Unity, which derives the scale from screen DPI.
                scale = 1f;
            }
            canvas.scaleFactor = scale;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            var canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.Refresh();
            }
        }
    }

    /// <summary>
    /// Holds content and viewport and reports position changes, but has no dragging, inertia or
    /// elasticity as Unity's ScrollRect does.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_PrevPosition;

        public ScrollRect() { }

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        private RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        private bool Measure(out Vector2 viewMin, out Vector2 contentMin, out Vector2 diff)
        {
            viewMin = contentMin = diff = Vector2.zero;
            var view = viewRect;
            if (m_Content == null || view == null)
            {
                return false;
            }
            var vr = view.rect;
            var cr = m_Content.rect;
            viewMin = new Vector2(vr.x, vr.y);
            contentMin = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(cr.x, cr.y, 0f)));
            diff = new Vector2(cr.width - vr.width, cr.height - vr.height);
            return true;
        }

        public Vector2 normalizedPosition
        {
            get
            {
                if (!Measure(out var viewMin, out var contentMin, out var diff))
                {
                    return Vector2.zero;
                }
                return new Vector2(Axis(viewMin.x, contentMin.x, diff.x), Axis(viewMin.y, contentMin.y, diff.y));
            }
            set
            {
                if (!Measure(out var viewMin, out var contentMin, out var diff))
                {
                    return;
                }
                var delta = new Vector2(diff.x > 0f ? viewMin.x - value.x * diff.x - contentMin.x : 0f,
                    diff.y > 0f ? viewMin.y - value.y * diff.y - contentMin.y : 0f);
                var view = viewRect;
                m_Content.position = m_Content.position + (view.TransformPoint(delta) - view.TransformPoint(Vector3.zero));
                Notify();
            }
        }

        private static float Axis(float viewMin, float contentMin, float diff)
        {
            return diff <= 0f ? (viewMin > contentMin + 0.001f ? 1f : 0f) : (viewMin - contentMin) / diff;
        }

        private void Notify()
        {
            var p = normalizedPosition;
            if (p != m_PrevPosition)
            {
                m_PrevPosition = p;
                m_OnValueChanged.Invoke(p);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_PrevPosition = normalizedPosition;
        }

        protected virtual void LateUpdate() { Notify(); }
    }
}
