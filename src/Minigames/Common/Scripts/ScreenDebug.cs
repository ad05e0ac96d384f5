/*
 * Shows log text in an overlay canvas at the top left of the screen, built in code when a
 * ScreenDebug wakes and kept across scene loads. Text comes from the static Log method and from
 * every Unity log message received through Application.logMessageReceived. Log and
 * ToggleVisibility use static fields that Initialize fills, so a ScreenDebug must have woken
 * before they are called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Usage: Call ScreenDebug.Log() and a logger will appear the top-left of the screen.
/// You can toggle its appearance by calling ToggleVisibility()
/// </summary>
public class ScreenDebug : MonoBehaviour {

	private static List<string> messages = new List<string>();
	private static Text messagesText;

	private static Canvas canvas;

	private void Awake() {
		Initialize();
	}

	private void Initialize() {
		GameObject canvasObject = new GameObject("ScreenDebug", typeof(Canvas), typeof(CanvasScaler));
		canvas = canvasObject.GetComponent<Canvas>();

		CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();
		canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		// The reference resolution is the screen size at wake, so the canvas starts at a scale of
		// 1.
		canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
		canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

		canvas.renderMode = RenderMode.ScreenSpaceOverlay;

		GameObject backgroundObject = new GameObject("Background", typeof(Image), typeof(ContentSizeFitter), typeof(VerticalLayoutGroup));
		Image background = backgroundObject.GetComponent<Image>();
		background.color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
		background.transform.SetParent(canvas.transform);

		background.rectTransform.pivot = new Vector2(0.0f, 1.0f);
		background.rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
		background.rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
		background.rectTransform.anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);
		// The background is the screen width divided by 1.25 and the full height: 1920 by 1080
		// gives 1536 by 1080.
		background.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / 1.25f, Screen.height);
		background.GetComponent<VerticalLayoutGroup>().padding = new RectOffset(5, 5, 5, 5);

		GameObject messagesObject = new GameObject("Messages", typeof(Text));
		messagesText = messagesObject.GetComponent<Text>();
		messagesText.transform.SetParent(background.transform);
		messagesText.horizontalOverflow = HorizontalWrapMode.Overflow;
		// Lines past the bottom are cut off. Because the newest entry is drawn first, the oldest
		// drop out of view.
		messagesText.verticalOverflow = VerticalWrapMode.Truncate;
		messagesText.alignment = TextAnchor.UpperLeft;
		messagesText.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
		messagesText.fontSize = 12;

		DontDestroyOnLoad(canvas);

		Application.logMessageReceived += HandleLog;
	}

	public static void ToggleVisibility() {
		canvas.enabled = !canvas.enabled;
	}
	static void OnDisable() {
		Application.logMessageReceived -= HandleLog;
	}

	static void HandleLog(string message, string stackTrace, LogType type) {
		// The stack trace is added before the message so that, once UpdateLog reverses the list,
		// each message shows above its trace.
		messages.Add(stackTrace);
		messages.Add(message);
		UpdateLog();
	}

	public static void Log(string text) {
		messages.Add(text);
		UpdateLog();
	}

	static void UpdateLog() {
		messagesText.text = "";
		// Rebuilds all the text on every entry, walking the list backwards so the latest entry is
		// on top.
		for(int i = messages.Count - 1; i >= 0; i--) {
			messagesText.text += messages[i];
			messagesText.text += "\n";
		}
	}

	static void ClearLog() {
		messages.Clear();
		UpdateLog();
	}

}
