/*
 * Fills tooltip rows for skills, bombs and scrolls, where each row pairs a localized label with a
 * value text and is sometimes shown or hidden through a group object. BuildSkillTags walks a
 * skill's tag list and maps each tag to one or more rows. BuildSkillPreview fills rows for one
 * receiver, adding miss chances and resistances. BuildBombTags and BuildScrollTags lay out fixed
 * sequences of rows. Every method writes rows through a running index into parallel arrays that
 * are indexed together, so those arrays must be long enough for the rows written.
 */
using UnityEngine;
using TMPro;

public static class TagsBuilder
{
	/// <summary>
	/// Rows are indexed by i and tags by counter. Most tags fill one row, but StatusEffect and
	/// SkillModifier fill one row per modifier, so i can run ahead of counter. counter stops at the
	/// smaller of the tag count and the group count, e.g. five tags with four groups read at most
	/// four tags.
	/// </summary>
	public static void BuildSkillTags(Skill skill, Unit caster, GameObject[] textGroups, TextLocalizer[] effectLocalizers, TextMeshProUGUI[] effectValues)
	{
		// Hides every row and dims every label and value, so rows the loop below never reaches
		// stay hidden in the burnt colour.
		for(int i = 0; i < textGroups.Length; i++)
			textGroups[i].SetActive(false);
		
		for(int i = 0; i < effectLocalizers.Length; i++)
		{
            effectLocalizers[i].TextComponent.color = DCColors.burntTextColor;
            effectValues[i].color = DCColors.burntTextColor;
		}

		int counter = 0;
		int textGroupLength = Mathf.Min(skill.tags.Length, textGroups.Length);
		
		for(int i = 0; i < textGroups.Length && counter < textGroupLength; i++, counter++)
		{
            textGroups[i].SetActive(true);
            var tag = skill.tags[counter];

			switch(tag)
			{
				// None leaves its row empty and hidden but still uses up the slot.
				case TooltipTag.None:
					effectLocalizers[i].SetKey(string.Empty);
					effectValues[i].text = string.Empty;
					textGroups[i].SetActive(false);
					continue;
				
				case TooltipTag.Value:
					// Shows the skill-type label with the caster's computed value rounded to the
					// nearest integer, coloured for the skill.
					effectLocalizers[i].SetText(DCString.GetSkillTypeString(skill.skillType));
					effectValues[i].color = DCColors.GetSkillValueColor(skill);
                    effectValues[i].text = Mathf.RoundToInt(skill.CalculateSkillValue(caster)).ToString();
					continue;
				
				case TooltipTag.MaxRange:
					// With no range and no area, the row shows only the self label with no value.
					if (skill.maxRange == 0 && skill.maxAreaOfEffect == 0)
					{
						effectLocalizers[i].SetKey(DCString.SelfKey);
						effectValues[i].text = string.Empty;
						continue;
					}

                    effectLocalizers[i].SetKey(DCString.RangeKey);
					effectValues[i].color = Color.white;
					int unit = skill.maxRange;
                    // A range of 99 is shown as a dash instead of a number.
                    effectValues[i].text = ((unit != 99) ? ("" + unit) : "-");
					continue;
				
				case TooltipTag.MaxAreaOfEffect:
                    effectLocalizers[i].SetKey(DCString.AreaKey);
                    effectValues[i].text = DCString.Colorize(skill.maxAreaOfEffect, DCColors.whiteTag);
					int area = skill.maxAreaOfEffect;
					// The value shown is the area as a number, or a dash for 99, in white.
					effectValues[i].text = (area != 99) ? area.ToString() : "-";
					effectValues[i].color = Color.white;
					continue;
				
				case TooltipTag.StatusEffect:
					// Writes one row per status modifier starting at the current row, stopping at
					// the end of the label array; bleed always shows 3 in red, other effects show
					// their duration when positive and no value otherwise.
					for(int s = 0; s < skill.statusModifiers.Count; s++, i++)
					{
						if (i >= effectLocalizers.Length)
							break;

						textGroups[i].SetActive(true);

						StatusModifier e = skill.statusModifiers[s];
						effectLocalizers[i].SetKey(LocalizationManager.GetStatusEffectNameKey(e.effectType));
						if (e.effectType == StatusEffectType.Bleed)
						{
							effectValues[i].text = 3.ToString();
							effectValues[i].color = new Color(1f, 0f, 0f);
						}
						else if (e.duration > 0)
						{
							effectValues[i].text = e.duration.ToString();
							effectValues[i].color = Color.white;
						}
						else
						{
							effectValues[i].text = string.Empty;
						}
					}
					// Steps back one row because the inner loop leaves i one past the last row
					// written and the outer loop adds one again. Example: at row 1 with two
					// modifiers, rows 1 and 2 are filled, i ends at 3, drops to 2, and the next
					// tag starts at row 3. With no modifiers the row is handed to the next tag.
					i--;
					continue;
				
				case TooltipTag.TargetFilter:
					effectLocalizers[i].SetKey(DCString.TargetsKey);
					effectValues[i].text = DCString.GetTargetFilterString(skill.effectFilter);
					continue;
				
				case TooltipTag.ForcedMovement:
					// Push and pull show the distance, or a dash for 99; swap and teleport show
					// only the label; vortex shows its raw value; any other movement type leaves
					// the row's texts unchanged.
					switch(skill.forcedMovement.type)
					{
						case MovementType.Push:
						case MovementType.Pull:
							effectLocalizers[i].SetKey(DCString.GetForcedMovementKey(skill.forcedMovement.type));
							int displacement = skill.forcedMovement.value;
							effectValues[i].text =  ((displacement != 99) ? displacement.ToString() : "-");
							effectValues[i].color = Color.white;
							break;
						
						case MovementType.Swap:
   						case MovementType.Teleport:
							effectLocalizers[i].SetKey(DCString.GetForcedMovementKey(skill.forcedMovement.type));
							effectValues[i].text = string.Empty;
							break;
						
						case MovementType.Vortex :
							effectLocalizers[i].SetKey(DCString.GetForcedMovementKey(skill.forcedMovement.type));
							effectValues[i].text = skill.forcedMovement.value.ToString();
							break;
					}
					continue;
				
				case TooltipTag.TeamSkill:
					effectLocalizers[i].SetKey(DCString.DamageKey);
					// Casts the skill to TeamSkill to read its cached value, shown in red under
					// the damage label.
					effectValues[i].text = (skill as TeamSkill).cachedValue.ToString();
					effectValues[i].color = new Color(1f, 0f, 0f);
					continue;
				
				case TooltipTag.SkillModifier:
					// Uses the same one-row-per-item scheme as status effects, bounded by the
					// label array; only focus gain writes a value, and the other modifiers show
					// just a label.
					for(int m = 0; m < skill.skillModifiers.Count && i < effectLocalizers.Length; m++, i++)
					{						
						textGroups[i].SetActive(true);
						SkillModifier modifier = skill.skillModifiers[m];
						switch(modifier.type)
						{
							case SkillModifierType.LifeDrain:
								effectLocalizers[i].SetKey(DCString.LifeStealKey);
								break;
							
							case SkillModifierType.ManaDrain:
								effectLocalizers[i].SetKey(DCString.ManaDrainKey);
								break;

							case SkillModifierType.IgnoreArmor:
								effectLocalizers[i].SetKey(DCString.IgnoreArmorKey);
								break;
							
							case SkillModifierType.FocusGain:
								effectLocalizers[i].SetKey(DCString.FocusKey);
								effectValues[i].text = DCString.Colorize(modifier.value, DCColors.focusTag);
								break;

							case SkillModifierType.Cleanse:
								effectLocalizers[i].SetKey(DCString.CleanseKey);
								break;
						}
					}
					// Same step back as for status effects, so the next tag starts right after the
					// last modifier row.
					i--;
					continue;
				
				default:
					continue;
			}
		}
	}

