/*
 * Battle input is defined and dispatched here on top of InControl. BattleActionSet names every
 * battle action and builds the composite axis actions from the single directional ones.
 * BattleActionsListener creates that set in Awake, attaches keyboard, gamepad and mouse bindings,
 * then switches every grouped action and the component off. While the component is enabled, Update
 * polls the actions each frame and invokes the matching delegate field. Other code turns groups on
 * and off through the Enable/Disable methods, and most Enable methods do nothing while the
 * tutorial flag is set.
 */
using System;
using UnityEngine;
using InControl;

/// <summary>
/// Holds one PlayerAction per battle input plus composite axis actions; it only creates and names
/// the actions, while bindings and enable state are set by BattleActionsListener.
/// </summary>
public class BattleActionSet : PlayerActionSet
{
	public PlayerAction gridLeft;
	public PlayerAction gridRight;
	public PlayerAction gridUp;
	public PlayerAction gridDown;
	public PlayerAction changeUnitLeft;
	public PlayerAction changeUnitRight;
	public PlayerAction confirm;
	public PlayerAction cancel;
	public PlayerAction showActiveUnitStatus;
	public PlayerAction showSelectedUnitStatus;
	public PlayerAction mouseLeft;
	public PlayerAction mouseRight;
	public PlayerAction mouseUp;
	public PlayerAction mouseDown;

	/// <summary>
	/// Composite of gridLeft/Right/Down/Up; its Value is a Vector2 built from those four actions,
	/// so it has no bindings of its own.
	/// </summary>
	public PlayerTwoAxisAction moveGrid;
	public PlayerTwoAxisAction mouseMove;
	/// <summary>
	/// One-axis composite with changeUnitLeft as the negative side and changeUnitRight as the
	/// positive side.
	/// </summary>
	public PlayerOneAxisAction changeUnit;

	// UI actions
	public PlayerAction uiStartBattle;
	public PlayerAction uiActionBarTeamAttackToggle;
	public PlayerAction uiActionBarSelect;
	public PlayerAction uiActionBarCancel;
	public PlayerAction uiToggleObjectives;

	
	public PlayerAction selectAttack;
	public PlayerAction selectSkill0;
	public PlayerAction selectSkill1;
	public PlayerAction selectSkill2;
	public PlayerAction selectFocus;
	public PlayerAction selectGuard;
	public PlayerAction selectMovement;
	public PlayerAction selectItems;
	public PlayerAction selectCloseItems;
	public PlayerAction selectEndTurn;


	// Direction Selector
	public PlayerAction leftDirection;
	public PlayerAction rightDirection;
	public PlayerAction upDirection;
	public PlayerAction downDirection;
	public PlayerAction confirmDirection;

	public PlayerAction uiToggleSpeed;

	/// <summary>
	/// Composite of the four direction actions, kept apart from moveGrid so the direction selector
	/// can be enabled without grid movement.
	/// </summary>
	public PlayerTwoAxisAction selectDirection;

