/*
 * Editor context-menu check that logs the chosen language, then each character of the label's text
 * that its font lacks.
 */
using TMPro;
using UnityEngine;

public class VerifyAllTextsInComponent : MonoBehaviour
{
	[SerializeField]
	private Language language;

	[SerializeField]
	private TextMeshProUGUI textMeshProUGUI;

	[ContextMenu("Verify Characters")]
	private void VerifyCharacters()
	{
		Debug.Log($"----{language}----");
		textMeshProUGUI.font.HasCharacters(textMeshProUGUI.text, out var missingCharacters);
		missingCharacters.ForEach(delegate(char c)
		{
			Debug.Log(c);
		});
	}
}
