// Stand-in for UnityEngine.RectTransform, Canvas, CanvasGroup, CanvasRenderer, RenderMode (Unity engine UI module; not rebuilt).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public RectTransform() { }

        private Vector2 ParentSize
        {
            get
            {
                var p = parent as RectTransform;
                return p != null ? p.rect.size : Vector2.zero;
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                var p = parent as RectTransform;
                if (p == null)
                {
                    return Vector2.zero;
                }
                var r = p.rect;
                return new Vector2(r.x + r.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                    r.y + r.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
            }
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        public Vector2 anchoredPosition
        {
            get
            {
                var lp = localPosition;
                var a = AnchorReference;
                return new Vector2(lp.x - a.x, lp.y - a.y);
            }
            set
            {
                var a = AnchorReference;
                localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                var ap = anchoredPosition;
                return new Vector3(ap.x, ap.y, localPosition.z);
            }
            set
            {
                var a = AnchorReference;
                localPosition = new Vector3(a.x + value.x, a.y + value.y, value.z);
            }
        }

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                float w = ps.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = ps.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize;
            var sd = m_SizeDelta;
            if (axis == Axis.Horizontal)
            {
                sd.x = size - ps.x * (m_AnchorMax.x - m_AnchorMin.x);
            }
            else
            {
                sd.y = size - ps.y * (m_AnchorMax.y - m_AnchorMin.y);
            }
            m_SizeDelta = sd;
        }

        internal void GetScreenRect(out Vector2 min, out Vector2 max)
        {
            var r = rect;
            var canvas = UIUtil.RootCanvas(this);
            var cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                var w = TransformPoint(new Vector3(i < 2 ? r.x : r.x + r.width, (i & 1) == 0 ? r.y : r.y + r.height, 0f));
                if (cam != null)
                {
                    w = cam.WorldToScreenPoint(w);
                }
                min = new Vector2(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y));
                max = new Vector2(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y));
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        internal static readonly List<Canvas> s_Canvases = new List<Canvas>();
        static void ResetStandIn() { s_Canvases.Clear(); }

        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private int m_SortingOrder;
        private Camera m_Camera;

        public Canvas() { }

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value > 0f ? value : 1f; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        internal bool isRootCanvas => UIUtil.RootCanvas(transform.parent) == null;

        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        public static void ForceUpdateCanvases()
        {
            foreach (var c in s_Canvases.ToArray())
            {
                if (c)
                {
                    c.Refresh();
                }
            }
        }

        internal void Refresh()
        {
            foreach (var s in UIUtil.Components(gameObject))
            {
                if (s is CanvasScaler cs && cs.isActiveAndEnabled)
                {
                    cs.Apply(this);
                }
            }
            var rt = transform as RectTransform;
            if (rt == null || !isRootCanvas || m_RenderMode == RenderMode.WorldSpace)
            {
                return;
            }
            // A Screen Space - Camera canvas with a worldCamera also gets this screen-pixel layout
            // at z 0 here. Unity instead places such a canvas at planeDistance in front of
            // worldCamera and sizes it to that camera's view, and this stub Canvas has no
            // planeDistance.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            rt.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
            rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
        }

        void OnEnable()
        {
            s_Canvases.Add(this);
            Refresh();
        }

        void OnDisable() { s_Canvases.Remove(this); }
        void LateUpdate() { Refresh(); }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public CanvasGroup() { }

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public sealed class CanvasRenderer : Component
    {
        [SerializeField] private Color m_Color = Color.white;

        public CanvasRenderer() { }

        public Color GetColor() => m_Color;
        public void SetColor(Color color) { m_Color = color; }
        public float GetAlpha() => m_Color.a;

        public void SetAlpha(float alpha)
        {
            var c = m_Color;
            c.a = alpha;
            m_Color = c;
        }
    }
}