	/// <summary>
	/// The single actions must be created before the composites that take them as arguments, which
	/// is why each CreateTwoAxisPlayerAction and CreateOneAxisPlayerAction call follows its parts.
	/// </summary>
	public BattleActionSet()
	{
		gridLeft = CreatePlayerAction( "GridLeft" );
		gridRight = CreatePlayerAction( "GridRight" );
		gridUp = CreatePlayerAction( "GridUp" );
		gridDown = CreatePlayerAction( "GridDown" );
		mouseLeft = CreatePlayerAction( "MouseLeft" );
		mouseRight = CreatePlayerAction( "MouseRight" );
		mouseUp = CreatePlayerAction( "MouseUp" );
		mouseDown = CreatePlayerAction( "MouseDown" );
		confirm = CreatePlayerAction( "Confirm" );
		cancel = CreatePlayerAction( "Cancel" );
		changeUnitLeft = CreatePlayerAction( "ChangeUnitLeft" );
		changeUnitRight = CreatePlayerAction( "ChangeUnitRight" );
		showActiveUnitStatus = CreatePlayerAction( "ShowActiveUnitStatus" );
		showSelectedUnitStatus = CreatePlayerAction( "ShowSelectedUnitStatus" );
		// Argument order is negative X, positive X, negative Y, positive Y, so gridLeft alone
		// yields (-1, 0) and gridUp alone yields (0, 1).
		moveGrid = CreateTwoAxisPlayerAction( gridLeft, gridRight, gridDown, gridUp );
		// Raises the level the combined grid axis must pass before it counts as pressed, so a
		// light stick tilt does not register as a WasPressed in the listener's Update.
		moveGrid.StateThreshold = 0.5f;
		changeUnit = CreateOneAxisPlayerAction( changeUnitLeft, changeUnitRight );

		// No threshold is set here; the listener reads this composite through HasChanged rather
		// than WasPressed.
		mouseMove = CreateTwoAxisPlayerAction( mouseLeft, mouseRight, mouseDown, mouseUp );



		// UI
		uiStartBattle = CreatePlayerAction( "UIStartBattle" );
		uiActionBarTeamAttackToggle = CreatePlayerAction( "UIActionBarTeamAttackToggle" );
		uiActionBarSelect = CreatePlayerAction( "UIActionBarSelect" );
		uiActionBarCancel = CreatePlayerAction( "UIActionBarCancel " );
		uiToggleObjectives = CreatePlayerAction( "UIToggleObjectives" );
		uiToggleSpeed = CreatePlayerAction( "UIToggleSpeed" );


		selectAttack = CreatePlayerAction( "SelectAttack" );
		selectSkill0 = CreatePlayerAction( "SelectSkill0" );
		selectSkill1 = CreatePlayerAction( "SelectSkill1" );
		selectSkill2 = CreatePlayerAction( "SelectSkill2" );
		selectFocus = CreatePlayerAction( "SelectFocus" );
		selectGuard = CreatePlayerAction( "SelectGuard" );
		selectMovement = CreatePlayerAction( "SelectMovement" );
		selectItems = CreatePlayerAction( "SelectItems" );
		selectCloseItems = CreatePlayerAction("SelectCloseItems");
		selectEndTurn = CreatePlayerAction( "SelectEndTurn" );

		// These use the same arrow and left-stick inputs as the grid actions (bound in the
		// listener), so which one responds depends on which group is enabled.
		leftDirection = CreatePlayerAction( "LeftDirection" );
		rightDirection = CreatePlayerAction( "RightDirection" );
		upDirection = CreatePlayerAction( "UpDirection" );
		downDirection = CreatePlayerAction( "DownDirection" );
		confirmDirection = CreatePlayerAction( "ConfirmDirection" );

		// Direction Selector
		selectDirection = CreateTwoAxisPlayerAction( leftDirection, rightDirection, downDirection, upDirection );
	}
	
}

/// <summary>
/// Each frame it turns InControl state into callbacks; other code subscribes by assigning the
/// delegate fields and controls what can fire through the Enable/Disable methods.
/// </summary>
public class BattleActionsListener : MonoBehaviour
{
	/// <summary>
	/// Read-only access to the set, so callers can inspect action values or bindings; the set
	/// itself is created and owned here.
	/// </summary>
	public BattleActionSet ActionSet => actionSet;

	/// <summary>
	/// Single-cast delegate fields: assigning replaces any earlier handler, and a null field means
	/// the input is ignored because Update calls them with ?.Invoke.
	/// </summary>
	public Action OnConfirm;
	public Action OnCancel;
	public Action OnShowActiveUnitStatus;
	public Action OnShowSelectedUnitStatus;
	