	/// <summary>
	/// Builds preview rows for instigator acting on receiver in a fixed order: the main value, one
	/// row per status modifier, one forced-movement row, then one row per skill modifier. The
	/// resistance, resistance-value and miss arrays are indexed with the same positions as
	/// effectLocalizers and must be at least as long.
	/// </summary>
	public static void BuildSkillPreview(Skill skill, Unit instigator, Unit receiver, TextLocalizer[] effectLocalizers, TextMeshProUGUI[] effectValues, TextLocalizer[] resistanceLocalizers, TextMeshProUGUI[] resistanceValues, TextMeshProUGUI[] missValues)
	{
		SkillResult result = new SkillResult(instigator, receiver);

		// Resets our labels color
		for (int i = 0; i < effectLocalizers.Length; i++)
		{
            effectLocalizers[i].TextComponent.color = DCColors.burntTextColor;
            resistanceLocalizers[i].TextComponent.color = DCColors.burntTextColor;
            effectValues[i].color = DCColors.burntTextColor;
            resistanceValues[i].color = DCColors.burntTextColor;
            missValues[i].color = DCColors.burntTextColor;
		}

		int position = 0;
		
		// The value row appears only when the skill has a range filter and a value modifier. Its
		// miss column shows the glance chance read from result after PreviewValueResult, and
		// damage skills also show the receiver's armor.
		if (skill.rangeFilter != TargetFilter.Empty && skill.HasValueModifier)
		{	
			int skillValue = Mathf.RoundToInt(skill.CalculateSkillValue(instigator));
			DamageManager.PreviewValueResult(instigator, receiver, instigator.CurrentTile, skill, result);
			effectLocalizers[position].SetText(DCString.GetSkillTypeString(skill.skillType));
			effectValues[position].text = skillValue.ToString();
			effectValues[position].color = DCColors.GetSkillValueColor(skill);
			missValues[position].text = result.glanceChance.ToString();
            if (skill.skillType == SkillType.Damage)
            {
                resistanceLocalizers[position].SetKey(DCString.ArmorKey);
                resistanceValues[position].text = receiver.DeltaArmor.ToString();
                resistanceValues[position].color = DCColors.armorColor;
            }
			
			position++;
		}

		if (skill.statusModifiers.Count > 0)
		{
			for(int i = 0; i < skill.statusModifiers.Count && position < effectLocalizers.Length; i++, position++)
			{
				StatusModifier effectModifier = skill.statusModifiers[i];
				effectLocalizers[position].SetKey(LocalizationManager.GetStatusEffectNameKey(effectModifier.effectType));
                effectLocalizers[position].TextComponent.color = DCColors.burntTextColor;

                if (effectModifier.duration > 0)
				{
                    effectValues[position].text = effectModifier.duration.ToString();
                    effectValues[position].color = Color.white;
                }

                // For bleed, a fixed 3 replaces any duration written above.
                if (effectModifier.effectType == StatusEffectType.Bleed)
				{
					effectValues[position].text = 3.ToString();
					effectValues[position].color = Color.white;
				}

                missValues[position].color = DCColors.burntTextColor;
                resistanceLocalizers[position].TextComponent.color = DCColors.burntTextColor;

                // A nonzero resistance fills the miss column. The codes 100, 101 and 102 select
                // the immune, resistance and guard labels, and the number shown is clamped to
                // 0..100. So 101 and 102 both read 100, while 40 reads 40 with no resistance
                // label.
                int resistance = DamageManager.GetResistanceTo(receiver, effectModifier.effectType);
				if (resistance != 0)
				{
					if (resistance == 100)
					{
                        missValues[position].color = DCColors.burntTextColor;
                        resistanceLocalizers[position].TextComponent.color = Color.white;
						resistanceLocalizers[position].SetKey(DCString.ImmuneKey);
                    }
					else if (resistance == 101)
					{
                        missValues[position].color = DCColors.burntTextColor;
                        resistanceLocalizers[position].TextComponent.color = Color.white;
						resistanceLocalizers[position].SetKey(DCString.ResistanceKey);
                    }
					else if (resistance == 102)
					{
                        missValues[position].color = DCColors.burntTextColor;
                        resistanceLocalizers[position].TextComponent.color = Color.white;
						resistanceLocalizers[position].SetKey(DCString.GuardKey);
					}

                    missValues[position].text = Mathf.Clamp(resistance, 0, 100).ToString();
				}
			}
		}

		// Returns once the status rows have used every slot, because the movement cases write at
		// position without a bounds check.
		if (position == effectLocalizers.Length)
			return;

		switch(skill.forcedMovement.type)
		{
			case MovementType.Push:
			case MovementType.Pull:
				effectLocalizers[position].SetKey(LocalizationManager.GetForcedMovementKey(skill.forcedMovement.type));
                effectValues[position].text = (skill.forcedMovement.value != 99) ? skill.forcedMovement.value.ToString() : "-";
                effectValues[position].color = Color.white;
				
				// An unmovable receiver is checked before stability; either case shows a 100 miss
				// chance with the reason as the resistance label.
				if (!receiver.canBeMoved)
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("UI/UNMOVABLE");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				else if (receiver.HasStatusEffect(StatusEffectType.Stability))
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("STATUS/NAME/STABILITY");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				position++;
				break;

			case MovementType.Swap:
				effectLocalizers[position].SetKey(LocalizationManager.GetForcedMovementKey(skill.forcedMovement.type));
				
				if (!receiver.canBeSwapped)
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("UI/UNMOVABLE");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				else if (receiver.HasStatusEffect(StatusEffectType.Stability))
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("STATUS/NAME/STABILITY");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				position++;
				break;

			case MovementType.Teleport:
				effectLocalizers[position].SetKey(LocalizationManager.GetForcedMovementKey(skill.forcedMovement.type));
				
				// Teleport is blocked when the receiver either cannot be moved or cannot be
				// swapped.
				if (!receiver.canBeMoved || !receiver.canBeSwapped)
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("UI/UNMOVABLE");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				else if (receiver.HasStatusEffect(StatusEffectType.Stability))
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("STATUS/NAME/STABILITY");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				position++;
				break;
			
			case MovementType.Vortex :
				effectLocalizers[position].SetKey(LocalizationManager.GetForcedMovementKey(skill.forcedMovement.type));
				effectValues[position].text = skill.forcedMovement.value.ToString();
				effectValues[position].color = Color.white;
				
				if (!receiver.canBeMoved)
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("UI/UNMOVABLE");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				else if (receiver.HasStatusEffect(StatusEffectType.Stability))
				{
					missValues[position].text = 100.ToString();
					resistanceLocalizers[position].SetKey("STATUS/NAME/STABILITY");
                    resistanceLocalizers[position].TextComponent.color = Color.white;
				}
				position++;
				break;
		}
		
		if (position == effectLocalizers.Length)
			return;

		// Same modifier rows as in BuildSkillTags, except that focus gain here uses the focus-gain
		// key instead of the focus key.
		for(int i = 0; i < skill.skillModifiers.Count && position < effectLocalizers.Length; i++, position++)
		{
			SkillModifier modifier = skill.skillModifiers[i];
			switch(modifier.type)
			{
				case SkillModifierType.LifeDrain:
					effectLocalizers[position].SetKey(DCString.LifeStealKey);
					break;
				
				case SkillModifierType.ManaDrain:
					effectLocalizers[position].SetKey(DCString.ManaDrainKey);
					break;
				
				case SkillModifierType.IgnoreArmor:
					effectLocalizers[position].SetKey(DCString.IgnoreArmorKey);
					break;
				
				case SkillModifierType.FocusGain:
					effectLocalizers[position].SetKey(DCString.FocusGainKey);
					effectValues[position].text = DCString.Colorize(modifier.value, DCColors.focusTag);
					break;

				case SkillModifierType.Cleanse:
					effectLocalizers[position].SetKey(DCString.CleanseKey);
					break;
			}
		}
	}

