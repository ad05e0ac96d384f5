/*
 * Hazard tile that also gives the stepping unit one status effect, picked at random from
 * randomEffectList with duration 3, before the normal hazard steps run.
 */
using System.Collections;

using UnityEngine;

public class GlyphTile : HazardTile
{
    public StatusEffectType[] randomEffectList;

    private Animator anim;

    protected override void Awake()
    {
        anim = GetComponent<Animator>();
        base.Awake();
    }

    public override IEnumerator OnStepped(Unit unit)
    {
        DamageManager.TryToAddStatusEffect(unit, randomEffectList.GetRandom(), 3);
        return base.OnStepped(unit);
    }
}
