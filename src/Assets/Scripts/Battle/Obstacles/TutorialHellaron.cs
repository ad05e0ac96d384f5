/*
 * Obstacle that sets its animator's Guarding flag when the battle-start message arrives. It
 * subscribes in Start and unsubscribes when destroyed.
 */
using UnityEngine;

public class TutorialHellaron : Obstacle
{
    private void Start()
    {
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, OnBattleStarted);
    }

    protected override void OnDestroy()
    {
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, OnBattleStarted);
        base.OnDestroy();
    }

    private void OnBattleStarted()
    {
        Anim.SetBool(DCHashes.Guarding, true);
    }
}
