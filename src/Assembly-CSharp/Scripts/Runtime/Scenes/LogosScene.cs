/*
 * Startup splash screen. It hides the cursor, shows each Image under logosTransform in turn, then
 * shows a saving warning, then fades out its canvas and loads the next scene asynchronously while
 * a fill bar reports progress. TransitionToMenu is public and guarded, so an early call and the
 * call at the end of Start cannot both load the scene. The cursor is shown again when this object
 * is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogosScene : MonoBehaviour {
	private bool transitioning;

	[SerializeField] private CanvasGroup canvas;
	[SerializeField] private Transform logosTransform;
	[SerializeField] private Image loadingImage;
	[SerializeField] private CanvasGroup loadingCanvas;
	[SerializeField] private CanvasGroup savingWarningCanvas;
	private Image[] logos;
	public string nextSceneName;

	private void Awake() {
		// GetComponentsInChildren also returns an Image on logosTransform itself, if one is
		// present.
		logos = logosTransform.GetComponentsInChildren<Image>();
		savingWarningCanvas.SetVisibile(false);
		loadingCanvas.SetVisibile(false);
	}

	private IEnumerator Start() {
		Cursor.visible = false;

		for (int i = 0; i < logos.Length; i++) {
			// A zero duration hides every logo at once.
			logos[i].CrossFadeAlpha(0.0f, 0.0f, true);
		}
		yield return YieldReturns.oneSecond;
		for (int i = 0; i < logos.Length; i++) {
			logos[i].CrossFadeAlpha(1.0f, 0.15f, true);
			// Each logo fades in over 0.15 s and holds for 1.5 s. Its fade-out starts as the next
			// logo begins to fade in, so the two overlap.
			yield return YieldReturns.secondAndHalf;
			logos[i].CrossFadeAlpha(0.0f, 0.15f, true);
		}
		yield return YieldReturns.oneSecond;
		yield return savingWarningCanvas.FadeIn(0.15f);
		yield return YieldReturns.twoSeconds;
		// The two waits keep the warning on screen for 4 s.
		yield return YieldReturns.twoSeconds;
		yield return savingWarningCanvas.FadeOut(0.15f);
		yield return YieldReturns.oneSecond;
		TransitionToMenu();
	}

	public void TransitionToMenu() {
		if (transitioning) return;
		transitioning = true;
		// LoadMenu runs as the callback once the 0.1 s canvas fade-out finishes.
		StartCoroutine(canvas.FadeOut(0.1f, LoadMenu));
	}

	private void LoadMenu() {
		StartCoroutine(LoadScene(nextSceneName));
	}

	IEnumerator LoadScene(string sceneName) {
		loadingImage.fillAmount = 0.0f;
		loadingCanvas.SetVisibile(true);
		AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
		while (!operation.isDone) {
			// The bar fill follows the load operation's progress each frame until the operation is
			// done.
			loadingImage.fillAmount = operation.progress;
			yield return null;
		}
		loadingCanvas.SetVisibile(false);
	}

	private void OnDestroy() {
		Cursor.visible = true;
	}
}
