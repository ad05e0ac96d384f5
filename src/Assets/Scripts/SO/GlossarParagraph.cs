/*
 * Serializable data for one glossary paragraph. Style decides whether the title and icon are
 * shown. The identifier is also used as the localization key of its text. Seen and visible are
 * runtime flags that GlossaryEntry resets from startVisible.
 */
using UnityEngine;

[System.Serializable]
public class GlossaryParagraph
{
    public enum ParagrapthStyle { TextOnly, TextAndIcon, TextAndTitle, All }

    public string identifier;
    public ParagrapthStyle style;
    [LocalizationKey]
    public string title;
    public Sprite icon;
    public bool seen;
    public bool visible;
    public bool startVisible;
    [TextArea(3, 6)]
    public string text;
}
