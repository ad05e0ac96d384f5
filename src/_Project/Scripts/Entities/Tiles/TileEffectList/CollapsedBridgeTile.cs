/*
 * Removes a unit that steps onto it: sends OnDeath, deactivates the unit, broadcasts the trigger,
 * spawns the step particle with a fixed rotation, then waits one second without running the base
 * OnStepped.
 */
using System.Collections;

using UnityEngine;

public class CollapsedBridgeTile : TileEffect
{
    public override IEnumerator OnStepped(Unit unit)
    {
        unit.SendMessage("OnDeath");
        unit.gameObject.SetActive(false);
        AbstractMessenger<BattleMessages>.Broadcast<TileEffect, Unit>(BattleMessages.TileEffectTriggered, this, unit);
        GameObject so = Instantiate(stepParticle);
        so.transform.position = spawnEffectOnUnit ? unit.UnitCenter : transform.position;
        so.transform.rotation = DCVariables.RightRotation;
        so.transform.Translate(0, 0, -0.1f, Space.Self);
        yield return YieldReturns.oneSecond;
    }
}
