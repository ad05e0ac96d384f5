/*
 * Describes one battle skill as an abstract ScriptableObject asset: its costs, range and area
 * settings, targeting filters, modifiers, icons and audio. Each time the asset is enabled, learned
 * is reset from startLearned. GetDescription fetches the localized description and swaps bracketed
 * placeholders for values taken from the caster and the skill's own fields, including the result
 * of CalculateSkillValue. CanBeUsed checks the caster's resources against cost and apCost
 * according to resourceType. Subclasses override the Cast and DelayedExecute coroutines, and can
 * call SpawnImpactEffects, which uses GetPositionAndRotationOfParticle to place and orient each
 * effect it instantiates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class Skill : ScriptableObject
{
	public string identifier = "";

	public int hash;

	[LocalizationKey] public string nameIdentifier = string.Empty;
	[LocalizationKey] public string descriptionIdentifier = string.Empty;

	public bool canBeUsedOnEmptyTile,
				doubleSelection;

	public bool causesTeamAttack;

	public bool seen, visible, learned, startLearned;
	public bool canCrit = true, canGlance = true, canBackstab = true;
	public bool isFocus, isLesser;

	public Skill lesserSkill;

	private AudioClip audioClip;

	public string triggerName = string.Empty,
				  upClipName, downClipName;

	// Core Attributes
	[Header("Level Data")]
	public int levelRequired = 1;

	[Header("Resource Costs")]
	public int cost = 2;
	/// <summary>
	/// The Range attribute makes the inspector clamp apCost to 0..2; values set from code are not
	/// clamped.
	/// </summary>
	[Range(0, 2)] public int apCost = 2;

	// Modifiers
	public CastTime castTime;
	public CastMode castMode;
	public SkillType skillType;
	public TargetFilter rangeFilter;
	public TargetFilter effectFilter;
	public AreaSpreadMode areaSpreadMode;
	public AnimTriggersEnum startAnimTrigger;
	public EffectPositionFlags effectPositionFlags;
	/// <summary>
	/// FormerlySerializedAs lets data serialized under the key chaosLevelRequired load into this
	/// field; the next line does the same for orderLevelRequired.
	/// </summary>
	[FormerlySerializedAs("chaosLevelRequired")] public int chaosValueRequired;
	[FormerlySerializedAs("orderLevelRequired")] public int orderValueRequired;
	public ResourceType resourceType;

	// Range
	[Header("Range")]
	public int minRange = 0;
	public int maxRange = 1;

	// Area of Effect
	[Header("Area of Effect")]
	public int minAreaOfEffect = 0;
	public int maxAreaOfEffect;

	// Value Modifier
	[Header("Value Modifier")]
	public ValueModifier valueModifier;
	/// <summary>
	/// A multiplier of zero or below counts as having no value modifier.
	/// </summary>
	public bool HasValueModifier { get => valueModifier.multiplier > 0; }

	// Skill Modifiers
	[Header("Skill Modifiers")]
	public List<SkillModifier> skillModifiers;
	public bool HasSkillModifiers { get => skillModifiers.Count > 0; }

	// Forced Movement
	[Header("Forced Movement")]
	public ForcedMovement forcedMovement;
	public bool HasForcedMovement { get => forcedMovement.type != MovementType.None; }

	// Status Effects
	[Header("Status Effects")]
	public List<StatusModifier> statusModifiers;
	public bool HasStatusModifiers { get => statusModifiers.Count > 0; }

	// Tile Effect
	[Header("Tile Effect Spawn")]
	public TileEffectSpawn tileEffectSpawn;
	public bool HasTileEffectSpawn { get => tileEffectSpawn.tileEffect != null; }

	[Header("Tooltips")]
	public TooltipTag[] tags = new TooltipTag[4];

	[Header("Icons"), SerializeField]
	private Sprite battleIcon;
	[SerializeField]
	private Sprite customizeIcon;

	[Space]
	[Header("Audio Clips")]
	public AudioClip[] startAudioClips;

	/// <summary>
	/// Unity calls OnEnable whenever the asset is enabled, so any change made to learned at runtime
	/// is overwritten with startLearned at that point.
	/// </summary>
	private void OnEnable() => learned = startLearned;

	/// <summary>
	/// When no customize sprite is assigned, or Unity's overloaded == reports it as destroyed,
	/// ResourcesLibrary.DuckSprite is returned instead.
	/// </summary>
	public Sprite CustomizeIcon
	{
		get
		{
			if (customizeIcon == null)
			{
				return ResourcesLibrary.DuckSprite;
			}
			return customizeIcon;
		}
	}

	/// <summary>
	/// Falls back to ResourcesLibrary.DuckSprite in the same way as CustomizeIcon.
	/// </summary>
	public Sprite BattleIcon
	{
		get
		{
			if (battleIcon == null)
			{
				return ResourcesLibrary.DuckSprite;
			}
			return battleIcon;
		}
	}

	public string LocalizedName => LocalizationManager.GetString(nameIdentifier);

	private string RawLocalizedDescription => LocalizationManager.GetString(descriptionIdentifier);

	/// <summary>
	/// Scales one caster attribute, chosen by valueModifier.attribute, by the multiplier. Only the
	/// Finesse result is capped: DeltaFinesse 300 with multiplier 4 gives 1200, which becomes 999.
	/// Value returns the multiplier alone, and any attribute not listed returns 0.
	/// </summary>
	public float CalculateSkillValue(Unit caster)
	{
		switch (valueModifier.attribute)
		{
			case AttributeType.Might: return caster.DeltaMight * valueModifier.multiplier;
			case AttributeType.Finesse: return Mathf.Min(caster.DeltaFinesse * valueModifier.multiplier, 999f);
			case AttributeType.Armor: return caster.DeltaArmor * valueModifier.multiplier;
			case AttributeType.Health: return caster.Health * valueModifier.multiplier;
			case AttributeType.Mana: return caster.Mana * valueModifier.multiplier;
			case AttributeType.Value: return valueModifier.multiplier;
			default: return 0;
		}
	}

	/// <summary>
	/// Each Replace call works on the text left by the previous one. Every placeholder ends with a
	/// closing bracket, so a short tag such as [SELFMIGHT] never matches inside [SELFMIGHTUP], and
	/// the order of the calls does not change the result.
	/// </summary>
	public string GetDescription(Unit caster)
	{
		string description = RawLocalizedDescription;

		description = description.Replace("[VALUE]", CalculateSkillValue(caster).Colorize(this.GetSkillValueColorTag()));
		description = description.Replace("[MINRANGE]", minRange.ToString().Colorize(DCColors.whiteTag));
		description = description.Replace("[MAXRANGE]", maxRange.ToString().Colorize(DCColors.whiteTag));
		description = description.Replace("[MINAOE]", minAreaOfEffect.ToString().Colorize(DCColors.whiteTag));
		description = description.Replace("[MAXAOE]", maxAreaOfEffect.ToString().Colorize(DCColors.whiteTag));
		description = description.Replace("[FV]", forcedMovement.value.Colorize(DCColors.whiteTag));
		description = description.Replace("[MOVEUPVALUE]", DamageManager.moveUpMoveIncrease.Colorize(DCColors.whiteTag));
		description = description.Replace("[SELFMIGHTUP]", DamageManager.GetMightBuffChange(caster).Colorize(DCColors.mightColorTag));
		description = description.Replace("[SELFFINESSEUP]", DamageManager.GetFinnesseBuffChange(caster).Colorize(DCColors.finesseColorTag));
		description = description.Replace("[SELFARMORUP]", DamageManager.GetArmorBuffChange(caster).Colorize(DCColors.armorColorTag));
		description = description.Replace("[SELFMIGHTDOWN]", DamageManager.GetMightBuffChange(caster).Colorize(DCColors.mightColorTag));
		description = description.Replace("[SELFFINESSEDOWN]", DamageManager.GetFinnesseBuffChange(caster).Colorize(DCColors.finesseColorTag));
		description = description.Replace("[SELFARMORDOWN]", DamageManager.GetArmorBuffChange(caster).Colorize(DCColors.armorColorTag));
		description = description.Replace("[SELFMIGHT]", caster.DeltaMight.Colorize(DCColors.mightColorTag));
		description = description.Replace("[SELFFINESSE]", caster.DeltaFinesse.Colorize(DCColors.mightColorTag));
		description = description.Replace("[SELFARMOR]", caster.DeltaArmor.Colorize(DCColors.mightColorTag));
		description = description.Replace("[HEALTH]", caster.Health.Colorize(DCColors.whiteTag));
		description = description.Replace("[MANA]", caster.Mana.Colorize(DCColors.whiteTag));
		description = description.Replace("[HEALTHRESTORE]", Mathf.CeilToInt(1f).Colorize(DCColors.healthColorTag));

		// Iterates through status effects and replaces duration tags with their duration
		for (int i = 0; i < statusModifiers.Count; i++)
		{
			// [SD0] takes the duration of the first status modifier, [SD1] the second, and so on.
			// If statusModifiers[1].duration is 3, [SD1] becomes a white 3. Any [SDn] with n at or
			// above the list count stays in the text.
			description = description.Replace($"[SD{i}]", statusModifiers[i].duration.ToString().Colorize(DCColors.whiteTag));
		}

		return description;
	}

	/// <summary>
	/// Both base coroutines end at once without doing anything; concrete skills override them to
	/// act.
	/// </summary>
	public virtual IEnumerator Cast(Unit caster, Tile targetTile, List<Tile> affectedTiles) { yield break; }
	public virtual IEnumerator DelayedExecute(Unit caster, Tile targetTile, List<Tile> affectedTiles) { yield break; }

	/// <summary>
	/// This relies on List.Find returning the default, null, when no modifier of that type exists.
	/// </summary>
	public bool HasSkillModifier(SkillModifierType modifierType) => skillModifiers.Find(sm => sm.type == modifierType) != null;

	/// <summary>
	/// Returns the first modifier of that type, or the default value when there is none.
	/// </summary>
	public SkillModifier GetModifier(SkillModifierType type) => skillModifiers.Find(sm => sm.type == type);

	/// <summary>
	/// A caster that cannot move or attack can never use the skill. After that, the check depends
	/// on resourceType.
	/// </summary>
	public bool CanBeUsed(Unit caster)
	{
		if (caster.CanMoveOrAttack == false)
			return false;

		switch (resourceType)
		{
			case ResourceType.Mana: return (caster.Mana >= cost && caster.ActionPoints >= apCost);
			// Health must stay above the cost, so a skill costing 5 health is refused at exactly 5
			// health.
			case ResourceType.Health: return (caster.Health > cost && caster.ActionPoints >= apCost);
			case ResourceType.Focus:
				// A focus skill needs only one action point rather than apCost.
				if (isFocus)
					return (caster.Focus >= cost && caster.ActionPoints > 0);
				return (caster.Focus >= cost && caster.ActionPoints >= apCost);
			case ResourceType.ActionPoints: return caster.ActionPoints >= apCost;
			// AllMana ignores cost and needs only some mana above zero.
			case ResourceType.AllMana: return (caster.Mana > 0 && caster.ActionPoints >= apCost);
			default: return false;
		}
	}

	/// <summary>
	/// A null effect spawns nothing. With OneForEachUnit set, one copy is placed at each affected
	/// unit's tile; otherwise a single copy is placed at the computed target position.
	/// </summary>
	protected void SpawnImpactEffects(GameObject impactObject, Unit caster, Tile targetTile, List<Tile> affectedTiles)
	{
		if (impactObject == null)
			return;

		if (effectPositionFlags.HasFlag(EffectPositionFlags.OneForEachUnit))
		{
			foreach (Unit unit in affectedTiles.GetUnits())
			{
				// Only the rotation is used here; the instance is placed at the unit's tile
				// transform, so the UnitCenter flag has no effect in this branch.
				GetPositionAndRotationOfParticle(impactObject, caster, unit.CurrentTile, out Vector3 _, out Quaternion rot);
				UnityEngine.Object.Instantiate(impactObject, unit.CurrentTile.transform.position, rot);
			}
		}
		else
		{
			GetPositionAndRotationOfParticle(impactObject, caster, targetTile, out Vector3 pos, out Quaternion rot);
			UnityEngine.Object.Instantiate(impactObject, pos, rot);
		}
	}

	/// <summary>
	/// Chooses the unit center or the unit's tile when the target tile holds a unit, and
	/// LookPosition or the tile transform when it does not. For rotation, the first set flag in the
	/// order CameraRotation, CasterRotation, CasterDirection, DirectionAligned wins. If none of
	/// them is set, the prefab's own rotation is kept.
	/// </summary>
	protected void GetPositionAndRotationOfParticle(GameObject impactObject, Unit caster, Tile targetTile, out Vector3 position, out Quaternion rotation)
	{
		var targetUnit = targetTile.unit;
		rotation = impactObject.transform.rotation;
		if (targetUnit)
		{
			position = effectPositionFlags.HasFlag(EffectPositionFlags.UnitCenter) ? targetUnit.UnitCenter : targetUnit.CurrentTile.transform.position;
		}
		else
		{
			position = effectPositionFlags.HasFlag(EffectPositionFlags.UnitCenter) ? targetTile.LookPosition : targetTile.transform.position;
		}

		if (effectPositionFlags.HasFlag(EffectPositionFlags.CameraRotation))
		{
			rotation = DCVariables.RightRotation;
		}
		else if (effectPositionFlags.HasFlag(EffectPositionFlags.CasterRotation))
		{
			rotation = caster.transform.rotation;
		}
		else if (effectPositionFlags.HasFlag(EffectPositionFlags.CasterDirection))
		{
			rotation = Quaternion.LookRotation(caster.LookDirection.AsWorldDirection());
		}
		else if (effectPositionFlags.HasFlag(EffectPositionFlags.DirectionAligned))
		{
			// Points the effect along the line from the caster's center to the effect position.
			rotation = Quaternion.LookRotation(position - caster.UnitCenter);
		}
	}
}

/// <summary>
/// Multiplier and attribute that CalculateSkillValue combines with the caster's stats.
/// </summary>
[System.Serializable]
public class ValueModifier
{
	public float multiplier;
	public AttributeType attribute;

	public ValueModifier(float multiplier, AttributeType attribute)
	{
		this.multiplier = multiplier;
		this.attribute = attribute;
	}
}
