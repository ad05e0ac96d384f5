/*
 * Enemy unit that adds a random bonus to its max health when it spawns. After any damage, it
 * queues its brain group to activate as a battle reaction.
 */
using UnityEngine;

[System.Serializable]
public class Enemy : Unit
{
    public int xp;
    public int cogni;

    protected override void Awake()
    {
        base.Awake();
        // Random.Range with int arguments excludes the maximum, so the +1 makes hpVariation
        // inclusive. With hpVariation 3, between 0 and 3 is added, and health starts full at the
        // new maximum.
        Health = MaxHealth = MaxHealth + UnityEngine.Random.Range(0, hpVariation + 1);
    }

    public override void Damage(int damage)
    {
        base.Damage(damage);
        // The reaction is queued after the base damage, so the brain group runs against the
        // already damaged state.
        BattleManager.Instance.AddReaction(Brain.ActivateUnitBrainGroup());
    }

    public override void MinorDamage(int damage, bool isThorns = false)
    {
        base.MinorDamage(damage, isThorns);
        BattleManager.Instance.AddReaction(Brain.ActivateUnitBrainGroup());
    }

    protected override void OnEnable()
    {
        // Focus is set before the base OnEnable runs. The animator time is then randomized so that
        // enemies placed together do not animate in step.
        SetFocusValue(startingFocus);
        base.OnEnable();
        RandomizeAnimatorTime();
    }
}