	/// <summary>
	/// Receives changeUnit.Value: negative for changeUnitLeft (Q, left bumper), positive for
	/// changeUnitRight (E, right bumper).
	/// </summary>
	public Action<float> OnChangeUnit;
	/// <summary>
	/// Receives moveGrid.Value, for example (1, 0) when the right arrow is pressed.
	/// </summary>
	public Action<Vector2> OnMoveGrid;
	public Action<Vector2> OnMouseMove;

	// UI
	public Action OnUIStartBattle;
	public Action OnUIToggleSpeed;
	public Action OnUIToggleTeamAttack;
	public Action OnUISelectActionBar;
	public Action OnUIToggleObjectives;
	public Action OnUICancel;

	public Action OnSelectAttack;
	public Action OnSelectSkill0;
	public Action OnSelectSkill1;
	public Action OnSelectSkill2;
	public Action OnSelectFocus;
	public Action OnSelectGuard;
	public Action OnSelectMovement;
	public Action OnSelectItems;
	public Action OnCloseItemsWindow;
	public Action OnSelectEndTurn;

	public Action OnConfirmDirection;

	public Action<Vector2> OnSelectDirection;
	


	/// <summary>
	/// Created in Awake and destroyed in OnDestroy; every method here assumes it is non-null in
	/// between.
	/// </summary>
	private BattleActionSet actionSet;
	/// <summary>
	/// While true, the guarded Enable methods return early; Disable methods still work so actions
	/// can only be switched off.
	/// </summary>
	private bool isTutorial;

