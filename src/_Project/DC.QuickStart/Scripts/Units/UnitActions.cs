/*
 * Runs a battle unit's skill and item use as coroutines, pairing animator triggers with a callback
 * that fires when AnimSync is called. The play and wait helpers store their continuation in
 * OnAnimSync, and AnimSync runs it, so the animation decides when damage, queuing or item effects
 * go ahead. Animator speed follows the battle's sped-up flag: it is read once in Start, then
 * updated by a messenger handler that is registered in Awake and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitActions : MonoBehaviour
{
  public Unit controlledUnit;
  public AudioClip useItemSFX;

  protected Tile targetTile;
  protected Unit targetUnit;
  public Unit TargetUnit
  {
    get { return targetUnit; }
    set { targetUnit = value; }
  }

  /// <summary>
  /// Holds one delegate that is assigned rather than added to, so each new play or wait replaces
  /// any callback still pending.
  /// </summary>
  public System.Action OnAnimSync;

  private void Awake()
  {
    AbstractMessenger<BattleMessages>.AddHandler<bool>(BattleMessages.ChangeBattleSpeed, OnBattleSpeedChanged);
  }

  void Start()
  {
    if (controlledUnit && controlledUnit.Anim)
    {
      // Sped-up battles run animations at double speed (2) and normal battles at 1.
      controlledUnit.Anim.speed = BattleManager.Instance.Speeding ? 2 : 1;
    }
  }

  private void OnDestroy()
  {
    AbstractMessenger<BattleMessages>.RemoveHandler<bool>(BattleMessages.ChangeBattleSpeed, OnBattleSpeedChanged);
  }

  protected virtual void OnBattleSpeedChanged(bool isSpedUp)
  {
    if (controlledUnit.Anim)
    {
      controlledUnit.Anim.speed = isSpedUp ? 2 : 1;
    }
  }

  public void AnimSync()
  {
    OnAnimSync?.Invoke();
  }

  public void PlayAnimWithSync(string triggerName, System.Action AnimSyncAction)
  {
    // If the animator has no such trigger, the action runs at once, so the caller never waits on a
    // sync that cannot arrive.
    if (controlledUnit.Anim.HasParameter(triggerName))
    {
      controlledUnit.Anim.SetTriggerInstant(triggerName);
      OnAnimSync = AnimSyncAction;
    }
    else
    {
      AnimSyncAction?.Invoke();
    }
   
  }
  public void PlayAnimWithSync(int triggerHash, System.Action AnimSyncAction)
  {
    if (controlledUnit.Anim.HasParameter(triggerHash))
    {
      controlledUnit.Anim.SetTriggerInstant(triggerHash);
      OnAnimSync = AnimSyncAction;
    }
    else
    {
      AnimSyncAction?.Invoke();
    }

  }

  public IEnumerator PlayAndYieldUntilSync(string triggerName)
  {
    // With a missing trigger this ends at once. Otherwise it yields every frame until AnimSync
    // clears the local flag.
    if (controlledUnit.Anim.HasParameter(triggerName))
    {
      controlledUnit.Anim.SetTriggerInstant(triggerName);

      bool waiting = true;
      OnAnimSync = () => waiting = false;
      while (waiting)
      {
        yield return null;
      }
    }
  }
  /// <summary>
  /// The enum member's name is used as the trigger string.
  /// </summary>
  public IEnumerator PlayAndYieldUntilSync(AnimTriggersEnum triggerEnum)
  {
    yield return PlayAndYieldUntilSync(triggerEnum.ToString());
  }
  public IEnumerator PlayAndYieldUntilSyncString(string triggerName)
  {
    yield return PlayAndYieldUntilSync(triggerName);
  }

  public virtual IEnumerator UseSkill(Skill skill, Tile targetTile, List<Tile> affectedTiles)
  {
    
    // Clearing a pending Hit trigger keeps it from firing over the skill animation.
    controlledUnit.Anim.ResetTrigger(DCHashes.Hit);

    controlledUnit.LookAtTile(targetTile);

    AudioManager.PlayClip(skill.startAudioClips.GetRandom(), true);

    // The camera looks at the midpoint between the unit's center and the target's look position.
    CameraController.Instance.WorldLookAt((controlledUnit.UnitCenter + targetTile.LookPosition) * 0.5f);

    // Any cast time other than these two does nothing here, but resources are still consumed
    // below.
    switch (skill.castTime)
    {
      case CastTime.Instant:
        yield return skill.Cast(controlledUnit, targetTile, affectedTiles);
        break;
      case CastTime.Delayed:
        if (controlledUnit.Anim.HasParameter(skill.triggerName))
        {
          yield return PlayAndYieldUntilSync(skill.triggerName);
        }
        BattleManager.Instance.AddDelayedSkill(controlledUnit, skill, targetTile, affectedTiles);
        break;
    }
    // Resources are paid after the cast or the queuing has finished.
    ConsumeResources(skill);
  }

  public IEnumerator UseSkill(Skill skill, Tile targetTile, List<Tile> affectedTiles, System.Action OnCompleted)
  {
    yield return UseSkill(skill, targetTile, affectedTiles);
    OnCompleted();
  }

  public virtual IEnumerator UseItem(Consumable consumable, Tile targetTile, List<Tile> affectedTiles)
  {
    controlledUnit.LookAtTile(targetTile);

    // WaitForAnimSync itself checks no parameter, so it is only entered when the Item trigger
    // exists.
    if (controlledUnit.Anim.HasParameter(DCHashes.Item))
    {
      controlledUnit.Anim.SetTriggerInstant(DCHashes.Item);
      yield return WaitForAnimSync();
    }

    AudioManager.PlayClip(useItemSFX, true);
    yield return YieldReturns.oneSecond;
    yield return consumable.Use(controlledUnit, targetTile, affectedTiles);
  }

  public IEnumerator UseItem(Consumable consumable, Tile targetTile, List<Tile> effectTiles, System.Action OnCompleted)
  {
    yield return UseItem(consumable, targetTile, effectTiles);
    OnCompleted?.Invoke();
  }

  public IEnumerator WaitForAnimSync()
  {
    bool waiting = true;
    OnAnimSync = () => waiting = false;
    while (waiting)
    {
      yield return null;
    }
  }

  /// <summary>
  /// For example, a Mana skill costing 10 takes 10 mana and adds 10 × FocusGainPerManaPoint focus.
  /// Health costs use the same per-mana factor, and ActionPoints skills spend nothing here but
  /// grant the flat FocusGainOnAttack.
  /// </summary>
  protected void ConsumeResources(Skill skill)
  {
    switch (skill.resourceType)
    {
      case ResourceType.Health:
        controlledUnit.Health -= skill.cost;
        controlledUnit.AddFocus(skill.cost * DCVariables.FocusGainPerManaPoint);
        break;
      case ResourceType.Mana:
        controlledUnit.Mana -= skill.cost;
        controlledUnit.AddFocus(skill.cost * DCVariables.FocusGainPerManaPoint);
        break;
      case ResourceType.Focus:
        controlledUnit.RemoveFocus(skill.cost);
        break;
      case ResourceType.ActionPoints:
        controlledUnit.AddFocus(DCVariables.FocusGainOnAttack);
        break;
      case ResourceType.AllMana:
        // Focus is computed from the current mana before it is zeroed, so these two lines cannot
        // be swapped.
        controlledUnit.AddFocus(controlledUnit.Mana * DCVariables.FocusGainPerManaPoint);
        controlledUnit.Mana = 0;
        break;
    }
  }
}