	/// <summary>
	/// Writes rows without bounds checks: a damage row when main damage is positive, a range row
	/// always, an area row when the area exceeds 1, and one row per main status effect. For
	/// example, damage 5, area 2 and one effect need four slots. Rows are only ever activated here,
	/// so rows past the last one written keep their previous state.
	/// </summary>
	public static void  BuildBombTags(Bomb bomb, GameObject[] tagGroups, TextLocalizer[] effectTextLocalizers, TextMeshProUGUI[] effectValues)
	{
		int position = 0; 
		if (bomb.mainDamage > 0)
		{
			tagGroups[position].SetActive(true);
			effectTextLocalizers[position].SetKey(DCString.DamageKey);
			effectValues[position].text = bomb.mainDamage.ToString();
            effectValues[position].color = new Color(1f, 0f, 0f);
            position++;
		}

		tagGroups[position].SetActive(true);
		effectTextLocalizers[position].SetKey(DCString.RangeKey);
		effectValues[position].text = bomb.maxThrowRange.ToString();
        effectValues[position].color = new Color(1f, 1f, 1f);
        position++;

		if (bomb.areaOfEffect > 1)
		{
			tagGroups[position].SetActive(true);
			effectTextLocalizers[position].SetKey(DCString.AreaKey);
			effectValues[position].text = bomb.areaOfEffect.ToString();
            effectValues[position].color = new Color(1f, 1f, 1f);
            position++;
		}

		for(int i = 0; i < bomb.mainStatusEffects.Length; i++)
		{
			tagGroups[position].SetActive(true);
			StatusEffect effect = bomb.mainStatusEffects[i];
			effectTextLocalizers[position].SetKey(LocalizationManager.GetStatusEffectNameKey(effect.type));
			effectValues[position].text = effect.duration.ToString();
            effectValues[position].color = new Color(1f, 1f, 1f);
            position++;
		}
	}
	
