/*
 * Drives the battle intro UI: the setup-forces animation, the start-battle banner and the per-turn
 * phase banner. Each Play method sets the banner's text and colors, plays a clip, fires an
 * animator trigger and broadcasts game states. The matching end handler removes those states when
 * the animator leaves a state or a coroutine finishes. Setup ends by enabling and showing the
 * start button. Pressing it runs OnStartBattle and then PlayBattleStartAnim. Load, scene-change
 * and battle-end messages reset the animator and its bindings.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleIntro : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake with no check, so if several instances exist the last one to wake is the
	/// one reached.
	/// </summary>
	public static BattleIntro Instance;
	
	private Animator anim;

	[SerializeField]
	private Button startBattleButton;

	[SerializeField]
	private Image[] phaseImages;

	[SerializeField] private Color[] playerPhaseColors;
	[SerializeField] private Color[] enemyPhaseColors;
	[SerializeField] private Color greenShadowColor;
	[SerializeField] private Color yellowShadowColor;

	[Header("Start Battle Colors")]
	[SerializeField] private Graphic[] startBattleGraphics;
	[SerializeField] private Color[] startBattleColors;
	[SerializeField] private Color[] ambushedBattleColors;
	
	[SerializeField]
	private AudioClip startBattleClip;
	
	[SerializeField]
	private AudioClip setupForcesClip;
	
	[SerializeField]
	private AudioClip playerPhaseClip;
	
	[SerializeField]
	private AudioClip enemyPhaseClip;

	[SerializeField] private TextLocalizer phaseTextLocalizer;
	[SerializeField] private TextLocalizer phaseTextBGLocalizer;

	[SerializeField] private TextLocalizer[] startBattleLocalizers;

	[SerializeField]
	private BattleActionsListener battleActions;

	/// <summary>
	/// Hashed once per instance so the SetTrigger and SetBool calls below avoid string lookups.
	/// </summary>
	private int hash_PhaseChange = Animator.StringToHash("PhaseChange");
	private int hash_SetupForces = Animator.StringToHash("SetupForces");
	private int hash_BattleStart = Animator.StringToHash("BattleStart");
	private int hash_StartBattleButton = Animator.StringToHash("StartBattleButton");

	private const string k_StartBattleKey = "UI/BATTLESTART";
	private const string k_AmbushedKey = "TUTORIAL/TITLE/AMBUSHED";

	private void Awake()
	{
		Instance = this;
		
		anim = GetComponent<Animator>();

		battleActions.OnUIStartBattle += OnStartBattle;

		BindAnimatorEvents();

		// One reset handler serves three messages, and OnDestroy removes all three so a destroyed
		// instance is not called.
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleEnded, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, OnWillLoadGame);
		
		// Keeps the start button hidden until SetupForcesAnimEnded shows it.
		anim.SetBool(hash_StartBattleButton, false);
	}

	private void BindAnimatorEvents()
	{
		StateEventsBehaviour[] events = anim.GetBehaviours<StateEventsBehaviour>();

		// The start button is only clickable while the animator is outside this state, so clicks
		// during the transition are ignored.
		StateEventsBehaviour startButtonBehaviour = events.GetEventBehaviour("StartButtonInactive");
		startButtonBehaviour.OnEnterEvents += () => startBattleButton.interactable = false;
		startButtonBehaviour.OnExitEvents += () => startBattleButton.interactable = true;

		// These use assignment, not +=, so calling this again after a Rebind leaves one exit
		// handler per state.
		events.GetEventBehaviour("BattleStartActive").OnExitEvents = BattleStartAnimEnded;
		events.GetEventBehaviour("SetupForcesActive").OnExitEvents = SetupForcesAnimEnded;
	}

	private void OnDestroy()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillLoadGame, OnWillLoadGame);
		AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleEnded, OnWillLoadGame);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, OnWillLoadGame);
	}

	public void EnableBattleStart()
	{
		battleActions.EnableStartBattleAction();
	}
	
	
	public void DisableBattleStart()
	{
		battleActions.DisableStartBattleAction();
	}

	private void OnStartBattle()
	{
		DisableBattleStart();
		PlayBattleStartAnim();
	}

	public void ShowStartBattleButton(bool show)
	{
		anim.SetBool(hash_StartBattleButton, show);
	}
	
	public void PlayBattleStartAnim()
	{
		// Text and colors are set before the trigger so the banner never shows stale content; the
		// battle must already be set in SharedBattleData.
		ChangeStartColors(SharedBattleData.ActiveBattle.isAmbush);
		
		DisableBattleStart();
		AudioManager.PlayClip(startBattleClip);
		anim.SetTrigger(hash_BattleStart);
		anim.SetBool(hash_StartBattleButton, false);
		
		// Both states stay until BattleStartAnimEnded runs when the animator exits the
		// BattleStartActive state.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.BattleAnimStart);
	}

	public void PlaySetupAnim()
	{
		AudioManager.PlayClip(setupForcesClip);
		anim.SetTrigger(hash_SetupForces);
		// Removed by SetupForcesAnimEnded on exit from the SetupForcesActive state.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.SetupAnimStarted);
	}

	public void PlayPhaseChange(bool isPlayerPhase)
	{
		// Removed in OnPhaseAnimEnd together with the Animation state.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);
		if (isPlayerPhase)
		{
			AudioManager.PlayClip(playerPhaseClip);
			
			phaseTextLocalizer.SetKey("UI/PLAYERTEAM");
			// The background text copies the foreground key so the two text layers always show the
			// same string.
			phaseTextBGLocalizer.SetKey(phaseTextLocalizer.Key);
			
			phaseTextBGLocalizer.TextComponent.color = greenShadowColor;

			// The fourth image reuses the third color, so each phase color array needs three
			// entries and phaseImages needs four.
			phaseImages[0].color = playerPhaseColors[0];
			phaseImages[1].color = playerPhaseColors[1];
			phaseImages[2].color = playerPhaseColors[2];
			phaseImages[3].color = playerPhaseColors[2];
		}
		else
		{
			AudioManager.PlayClip(enemyPhaseClip);
			
			phaseTextLocalizer.SetKey("UI/ENEMYTEAM");
			phaseTextBGLocalizer.SetKey(phaseTextLocalizer.Key);
			phaseTextBGLocalizer.TextComponent.color = yellowShadowColor;
			
			phaseImages[0].color = enemyPhaseColors[0];
			phaseImages[1].color = enemyPhaseColors[1];
			phaseImages[2].color = enemyPhaseColors[2];
			phaseImages[3].color = enemyPhaseColors[2];
		}
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PhaseAnimStart);
		
		// Runs as a coroutine with OnPhaseAnimEnd as the callback, so StopAllCoroutines in
		// OnWillLoadGame also cancels this callback.
		StartCoroutine(anim.PlayAndExecute(hash_PhaseChange, 3, OnPhaseAnimEnd));
	}

	/// <summary>
	/// Colors are indexed by graphic position, so each color array must be at least as long as
	/// startBattleGraphics.
	/// </summary>
	private void ChangeStartColors(bool isAmbush)
	{
		if (isAmbush)
		{
			for (int i = 0; i < startBattleLocalizers.Length; i++)
			{
				startBattleLocalizers[i].SetKey(k_AmbushedKey);
			}

			for (int i = 0; i < startBattleGraphics.Length; i++)
			{
				startBattleGraphics[i].color = ambushedBattleColors[i];
			}
		}
		else
		{
			for (int i = 0; i < startBattleLocalizers.Length; i++)
			{
				startBattleLocalizers[i].SetKey(k_StartBattleKey);
			}

			for (int i = 0; i < startBattleGraphics.Length; i++)
			{
				startBattleGraphics[i].color = startBattleColors[i];
			}
		}
	}

	private void OnPhaseAnimEnd()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PhaseAnimEnded);
	}

	public void BattleStartAnimEnded()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.BattleAnimEnded);
	}
	
	public void SetupForcesAnimEnded()
	{
		// Re-enables the start action that PlayBattleStartAnim disabled and shows the button,
		// letting the player begin the battle.
		EnableBattleStart();
		anim.SetBool(hash_StartBattleButton, true);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
		AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.SetupAnimEnded);
	}

	private void OnWillLoadGame()
	{
		// Rebind returns the animator to its default state. The event bindings are then set again
		// and the button is hidden. Stopping coroutines keeps a pending phase callback from
		// broadcasting after the reset.
		anim.Rebind();
		BindAnimatorEvents();
		anim.SetBool(hash_StartBattleButton, false);
		StopAllCoroutines();
	}
}
