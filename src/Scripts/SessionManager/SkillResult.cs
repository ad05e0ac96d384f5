/*
 * Holds the outcome of one skill use by an instigator on a receiver: the value, hit flags, the
 * from and to tiles, and the status effects applied or removed.
 */
using System;
using System.Collections.Generic;

public class SkillResult
{
	public int value;
  public int glanceChance;

	public bool critical;
	public bool glanced;
	public bool backstab;
	public bool fatalBlow;

	public bool moved;
	public bool immuneToEffect;
	public bool resistedEffect;

	public Tile fromTile;
	public Tile toTile;

	public Unit instigator;
	public Unit receiver;

	public Unit impactedUnit;

  public List<StatusEffect> appliedEffects = new List<StatusEffect>();
  public List<StatusEffectType> removedEffects = new List<StatusEffectType>();

  public SkillResult(Unit instigator, Unit receiver)
	{
		this.instigator = instigator;
		this.receiver = receiver;
	}

	public void AddAppliedEffect(StatusEffect statusEffect)
  {
		// Only the first effect of each type is kept. A later effect with the same type is
		// ignored, not merged.
		if (appliedEffects.Find((StatusEffect effect) => effect.type == statusEffect.type) == null)
    {
      appliedEffects.Add(statusEffect);
    }
  }

	public void AddRemovedEffect(StatusEffectType effectType)
	{
    if (!removedEffects.Contains(effectType))
    {
			removedEffects.Add(effectType);
		}
	}

  public bool ContainsRemovedEffect(StatusEffectType effectType)
  {
    return removedEffects.Contains(effectType);
  }
}