	/// <summary>
	/// Builds and binds the set, then leaves all grouped actions disabled and the component off, so
	/// no callback fires until other code enables both.
	/// </summary>
	private void Awake()
	{
		actionSet = new BattleActionSet();

		actionSet.gridLeft.AddDefaultBinding( Key.LeftArrow );
		actionSet.gridLeft.AddDefaultBinding( InputControlType.DPadLeft );
		actionSet.gridLeft.AddDefaultBinding( InputControlType.LeftStickLeft );

		actionSet.gridRight.AddDefaultBinding( Key.RightArrow );
		actionSet.gridRight.AddDefaultBinding( InputControlType.DPadRight );
		actionSet.gridRight.AddDefaultBinding( InputControlType.LeftStickRight );

		actionSet.gridUp.AddDefaultBinding( Key.UpArrow );
		actionSet.gridUp.AddDefaultBinding( InputControlType.DPadUp );
		actionSet.gridUp.AddDefaultBinding( InputControlType.LeftStickUp );

		actionSet.gridDown.AddDefaultBinding( Key.DownArrow );
		actionSet.gridDown.AddDefaultBinding( InputControlType.DPadDown );
		actionSet.gridDown.AddDefaultBinding( InputControlType.LeftStickDown );

		actionSet.mouseLeft.AddDefaultBinding( Mouse.NegativeX );
		actionSet.mouseRight.AddDefaultBinding( Mouse.PositiveX );
		actionSet.mouseUp.AddDefaultBinding( Mouse.PositiveY );
		actionSet.mouseDown.AddDefaultBinding( Mouse.NegativeY );

		actionSet.changeUnitLeft.AddDefaultBinding( Key.Q );
		actionSet.changeUnitLeft.AddDefaultBinding( InputControlType.LeftBumper );

		actionSet.changeUnitRight.AddDefaultBinding( Key.E );
		actionSet.changeUnitRight.AddDefaultBinding( InputControlType.RightBumper );

		actionSet.showActiveUnitStatus.AddDefaultBinding(InputControlType.LeftTrigger);
		actionSet.showSelectedUnitStatus.AddDefaultBinding(InputControlType.RightTrigger);

		actionSet.uiStartBattle.AddDefaultBinding( Key.X );
		actionSet.uiStartBattle.AddDefaultBinding( InputControlType.Action4 );
		// Action4 is also bound to uiStartBattle above; when both are enabled one press raises
		// both OnUIStartBattle and OnUIToggleTeamAttack in the same frame.
		actionSet.uiActionBarTeamAttackToggle .AddDefaultBinding( InputControlType.Action4 );
		actionSet.uiActionBarSelect.AddDefaultBinding( InputControlType.Action3 ); // Square Button
		actionSet.uiToggleObjectives.AddDefaultBinding( InputControlType.LeftStickButton );
		actionSet.uiToggleObjectives.AddDefaultBinding( Key.F2 ); 
		
		actionSet.selectAttack.AddDefaultBinding( Key.A );
		actionSet.selectAttack.AddDefaultBinding( Key.Key1 );
		actionSet.selectSkill0.AddDefaultBinding( Key.Key2 );
		actionSet.selectSkill1.AddDefaultBinding( Key.Key3 );
		actionSet.selectSkill2.AddDefaultBinding( Key.Key4 );
		actionSet.selectFocus.AddDefaultBinding( Key.F );
		actionSet.selectFocus.AddDefaultBinding( Key.Key5 );
		actionSet.selectGuard.AddDefaultBinding( Key.G );
		actionSet.selectGuard.AddDefaultBinding( Key.Key6 );
		actionSet.selectMovement.AddDefaultBinding( Key.M );
		actionSet.selectMovement.AddDefaultBinding( Key.Key7 );
		actionSet.selectItems.AddDefaultBinding( Key.I ); 
		// selectItems and selectCloseItems share I, C and 8; Update checks selectItems first, so
		// closing only fires while selectItems is disabled.
		actionSet.selectItems.AddDefaultBinding( Key.C ); 
		actionSet.selectItems.AddDefaultBinding( Key.Key8 );
		actionSet.selectCloseItems.AddDefaultBinding( Key.I ); 
		actionSet.selectCloseItems.AddDefaultBinding( Key.C ); 
		actionSet.selectCloseItems.AddDefaultBinding( Key.Key8 );
		
		actionSet.selectEndTurn.AddDefaultBinding( Key.Key9 );
		actionSet.selectEndTurn.AddDefaultBinding( Key.Key0 );

		actionSet.leftDirection.AddDefaultBinding( InputControlType.DPadLeft );
		actionSet.leftDirection.AddDefaultBinding( InputControlType.LeftStickLeft );
		actionSet.leftDirection.AddDefaultBinding( Key.LeftArrow );


		actionSet.rightDirection.AddDefaultBinding( InputControlType.DPadRight );
		actionSet.rightDirection.AddDefaultBinding( InputControlType.LeftStickRight );
		actionSet.rightDirection.AddDefaultBinding( Key.RightArrow );

		actionSet.upDirection.AddDefaultBinding( InputControlType.DPadUp );
		actionSet.upDirection.AddDefaultBinding( InputControlType.LeftStickUp );
		actionSet.upDirection.AddDefaultBinding( Key.UpArrow );

		actionSet.downDirection.AddDefaultBinding( InputControlType.DPadDown );
		actionSet.downDirection.AddDefaultBinding( InputControlType.LeftStickDown );
		actionSet.downDirection.AddDefaultBinding( Key.DownArrow );

		// On platforms that swap confirm and cancel, Action1 and Action2 trade roles for confirm,
		// cancel, confirmDirection and uiActionBarCancel; mouse buttons are the same in both
		// branches.
		if ( !pan.PlatformManager.IsButtonsConfirmAndCancelSwapped() )
		{
			actionSet.confirmDirection.AddDefaultBinding( InputControlType.Action1 );
			actionSet.confirm.AddDefaultBinding( InputControlType.Action1 );
			actionSet.confirm.AddDefaultBinding(Mouse.LeftButton);
			actionSet.cancel.AddDefaultBinding( InputControlType.Action2 );
			actionSet.cancel.AddDefaultBinding(Mouse.RightButton);
			
			actionSet.uiActionBarCancel.AddDefaultBinding( InputControlType.Action2 );
		}
		else
		{
			actionSet.confirmDirection.AddDefaultBinding( InputControlType.Action2 );
			actionSet.confirm.AddDefaultBinding( InputControlType.Action2 );
			actionSet.confirm.AddDefaultBinding(Mouse.LeftButton);
			actionSet.cancel.AddDefaultBinding( InputControlType.Action1 );
			actionSet.cancel.AddDefaultBinding(Mouse.RightButton);

			actionSet.uiActionBarCancel.AddDefaultBinding( InputControlType.Action1 );
		}


		// Keyboard bindings sit outside the swap check, so Return confirms and Backspace or Tab
		// cancels on every platform.
		actionSet.confirm.AddDefaultBinding( Key.Return );
		actionSet.cancel.AddDefaultBinding( Key.Backspace );
		actionSet.cancel.AddDefaultBinding( Key.Tab );
		actionSet.confirmDirection.AddDefaultBinding( Key.Return );


		// Several gamepad controls are bound so the speed toggle has a button across different pad
		// layouts; this action is left alone by the group methods and is changed only through
		// EnableSpeedToggle/DisableSpeedToggle.
		actionSet.uiToggleSpeed.AddDefaultBinding( Key.F1 );
		actionSet.uiToggleSpeed.AddDefaultBinding(InputControlType.View);
		actionSet.uiToggleSpeed.AddDefaultBinding(InputControlType.Minus);
		actionSet.uiToggleSpeed.AddDefaultBinding(InputControlType.Select);
		actionSet.uiToggleSpeed.AddDefaultBinding(InputControlType.TouchPadButton);
		actionSet.uiToggleSpeed.AddDefaultBinding(InputControlType.Back);

		// Order matters only in that both must happen: disabled actions stop WasPressed, and a
		// disabled component stops Update from running at all.
		DisableAllActions();
		DisableComponent();
	}



