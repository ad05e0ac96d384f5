/*
 * Fills one paragraph view in the glossary UI from a GlossaryParagraph. The style decides whether
 * the icon group and title are shown. The highlight marks paragraphs not yet seen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlossaryEntryParagrapth : MonoBehaviour
{
	public Image image;
	public Image imageBorder;

	public GameObject imageGroup;
	public GameObject highlightObject;

	public TextLocalizer titleLocalizer;
	public TextLocalizer paragraphLocalizer;

	/// <summary>
	/// The icon and title key are always assigned, even when the style hides them. The paragraph
	/// identifier is used as the localization key for the body text. A style value outside the four
	/// cases leaves the visibility of the icon group and title as it was.
	/// </summary>
	public void SetParagrapth(GlossaryParagraph paragraph)
	{
		switch (paragraph.style)
		{
			case GlossaryParagraph.ParagrapthStyle.TextOnly:
				imageGroup.SetActive(false);
				titleLocalizer.gameObject.SetActive(false);
				break;
			case GlossaryParagraph.ParagrapthStyle.TextAndIcon:
				imageGroup.SetActive(true);
				titleLocalizer.gameObject.SetActive(false);
				break;
			case GlossaryParagraph.ParagrapthStyle.TextAndTitle:
				imageGroup.SetActive(false);
				titleLocalizer.gameObject.SetActive(true);
				break;
			case GlossaryParagraph.ParagrapthStyle.All:
				imageGroup.SetActive(true);
				titleLocalizer.gameObject.SetActive(true);
				break;
		}

		image.overrideSprite = paragraph.icon;

		titleLocalizer.SetKey(paragraph.title);
		paragraphLocalizer.SetKey(paragraph.identifier);

		highlightObject.SetActive(!paragraph.seen);
	}

}
