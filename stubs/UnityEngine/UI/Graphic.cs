// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image, Text, FontData (Unity UI package; not rebuilt).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly List<Graphic> s_Graphics = new List<Graphic>();
        static void ResetStandIn() { s_Graphics.Clear(); }

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        private CanvasRenderer m_CanvasRenderer;

        private bool m_Tweening, m_TweenIgnoreTimeScale, m_TweenRgb, m_TweenAlpha;
        private Color m_TweenStart, m_TweenTarget;
        private float m_TweenDuration, m_TweenElapsed, m_TweenStamp;

        /// <summary>
        /// Setting color here only stores it; Unity's Graphic also marks its vertices dirty so the
        /// new color is redrawn.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                    {
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }
                return m_CanvasRenderer;
            }
        }

        /// <summary>
        /// Empty in this stub, so nothing is queued for rebuild, unlike Unity, which marks the
        /// layout of this RectTransform for rebuilding.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
        internal virtual float preferredWidth => 0f;
        internal virtual float preferredHeight => 0f;

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        private void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (canvasRenderer == null || (!useRGB && !useAlpha))
            {
                return;
            }
            var current = canvasRenderer.GetColor();
            if (current.Equals(targetColor))
            {
                m_Tweening = false;
                return;
            }
            m_TweenStart = current;
            m_TweenTarget = targetColor;
            m_TweenDuration = duration;
            m_TweenElapsed = 0f;
            m_TweenIgnoreTimeScale = ignoreTimeScale;
            m_TweenRgb = useRGB;
            m_TweenAlpha = useAlpha;
            if (!gameObject.activeInHierarchy || duration <= 0f)
            {
                ApplyTween(1f);
                m_Tweening = false;
                return;
            }
            m_Tweening = true;
            m_TweenStamp = Time.unscaledTime;
            StepTween();
        }

        private void ApplyTween(float p)
        {
            var c = Color.Lerp(m_TweenStart, m_TweenTarget, p);
            if (!m_TweenRgb)
            {
                c = new Color(m_TweenStart.r, m_TweenStart.g, m_TweenStart.b, c.a);
            }
            if (!m_TweenAlpha)
            {
                c.a = m_TweenStart.a;
            }
            canvasRenderer.SetColor(c);
        }

        private void StepTween()
        {
            if (m_TweenElapsed >= m_TweenDuration)
            {
                ApplyTween(1f);
                m_Tweening = false;
                return;
            }
            m_TweenElapsed += m_TweenIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            ApplyTween(Mathf.Clamp01(m_TweenElapsed / m_TweenDuration));
        }

        protected virtual void Update()
        {
            if (m_Tweening && Time.unscaledTime != m_TweenStamp)
            {
                StepTween();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Graphics.Add(this);
        }

        protected override void OnDisable()
        {
            m_Tweening = false;
            s_Graphics.Remove(this);
            base.OnDisable();
        }

        internal static float TextWidth(string text, float fontSize)
        {
            int longest = 0;
            foreach (var line in StripTags(text).Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
            }
            return longest * fontSize * 0.5f;
        }

        internal static float TextHeight(string text, float fontSize)
        {
            return string.IsNullOrEmpty(text) ? 0f : StripTags(text).Split('\n').Length * fontSize * 1.2f;
        }

        private static string StripTags(string text) => text == null ? "" : Regex.Replace(text, "<[^<>]*>", "");
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Image() { }

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        internal override float preferredWidth => overrideSprite != null ? overrideSprite.rect.width : 0f;
        internal override float preferredHeight => overrideSprite != null ? overrideSprite.rect.height : 0f;

        public override void SetNativeSize()
        {
            var s = overrideSprite;
            var rt = rectTransform;
            if (s == null || rt == null)
            {
                return;
            }
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    [Serializable]
    public class FontData
    {
        [SerializeField] internal int m_FontSize = 14;
        [SerializeField] internal TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] internal HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] internal VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        internal Font m_Font;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected FontData m_FontData = new FontData();
        [SerializeField] protected string m_Text = "";

        public Text() { }

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_FontData.m_Font; set => m_FontData.m_Font = value; }
        public int fontSize { get => m_FontData.m_FontSize; set => m_FontData.m_FontSize = value; }
        public TextAnchor alignment { get => m_FontData.m_Alignment; set => m_FontData.m_Alignment = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_FontData.m_HorizontalOverflow; set => m_FontData.m_HorizontalOverflow = value; }
        public VerticalWrapMode verticalOverflow { get => m_FontData.m_VerticalOverflow; set => m_FontData.m_VerticalOverflow = value; }
        /// <summary>
        /// Width is estimated from character count, not from font glyphs as in Unity. Tags are
        /// stripped, and the longest line's length is multiplied by fontSize and by 0.5, so "Hello"
        /// at size 14 gives 5 × 14 × 0.5 = 35. Height is line count × fontSize × 1.2, which gives
        /// 16.8 for one line.
        /// </summary>
        internal override float preferredWidth => TextWidth(m_Text, fontSize);
        internal override float preferredHeight => TextHeight(m_Text, fontSize);
    }
}