	/// <summary>
	/// WasPressed is true only on the frame an action turns on, so holding a button fires its
	/// callback once; several callbacks can fire in one frame, in the order listed below.
	/// </summary>
	void Update()
	{
		if ( actionSet.showActiveUnitStatus.WasPressed )
			OnShowActiveUnitStatus?.Invoke();

		if ( actionSet.showSelectedUnitStatus.WasPressed )
			OnShowSelectedUnitStatus?.Invoke();
		
		if ( actionSet.confirm.WasPressed )
			OnConfirm?.Invoke();

		if ( actionSet.cancel.WasPressed )
			OnCancel?.Invoke();

		// For example, pressing E gives a positive Value and pressing Q a negative one, and that
		// value goes straight to OnChangeUnit.
		if ( actionSet.changeUnit.WasPressed )
			OnChangeUnit?.Invoke(actionSet.changeUnit.Value);

		// Fires on the frame the combined grid axis passes its 0.5 threshold, passing the
		// direction vector at that moment.
		if ( actionSet.moveGrid.WasPressed )
			OnMoveGrid?.Invoke(actionSet.moveGrid.Value);
		if ( actionSet.uiStartBattle.WasPressed )
			OnUIStartBattle?.Invoke();

		if ( actionSet.uiActionBarTeamAttackToggle.WasPressed )
			OnUIToggleTeamAttack?.Invoke();
		if ( actionSet.uiActionBarSelect.WasPressed )
			OnUISelectActionBar?.Invoke();
		if ( actionSet.uiActionBarCancel.WasPressed )
			OnUICancel?.Invoke();

		if ( actionSet.selectAttack.WasPressed )
			OnSelectAttack?.Invoke();
		if ( actionSet.selectSkill0.WasPressed )
			OnSelectSkill0?.Invoke();
		if ( actionSet.selectSkill1.WasPressed )
			OnSelectSkill1?.Invoke();
		if ( actionSet.selectSkill2.WasPressed )
			OnSelectSkill2?.Invoke();
		if ( actionSet.selectFocus.WasPressed )
			OnSelectFocus?.Invoke();
		if ( actionSet.selectGuard.WasPressed )
			OnSelectGuard?.Invoke();
		if ( actionSet.selectMovement.WasPressed )
			OnSelectMovement?.Invoke();
		// The else makes one press of a shared key either open or close the items window, never
		// both in the same frame.
		if ( actionSet.selectItems.WasPressed )
			OnSelectItems?.Invoke();
		else if (actionSet.selectCloseItems.WasPressed)
			OnCloseItemsWindow?.Invoke();
		if ( actionSet.selectEndTurn.WasPressed )
			OnSelectEndTurn?.Invoke();

		if ( actionSet.confirmDirection.WasPressed )
			OnConfirmDirection?.Invoke();

		if ( actionSet.selectDirection.WasPressed )
			OnSelectDirection?.Invoke( actionSet.selectDirection.Value );

		// Uses HasChanged, so this fires on every frame the mouse delta differs from the last, not
		// only on a press edge; the mouse actions are not touched by any Enable/Disable method
		// here.
		if ( actionSet.mouseMove.HasChanged)
			OnMouseMove?.Invoke( actionSet.mouseMove.Value );


	}

