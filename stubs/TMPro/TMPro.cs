// Stand-in for TMPro (TextMeshPro package: TMP_Text, TextMeshProUGUI, TMP_FontAsset, TMP_Asset, FontStyles; not rebuilt).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    public class TMP_Asset : ScriptableObject
    {
        public TMP_Asset() { }
    }

    public class TMP_FontAsset : TMP_Asset
    {
        public TMP_FontAsset() { }

        /// <summary>
        /// HasCharacters always returns true with an empty missing list in this stub, unlike
        /// TextMeshPro, which checks the text against the font asset's characters.
        /// </summary>
        public bool HasCharacters(string text, out List<char> missingCharacters)
        {
            missingCharacters = new List<char>();
            return true;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        private TMP_FontAsset m_fontAsset;
        private Material m_sharedMaterial;

        public string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public virtual Material fontSharedMaterial { get => m_sharedMaterial; set => m_sharedMaterial = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public override Color color { get => base.color; set => base.color = value; }

        public void SetText(string sourceText) { text = sourceText; }
        public void SetText(string sourceText, bool syncTextInputBox) { text = sourceText; }

        public override void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            base.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
        }

        internal override float preferredWidth => TextWidth(m_text, m_fontSize);
        internal override float preferredHeight => TextHeight(m_text, m_fontSize);
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public TextMeshProUGUI() { }
    }
}
