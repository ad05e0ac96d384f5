/*
 * Drives the player HUD. It is shown in the Exploration, Battle and Shop states and hidden in any
 * other state and when a game is about to load. The buttons and the keyboard and gamepad shortcuts
 * only broadcast messages, and other screens act on those messages. Update polls the shortcuts
 * only while the top-right group is active and the component is enabled. A badge shows the total
 * of unspent attribute points, learned but unseen skills, and highlighted items and scrolls.
 */
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScreen : MonoBehaviour
{
	public static PlayerScreen Instance;

	[SerializeField]
	private GameObject topRightGroup;

	[SerializeField]
	private Button optionsButton;

	[SerializeField]
	private Button glossaryButton;

	[SerializeField]
	private Button customizeButton;

	[SerializeField]
	private Toggle questsToggle;

	[SerializeField]
	private Camera screenCamera;

	[SerializeField]
	private GameObject unspentPointsGroup;

	[SerializeField]
	private TextMeshProUGUI unspentPointsText;

	[SerializeField]
	private LocationBox locationBox;

	/// <summary>
	/// The trigger names are hashed once so the Animator calls avoid string lookups.
	/// </summary>
	private int hash_Show = Animator.StringToHash("Show");

	private int hash_Hide = Animator.StringToHash("Hide");

	private PlayerScreenActionSet actionSet;

	private Animator anim;

	public Camera ScreenCamera => screenCamera;

	public void Awake()
	{
		Instance = this;
		anim = GetComponent<Animator>();
		actionSet = new PlayerScreenActionSet();
		// Each action is bound to one key and one gamepad d-pad direction.
		actionSet.openCustomization.AddDefaultBinding(Key.U);
		actionSet.openCustomization.AddDefaultBinding(InputControlType.DPadUp);
		actionSet.openGlossary.AddDefaultBinding(Key.S);
		actionSet.openGlossary.AddDefaultBinding(InputControlType.DPadLeft);
		actionSet.toggleQuestlog.AddDefaultBinding(Key.V);
		actionSet.toggleQuestlog.AddDefaultBinding(InputControlType.DPadDown);
		optionsButton.onClick.AddListener(OptionsButtonClick);
		glossaryButton.onClick.AddListener(GlossaryButtonClick);
		customizeButton.onClick.AddListener(CustomizeButtonClick);
		questsToggle.onValueChanged.AddListener(QuestLogToggleValueChanged);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, Hide);
		AbstractMessenger<SystemMessages>.AddHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
		AbstractMessenger<CustomizationMessages>.AddHandler(CustomizationMessages.CustomizeClosed, UpdateUnspentPoints);
		// The location box stays hidden until SetLocationKey gives it a key.
		locationBox.gameObject.SetActive(value: false);
	}

	private void Update()
	{
		// Shortcuts are ignored while the top-right group is inactive, for example in the Puzzle
		// state.
		if (!topRightGroup.activeInHierarchy)
		{
			return;
		}
		if (actionSet.openCustomization.WasPressed)
		{
			CustomizeButtonClick();
		}
		if (actionSet.openGlossary.WasPressed)
		{
			GlossaryButtonClick();
		}
		if (actionSet.toggleQuestlog.WasPressed)
		{
			// The toggle is flipped, and the assignment's result, the new isOn value, is passed on
			// as the open state.
			QuestLogToggleValueChanged(questsToggle.isOn = !questsToggle.isOn);
		}
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, Hide);
		AbstractMessenger<SystemMessages>.RemoveHandler<GameState>(SystemMessages.GameStateChanged, OnGameStateChanged);
		AbstractMessenger<CustomizationMessages>.RemoveHandler(CustomizationMessages.CustomizeClosed, UpdateUnspentPoints);
	}

	private void QuestLogToggleValueChanged(bool isOpen)
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.QuestLogToggle, isOpen);
	}

	private void CustomizeButtonClick()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowCustomize);
	}

	private void GlossaryButtonClick()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.OpenGlossary);
	}

	private void OptionsButtonClick()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowPauseMenu);
	}

	private void OnGameStateChanged(GameState gameState)
	{
		// Puzzle falls into the default branch and Hide, and then also hides the top-right group.
		// Other hidden states leave the group as it was.
		switch (gameState)
		{
		case GameState.Exploration:
		case GameState.Battle:
		case GameState.Shop:
			topRightGroup.SetActive(value: true);
			Show();
			break;
		default:
			Hide();
			break;
		}
		if (gameState == GameState.Puzzle)
		{
			topRightGroup.SetActive(value: false);
		}
	}

	public void Show()
	{
		// The badge is refreshed every time the screen is shown, as well as when customization
		// closes.
		UpdateUnspentPoints();
		base.enabled = true;
		anim.ResetTrigger(hash_Hide);
		anim.SetTriggerInstant(hash_Show);
	}

	public void Hide()
	{
		// Disabling the component stops Update from polling the shortcuts while the screen is
		// hidden.
		base.enabled = false;
		anim.ResetTrigger(hash_Show);
		anim.SetTriggerInstant(hash_Hide);
	}

	public void SetLocationKey(string locationNameKey)
	{
		locationBox.SetKey(locationNameKey);
		locationBox.gameObject.SetActive(value: true);
	}

	private void UpdateUnspentPoints()
	{
		int unspentPoints = GetUnspentPoints();
		// A total of zero hides the badge completely instead of showing "0".
		if (unspentPoints == 0)
		{
			unspentPointsGroup.SetActive(value: false);
			return;
		}
		unspentPointsGroup.SetActive(value: true);
		unspentPointsText.text = unspentPoints.ToString();
	}

	private int GetUnspentPoints()
	{
		int num = 0;
		// Example: units with 3 and 1 attribute points, one learned but unseen skill, 2
		// highlighted items and 0 scrolls give 7. Any total above 99 is shown as 99.
		foreach (Unit activeUnit in PartyManager.Instance.activeUnits)
		{
			num += activeUnit.attributePointsAvailable;
			foreach (Skill charSkill in activeUnit.charSkills)
			{
				if (charSkill.learned && !charSkill.seen)
				{
					num++;
				}
			}
		}
		num += CustomizationScreen.Items.CheckHighlight();
		num += CustomizationScreen.Scrolls.CheckHighlight();
		return Mathf.Min(num, 99);
	}

	/// <summary>
	/// Holds the three HUD shortcut actions that Awake binds to keys and the d-pad.
	/// </summary>
	public class PlayerScreenActionSet : PlayerActionSet
	{
		public PlayerAction openCustomization;

		public PlayerAction openGlossary;

		public PlayerAction toggleQuestlog;

		public PlayerScreenActionSet()
		{
			openCustomization = CreatePlayerAction("OpenCustomization");
			openGlossary = CreatePlayerAction("OpenGlossary");
			toggleQuestlog = CreatePlayerAction("ToggleQuestlog");
		}
	}
}