	/// <summary>
	/// Toggles the Unity component, which starts or stops Update; individual actions keep their own
	/// Enabled flags, so both must be on for a callback to run.
	/// </summary>
	internal void EnableComponent()
	{
		enabled = true;
	}

	internal void DisableComponent()
	{
		enabled = false;
	}


	/// <summary>
	/// Enables the single grid and direction actions but not the moveGrid or selectDirection
	/// composites themselves, and leaves uiToggleSpeed and the mouse actions as they are.
	/// </summary>
	internal void EnableAllActions()
	{
		// We never enable actions if the tutorial is active. The tutorial will enable them progressively as parts needed by it are activated
		if (isTutorial)
		{
			return;
		}
		actionSet.gridLeft.Enabled = true;
		actionSet.gridRight.Enabled = true;
		actionSet.gridUp.Enabled = true;
		actionSet.gridDown.Enabled = true;
		actionSet.confirm.Enabled = true;
		actionSet.cancel.Enabled = true;
		actionSet.showActiveUnitStatus.Enabled = true;
		actionSet.showSelectedUnitStatus.Enabled = true;
		actionSet.changeUnit.Enabled = true;
		actionSet.uiStartBattle.Enabled = true; 
		actionSet.uiActionBarTeamAttackToggle.Enabled = true;
		actionSet.uiActionBarSelect.Enabled = true;
		actionSet.uiActionBarCancel.Enabled = true;
		actionSet.uiToggleObjectives.Enabled = true;

		actionSet.selectAttack.Enabled = true;
		actionSet.selectSkill0.Enabled = true;
		actionSet.selectSkill1.Enabled = true;
		actionSet.selectSkill2.Enabled = true;
		actionSet.selectFocus.Enabled = true;
		actionSet.selectGuard.Enabled = true;
		actionSet.selectMovement.Enabled = true;
		actionSet.selectItems.Enabled = true;
		actionSet.selectCloseItems.Enabled = true;
		actionSet.selectEndTurn.Enabled = true;

		actionSet.leftDirection.Enabled = true;
		actionSet.rightDirection.Enabled = true;
		actionSet.upDirection.Enabled = true;
		actionSet.downDirection.Enabled = true;
		actionSet.confirmDirection.Enabled = true;
	}

	internal void EnableSpeedToggle()
	{
		ActionSet.uiToggleSpeed.Enabled = true;
	}

	internal void DisableSpeedToggle()
	{
		ActionSet.uiToggleSpeed.Enabled = false;
	}

