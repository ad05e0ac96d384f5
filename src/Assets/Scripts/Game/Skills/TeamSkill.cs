/*
 * Runs a team attack by two or more units against one target and builds the matching damage
 * preview. Cast checks the sleep objective first, then passes exactly two units to TwoUnitCast and
 * any other count to MultiUnitCast; after the attack it checks the later objectives, resets unit
 * colors and invokes OnComplete. Both paths look up the four named units by hash and run the first
 * recipe whose members are all present. Each recipe adds up stat values into a damage figure and
 * may add a status effect. BuildTags repeats the same formulas and effect values for the preview,
 * so a change to a recipe must be mirrored there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Team Skill")]
public class TeamSkill : Skill
{
	public int cachedValue;

	/// <summary>
	/// One clip per pair, played at the start of the matching two-unit recipe.
	/// </summary>
	[SerializeField] private AudioClip aurBrigClip;
	[SerializeField] private AudioClip aurFrenClip;
	[SerializeField] private AudioClip aurHellClip;
	[SerializeField] private AudioClip brigFrenClip;
	[SerializeField] private AudioClip brigHellClip;
	[SerializeField] private AudioClip frenHellClip;

	/// <summary>
	/// Animation names passed to TeamAttackOverlay.PlayTeamAttackMulti for each trio and for the
	/// four-unit attack.
	/// </summary>
	[SerializeField] private string aurBrigFrenAnim;
	[SerializeField] private string aurBrigHellAnim;
	[SerializeField] private string aurFrenHellAnim;
	[SerializeField] private string brigFrenHellAnim;
	[SerializeField] private string aurBrigFrenHellAnim;

	/// <summary>
	/// Effect prefabs spawned by the two-unit recipes; the first two also get their Animator sped
	/// up while the battle is speeding.
	/// </summary>
	[SerializeField] private GameObject brigandineFrenVFX;
	[SerializeField] private GameObject brigandineHellaronVFX;
	[SerializeField] private GameObject auroraHellaronVFX;
	[SerializeField] private GameObject frenHellaronVFX;

	/// <summary>
	/// Trigger names sent to both partners' animators, so each name must exist as a trigger on both
	/// units' controllers.
	/// </summary>
	string hash_TeamAurBrig = "TeamAurBrig";
	string hash_TeamAurFren = "TeamAurFren";
	string hash_TeamAurHell = "TeamAurHell";
	string hash_TeamBrigFren = "TeamBrigFren";
	string hash_TeamBrigHell = "TeamBrigHell";
	string hash_TeamFrenHell = "TeamFrenHell";

	/// <summary>
	/// Dereferences targetTile.unit, so the target tile must hold a unit. OnComplete runs only
	/// after the whole sequence has finished.
	/// </summary>
	public virtual IEnumerator Cast(List<Unit> units, Tile targetTile, Action OnComplete)
	{
		Unit targetUnit = targetTile.unit;

		// Checked before the attack, so the Sleep status is read as it was when the attack began.
		if (Objectives.TryGetObjective(ObjectiveType.PerformATeamAttackAgainstASleepingEnemy, out Objective objective) &&
			targetUnit.HasStatusEffect(StatusEffectType.Sleep))
			Objectives.TryToCompleteObjective(objective, true);

		// Exactly two units take the pair path; every other count, including four, goes to
		// MultiUnitCast.
		if (units.Count == 2)
			yield return TwoUnitCast(units, targetUnit);
		else
			yield return MultiUnitCast(units, targetUnit);

		if (Objectives.TryGetObjective(ObjectiveType.PerformATeamAttackWithMultipleUnits, out objective) &&
			units.Count >= objective.amount)
			Objectives.TryToCompleteObjective(objective, true);

		// Runs after the cast so that IsAlive reflects the damage just dealt.
		CheckObjectiveCompletion(targetUnit);

		//Ensure that units are back to normal color if not done with turn.
		units.ForEach(u => u.SpriteRenderer.color = u.ActionPoints == 0 ? Color.gray : Color.white);

		// The enemy count is read after the attack and the count rule, so this completes only when
		// no enemies remain and enough units took part.
		if (BattleManager.Instance.enemyUnits.Count == 0 && Objectives.TryGetObjective(ObjectiveType.WinTheBattleWithAMultiUnitTeamAttack, out objective) && units.Count >= objective.amount)
			Objectives.TryToCompleteObjective(objective, true);

		OnComplete?.Invoke();
	}

	IEnumerator TwoUnitCast(List<Unit> units, Unit targetUnit)
	{
		// The overlay plays before any unit is turned or damaged.
		var teamAttackOverlay = TeamAttackOverlay.Instance;

		yield return teamAttackOverlay.Play(units, true);

		Unit aurora = units.Find(u => u.hash == DCHashes.Aurora);
		Unit brigandine = units.Find(u => u.hash == DCHashes.Brigandine);
		Unit fren = units.Find(u => u.hash == DCHashes.Fren);
		Unit hellaron = units.Find(u => u.hash == DCHashes.Hellaron);

		// Puts the first unit's facing toward the target before the directions are recorded below.
		units[0].LookAtUnit(targetUnit);
		List<LookDirection> directions = new List<LookDirection>(units.Count);
		units.ForEach(u =>
		{
			u.SpriteRenderer.color = Color.white;
			// Focus gain doubles under Rage; with a FocusGainOnAttack of 10, a raging unit gains
			// 20.
			u.Focus += DCVariables.FocusGainOnAttack * (u.HasStatusEffect(StatusEffectType.Rage) ? 2 : 1);
		});
		// Records each unit's facing, then turns it toward the target, so the loop below can
		// restore it.
		for (int i = 0; i < units.Count; i++)
		{
			directions.Add(units[i].LookDirection);
			units[i].LookAtUnit(targetUnit);
		}

		//Do check for recipes and carry out.
		if (aurora && brigandine) yield return AuroraAndBrigandine(aurora, brigandine, targetUnit, units);
		else if (aurora && fren) yield return AuroraAndFren(aurora, fren, targetUnit, units);
		else if (aurora && hellaron) yield return AuroraAndHellaron(aurora, hellaron, targetUnit, units);
		else if (brigandine && fren) yield return BrigandineAndFren(brigandine, fren, targetUnit, units);
		else if (brigandine && hellaron) yield return BrigandineAndHellaron(brigandine, hellaron, targetUnit, units);
		else if (fren && hellaron) yield return FrenAndHellaron(fren, hellaron, targetUnit, units);

		// The directions list was filled in unit order, so index i matches units[i].
		for (int i = 0; i < units.Count; i++)
			units[i].LookInDirection(directions[i]);
	}

	/// <summary>
	/// Wraps the whole trio or four-unit sequence in the Unpausable game state, adding it first and
	/// removing it at the end.
	/// </summary>
	IEnumerator MultiUnitCast(List<Unit> units, Unit targetUnit)
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Unpausable);

		var teamAttackOverlay = TeamAttackOverlay.Instance;
		Unit aurora = units.Find(u => u.hash == DCHashes.Aurora);
		Unit brigandine = units.Find(u => u.hash == DCHashes.Brigandine);
		Unit fren = units.Find(u => u.hash == DCHashes.Fren);
		Unit hellaron = units.Find(u => u.hash == DCHashes.Hellaron);

		// A count of three tries the four trios in a fixed order; if none matches, nothing plays.
		// Any other count runs AllOutAttack, which reads all four units, so all four must be
		// present.
		if (units.Count == 3)
		{
			if (aurora && brigandine && fren)
			{
				yield return teamAttackOverlay.PlayTeamAttackMulti(units, targetUnit, aurBrigFrenAnim);
				yield return AuroraBrigandineAndFren(aurora, brigandine, fren, targetUnit, units);
			}
			else if (aurora && brigandine && hellaron)
			{
				yield return teamAttackOverlay.PlayTeamAttackMulti(units, targetUnit, aurBrigHellAnim);
				yield return AuroraBrigandineAndHellaron(aurora, brigandine, hellaron, targetUnit, units);
			}
			else if (aurora && fren && hellaron)
			{
				yield return teamAttackOverlay.PlayTeamAttackMulti(units, targetUnit, aurFrenHellAnim);
				yield return AuroraFrenAndHellaron(aurora, fren, hellaron, targetUnit, units);
			}
			else if (brigandine && fren && hellaron)
			{
				yield return teamAttackOverlay.PlayTeamAttackMulti(units, targetUnit, brigFrenHellAnim);
				yield return BrigandineFrenAndHellaron(brigandine, fren, hellaron, targetUnit, units);
			}
		}
		else
		{
			yield return teamAttackOverlay.PlayTeamAttackMulti(units, targetUnit, aurBrigFrenHellAnim);
			yield return AllOutAttack(aurora, brigandine, fren, hellaron, targetUnit, units);
		}

		// Mirrors the earlier broadcast so the Unpausable state is lifted once the attack is done.
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Unpausable);
	}

	/// <summary>
	/// Damage is the sum of both DeltaMight values, for example 5 + 7 = 12. The push is tried
	/// before the damage is applied.
	/// </summary>
	IEnumerator AuroraAndBrigandine(Unit aurora, Unit brigandine, Unit targetUnit, List<Unit> units)
	{
		AudioManager.PlayClip(aurBrigClip, true, 1);
		aurora.Anim.SetTriggerInstant(hash_TeamAurBrig);
		yield return brigandine.Actions.PlayAndYieldUntilSync(hash_TeamAurBrig);
		float dmg = aurora.DeltaMight + brigandine.DeltaMight;

		Instantiate(ResourcesLibrary.Instance.attackParticle, targetUnit.UnitCenter, DCVariables.RightRotation);
		// The damage is cast to int, which truncates; 12.6 is passed as 12. The push is one tile
		// from Brigandine's tile.
		DamageManager.TryToExecuteForcedMovement(brigandine, targetUnit, (int)dmg, brigandine.CurrentTile, new ForcedMovement(MovementType.Push, 1));
		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		yield return brigandine.Anim.WaitForCurrentAnimToFinish();
	}

	IEnumerator AuroraAndFren(Unit aurora, Unit fren, Unit targetUnit, List<Unit> units)
	{
		AudioManager.PlayClip(aurFrenClip, true, 1);
		aurora.Anim.SetTriggerInstant(hash_TeamAurFren);
		yield return fren.Actions.PlayAndYieldUntilSync(hash_TeamAurFren);
		// With a DeltaFinesse of 4 and a DeltaMight of 6, the damage is 10.
		float dmg = aurora.DeltaFinesse + fren.DeltaMight;

		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		DamageManager.TryToAddStatusEffect(targetUnit, StatusEffectType.Bleed, 0);
		yield return fren.Anim.WaitForCurrentAnimToFinish();
	}

	/// <summary>
	/// Spawns one copy of the effect at each partner, aimed at the target, then waits for a second
	/// sync before dealing damage.
	/// </summary>
	IEnumerator AuroraAndHellaron(Unit aurora, Unit hellaron, Unit targetUnit, List<Unit> units)
	{
		AudioManager.PlayClip(aurHellClip, true, 1);
		aurora.Anim.SetTriggerInstant(hash_TeamAurHell);
		yield return hellaron.Actions.PlayAndYieldUntilSync(hash_TeamAurHell);
		GameObject vfxA;
		GameObject vfxH;
		vfxA = Instantiate(auroraHellaronVFX);
		vfxH = Instantiate(auroraHellaronVFX);
		vfxA.transform.SetPositionAndRotation(aurora.UnitCenter, Quaternion.LookRotation(targetUnit.transform.position - aurora.transform.position));
		vfxH.transform.SetPositionAndRotation(hellaron.UnitCenter, Quaternion.LookRotation(targetUnit.transform.position - hellaron.transform.position));

		yield return hellaron.Actions.WaitForAnimSync();
		float dmg = aurora.DeltaFinesse + hellaron.DeltaMight;
		// Mana restoration uses the value returned by the damage call rather than dmg.
		var value = DamageManager.TeamDamageUnit(units, targetUnit, dmg).value;
		// Half the dealt value, rounded up; a value of 7 gives 4 mana to each partner.
		int restoration = Mathf.CeilToInt(value * 0.5f);

		aurora.RestoreMana(restoration);
		hellaron.RestoreMana(restoration);
		yield return hellaron.Anim.WaitForCurrentAnimToFinish();
	}

	IEnumerator BrigandineAndFren(Unit brigandine, Unit fren, Unit targetUnit, List<Unit> units)
	{
		AudioManager.PlayClip(brigFrenClip, true, 1);
		// Unlike the other recipes, this one uses SetTrigger instead of SetTriggerInstant for both
		// units.
		fren.Anim.SetTrigger(hash_TeamBrigFren);
		brigandine.Anim.SetTrigger(hash_TeamBrigFren);
		// The target fades out over one second while the effect plays, and fades back in quickly
		// just before damage.
		targetUnit.StartCoroutine(targetUnit.FadeOut(1f));

		var teamEffect = Instantiate(brigandineFrenVFX, targetUnit.transform.position, DCVariables.RightRotation);
		if (BattleManager.Instance.Speeding)
		{
			teamEffect.GetComponent<Animator>().speed = 2f;
		}

		yield return fren.Actions.WaitForAnimSync();

		float dmg = brigandine.DeltaMight + fren.DeltaMight;
		targetUnit.StartCoroutine(targetUnit.FadeIn(.1f));

		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		DamageManager.TryToAddStatusEffect(targetUnit, StatusEffectType.Restrain, 1);
		yield return fren.Anim.WaitForCurrentAnimToFinish();
	}

	/// <summary>
	/// Lifts the target twice by 2 world units on consecutive frames, deals damage, then lowers it
	/// twice by the same amount. The moves must stay balanced (+2 +2 −2 −2 = 0) or the target ends
	/// up off its resting height.
	/// </summary>
	IEnumerator BrigandineAndHellaron(Unit brigandine, Unit hellaron, Unit targetUnit, List<Unit> units)
	{
		AudioManager.PlayClip(brigHellClip, true, 1);

		var vfx = Instantiate(brigandineHellaronVFX, targetUnit.transform.position, DCVariables.RightRotation);
		if (BattleManager.Instance.Speeding)
		{
			vfx.GetComponent<Animator>().speed = 2f;
		}

		brigandine.Anim.SetTriggerInstant(hash_TeamBrigHell);
		hellaron.Anim.SetTriggerInstant(hash_TeamBrigHell);

		yield return brigandine.Actions.WaitForAnimSync();

		yield return null;
		targetUnit.transform.Translate(0, 2, 0, UnityEngine.Space.World);
		yield return null;
		targetUnit.transform.Translate(0, 2, 0, UnityEngine.Space.World);
		yield return hellaron.Actions.WaitForAnimSync();

		// Brigandine's might plus Hellaron's finesse; ArmorDown is then applied with 2.
		float dmg = brigandine.DeltaMight + hellaron.DeltaFinesse;

		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		DamageManager.TryToAddStatusEffect(targetUnit, StatusEffectType.ArmorDown, 2);
		targetUnit.transform.Translate(0, -2, 0, UnityEngine.Space.World);
		yield return null;
		targetUnit.transform.Translate(0, -2, 0, UnityEngine.Space.World);
		yield return hellaron.Anim.WaitForCurrentAnimToFinish();
	}

	IEnumerator FrenAndHellaron(Unit fren, Unit hellaron, Unit targetUnit, List<Unit> units)
	{
		AudioManager.PlayClip(frenHellClip, true, 1);
		fren.Anim.SetTriggerInstant(hash_TeamFrenHell);
		// Uses the prefab's own rotation rather than DCVariables.RightRotation.
		Instantiate(frenHellaronVFX, targetUnit.transform.position, frenHellaronVFX.transform.rotation);
		yield return hellaron.Actions.PlayAndYieldUntilSync(hash_TeamFrenHell);

		// Hellaron adds both stats; with Fren finesse 4 and Hellaron 3 and 5, the damage is 4 + 8
		// = 12.
		float dmg = fren.DeltaFinesse + (hellaron.DeltaMight + hellaron.DeltaFinesse);

		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		DamageManager.TryToAddStatusEffect(targetUnit, StatusEffectType.Restrain, 1);
		yield return hellaron.Anim.WaitForCurrentAnimToFinish();
	}

	/// <summary>
	/// The trio and four-unit recipes only deal damage, and they finish in the same frame; the
	/// animation is played earlier by the overlay.
	/// </summary>
	IEnumerator AuroraBrigandineAndFren(Unit aurora, Unit brigandine, Unit fren, Unit targetUnit, List<Unit> units)
	{
		float dmg = aurora.DeltaFinesse + brigandine.DeltaMight + fren.DeltaMight;
		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		yield break;
	}

	IEnumerator AuroraBrigandineAndHellaron(Unit aurora, Unit brigandine, Unit hellaron, Unit targetUnit, List<Unit> units)
	{
		float dmg = aurora.DeltaFinesse + brigandine.DeltaMight + hellaron.DeltaFinesse;
		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		yield break;
	}

	IEnumerator AuroraFrenAndHellaron(Unit aurora, Unit fren, Unit hellaron, Unit targetUnit, List<Unit> units)
	{
		float dmg = aurora.DeltaFinesse + fren.DeltaFinesse + hellaron.DeltaFinesse;
		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		yield break;
	}

	IEnumerator BrigandineFrenAndHellaron(Unit brigandine, Unit fren, Unit hellaron, Unit targetUnit, List<Unit> units)
	{
		// Hellaron's finesse counts three times; with values 2, 3 and 4, the damage is 2 + 3 + 12
		// = 17.
		float dmg = brigandine.DeltaFinesse + fren.DeltaFinesse + hellaron.DeltaFinesse * 3;
		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		yield break;
	}

	IEnumerator AllOutAttack(Unit aurora, Unit brigandine, Unit fren, Unit hellaron, Unit targetUnit, List<Unit> units)
	{
		float dmg = aurora.DeltaFinesse + brigandine.DeltaMight + fren.DeltaMight + hellaron.DeltaFinesse;
		DamageManager.TeamDamageUnit(units, targetUnit, dmg);
		yield break;
	}

	/// <summary>
	/// Each defeat sends the achievement message. The target-specific objective also requires the
	/// objective's unitHash to match the defeated unit.
	/// </summary>
	void CheckObjectiveCompletion(Unit unit)
	{
		if (!unit.IsAlive)
			AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.TeamEnemyDefeated);

		if (!unit.IsAlive &&
			Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithATeamAttack, out Objective obj))
			Objectives.TryToCompleteObjective(obj, true);
		if (!unit.IsAlive &&
			Objectives.TryGetObjective(ObjectiveType.DefeatTheTargetEnemyWithATeamAttack, out obj) &&
			obj.unitHash == unit.hash)
			Objectives.TryToCompleteObjective(obj, true);
	}

	/// <summary>
	/// Fills the preview slots for a planned team attack. Index 0 always holds damage and armor,
	/// and index 1 holds the pair's extra effect. Durations and damage must match the recipes
	/// above, such as Restrain 1 and ArmorDown 2.
	/// </summary>
	public void BuildTags(List<Unit> units, Unit receiver, TextLocalizer[] effectLocalizers, TextMeshProUGUI[] effectValues, TextLocalizer[] resistanceLocalizers, TextMeshProUGUI[] resistanceValues, TextMeshProUGUI[] glanceValues)
	{
		Unit aurora = units.Find(u => u.hash == DCHashes.Aurora);
		Unit brigandine = units.Find(u => u.hash == DCHashes.Brigandine);
		Unit fren = units.Find(u => u.hash == DCHashes.Fren);
		Unit hellaron = units.Find(u => u.hash == DCHashes.Hellaron);

		// Writes a resistance label only when the guard value is above zero. Guard values of 100,
		// 101 and 102 select different keys, and the displayed number is clamped to 100, so 102
		// shows as 100 while 40 shows as 40 and leaves the key unchanged.
		void SetResistanceLabel(int labelIndex, StatusEffectType effect)
		{
			int guard = DamageManager.GetResistanceTo(receiver, effect);
			if (guard > 0)
			{
				if (guard == 100)
					resistanceLocalizers[labelIndex].SetKey(DCString.ImmuneKey);
				else if (guard == 101)
					resistanceLocalizers[labelIndex].SetKey(DCString.ResistanceKey);
				else if (guard == 102)
					resistanceLocalizers[labelIndex].SetKey(DCString.GuardKey);

				glanceValues[labelIndex].text = Mathf.Clamp(guard, 0, 100).ToString();
			}
		}

		// Stays 0 when no recipe matches, so the preview then shows zero damage.
		float dmg = 0;
		switch (units.Count)
		{
			case 2:
				if (aurora && brigandine)
				{
					dmg = aurora.DeltaMight + brigandine.DeltaMight;
					effectLocalizers[1].SetKey(LocalizationManager.GetForcedMovementKey(MovementType.Push));
					effectValues[1].SetText(1.ToString(), true);
					effectValues[1].color = Color.white;

					// An unmovable receiver shows 100 in the glance slot for the push.
					if (!DamageManager.CanUnitBeMoved(receiver))
						glanceValues[1].text = 100.ToString();

					// The direction runs from Brigandine to the receiver. The arrow is drawn only
					// if the next tile beyond the receiver exists and is empty or holds a unit
					// from a team other than Brigandine's.
					var direction = brigandine.CurrentTile.GetDirection(receiver.CurrentTile);
					if (Grid.GetTile(receiver.CurrentTile.Coordinates + direction.AsGridDirection(), out var tile) &&
						(!tile.HasUnit || tile.unit.team != brigandine.team))
						GridHighlighter.Instance.ShowMoveDirection(receiver.CurrentTile, direction);
				}
				else if (aurora && fren)
				{
					dmg = aurora.DeltaFinesse + fren.DeltaMight;
					effectLocalizers[1].SetKey(LocalizationManager.GetStatusEffectNameKey(StatusEffectType.Bleed));
					effectValues[1].SetText(DamageManager.bleedDamage.ToString(), true);
					effectValues[1].color = Color.white;

					SetResistanceLabel(1, StatusEffectType.Bleed);
				}
				else if (aurora && hellaron)
				{
					dmg = aurora.DeltaFinesse + hellaron.DeltaMight;
					// Only the key is set here; the effect value slot is left as it was.
					effectLocalizers[1].SetKey(DCString.ManaDrainKey);
				}
				else if (brigandine && fren)
				{
					dmg = brigandine.DeltaMight + fren.DeltaMight;
					effectLocalizers[1].SetKey(LocalizationManager.GetStatusEffectNameKey(StatusEffectType.Restrain));
					effectValues[1].SetText(1.ToString(), true);
					effectValues[1].color = Color.white;

					SetResistanceLabel(1, StatusEffectType.Restrain);
				}
				else if (brigandine && hellaron)
				{
					dmg = brigandine.DeltaMight + hellaron.DeltaFinesse;
					effectLocalizers[1].SetKey(LocalizationManager.GetStatusEffectNameKey(StatusEffectType.ArmorDown));
					effectValues[1].SetText(2.ToString(), true);
					effectValues[1].color = Color.white;

					SetResistanceLabel(1, StatusEffectType.ArmorDown);
				}
				else if (fren && hellaron)
				{
					dmg = fren.DeltaFinesse + (hellaron.DeltaMight + hellaron.DeltaFinesse);
					effectLocalizers[1].SetKey(LocalizationManager.GetStatusEffectNameKey(StatusEffectType.Restrain));
					effectValues[1].SetText(1.ToString(), true);
					effectValues[1].color = Color.white;

					SetResistanceLabel(1, StatusEffectType.Restrain);
				}
				break;
			case 3:
				if (aurora && brigandine && fren)
				{
					dmg = aurora.DeltaFinesse + brigandine.DeltaMight + fren.DeltaMight;
				}
				else if (aurora && brigandine && hellaron)
				{
					dmg = aurora.DeltaFinesse + brigandine.DeltaMight + hellaron.DeltaFinesse;
				}
				else if (aurora && fren && hellaron)
				{
					dmg = aurora.DeltaFinesse + fren.DeltaFinesse + hellaron.DeltaFinesse;
				}
				else if (brigandine && fren && hellaron)
				{
					dmg = brigandine.DeltaFinesse + fren.DeltaFinesse + hellaron.DeltaFinesse * 3;
				}
				break;
			// Reads all four units, matching AllOutAttack.
			case 4:
				dmg = aurora.DeltaFinesse + brigandine.DeltaMight + fren.DeltaMight + hellaron.DeltaFinesse;
				break;
		}

		// Set after the switch, so the damage and armor slots are filled for every count.
		effectLocalizers[0].SetKey(DCString.DamageKey);
		effectValues[0].SetText(dmg.ToString(), true);
		effectValues[0].color = DCColors.mightColor;

		resistanceLocalizers[0].SetKey(DCString.ArmorKey);
		resistanceValues[0].SetText(receiver.DeltaArmor.ToString(), true);
		resistanceValues[0].color = DCColors.armorColor;
	}
}
