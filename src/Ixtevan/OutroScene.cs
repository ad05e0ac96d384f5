/*
 * Runs the ending scene: it shows a sprite and a text set for each story outcome flag and leaves a
 * trail of sprites behind the moving ship. It then runs the scene event once the animator's
 * current animation ends. Start lays out the outcomes, starts the trail coroutine and waits on the
 * animator before calling Continue. canContinue lets Continue run the scene event once; it starts
 * true and is set true again when the scene controller reports a finished transition. Pause and
 * resume messages are handled for the component's whole life, not only while it is enabled.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OutroScene : MonoBehaviour
{
	/// <summary>
	/// Where the last trail sprite was spawned; the trail measures the ship's movement from this
	/// point.
	/// </summary>
	[SerializeField] private Vector3 lastShipPosition;
	[SerializeField] private Animator anim;
	[SerializeField] private SceneEvent sceneEvent;

	[SerializeField] private Transform shipButt;
	[SerializeField] private Transform shipTransform;

	[SerializeField] private Sprite fairyRescuedSprite;
	[SerializeField] private Sprite fairyNotRescuedSprite;
	[SerializeField] private Sprite elvesRescuedSprite;
	[SerializeField] private Sprite elvesNotRescuedSprite;
	[SerializeField] private Sprite frenBanishedSprite;
	[SerializeField] private Sprite frenNotBanishedSprite;
	[SerializeField] private Sprite auroraOrderSprite;
	[SerializeField] private Sprite auroraChaosSprite;

	[SerializeField] private Image fairyImage;
	[SerializeField] private Image elvesImage;
	[SerializeField] private Image frenImage;
	[SerializeField] private Image auroraImage;

	/// <summary>
	/// In SetupDecisions, each flag's isTrue value picks one of two sprites and one of two text
	/// sets.
	/// </summary>
	[SerializeField] private Boolean savedFairy;
	[SerializeField] private Boolean savedElves;
	[SerializeField] private Boolean banishedFren;
	[SerializeField] private Boolean absorbedNythrondaar;
	[SerializeField] private bool canContinue = true;

	[SerializeField] private TextMeshProUGUI savedFairyText0;
	[SerializeField] private TextMeshProUGUI savedFairyText1;
	[SerializeField] private TextMeshProUGUI notSavedFairyText0;
	[SerializeField] private TextMeshProUGUI notSavedFairyText1;

	[SerializeField] private TextMeshProUGUI savedElvesText0;
	[SerializeField] private TextMeshProUGUI savedElvesText1;
	[SerializeField] private TextMeshProUGUI notSavedElvesText0;
	[SerializeField] private TextMeshProUGUI notSavedElvesText1;

	[SerializeField] private TextMeshProUGUI brigChaosText0;
	[SerializeField] private TextMeshProUGUI brigChaosText1;
	[SerializeField] private TextMeshProUGUI brigOrderText0;
	[SerializeField] private TextMeshProUGUI brigOrderText1;

	[SerializeField] private TextMeshProUGUI frenChaosText;
	[SerializeField] private TextMeshProUGUI frenOrderText;

	[SerializeField] private TextMeshProUGUI hellaronChaosText0;
	[SerializeField] private TextMeshProUGUI hellaronChaosText1;
	[SerializeField] private TextMeshProUGUI hellaronOrderText0;
	[SerializeField] private TextMeshProUGUI hellaronOrderText1;

	[SerializeField] private TextMeshProUGUI auroraChaosText0;
	[SerializeField] private TextMeshProUGUI auroraChaosText1;
	[SerializeField] private TextMeshProUGUI auroraChaosText2;
	[SerializeField] private TextMeshProUGUI auroraOrderText0;
	[SerializeField] private TextMeshProUGUI auroraOrderText1;
	[SerializeField] private TextMeshProUGUI auroraOrderText2;

	/// <summary>
	/// Trail sprite prefabs, one picked at random per spawn. The array needs at least one entry, or
	/// the index lookup fails.
	/// </summary>
	[SerializeField] private SpriteRenderer[] trailRenderers;

	/// <summary>
	/// World distance the ship must move from the last spawn point before another trail sprite
	/// appears.
	/// </summary>
	private const float trailSpawnDistance = .75f;

	private SceneController sceneController;

	private void Awake()
	{
		sceneController = SceneController.Instance;
		// Replaces any serialized scene event with the one on this object.
		sceneEvent = GetComponent<SceneEvent>();

		// The fade time is set only when a scene controller exists; the scene also runs without
		// one.
		if (sceneController)
			sceneController.activeFadeTime = 4;

		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.PauseGame, OnPause);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResumeGame, OnResume);
	}

	private IEnumerator Start()
	{
		SetupDecisions();
		StartCoroutine(StartBoatTrail());
		lastShipPosition = shipTransform.position;

		// The handler unsubscribes itself on its first call; OnDestroy covers the case where it
		// never fires.
		if (sceneController)
			sceneController.OnTransitionCompletePersistent += StartAnimation;

		// Continue runs as soon as the current animation ends, still subject to canContinue.
		yield return anim.WaitForCurrentAnimToFinish();

		Continue();
	}

	private void OnEnable()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
	}

	private void OnDisable()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
	}

	private void OnPause()
	{
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PauseMusic);
	}

	private void OnResume()
	{
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.ResumeMusic);
	}

	private void OnDestroy()
	{
		if (sceneController)
			sceneController.OnTransitionCompletePersistent -= StartAnimation;

		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.PauseGame, OnPause);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResumeGame, OnResume);
	}

	private IEnumerator StartBoatTrail()
	{
		// Waits one frame and then re-samples the position, so movement during the first frame
		// does not count toward the first spawn.
		yield return null;

		lastShipPosition = shipTransform.position;

		// Runs every frame until the coroutine is stopped, for example when the object is disabled
		// or destroyed.
		while (true)
		{
			// Example: the ship moves from (0,0,0) to (0.8,0,0); 0.8 exceeds 0.75, so a sprite
			// spawns.
			if (Vector3.Distance(shipTransform.transform.position, lastShipPosition) > trailSpawnDistance)
			{
				var go = Instantiate(trailRenderers[Random.Range(0, trailRenderers.Length)]);
				// Placed at the ship's rear, one unit further along z.
				go.transform.position = shipButt.transform.position + Vector3.forward;

				// Points the sprite's up axis back along the path; in the example that is
				// (-0.8,0,0), facing left.
				go.transform.up = lastShipPosition - shipTransform.transform.position;

				lastShipPosition = shipTransform.transform.position;
			}

			yield return null;
		}
	}

	private void StartAnimation()
	{
		// Re-arms Continue after a scene transition completes and unsubscribes, so this runs once.
		canContinue = true;

		if (sceneController)
			sceneController.OnTransitionCompletePersistent -= StartAnimation;
	}

	public void Continue()
	{
		if (canContinue)
		{
			canContinue = false;
			// The screen fader is set to white before the scene event runs.
			ScreenFader.Instance.SetColor(Color.white);

			sceneEvent.Execute();
		}
	}

	/// <summary>
	/// absorbedNythrondaar drives the brig, hellaron and aurora sections together: true shows their
	/// Order texts and sprite, false their Chaos ones. banishedFren true shows the Order text for
	/// fren. In every pair exactly one side ends up active.
	/// </summary>
	private void SetupDecisions()
	{
		if (savedFairy.isTrue)
			fairyImage.sprite = fairyRescuedSprite;
		else
			fairyImage.sprite = fairyNotRescuedSprite;

		savedFairyText0.gameObject.SetActive(savedFairy.isTrue);
		savedFairyText1.gameObject.SetActive(savedFairy.isTrue);

		notSavedFairyText0.gameObject.SetActive(!savedFairy.isTrue);
		notSavedFairyText1.gameObject.SetActive(!savedFairy.isTrue);

		if (savedElves.isTrue)
			elvesImage.sprite = elvesRescuedSprite;
		else
			elvesImage.sprite = elvesNotRescuedSprite;

		savedElvesText0.gameObject.SetActive(savedElves.isTrue);
		savedElvesText1.gameObject.SetActive(savedElves.isTrue);

		notSavedElvesText0.gameObject.SetActive(!savedElves.isTrue);
		notSavedElvesText1.gameObject.SetActive(!savedElves.isTrue);

		brigOrderText0.gameObject.SetActive(absorbedNythrondaar.isTrue);
		brigOrderText1.gameObject.SetActive(absorbedNythrondaar.isTrue);

		brigChaosText0.gameObject.SetActive(!absorbedNythrondaar.isTrue);
		brigChaosText1.gameObject.SetActive(!absorbedNythrondaar.isTrue);

		frenImage.sprite = banishedFren.isTrue ? frenBanishedSprite : frenNotBanishedSprite;
		frenOrderText.gameObject.SetActive(banishedFren.isTrue);
		frenChaosText.gameObject.SetActive(!banishedFren.isTrue);

		hellaronOrderText0.gameObject.SetActive(absorbedNythrondaar.isTrue);
		hellaronOrderText1.gameObject.SetActive(absorbedNythrondaar.isTrue);

		hellaronChaosText0.gameObject.SetActive(!absorbedNythrondaar.isTrue);
		hellaronChaosText1.gameObject.SetActive(!absorbedNythrondaar.isTrue);

		auroraImage.sprite = absorbedNythrondaar.isTrue ? auroraOrderSprite : auroraChaosSprite;

		auroraOrderText0.gameObject.SetActive(absorbedNythrondaar.isTrue);
		auroraOrderText1.gameObject.SetActive(absorbedNythrondaar.isTrue);
		auroraOrderText2.gameObject.SetActive(absorbedNythrondaar.isTrue);

		auroraChaosText0.gameObject.SetActive(!absorbedNythrondaar.isTrue);
		auroraChaosText1.gameObject.SetActive(!absorbedNythrondaar.isTrue);
		auroraChaosText2.gameObject.SetActive(!absorbedNythrondaar.isTrue);
	}
}