	/// <summary>
	/// Not guarded by isTutorial, so it switches everything off even during the tutorial;
	/// uiToggleSpeed and the mouse actions are left as they are.
	/// </summary>
	internal void DisableAllActions()
	{
		actionSet.gridLeft.Enabled = false;
		actionSet.gridRight.Enabled = false;
		actionSet.gridUp.Enabled = false;
		actionSet.gridDown.Enabled = false;
		actionSet.confirm.Enabled = false;
		actionSet.cancel.Enabled = false;
		actionSet.showActiveUnitStatus.Enabled = false;
		actionSet.showSelectedUnitStatus.Enabled = false;
		actionSet.changeUnit.Enabled = false;
		actionSet.uiStartBattle.Enabled = false; 
		actionSet.uiActionBarTeamAttackToggle.Enabled = false;
		actionSet.uiActionBarSelect.Enabled = false;
		actionSet.uiActionBarCancel.Enabled = false;
		actionSet.uiToggleObjectives.Enabled = false;


		actionSet.selectAttack.Enabled = false;
		actionSet.selectSkill0.Enabled = false;
		actionSet.selectSkill1.Enabled = false;
		actionSet.selectSkill2.Enabled = false;
		actionSet.selectFocus.Enabled = false;
		actionSet.selectGuard.Enabled = false;
		actionSet.selectMovement.Enabled = false;
		actionSet.selectItems.Enabled = false;
		actionSet.selectCloseItems.Enabled = false;
		actionSet.selectEndTurn.Enabled = false;

		actionSet.leftDirection.Enabled = false;
		actionSet.rightDirection.Enabled = false;
		actionSet.upDirection.Enabled = false;
		actionSet.downDirection.Enabled = false;
		actionSet.confirmDirection.Enabled = false;
	}

	/// <summary>
	/// Guarded by isTutorial like the other Enable methods; the matching Disable method has no
	/// guard.
	/// </summary>
	internal void EnableChangeUnitAction()
	{
		if (isTutorial)
		{
			return;
		}
		actionSet.changeUnit.Enabled = true;
	}

	internal void DisableChangeUnitAction()
	{
		actionSet.changeUnit.Enabled = false;
	}

	/// <summary>
	/// Enables cancel and the hotkeys as well, but DisableMainActions switches off neither cancel
	/// nor the hotkeys, so those need their own Disable calls.
	/// </summary>
	internal void EnableMainActions()
	{
		if (isTutorial)
		{
			return;
		}
		
		actionSet.confirm.Enabled = true;
		actionSet.changeUnit.Enabled = true;
		actionSet.cancel.Enabled = true;
		actionSet.gridLeft.Enabled = true;
		actionSet.gridRight.Enabled = true;
		actionSet.gridUp.Enabled = true;
		actionSet.gridDown.Enabled = true;
		actionSet.uiToggleObjectives.Enabled = true;
		// EnableHotkeyActions checks isTutorial again, which cannot stop it here since this method
		// has already returned when the flag is set.
		EnableHotkeyActions();

		actionSet.showActiveUnitStatus.Enabled = true; 
		actionSet.showSelectedUnitStatus.Enabled = true;
		
	}

	internal void DisableMainActions()
	{
		actionSet.confirm.Enabled = false;
		actionSet.changeUnit.Enabled = false;
		actionSet.gridLeft.Enabled = false;
		actionSet.gridRight.Enabled = false;
		actionSet.gridUp.Enabled = false;
		actionSet.gridDown.Enabled = false;
		actionSet.uiToggleObjectives.Enabled = false;
		actionSet.showActiveUnitStatus.Enabled = false;
		actionSet.showSelectedUnitStatus.Enabled = false;
	}

