/*
 * Shows a ring of clickable arrows around the active unit so the player can pick which way it
 * faces, by mouse hover/click or by gamepad stick input. Awake wires each arrow's enter/click/exit
 * events and subscribes to battle, pause and input-device messages, then hides the object until
 * Show is called. While the arrows are visible, the unit turns to each previewed direction;
 * confirming stores that direction and broadcasts ConfirmLookDirection. Hide turns the unit back
 * to the last stored direction, so an unconfirmed preview is undone. Show relies on controlledUnit
 * having been set by an earlier ActiveUnitChanged message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LookDirectionArrows : MonoBehaviour {
  public static LookDirectionArrows Instance;

  [SerializeField]
  private List<LookDirectionArrow> arrows = new List<LookDirectionArrow>();

  private Unit controlledUnit;
  private LookDirectionArrow selectedArrow;
  /// <summary>
  /// Direction the unit is turned back to on Hide; ConfirmDirection overwrites it, so a confirmed
  /// choice survives hiding.
  /// </summary>
  private LookDirection originalLookDirection;

  [SerializeField]
  private AudioClip clickClip;

  [SerializeField]
  private AudioClip hoverClip;

  [SerializeField]
  private PhysicsRaycaster physicsRaycaster = null;

  [SerializeField]
  private BattleActionsListener battleActions;

  [SerializeField]
  private BattleScreen battleScreen;

  void Awake() {
    Instance = this;

    // Collects only the active child arrows into the list, so an arrow that is inactive at Awake
    // gets no events.
    GetComponentsInChildren(false, arrows);
    arrows.ForEach(arrow => arrow.SetEvents(OnArrowEnter, OnArrowClick, OnArrowExit));

    AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.RestartBattle, Hide);
    AbstractMessenger<BattleMessages>.AddHandler<Unit>(BattleMessages.ActiveUnitChanged, OnActiveUnitChanged);
    AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.PauseGame, OnGamePaused);
    AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResumeGame, OnGameResumed);
    AbstractMessenger<SystemMessages>.AddHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);

    battleActions.OnConfirmDirection += ConfirmDirection;
    battleActions.OnSelectDirection += SelectDirection;

    // Deactivated only after the handlers are registered, so messages still reach this component
    // while the arrows are hidden.
    gameObject.SetActive(false);
  }

  private void OnGameResumed() {
    // Direction input is re-enabled only if the arrows were showing when the game was paused.
    if (gameObject.activeSelf) {
      battleActions.EnableDirectionActions();
    }
  }

  private void OnGamePaused() {
    battleActions.DisableDirectionActions();
  }

  private void OnDestroy() {
    AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.RestartBattle, Hide);
    AbstractMessenger<BattleMessages>.RemoveHandler<Unit>(BattleMessages.ActiveUnitChanged, OnActiveUnitChanged);
    AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.PauseGame, OnGamePaused);
    AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResumeGame, OnGameResumed);
    AbstractMessenger<SystemMessages>.RemoveHandler<InputDeviceType>(SystemMessages.InputDeviceTypeChanged, OnInputDeviceChanged);
  }

  private void OnActiveUnitChanged(Unit unit) {
    controlledUnit = unit;
    if (unit) {
      originalLookDirection = unit.LookDirection;
    }
  }

  public void Show(Vector3 position) {
    transform.position = position;

    gameObject.SetActive(true);
    RemoveHighlights();
    // Re-read here as well as in OnActiveUnitChanged, because the unit may have turned since it
    // became active.
    originalLookDirection = controlledUnit.LookDirection;

    // On gamepad the physics raycaster is off so pointer hover cannot change the selection, and
    // the unit's current facing is preselected.
    if (InputManager.IsGamepad) {
      physicsRaycaster.enabled = false;
      selectedArrow = GetArrowForDirection(controlledUnit.LookDirection);
      selectedArrow.Highlight();
    } else {
      physicsRaycaster.enabled = true;
    }

    battleActions.EnableDirectionActions();
    battleScreen = BattleScreen.Instance;
    // End Turn stays blocked until Hide re-enables it, so a turn cannot end while a facing is
    // being chosen.
    battleScreen.screenActions.EndTurnButtonComponent.interactable = false;
  }

  public void Hide() {
    if (!gameObject.activeSelf) {
      return;
    }

    battleActions.DisableDirectionActions();
    physicsRaycaster.enabled = false;
    if (controlledUnit) {
      // Undoes any hover or stick preview that was not confirmed.
      controlledUnit.LookInDirection(originalLookDirection);
    }
    battleScreen = BattleScreen.Instance;
    battleScreen.screenActions.EndTurnButtonComponent.interactable = true;

    gameObject.SetActive(false);
  }

  private void OnArrowEnter(LookDirectionArrow arrow) {
    selectedArrow = arrow;

    selectedArrow.Highlight();
    // Hovering previews the direction on the unit without confirming it.
    controlledUnit.LookInDirection(selectedArrow.lookDirection);

    AudioManager.PlayClip(hoverClip);
  }

  private void OnArrowClick(LookDirectionArrow arrow) {
    selectedArrow = arrow;

    ConfirmDirection();
  }

  private void OnArrowExit(LookDirectionArrow arrow) {
    selectedArrow?.RemoveHighlight();
  }

  private void ConfirmDirection() {
    originalLookDirection = selectedArrow.lookDirection;
    AudioManager.PlayClip(clickClip);
    AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.ConfirmLookDirection, selectedArrow.lookDirection);
  }

  private void SelectDirection(Vector2 input) {
    // Vector2.Angle((1,0), up) is 90 and 90 % 90 is 0, so axis-aligned input passes unchanged; a
    // diagonal such as (0.7,0.7) gives 45 and is first converted to grid space.
    if(Vector2.Angle(input, Vector2.up) % 90 != 0) {
      input = input.TranslateToGridSpace();
    }

    if (PlayerController.Instance.mirrorMoveDirection == true) {
      // Rotates input 90° clockwise: (0,1) becomes (1,0); rounding clears float error such as 6e-8
      // so ToLookDirection gets exact axis values.
      input = (Vector2)(Quaternion.Euler(0, 0, -90) * input);
      input.x = Mathf.Round(input.x);
      input.y = Mathf.Round(input.y);
    }

    selectedArrow?.RemoveHighlight();
    // Find returns the first arrow whose lookDirection matches, or null if none does.
    selectedArrow = GetArrowForDirection(input.ToLookDirection());
    selectedArrow.Highlight();

    controlledUnit.LookInDirection(selectedArrow.lookDirection);

    AudioManager.PlayClip(hoverClip);

    CameraController.Instance.WorldLookAt(selectedArrow.transform.position);
  }

  private void RemoveHighlights() {
    arrows.ForEach(arrow => arrow.RemoveHighlight());
  }

  private LookDirectionArrow GetArrowForDirection(LookDirection lookDirection) {
    return arrows.Find(arrow => arrow.lookDirection == lookDirection);
  }

  private void OnInputDeviceChanged(InputDeviceType inputDeviceType) {
    if(!gameObject.activeSelf) {
      return;
    }

    RemoveHighlights();
    switch(inputDeviceType) {
      case InputDeviceType.Mouse:
        battleActions.DisableDirectionActions();
        // activeInHierarchy also requires every parent to be active, which activeSelf at the top
        // of the method does not check.
        if(gameObject.activeInHierarchy) {
          physicsRaycaster.enabled = true;
        }
        break;
      case InputDeviceType.Xbox:
      case InputDeviceType.Playstation:
      case InputDeviceType.Joycon:
        battleActions.EnableDirectionActions();
        if(controlledUnit != null) {
          selectedArrow = GetArrowForDirection(controlledUnit.LookDirection);
          selectedArrow?.Highlight();
        }
        if(physicsRaycaster != null) {
          physicsRaycaster.enabled = false;
        }
        break;
      default:
        break;
    }
  }
}
