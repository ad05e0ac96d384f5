/*
 * Battle HUD root, exposed through a static Instance that child widgets and other systems reach.
 * Awake collects the child panels and wires input callbacks. Start subscribes to party, system and
 * battle messages. Floating text such as damage, heals and status words is queued per unit and
 * drained by one coroutine per unit, one popup every half second. Visibility gates all popups.
 * Hiding plays the Hide animation before deactivating the object. It also manages the quick unit
 * selector, the battle speed toggle, and debug skip buttons.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Color = UnityEngine.Color;

public class BattleScreen : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened BattleScreen wins.
	/// </summary>
	public static BattleScreen Instance;

	public BattleTooltip tooltip;

	public BattleSnapshots snapshots;

	public ActiveUnitArrow unitArrow;

	public BattleScreenUnits screenUnits;

	public BattleItemsWindow itemsWindow;

	public BattleScreenActions screenActions;

	private bool visible;

	[SerializeField] private GameObject itemPopUp;

	[SerializeField] private GameObject skipButtons;

	[SerializeField] private Toggle speedToggle;

	[SerializeField] private Image speedToggleImage;

	[SerializeField] private ButtonAudioPlayer speedAudioPlayer;

	[SerializeField] private DamagePopUp damagePopUp;

	[SerializeField] private CanvasGroup quickSelectionGroup;

	[SerializeField] private AudioClip showHUDAudioClip;

	[SerializeField] private QuickUnitSelection unitSelectionPrefab;

	private List<QuickUnitSelection> quickUnitSelections = new List<QuickUnitSelection>(4);

	[SerializeField] private BattleActionsListener battleActions;

	public Camera Camera;

	private Animator anim;

	[SerializeField] private Sprite fastSpeedSprite;
	[SerializeField] private Sprite normalSpeedSprite;

	/// <summary>
	/// Animator parameter hashes, computed once so each call avoids a string lookup.
	/// </summary>
	private int hash_Hide = Animator.StringToHash("Hide");
	private int hash_ActionsVisible = Animator.StringToHash("ActionsVisible");

	private PartyManager partyManager;

	private BattleManager battleManager;

	private SceneController sceneController;

	private LookDirectionArrows lookDirectionArrows;
	
	/// <summary>
	/// A key is present only while that unit's drain coroutine is running, and the coroutine
	/// removes it at the end.
	/// </summary>
	private Dictionary<Unit, Queue<QueuedMessage>> messageQueueDictionary = new Dictionary<Unit, Queue<QueuedMessage>>();

	public class QueuedMessage
	{
		public string text;
		public bool scaled;
		public MessageType type;
	}

	public enum MessageType
	{
		Damage,
		Heal,
		Focus,
		Mana,
		Text
	}
	
	private bool isInTutorial = false;

	public BattleActionsListener BattleActions => battleActions;

	public System.Action<bool> OnHUDStateChanged;

	protected void Awake()
	{
		Instance = this;
		skipButtons.SetActive(false);
		battleActions.OnUICancel += OnCancel;
		battleActions.OnUISelectActionBar += OnActionBarToggle;
		battleActions.OnUIToggleTeamAttack += OnTeamSkillToggle;
		speedToggle.onValueChanged.AddListener(OnBattleSpeedToggle);
		anim = GetComponent<Animator>();
		tooltip = GetComponentInChildren<BattleTooltip>();
		screenActions = GetComponentInChildren<BattleScreenActions>();
		screenUnits = GetComponentInChildren<BattleScreenUnits>();
		snapshots = GetComponentInChildren<BattleSnapshots>();
		itemsWindow = GetComponentInChildren<BattleItemsWindow>();
		unitArrow = GetComponentInChildren<ActiveUnitArrow>();
	}

	private void Start()
	{
		partyManager = PartyManager.Instance;
		battleManager = BattleManager.Instance;
		sceneController = SceneController.Instance;
		lookDirectionArrows = LookDirectionArrows.Instance;

		partyManager.OnUnitAdded += AddUnitToQuickSelect;
		partyManager.OnUnitRemoved += RemoveUnitFromQuickSelect;
		battleActions.OnUIToggleSpeed += OnUIToggleSpeed;

		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialStarted, OnBattleTutorialStarted);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.BattleTutorialEnded, OnBattleTutorialEnded);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, EnableSkipButtons);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleEnded, DisableSkipButtons);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleEnded, OnBattleEnded);
	}

	private void OnDestroy()
	{
		partyManager.OnUnitAdded -= AddUnitToQuickSelect;
		partyManager.OnUnitRemoved -= RemoveUnitFromQuickSelect;
		battleActions.OnUIToggleSpeed -= OnUIToggleSpeed;

		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialStarted, OnBattleTutorialStarted);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.BattleTutorialEnded, OnBattleTutorialEnded);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, EnableSkipButtons);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleEnded, DisableSkipButtons);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleEnded, OnBattleEnded);
	}

	private void EnableSkipButtons()
	{
		// Skip buttons exist only in debug builds and never during the tutorial.
		if (!Debug.isDebugBuild || isInTutorial)
			return;

		// They stay off during the setup phase, or if no BattleManager exists.
		if (battleManager && !battleManager.IsSetupPhase)
			skipButtons.SetActive(true);
	}

	private void DisableSkipButtons()
	{
		skipButtons.SetActive(false);
	}

	private void OnEnable()
	{
		visible = true;
	}

	private void OnDisable()
	{
		visible = false;
		// Deactivating the game object stops its coroutines, so leftover queues would never drain.
		// Clearing them lets the next message start a fresh coroutine.
		messageQueueDictionary.Clear();
	}

	private void AddUnitToQuickSelect(Unit unit)
	{
		// Reuses an existing entry for the unit, so re-adding a unit never duplicates it.
		var unitSelection = quickUnitSelections.Find(s => s.unit == unit);
		if (!unitSelection)
		{
			unitSelection = Instantiate(unitSelectionPrefab, quickSelectionGroup.transform);
			// Inserted at sibling index 1, leaving whatever sits at index 0 first.
			unitSelection.transform.SetSiblingIndex(1);
			unitSelection.SetUnit(unit, QuickUnitSelected);
			quickUnitSelections.Add(unitSelection);
		}

		// Benched units keep an entry but it is hidden.
		unitSelection.gameObject.SetActive(!unit.benched);

		if (!isInTutorial)
		{
			// The selector only shows with more than one active entry. Two active units show it,
			// and one hides it.
			quickSelectionGroup.gameObject.SetActive(
				quickUnitSelections.FindAll(us => us.gameObject.activeSelf).Count > 1);
		}
		else
		{
			quickSelectionGroup.gameObject.SetActive(false);
		}
	}

	private void RemoveUnitFromQuickSelect(Unit unit)
	{
		var unitSelection = quickUnitSelections.Find(s => s.unit == unit);
		if (unitSelection)
			unitSelection.gameObject.SetActive(false);

		if (!isInTutorial)
		{
			quickSelectionGroup.gameObject.SetActive(
				quickUnitSelections.FindAll(us => us.gameObject.activeSelf).Count > 1);
		}
		else
		{
			quickSelectionGroup.gameObject.SetActive(false);
		}
	}

	private void QuickUnitSelected(Unit unit)
	{
		// Quick selection is ignored while the look direction arrows are up.
		if (lookDirectionArrows.gameObject.activeSelf)
			return;

		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.QuickUnitSelected, unit);
	}

	public void ShowScreen()
	{
		gameObject.SetActive(true);
		visible = true;
		AudioManager.PlayClip(showHUDAudioClip, true);
	}

	public void HideScreen()
	{
		// Guards against restarting the Hide animation when already hidden.
		if (!visible)
			return;

		visible = false;
		unitArrow.HideArrow();
		tooltip.Hide();
		HideActions();

		// Deactivation is passed as the callback to PlayAndExecute on the Hide state.
		StartCoroutine(anim.PlayAndExecute(hash_Hide, () => { gameObject.SetActive(false); }));
	}

	private void ShowActions()
	{
		anim.SetBool(hash_ActionsVisible, true);
	}

	private void HideActions()
	{
		anim.SetBool(hash_ActionsVisible, false);
	}

	public void ShowMessageOnUnit(Unit unit, string localizedMessage)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, localizedMessage, MessageType.Text, false);
	}

	public void ShowGlanceOnUnit(Unit unit)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, DCString.GlancedString, MessageType.Text, false);
	}

	public void ShowTeamAttackOnUnit(Unit unit)
	{
		if (!visible)
			return;

		// Enemy units get the team attack text, and every other team gets the pack attack text.
		if (unit.team == Team.Enemy)
			QueueMessageOnUnit(unit, DCString.TeamAttackString, MessageType.Text, false);
		else
			QueueMessageOnUnit(unit, DCString.PackAttackString, MessageType.Text, false);
	}

	public void ShowBackstabOnUnit(Unit unit)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, DCString.BackstabString, MessageType.Text, false);
	}

	public void ShowCriticalOnUnit(Unit unit)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, DCString.CriticalString, MessageType.Text, false);
	}

	public void ShowImmunityOnUnit(Unit unit)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, DCString.ImmuneKey.Localized(), MessageType.Text, false);
	}

	public void ShowResistOnUnit(Unit unit)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, DCString.ResistedString, MessageType.Text, false);
	}

	public void ShowDamage(Unit unit, int value, bool isCritical = false)
	{
		if (!visible)
			return;

		// Critical hits reach the popup with scaled set, which doubles its text size.
		QueueMessageOnUnit(unit, value.ToString(), MessageType.Damage, isCritical);
	}

	public void ShowHeal(Unit unit, int value)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, value.ToString(), MessageType.Heal, false);
	}

	public void ShowFocusGain(Unit unit, int value)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, value.ToString(), MessageType.Focus, false);
	}

	public void ShowManaRestore(Unit unit, int value)
	{
		if (!visible)
			return;

		QueueMessageOnUnit(unit, value.ToString(), MessageType.Mana, false);
	}

	public void ShowItem(Unit unit, Item item)
	{
		if (!visible)
			return;

		ShowMessageOnUnit(unit, item.LocalizedName);
		// Relies on the popup prefab keeping its Image at child 0 of child 0.
		Instantiate(itemPopUp, unit.UnitCenter, itemPopUp.transform.rotation).transform.GetChild(0).GetChild(0)
			.GetComponent<Image>().sprite = item.Icon;
	}

	public void QueueMessageOnUnit(Unit unit, string message, MessageType type, bool scaled)
	{
		if (!visible)
			return;
		
		var queuedMessage = new QueuedMessage() { text = message, scaled = scaled, type = type };
		// A unit with a live queue just gets the message appended, and its running coroutine picks
		// it up. Otherwise a queue is created, registered and drained by a new coroutine.
		if (messageQueueDictionary.TryGetValue(unit, out var messageQueue))
		{
			messageQueue.Enqueue(queuedMessage);
		}
		else
		{
			var queue = new Queue<QueuedMessage>();
			queue.Enqueue(queuedMessage);
			messageQueueDictionary.Add(unit, queue);
			StartCoroutine(ShowMessageQueueForUnit(unit, queue));
		}
	}

	private IEnumerator ShowMessageQueueForUnit(Unit unit, Queue<QueuedMessage> messageQueue)
	{
		// The count is checked after each half-second wait, so messages added meanwhile are shown
		// too. Three queued messages appear at 0, 0.5 and 1.0 seconds.
		while (messageQueue.Count > 0)
		{
			var popUp = Instantiate(damagePopUp, unit.UnitCenter, DCVariables.RightRotation);
			var queuedMessage = messageQueue.Dequeue();
			popUp.text.text = queuedMessage.text;
			// Multiplies the prefab's scale, so a scaled message is twice the normal size.
			popUp.text.transform.localScale *= queuedMessage.scaled ? 2 : 1;
			popUp.text.color = GetMessageColor(queuedMessage.type);
			yield return YieldReturns.halfSecond;
		}

		messageQueueDictionary.Remove(unit);
	}

	/// <summary>
	/// Damage is red, heal green, mana cyan, and focus uses the shared focus color. Text and any
	/// unlisted type are white.
	/// </summary>
	internal static Color GetMessageColor(MessageType type)
	{
		switch (type)
		{
			case MessageType.Damage:
				return Color.red;
			case MessageType.Heal:
				return Color.green;
			case MessageType.Focus:
				return DCColors.focusColor;
			case MessageType.Mana:
				return Color.cyan;
			case MessageType.Text:
				return Color.white;
			default:
				return Color.white;
		}
	}

	private void OnWillLoadGame()
	{
		HideScreen();
	}

	public void OnActionBarToggle()
	{
		screenActions.ActionsBarToggle();
	}

	public void OnTeamSkillToggle()
	{
		screenActions.ToggleTeamAttack();
	}

	private void OnBattleTutorialStarted()
	{
		isInTutorial = true;
		quickSelectionGroup.gameObject.SetActive(false);
	}

	private void OnBattleTutorialEnded()
	{
		isInTutorial = false;
		quickSelectionGroup.gameObject.SetActive(true);
	}

	private void OnBattleEnded()
	{
		// Setting isOn raises onValueChanged only when the value changes. The explicit call makes
		// sure normal speed is broadcast and the sprites reset even if the toggle was already off.
		speedToggle.isOn = false;
		OnBattleSpeedToggle(false);
	}
	
	private void OnUIToggleSpeed()
	{
		// Input is ignored while the toggle is not active in the hierarchy.
		if (!speedToggle.gameObject.activeInHierarchy)
			return;
		
		if (speedAudioPlayer)
			speedAudioPlayer.PlayClick();
		// OnSubmit flips the toggle the same way a UI submit would, so the change arrives through
		// onValueChanged.
		speedToggle.OnSubmit(null);
	}

	private void OnBattleSpeedToggle(bool isSpedUp)
	{
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.ChangeBattleSpeed, isSpedUp);
		var spriteState = speedToggle.spriteState;
		// The sprite shows the speed a press would switch to: the fast sprite while at normal
		// speed, and the normal sprite while sped up.
		spriteState.highlightedSprite = isSpedUp ? normalSpeedSprite : fastSpeedSprite;
		spriteState.pressedSprite = spriteState.highlightedSprite;
		spriteState.selectedSprite = spriteState.highlightedSprite;
		speedToggle.spriteState = spriteState;
		speedToggleImage.sprite = isSpedUp ? normalSpeedSprite : fastSpeedSprite;
	}

	public void OnCancel()
	{
		// Action bar actions are re-enabled on every cancel, before deciding what to close.
		battleActions.EnableActionBarActions();

		// An open items window takes priority: it is closed and focus returns to the actions bar.
		// Only otherwise does a bar being navigated get toggled off.
		if (itemsWindow.gameObject.activeSelf)
		{
			itemsWindow.Close();
			screenActions.SelectActionsBar();
		}
		else if (screenActions.NavigatingBar)
		{
			screenActions.ActionsBarToggle();
		}
	}
}
