/*
 * Each time the object is enabled, joins three localized strings into a two-line message and
 * writes it to the TextMeshProUGUI on the same object.
 */
using TMPro;
using UnityEngine;
using pan;

public class GamepadDisconnectedText : MonoBehaviour
{
	private TextMeshProUGUI textpro;

	private void OnEnable()
	{
		// The component lookup happens only once and is then cached for later enables.
		if (!textpro)
		{
			textpro = GetComponent<TextMeshProUGUI>();
		}
		string text = "";
		text = StringMap.getText("ID_INPUT_CONTROLLER");
		text = text + " " + StringMap.getText("ID_HUD_GAMEPAD_DISCONNECTED");
		text += "\n" + StringMap.getText("ID_PRESS_A_GAMEPAD_BUTTON_TO_ENABLE_IT");
		textpro.text = text;
	}
}
