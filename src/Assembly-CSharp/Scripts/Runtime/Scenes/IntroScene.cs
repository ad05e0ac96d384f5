/*
 * Drives the intro cutscene. Awake hides every caption, picks the chaos image from a saved flag,
 * and resets the party and the inventory to a starting kit. Start fills the captions from
 * localization and starts the ship trail, then waits for the animator's current animation to end
 * and calls Continue, which runs the scene event. Continue is gated by canContinue: it shuts the
 * gate, and StartAnimation opens it again once, when the scene transition completes. The public
 * Show methods each start a coroutine that shows one caption group in order over a background
 * sized to each caption. The Animation game state is held while this component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroScene : MonoBehaviour {
	[SerializeField] private string sceneName;
	[SerializeField] private Item potionItem;
	[SerializeField] private Item etherItem;
	[SerializeField] private Item scrollInvisItem;
	[SerializeField] private Animator anim;
	[SerializeField] private SceneEvent sceneEvent;
	[SerializeField] private Sprite partyChaosSprite;
	[SerializeField] private Sprite studyChaosSprite;
	[SerializeField] private Image chaosImage;
	[SerializeField] private Image textBackground;
	[SerializeField] private Transform deckSceneTransform;
	[SerializeField] private RectTransform textBackgroundRectTransform;
	[SerializeField] private List<TextMeshProUGUI> portTexts;
	[SerializeField] private List<TextMeshProUGUI> mariusTexts;
	[SerializeField] private List<TextMeshProUGUI> chaosTexts;
	[SerializeField] private List<TextMeshProUGUI> deckTexts;
	[SerializeField] private SpriteRenderer[] trailRenderers;
	/// <summary>
	/// Holds the point where the last trail sprite spawned; DoTrail measures the ship's travel from
	/// it.
	/// </summary>
	[SerializeField] private Vector3 lastShipPosition;

	[SerializeField] private Transform shipTransform;
	[SerializeField] private Transform shipButt;
	/// <summary>
	/// isTrue chooses between the study and party variants of both the chaos sprite and the chaos
	/// caption keys.
	/// </summary>
	[SerializeField] private Boolean studiedForTheTripBool;
	[SerializeField] private float deckWobbleFrequency = 0.5f;
	[SerializeField] private float deckWobbleAmplitude = 1.0f;

	[SerializeField] private bool canContinue = true;
	/// <summary>
	/// Padding added to the caption's measured size when the text background is sized.
	/// </summary>
	public Vector2 borders = new Vector2(60f, 60f);
	private const float textFadeTime = 0.25f;
	private const float timeBetweenTexts = 0.5f;
	private const float shortLineTime = 3.0f;
	private const float singleLineTime = 4.0f;
	private const float doubleLineTime = 5.5f;
	/// <summary>
	/// The ship must move more than this distance in world units before another trail sprite
	/// spawns.
	/// </summary>
	private const float trailSpawnDistance = 0.75f;

	private void Awake() {
		sceneEvent = GetComponent<SceneEvent>();

		for (int i = 0; i < portTexts.Count; i++) {
			// Captions start fully transparent, and the routines later fade them in with
			// CrossFadeAlpha.
			portTexts[i].canvasRenderer.SetAlpha(0);
		}
		for (int i = 0; i < mariusTexts.Count; i++) {
			mariusTexts[i].canvasRenderer.SetAlpha(0);
		}
		for (int i = 0; i < chaosTexts.Count; i++) {
			chaosTexts[i].canvasRenderer.SetAlpha(0);
		}
		for (int i = 0; i < deckTexts.Count; i++) {
			deckTexts[i].canvasRenderer.SetAlpha(0);
		}

		chaosImage.sprite = studiedForTheTripBool.isTrue ? studyChaosSprite : partyChaosSprite;

		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.PauseGame, OnPause);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResumeGame, OnResume);
		// Captions are reloaded whenever the language changes.
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.LocalizationChanged, UpdateTexts);

		PartyManager partyManager = PartyManager.Instance;
		if (partyManager) {
			// Reset Party
			partyManager.units.ForEach(u => u.LoadDefaults());
			// Every unit gets its defaults back before the removals and the heal, so the party
			// that remains starts fresh.
			partyManager.RemoveUnit(partyManager.units[1].identifier);
			partyManager.RemoveUnit(partyManager.units[2].identifier);
			partyManager.RemoveUnit(partyManager.units[3].identifier);
			partyManager.HealParty();
		}

		Inventory inventory = Inventory.Instance;
		if (inventory) {
			// Reset Items
			inventory.ClearAllItems();
			inventory.AddItem(potionItem, 2);
			inventory.AddItem(etherItem, 2);
			inventory.AddItem(scrollInvisItem, 1);
			if (GameManager.IsStoryMode) {
				inventory.AddItem(potionItem, 3);
				inventory.AddItem(etherItem, 2);
			}
		}

		SceneController.Instance.activeFadeTime = 4.0f;
	}

	private void UpdateTexts() {
		// Each lambda captures i and post-increments it, so list position sets the key suffix; the
		// third port text, for example, gets "INTRO/PORT/2". The counter is reset to 0 before each
		// list.
		int i = 0;
		portTexts.ForEach(t => t.text = LocalizationManager.GetString("INTRO/PORT/" + i++));
		i = 0;
		mariusTexts.ForEach(t => t.text = LocalizationManager.GetString("INTRO/MARIUS/" + i++));
		// The key set matches the sprite chosen in Awake: ORDER keys are used when the flag is
		// true, and CHAOS keys otherwise.
		if (studiedForTheTripBool.isTrue) {
			i = 0;
			chaosTexts.ForEach(t => t.text = LocalizationManager.GetString("INTRO/ORDER/" + i++));
		}
		else {
			i = 0;
			chaosTexts.ForEach(t => t.text = LocalizationManager.GetString("INTRO/CHAOS/" + i++));
		}
		i = 0;
		deckTexts.ForEach(t => t.text = LocalizationManager.GetString("INTRO/DECK/" + i++));
	}

	private IEnumerator Start() {
		UpdateTexts();
		StartCoroutine(DoTrail());
		lastShipPosition = shipTransform.position;
		// StartAnimation removes itself after its first call, and OnDestroy also removes it in
		// case the transition never completes.
		SceneController.Instance.OnTransitionCompletePersistent += StartAnimation;
		yield return anim.WaitForCurrentAnimToFinish(0);
		// Continue only acts if the gate is still open when the animation ends.
		Continue();
	}

	private void OnEnable() {
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
	}

	private void OnDisable() {
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
	}

	private void Update() {
		// The deck sways around z: 1 - 2 * PingPong goes from 1 to -1 and back, scaled by the
		// amplitude. With frequency 0.5, time 0 gives +1 degree, time 1 gives 0 and time 2 gives
		// -1 degree.
		deckSceneTransform.eulerAngles = Vector3.forward * (1.0f - (2.0f * Mathf.PingPong(Time.time * deckWobbleFrequency, 1.0f))) * deckWobbleAmplitude;
	}

	private IEnumerator DoTrail() {
		// The ship position is sampled again after one frame, so the first distance check starts
		// from where the ship is at that point.
		yield return null;
		lastShipPosition = shipTransform.position;
		while (true) {
			if (Vector3.Distance(shipTransform.transform.position, lastShipPosition) > trailSpawnDistance) {
				// Random.Range with ints excludes the upper bound, so any entry in the array can
				// be picked.
				SpriteRenderer trailRenderer = Instantiate(trailRenderers[UnityEngine.Random.Range(0, trailRenderers.Length)]);
				trailRenderer.transform.position = shipButt.transform.position + Vector3.forward;
				// The sprite's up axis points from the ship back toward the previous spawn point,
				// which lines it up with the path behind the ship.
				trailRenderer.transform.up = (lastShipPosition - shipTransform.transform.position);
				lastShipPosition = shipTransform.transform.position;
			}
			yield return null;
		}
	}

	private void StartAnimation() {
		canContinue = true;
		SceneController.Instance.OnTransitionCompletePersistent -= StartAnimation;
	}

	private void OnPause() {
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PauseMusic);
	}

	private void OnResume() {
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.ResumeMusic);
	}

	private void OnDestroy() {
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.PauseGame, OnPause);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResumeGame, OnResume);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.LocalizationChanged, UpdateTexts);
		SceneController.Instance.OnTransitionCompletePersistent -= StartAnimation;
	}

	public void Continue() {
		if (!canContinue) return;
		canContinue = false;
		// The fader color is set to white before the scene event runs.
		ScreenFader.Instance.SetColor(Color.white);
		sceneEvent.Execute();
	}

	public void ShowPortTexts() {
		// Each call starts an independent coroutine, so calling it twice runs two overlapping
		// caption sequences.
		StartCoroutine(PortTextsRoutine());
	}

	public void ShowMariusTexts() {
		StartCoroutine(MariusTextsRoutine());
	}

	public void ShowChaosTexts() {
		StartCoroutine(ChaosTextsRoutine());
	}

	public void ShowDeckTexts() {
		StartCoroutine(DeckTextsRoutine());
	}

	/// <summary>
	/// Every routine follows the same pattern: a 1 s wait, then for each caption the background
	/// moves to it, the text fades in over 0.25 s, holds, fades out, and a 0.5 s gap follows. This
	/// port sequence lasts 1 + 3 + 0.5 + 4 + 0.5 + 3 = 12 s.
	/// </summary>
	private IEnumerator PortTextsRoutine() {
		yield return YieldReturns.oneSecond;
		ShowTextBackground(portTexts[0].rectTransform);
		portTexts[0].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(shortLineTime);
		portTexts[0].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(portTexts[1].rectTransform);
		portTexts[1].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		portTexts[1].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(portTexts[2].rectTransform);
		portTexts[2].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(shortLineTime);
		portTexts[2].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
	}

	/// <summary>
	/// This routine uses indices 0 to 5, so the list needs at least six captions.
	/// </summary>
	private IEnumerator MariusTextsRoutine() {
		yield return YieldReturns.oneSecond;
		ShowTextBackground(mariusTexts[0].rectTransform);
		mariusTexts[0].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		mariusTexts[0].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(mariusTexts[1].rectTransform);
		mariusTexts[1].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		mariusTexts[1].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(mariusTexts[2].rectTransform);
		mariusTexts[2].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		mariusTexts[2].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(mariusTexts[3].rectTransform);
		mariusTexts[3].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		mariusTexts[3].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(mariusTexts[4].rectTransform);
		mariusTexts[4].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		mariusTexts[4].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(mariusTexts[5].rectTransform);
		mariusTexts[5].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		mariusTexts[5].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
	}

	/// <summary>
	/// This routine uses indices 0 to 6, and the same seven captions serve both the ORDER and CHAOS
	/// key sets.
	/// </summary>
	private IEnumerator ChaosTextsRoutine() {
		yield return YieldReturns.oneSecond;
		ShowTextBackground(chaosTexts[0].rectTransform);
		chaosTexts[0].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		chaosTexts[0].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(chaosTexts[1].rectTransform);
		chaosTexts[1].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		chaosTexts[1].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(chaosTexts[2].rectTransform);
		chaosTexts[2].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		chaosTexts[2].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(chaosTexts[3].rectTransform);
		chaosTexts[3].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		chaosTexts[3].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(chaosTexts[4].rectTransform);
		chaosTexts[4].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		chaosTexts[4].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(chaosTexts[5].rectTransform);
		chaosTexts[5].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		chaosTexts[5].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(chaosTexts[6].rectTransform);
		chaosTexts[6].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		chaosTexts[6].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
	}

	/// <summary>
	/// This routine uses indices 0 to 4, so the list needs at least five captions.
	/// </summary>
	private IEnumerator DeckTextsRoutine() {
		yield return YieldReturns.oneSecond;
		ShowTextBackground(deckTexts[0].rectTransform);
		deckTexts[0].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		deckTexts[0].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(deckTexts[1].rectTransform);
		deckTexts[1].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		deckTexts[1].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(deckTexts[2].rectTransform);
		deckTexts[2].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		deckTexts[2].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(deckTexts[3].rectTransform);
		deckTexts[3].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(doubleLineTime);
		deckTexts[3].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
		yield return new WaitForSeconds(timeBetweenTexts);

		ShowTextBackground(deckTexts[4].rectTransform);
		deckTexts[4].CrossFadeAlpha(1, textFadeTime, true);
		yield return new WaitForSeconds(singleLineTime);
		deckTexts[4].CrossFadeAlpha(0, textFadeTime, true);
		HideTextBackground();
	}

	private void ShowTextBackground(RectTransform rectTransform) {
		textBackground.CrossFadeAlpha(1, textFadeTime, true);
		// The single shared background moves onto whichever caption is showing.
		textBackgroundRectTransform.transform.position = rectTransform.position;
		// Clamping between 700 and 700 always gives 700, and the Min below caps that at the
		// caption's width. A 500-wide caption gets a background width of 500 + 60 = 560; the
		// height is the preferred height plus 60.
		Vector2 preferredRectSize = new Vector2(Mathf.Clamp(LayoutUtility.GetPreferredWidth(rectTransform), 700, 700), LayoutUtility.GetPreferredHeight(rectTransform));
		preferredRectSize.x = Mathf.Min(preferredRectSize.x, rectTransform.rect.width);
		preferredRectSize += borders;
		textBackgroundRectTransform.sizeDelta = preferredRectSize;
	}

	private void HideTextBackground() {
		textBackground.CrossFadeAlpha(0, textFadeTime, true);
	}
}
