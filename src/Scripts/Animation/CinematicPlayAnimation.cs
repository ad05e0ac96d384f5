/*
 * Fires an animator trigger on an actor and can wait for the length of layer 0's current state.
 * For a Unit with Actions, sync events run through PlayAnimWithSync's callback. For a Unit without
 * Actions, they run right after the trigger. For an actor with no Unit, its Animator is used and
 * sync events run only after the optional wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Unit/Play Animation")]
public class CinematicPlayAnimation : CinematicAction
{
    [SerializeField] public int unitHash = 0;
    [SerializeField] public int triggerHash = 0;
    [SerializeField] public bool waitForAnimation = true;

    /// <summary>
    /// May be null; each call site uses ?. so no events simply means nothing runs.
    /// </summary>
    [SerializeField] public EventCollection ActionSyncEvents = null;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        Unit unit = CinematicManager.Instance.GetActorComponent<Unit>(unitHash);

        if (unit)
        {
            if (unit.Actions)
            {
                unit.Actions.PlayAnimWithSync(triggerHash, () => ActionSyncEvents?.Execute());
            }
            else
            {
                unit.Anim.SetTriggerInstant(triggerHash);
                ActionSyncEvents?.Execute();
            }

            if (waitForAnimation)
            {
                yield return new WaitForSeconds(unit.Anim.GetCurrentAnimatorStateInfo(0).length);
            }
        }
        else
        {
            // Fallback for actors that are not units, such as props spawned as plain objects.
            Animator anim = CinematicManager.Instance.GetActorComponent<Animator>(unitHash);

            anim.SetTriggerInstant(triggerHash);

            if (waitForAnimation)
            {
                yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
            }

            ActionSyncEvents?.Execute();
        }
    }

    private void OnDestroy()
    {
        // Destroys the owned event collection with this action, allowing asset destruction.
        DestroyImmediate(ActionSyncEvents, true);
    }
}
