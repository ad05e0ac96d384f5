/*
 * Plays a one-off clip on a unit by putting it into the override controller's "Unique" slot and
 * firing the "Unique" trigger. It waits for the end of a frame and one more frame between the swap
 * and the trigger. It can then wait for the state's length, clears the slot and sync callback, and
 * can fire "Reset".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Unit/Play Animation Clip")]
public class CinematicPlayAnimationClip : CinematicAction
{
    [SerializeField] public int unitHash = 0;
    [SerializeField] public AnimationClip clip = null;
    [SerializeField] public bool waitForAnimation = true;
    [SerializeField] public bool resetImmediately;
    [SerializeField] public EventCollection ActionSyncEvents = null;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        Unit unit = CinematicManager.Instance.GetActorComponent<Unit>(unitHash);

        if (unit)
        {
            // The unit's controller must be an AnimatorOverrideController; otherwise the as cast
            // gives null.
            AnimatorOverrideController uacHero = unit.Anim.runtimeAnimatorController as AnimatorOverrideController;
            uacHero["Unique"] = clip;

            yield return new WaitForEndOfFrame();
            yield return null;

            unit.Anim.SetTriggerInstant("Unique");

            if(ActionSyncEvents)
            {
                // Routes the unit's animation sync callback to the events for this clip; it is
                // cleared again after the clip.
                unit.Actions.OnAnimSync = ActionSyncEvents.Execute;
            }

            if (waitForAnimation)
            {
                yield return new WaitForEndOfFrame();
                yield return new WaitForSeconds(unit.Anim.GetCurrentAnimatorStateInfo(0).length);
            }

            // When waitForAnimation is false, this runs in the same frame as the trigger.
            uacHero["Unique"] = null;
            if (unit.Actions != null)
            {
                unit.Actions.OnAnimSync = null;
            }

            if (resetImmediately)
            {
                unit.Anim.SetTriggerInstant("Reset");
            }
        }
        else
        {
            // Logs the missing hash; nothing else happens.
            Debug.LogError(string.Format("Could not find actor to play a clip from! Actor hash looked for is {0}", unitHash));
        }
    }

    private void OnDestroy()
    {
        DestroyImmediate(ActionSyncEvents, true);
    }
}
