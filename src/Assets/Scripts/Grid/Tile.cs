/*
 * Holds one grid cell: its pathfinding costs, the unit standing on it, an optional effect, the
 * enemy groups that can see it, and pending delayed skills. It also keeps its outline, shadow and
 * fill renderers in step with the global grid settings. Awake subscribes to the grid visibility,
 * fill and style messages and applies the current settings at once, and OnDestroy unsubscribes.
 * Because of ExecuteInEditMode, these handlers also run in the editor. Outline colour depends on
 * both the grid style and whether any enemy group sees the tile: a seen tile gets the warning
 * colour, and it reverts only when the last group is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileDescription {
  public string titleKey = string.Empty;
  public string descriptionKey = string.Empty;

  public TileDescription(string titleKey, string descriptionKey) {
    this.titleKey = titleKey;
    this.descriptionKey = descriptionKey;
  }
}

[SelectionBase]
[ExecuteInEditMode]
public class Tile : MonoBehaviour {
  private static readonly Color defaultOutlineColor = Color.white;
  private static readonly Color fadedOutlineColor = new(1, 1, 1, 0.5f);
  private static readonly Color unawareWarningColor = new(0.75f, 0.3f, 0.15f);
  private static readonly Color fadedUnawareWarningColor = new(0.75f, 0.3f, 0.15f);

  //A* var
  [HideInInspector]
  public int gCost, hCost;
  public int FCost => gCost + hCost;

  [SerializeField]
  private Vector2 coordinates;
  public bool HasUnit => unit != null;
  public bool IsEmpty => unit == null;
  /// <summary>
  /// True only when the tile has both an effect and a unit.
  /// </summary>
  public bool IsImpassable => effect != null && unit != null;
  public bool StopsMovement => effect != null && effect.StopsMovement;
  [Header("Tile Info")]
  public bool walkable = true;
  public Unit unit;
  /// <summary>
  /// Link back along the route found by the last search; RetracePath follows it.
  /// </summary>
  public Tile parent;
  public List<Tile> neighbours = new List<Tile>();
  /// <summary>
  /// Tracks whether the fill is tileWhite, so a tinted tile keeps its fill visible even when tile
  /// fill is turned off.
  /// </summary>
  private bool isDefaultColor = true;

  [SerializeField]
  private SpriteRenderer fillRenderer;

  [SerializeField]
  private SpriteRenderer outlineRenderer;

  [SerializeField]
  private SpriteRenderer shadowRenderer;
  public TileEffect effect;

  public List<EnemyGroup> enemyGroups = new List<EnemyGroup>();
  public bool IsInEnemyVision => enemyGroups.Count > 0;

  [NonSerialized]
  public EnvironmentAction environmentAction;
  public bool HasDescription => environmentAction != null;

  public List<DelayedSkill> delayedSkills = new List<DelayedSkill>();
  /// <summary>
  /// Indexing an empty list throws, so check HasDelayedSkills first.
  /// </summary>
  public DelayedSkill DelayedSkill => delayedSkills[0];
  public bool HasDelayedSkills => delayedSkills.Count > 0;

  public Vector2 Coordinates { get => coordinates; set => coordinates = value; }
  public Vector3 LookPosition => transform.position + Vector3.up;

  void Awake() {
    gameObject.layer = LayerMask.NameToLayer("Tile");

    AbstractMessenger<SystemMessages>.AddHandler<bool>(SystemMessages.GridVisibilityChanged, SetVisible);
    AbstractMessenger<SystemMessages>.AddHandler<bool>(SystemMessages.GridTileFillChanged, OnGridTileFillChanged);
    AbstractMessenger<SystemMessages>.AddHandler<Grid.GridStyle>(SystemMessages.GridStyleChanged, OnGridStyleChanged);

    // Applies the current global settings immediately, so the tile does not wait for the next
    // change message.
    OnGridStyleChanged(Grid.Style);
    OnGridTileFillChanged(Grid.TileFillEnabled);

    if (!walkable) {
      gameObject.SetActive(false);
    }
  }

  private void OnGridStyleChanged(Grid.GridStyle style) {
    switch (style) {
      case Grid.GridStyle.Full:
        outlineRenderer.enabled = true;
        shadowRenderer.enabled = true;
        // On a seen tile the default outline is not set here; the block below sets the warning
        // colour instead.
        if (enemyGroups.Count == 0) {
          outlineRenderer.color = defaultOutlineColor;
        }
        break;
      case Grid.GridStyle.Faded:
        outlineRenderer.enabled = true;
        shadowRenderer.enabled = false;
        outlineRenderer.color = fadedOutlineColor;
        break;
      case Grid.GridStyle.Disabled:
        outlineRenderer.enabled = false;
        shadowRenderer.enabled = false;
        break;
    }

    if (enemyGroups.Count > 0) {
      switch (Grid.Style) {
        case Grid.GridStyle.Full or Grid.GridStyle.Disabled:
          outlineRenderer.color = unawareWarningColor;
          break;
        case Grid.GridStyle.Faded:
          outlineRenderer.color = fadedUnawareWarningColor;
          break;
      }
    }
  }

  private void OnGridTileFillChanged(bool isVisible) {
    // Example: fill turned off on a tile tinted red still leaves isDefaultColor false, so the fill
    // stays visible.
    fillRenderer.enabled = isVisible || !isDefaultColor;
  }

  public void SetWalkable(bool walkable) {
    this.walkable = walkable;
    // Both conditions are needed: a walkable tile stays hidden while the grid is hidden.
    gameObject.SetActive(walkable && Grid.Visible);
  }

  private void SetVisible(bool visible) {
    // Non-walkable tiles ignore grid visibility and stay hidden.
    if (walkable) {
      gameObject.SetActive(visible);
    }
  }

  public void ClearUnit() {
    unit = null;
  }

  public void SetColor(Color newColor) {
    fillRenderer.color = newColor;
    isDefaultColor = newColor == DCColors.tileWhite;
    fillRenderer.enabled = Grid.TileFillEnabled || isDefaultColor == false;
  }

  public void SetEffect(TileEffect newEffect) {
    // An existing effect is replaced: it is removed from BattleManager's list and its GameObject
    // destroyed. A treasure chest first reports its objectives with false.
    if(effect != null) {
      if(effect is TreasureChest) {
        if(Objectives.TryGetObjective(ObjectiveType.CollectTheTreasureChest, out Objective objective)) {
          Objectives.TryToCompleteObjective(objective, false);
        }

        if(Objectives.TryGetObjective(ObjectiveType.CollectAllTreasureChests, out Objective objective2)) {
          Objectives.TryToCompleteObjective(objective2, false);
        }
      }

      BattleManager.Instance.tileEffects.Remove(effect);
      Destroy(effect.gameObject);
    }
    
    effect = newEffect;
    // newEffect must not be null; the new effect is given this tile as its owner and placed just
    // in front of it.
    newEffect.OwnerTile = this;
    newEffect.transform.position = transform.position + DCVariables.RightRotation * Vector3.forward * .2f;
  }

  public void AddEnemyGroup(EnemyGroup enemyGroup) {
    // Adding the same group twice stores it twice; each copy then needs its own RemoveEnemyGroup
    // call.
    enemyGroups.Add(enemyGroup);

    switch (Grid.Style) {
      case Grid.GridStyle.Full or Grid.GridStyle.Disabled:
        outlineRenderer.color = unawareWarningColor;
        break;
      case Grid.GridStyle.Faded:
        outlineRenderer.color = fadedUnawareWarningColor;
        break;
    }
  }

  public void RemoveEnemyGroup(EnemyGroup enemyGroup) {
    enemyGroups.Remove(enemyGroup);
    // The outline reverts to the normal colour only once no group sees the tile.
    if (enemyGroups.Count > 0) {
      return;
    }

    switch (Grid.Style) {
      case Grid.GridStyle.Full or Grid.GridStyle.Disabled:
        outlineRenderer.color = defaultOutlineColor;
        break;
      case Grid.GridStyle.Faded:
        outlineRenderer.color = fadedOutlineColor;
        break;
    }
  }

  void OnDestroy() {
    AbstractMessenger<SystemMessages>.RemoveHandler<bool>(SystemMessages.GridVisibilityChanged, SetVisible);
    AbstractMessenger<SystemMessages>.RemoveHandler<bool>(SystemMessages.GridTileFillChanged, OnGridTileFillChanged);
    AbstractMessenger<SystemMessages>.RemoveHandler<Grid.GridStyle>(SystemMessages.GridStyleChanged, OnGridStyleChanged);
  }
}
