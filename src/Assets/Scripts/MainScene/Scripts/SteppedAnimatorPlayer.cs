/*
 * Plays the child Animator in discrete steps at a fixed frame rate instead of smoothly. The
 * animator is frozen at speed 0, and a coroutine advances it by 1/fps seconds and then waits that
 * long. stateHash and frameStep are recomputed whenever the animator starts moving into a
 * different state.
 */
using System.Collections;
using UnityEngine;

public class SteppedAnimatorPlayer : MonoBehaviour
{
    public float fps = 12;

    private Animator anim;
    public int stateHash;
    public float frameStep;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        // Speed 0 freezes normal updates; DoStep sets it to 1 only around its manual Update call.
        anim.speed = 0;
        UpdateFrameProperties();
        StartCoroutine(DoStep());
    }

    private void OnAnimatorMove()
    {
        var newStateInfo = anim.GetNextAnimatorStateInfo(0);

        // A zero hash means no transition is in progress; a new non-zero hash means a different
        // state is being entered.
        if (newStateInfo.fullPathHash != 0 && stateHash != newStateInfo.fullPathHash)
        {
            UpdateFrameProperties();
        }
    }

    private void UpdateFrameProperties()
    {
        var currentStateInfo = anim.GetNextAnimatorStateInfo(0);
        // With no transition in progress, the next-state hash is 0, so the current state is used
        // instead.
        if (currentStateInfo.fullPathHash == 0) currentStateInfo = anim.GetCurrentAnimatorStateInfo(0);
        
        stateHash = currentStateInfo.fullPathHash;
        // The fraction of the clip covered by one step; e.g. a 2-second state at 12 fps gives
        // 1/2/12 ≈ 0.042.
        frameStep = 1.0f / currentStateInfo.length / fps;
    }

    private IEnumerator DoStep()
    {
        var time = 0.0f;
        while (true)
        {
            time += frameStep;
            anim.speed = 1;
            anim.Update(1.0f / fps);
            anim.speed = 0;
            if (time > 1.0f) time -= 1.0f;
            yield return new WaitForSeconds(1.0f / fps);
        }
    }
}
