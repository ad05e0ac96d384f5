/*
 * Player-side unit that adds reactions on top of Unit: a red light flash on damage and death,
 * failing the don't-take-damage objective when hurt without Immunity, and a reset on Disable.
 * Equipping a skill into a slot loads its up and down clips into the serialized override
 * controller under "Skill{slot}Up" and "Skill{slot}Down" keys, and unequipping clears and unloads
 * them. Start registers a BattleAnimStart handler that turns the sprite white, and OnDestroy
 * removes that handler.
 */
using UnityEngine;

public class PlayerUnit : Unit
{
    [SerializeField]
    private AnimatorOverrideController animatorOverride;

    protected void Start()
    {
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleAnimStart, SetDefaultColor);
    }

    private void SetDefaultColor()
    {
        SpriteRenderer.color = Color.white;
    }

    public override void Damage(int damage)
    {
        Singleton<AuraLights>.Instance.FlashColor(Color.red);

        // The objective is failed, with false passed, only when Immunity is absent, and this check
        // runs before base.Damage applies the hit.
        if (!HasStatusEffect(StatusEffectType.Immunity) && Objectives.TryGetObjective(ObjectiveType.DontTakeAnyDamage, out Objective objective))
        {
            Objectives.TryToCompleteObjective(objective, false);
        }

        base.Damage(damage);
    }

    public override void MinorDamage(int damage, bool isThorns = false)
    {
        if (!HasStatusEffect(StatusEffectType.Immunity) && Objectives.TryGetObjective(ObjectiveType.DontTakeAnyDamage, out Objective objective))
        {
            Objectives.TryToCompleteObjective(objective, false);
        }

        base.MinorDamage(damage, isThorns);
    }

    protected override void OnDeath()
    {
        Singleton<AuraLights>.Instance.FlashColor(Color.red);
        base.OnDeath();
    }

    public override void Disable()
    {
        base.Disable();
        // Keeps the disabled unit alive: health 0 becomes 1, while health 5 stays 5.
        Health = Mathf.Max(1, health);
        ActionPoints = 2;

        SpriteRenderer.color = Color.white;
        transform.position += DCVariables.RightRotation * Vector3.forward * 0.005f;

        ClearAllStatusEffects();
    }

    public override void EquipSkill(Skill newSkill, int slot)
    {
        newSkill.learned = true;
        newSkill.visible = true;

        // Re-equipping the same skill in the same slot returns here, after it is marked learned
        // and visible, so its clips are not unloaded and reloaded.
        if (skills[slot] == newSkill)
        {
            return;
        }

        UnequipSkill(slot);

        // If the skill already sits in another slot, that slot is emptied, so a skill holds only
        // one slot at a time.
        int index = skills.IndexOf(newSkill);
        if (index >= 0)
        {
            UnequipSkill(index);
        }
        TryToLoadSkill(newSkill, slot);

        skills[slot] = newSkill;

        // A skill with no up clip uses its own start trigger. Otherwise it uses the slot trigger,
        // so slot 1 gives "Skill1", which matches the override keys. The lesser skill shares the
        // same trigger.
        if (string.IsNullOrEmpty(newSkill.upClipName))
        {
            newSkill.triggerName = newSkill.startAnimTrigger.ToString();
            if (newSkill.lesserSkill)
            {
                newSkill.lesserSkill.triggerName = newSkill.triggerName;
            }
        }
        else
        {
            newSkill.triggerName = string.Format("Skill{0}", slot);
            if (newSkill.lesserSkill)
            {
                newSkill.lesserSkill.triggerName = newSkill.triggerName;
            }
        }
    }

    public override void UnequipSkill(int slot)
    {
        if (skills[slot] == null)
        {
            return;
        }

        skills[slot] = null;
        TryToUnloadSkill(slot);
    }

    private void TryToLoadSkill(Skill skill, int slot)
    {
        animatorOverride[string.Format("Skill{0}Up", slot)] = Resources.Load<AnimationClip>(skill.upClipName);
        animatorOverride[string.Format("Skill{0}Down", slot)] = Resources.Load<AnimationClip>(skill.downClipName);
    }

    private void TryToUnloadSkill(int slot)
    {
        AnimationClip up = animatorOverride[string.Format("Skill{0}Up", slot)];
        AnimationClip down = animatorOverride[string.Format("Skill{0}Down", slot)];

        animatorOverride[string.Format("Skill{0}Up", slot)] = null;
        animatorOverride[string.Format("Skill{0}Down", slot)] = null;

        // Only clips that are present are unloaded, and UnloadUnusedAssets then frees whatever is
        // no longer referenced.
        if (up)
        {
            Resources.UnloadAsset(up);
        }
        if (down)
        {
            Resources.UnloadAsset(down);
        }
        Resources.UnloadUnusedAssets();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Clears the override clips for slots 0 through 2.
        TryToUnloadSkill(0);
        TryToUnloadSkill(1);
        TryToUnloadSkill(2);

        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleAnimStart, SetDefaultColor);
    }
}
