/*
 * Shows a leave-location button during battle when the scene has LeaveSceneSettings. A click
 * leaves at once, while holding the gamepad east button fills the icon and leaves after 0.75
 * seconds. leaveTime holds the moment the hold completes, or 0 when no hold is active, and game
 * state changes show or hide the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LeaveButton : MonoBehaviour, IPointerClickHandler
{
	public static LeaveButton Instance;

	private float leaveTime;
	private const float k_leaveHoldTime = 0.75f;

	[SerializeField]
	private Image icon;
	[SerializeField]
	private Image fillImage;
	[SerializeField]
	private TextLocalizer text;

	private GlobalActionsListener globalActions;
	private LeaveSceneSettings leaveSceneSettings;

    private void Awake()
    {
		Instance = this;
		globalActions = GlobalActionsListener.Instance;
	}

	private void Start()
    {
		AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
		gameObject.SetActive(false);
	}

	private void OnEnable()
    {
		// Subscribed only while active; the deactivation in Start and every later disable remove
		// these handlers.
		globalActions.OnGamepadEastButtonPressed += OnActionPerformed;
		globalActions.OnGamepadEastButtonReleased += OnActionCancelled;
	}

	private void OnDisable()
    {
		leaveTime = 0f;
		globalActions.OnGamepadEastButtonPressed -= OnActionPerformed;
		globalActions.OnGamepadEastButtonReleased -= OnActionCancelled;
	}

    private void Update()
    {
		if (leaveTime > 0f)
        {
			// The fill rises from 0 to 1 over the hold. Pressed at 10 s, leaveTime is 10.75, so at
			// 10.375 s the fill is 1 - 0.375/0.75 = 0.5.
			fillImage.fillAmount = 1f - (leaveTime - Time.time) / k_leaveHoldTime;
			if (Time.time >= leaveTime)
            {
				// Reset before executing so the leave fires once per hold.
				leaveTime = 0f;
				leaveSceneSettings.Execute();
			}
		}
        else
        {
			fillImage.fillAmount = 0f;
		}
	}

	private void OnActionPerformed()
    {
		leaveTime = Time.time + k_leaveHoldTime;
	}

	private void OnActionCancelled()
    {
		leaveTime = 0f;
	}

	public void OnPointerClick(PointerEventData eventData)
    {
		ExecuteLeaveButton();
	}

	private void ExecuteLeaveButton()
    {
		// Called directly to cancel any running hold and drop the gamepad handlers before leaving.
		OnDisable();
		leaveSceneSettings.Execute();
	}

	private void OnGameStateChanged(GameState gameState)
	{
		if (gameState == GameState.Battle || gameState == GameState.Puzzle)
		{
			CheckForLeaveSettings();
		}
		else
		{
			OnDisable();
			gameObject.SetActive(false);
		} 

		// In the puzzle state the button ends hidden even when leave settings exist.
		if (gameState == GameState.Puzzle)
		{
			gameObject.SetActive(false);
		}
	}

	private void CheckForLeaveSettings()
	{
		leaveSceneSettings = LeaveSceneSettings.Instance;
		if (leaveSceneSettings)
		{
			icon.sprite = leaveSceneSettings.icon;
			text.SetKey(leaveSceneSettings.nextLocation.nameIdentifier);
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

    private void OnDestroy()
    {
        OnDisable();
        AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
	}
}