	/// <summary>
	/// Leaves selectCloseItems alone, so after this call selectItems handles the shared I, C and 8
	/// keys unless close-items was enabled separately.
	/// </summary>
	internal void EnableHotkeyActions()
	{
		if (isTutorial)
		{
			return;
		}
		
		actionSet.selectAttack.Enabled = true;
		actionSet.selectSkill0.Enabled = true;
		actionSet.selectSkill1.Enabled = true;
		actionSet.selectSkill2.Enabled = true;
		actionSet.selectFocus.Enabled = true;
		actionSet.selectGuard.Enabled = true;
		actionSet.selectMovement.Enabled = true;
		actionSet.selectItems.Enabled = true;
		actionSet.selectEndTurn.Enabled = true;
	}

	internal void DisableHotkeyActions()
	{
		actionSet.selectAttack.Enabled = false;
		actionSet.selectSkill0.Enabled = false;
		actionSet.selectSkill1.Enabled = false;
		actionSet.selectSkill2.Enabled = false;
		actionSet.selectFocus.Enabled = false;
		actionSet.selectGuard.Enabled = false;
		actionSet.selectMovement.Enabled = false;
		actionSet.selectItems.Enabled = false;
		actionSet.selectEndTurn.Enabled = false;
	}

	internal void EnableStartBattleAction()
	{
		if (isTutorial)
		{
			return;
		}
		actionSet.uiStartBattle.Enabled = true; 
	}

	internal void DisableStartBattleAction()
	{
		actionSet.uiStartBattle.Enabled = false; 
	}

	internal void EnableActionBarActions()
	{
		if (isTutorial)
		{
			return;
		}
		actionSet.uiActionBarSelect.Enabled = true;
		actionSet.uiActionBarTeamAttackToggle.Enabled = true; 
		actionSet.uiActionBarCancel.Enabled = true;
	}

	internal void DisableActionBarActions()
	{
		actionSet.uiActionBarSelect.Enabled = false;
		actionSet.uiActionBarTeamAttackToggle.Enabled = false; 
		actionSet.uiActionBarCancel.Enabled = false;
	}

	/// <summary>
	/// Not guarded by isTutorial, unlike most Enable methods, so the direction selector can be
	/// switched on while the tutorial runs.
	/// </summary>
	internal void EnableDirectionActions()
	{
		ActionSet.confirmDirection.Enabled = true;
		ActionSet.leftDirection.Enabled = true;
		ActionSet.rightDirection.Enabled = true;
		ActionSet.upDirection.Enabled = true;
		ActionSet.downDirection.Enabled = true;
	}

	internal void DisableDirectionActions()
	{
		ActionSet.confirmDirection.Enabled = false;
		ActionSet.leftDirection.Enabled = false;
		ActionSet.rightDirection.Enabled = false;
		ActionSet.upDirection.Enabled = false;
		ActionSet.downDirection.Enabled = false;
	}

	/// <summary>
	/// Enabling close-items only lets the shared keys close the window while selectItems is
	/// disabled, because Update checks selectItems first.
	/// </summary>
	internal void EnableCloseItems()
	{
		if (isTutorial)
		{
			return;
		}
		ActionSet.selectCloseItems.Enabled = true;
	}
	
	/// <summary>
	/// Unlike the other Disable methods, this one is also blocked during the tutorial, so the
	/// close-items flag stays where it was while isTutorial is true.
	/// </summary>
	internal void DisableCloseItems()
	{
		if (isTutorial)
		{
			return;
		}
		ActionSet.selectCloseItems.Enabled = false;
	}

	/// <summary>
	/// Only sets the flag; actions already enabled stay enabled until a Disable method is called.
	/// </summary>
	internal void OnTutorialStarted()
	{
		isTutorial = true;
	}

	/// <summary>
	/// Only clears the flag; nothing is re-enabled until an Enable method is called again.
	/// </summary>
	internal void OnTutorialEnded()
	{
		isTutorial = false;
	}

	/// <summary>
	/// Destroys the action set when the object goes away and drops the reference.
	/// </summary>
	private void OnDestroy()
	{
		actionSet.Destroy();
		actionSet = null;
	}
}