	/// <summary>
	/// Clears all labels and puts --- in the first, so a scroll with nothing to list still shows a
	/// placeholder. Attribute, immunity and status rows then share one running position, so the
	/// label array must hold their combined count.
	/// </summary>
	public static void BuildScrollTags(Equipment scroll, TextMeshProUGUI[] effectLabels)
	{
        for (int i = 0; i < effectLabels.Length; i++)
            effectLabels[i].text = (i == 0) ? "---" : string.Empty;

        int position = 0;

		for(int i = 0; i < scroll.attributeModifiers.Count; i++, position++)
        {
            AttributeModifier modifier = scroll.attributeModifiers[i];
            effectLabels[position].text = DCString.GetAttributeName(modifier.type) + " + " + DCString.Colorize(modifier.value, DCColors.GetAttributeColorTag(modifier.type));
		}

		for(int i = 0; i < scroll.immunities.Count; i++, position++)
		{
			string imunity = "UI/STATUSIMMUNITY".Localized();
			// Inserts the colorized status name into the localized template at its [NAME] marker.
			imunity = imunity.Replace("[NAME]", DCString.Colorize(LocalizationManager.GetStatusEffectName(scroll.immunities[i]), DCColors.whiteTag));
			
			effectLabels[position].text = imunity;
		}

		for(int i = 0; i < scroll.statusEffects.Count; i++, position++)
			effectLabels[position].text = DCString.Colorize(LocalizationManager.GetStatusEffectName(scroll.statusEffects[i]), DCColors.whiteTag);
	}
}
