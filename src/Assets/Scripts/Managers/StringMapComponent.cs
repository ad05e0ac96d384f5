using UnityEngine;
using UnityEngine.UI;

namespace pan
{
	// A Text on the same object that shows the StringMap text of its key, in the current language;
	// it registers with StringMap, which calls OnTranslate on every language change.
	[RequireComponent(typeof(Text))]
	public class StringMapComponent : MonoBehaviour
	{
		public string key = "";

		private Text text;

		private void Awake()
		{
			text = GetComponent<Text>();
			StringMap.AddPiece(this);
		}

		private void Start()
		{
			OnTranslate();
		}

		private void OnDestroy()
		{
			StringMap.RemovePiece(this);
		}

		public void OnTranslate()
		{
			if (text == null || string.IsNullOrEmpty(key))
				return;
			StringMap.UpdateTextField(text, StringMap.getText(key));
		}
	}
}
