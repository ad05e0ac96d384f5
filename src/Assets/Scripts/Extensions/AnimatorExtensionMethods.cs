using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Useful extension methods for an <see cref="Animator"/>.
/// </summary>
public static class AnimatorExtensionMethods
{
    /// <summary> Uses a loop to confirm the parameter exists </summary>
    public static bool HasParameter(this Animator anim, string paramName)
    {
        // Linear scan over every parameter on each call. A name that matches none returns false
        // rather than throwing.
        foreach (var param in anim.parameters)
        {
            if (param.name == paramName)
                return true;
        }
        return false;
    }

    /// <summary> Uses a loop to confirm the parameter named after the trigger exists </summary>
    /// <param name="animTrigger"> the trigger whose name to look for </param>
    public static bool HasParameter(this Animator anim, AnimTriggersEnum animTrigger)
    {
        // The enum member name must equal the parameter name exactly, since the comparison is
        // ordinal string equality. A value outside the enum's members turns into its number as
        // text and matches nothing.
        return HasParameter(anim, animTrigger.ToString());
    }

    /// <summary> Finds a state event behviour with an identifier string </summary>
    /// <param name="identifier"> the string to look for </param>
    /// <returns> the first StateEventBehviour that matches the identifier passed in </returns>
    public static StateEventsBehaviour GetEventBehaviour(this Animator anim, string identifier)
    {
        // If identifiers repeat, the first behaviour in the order GetBehaviours returns wins.
        // Returns null when none matches.
        var behaviours = anim.GetBehaviours<StateEventsBehaviour>();
        for (var i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i].identifier == identifier)
                return behaviours[i];
        }

        return null;
    }

    /// <summary> Finds a state event behviour with an identifier string </summary>
    /// <param name="identifier"> the string to look for </param>
    /// <returns> the first StateEventBehviour that matches the identifier passed in </returns>
    public static StateEventsBehaviour GetEventBehaviour(this StateEventsBehaviour[] behaviours, string identifier)
    {
        // Same search over an array the caller already holds. An empty array returns null.
        for (var i = 0; i < behaviours.Length; i++)
        {
            if (behaviours[i].identifier == identifier)
                return behaviours[i];
        }

        return null;
    }

    /// <summary> Finds a state event behviour using its hash </summary>
    /// <param name="hash"></param>
    public static StateEventsBehaviour GetEventBehaviour(this Animator anim, int hash)
    {
        var behaviours = anim.GetBehaviours<StateEventsBehaviour>();
        for (var i = 0; i < behaviours.Length; i++)
        {
            // Matches on the behaviour's own hash field, not on any animator state hash.
            if (behaviours[i].hash == hash)
                return behaviours[i];
        }

        return null;
    }

    /// <summary> Returns the length of the current state of the animator </summary>
    public static float GetCurrentStateLength(this Animator anim)
    {
        // Reads layer 0 only. Other layers are ignored even if they are playing.
        return anim.GetCurrentAnimatorStateInfo(0).length;
    }

    /// <summary> Uses a loop to check if the the parameter exists on the animator </summary>
    public static bool HasParameter(this Animator anim, int paramHash)
    {
        foreach (var param in anim.parameters)
        {
            if (param.nameHash == paramHash)
                return true;
        }
        return false;
    }

    /// <summary> Sets the trigger parameter of the animator and resolves the animator state immediately </summary>
    public static void SetTriggerInstant(this Animator anim, string triggerName)
    {
        anim.SetTrigger(triggerName);
        // Update(0f) evaluates the state machine without advancing time. The transition the
        // trigger causes is applied now, so GetCurrentAnimatorStateInfo right after this call
        // already reports the new state.
        anim.Update(0f);
    }

    /// <summary> Sets the trigger parameter of the animator and resolves the animator state immediately </summary>
    /// <param name="triggerHash"> this trigger is set to true then false </param>
    public static void SetTriggerInstant(this Animator anim, int triggerHash)
    {
        anim.SetTrigger(triggerHash);
        anim.Update(0f);
    }

    /// <summary> Sets the integer parameter of the animator and resolves the animator state immediately </summary>
    public static void SetIntInstant(this Animator anim, string intName, int value)
    {
        anim.SetInteger(intName, value);
        anim.Update(0f);
    }

    /// <summary> Sets the integer parameter of the animator and resolves the animator state immediately </summary>
    public static void SetIntInstant(this Animator anim, int intHash, int value)
    {
        anim.SetInteger(intHash, value);
        anim.Update(0f);
    }

    /// <summary> Sets the boolean parameter of the animator and resolves the animator state immediately </summary>
    public static void SetBoolInstant(this Animator anim, string boolName, bool value)
    {
        anim.SetBool(boolName, value);
        anim.Update(0f);
    }

    /// <summary> Sets the boolean parameter of the animator and resolves the animator state immediately </summary>
    public static void SetBoolInstant(this Animator anim, int boolHash, bool value)
    {
        anim.SetBool(boolHash, value);
        anim.Update(0f);
    }

    /// <summary> Coroutine to wait while we are in a state </summary>
    /// <param name="layer"> the animator layer to wait on </param>
    public static IEnumerator WaitForCurrentAnimToFinish(this Animator anim, int layer = 0)
    {
        // The state is captured before the loop so that leaving it, for any reason, ends the wait.
        var currentStateHash = anim.GetCurrentAnimatorStateInfo(layer).fullPathHash;
        var stateInfo = anim.GetCurrentAnimatorStateInfo(layer);
        // if we are in a zero length state, simply exit
        if (stateInfo.length == 0f)
            yield break;

        // wait until we are outside that state
        while (true)
        {
            // keep an updated version of our state info so we can check against it
            stateInfo = anim.GetCurrentAnimatorStateInfo(layer);

            // stop once the state has changed or its normalised time has reached 1
            if (stateInfo.fullPathHash != currentStateHash || stateInfo.normalizedTime >= 1f)
                yield break;

            // Because the test also accepts normalizedTime >= 1, a looping state ends the wait
            // after its first loop.
            yield return YieldReturns.endOfFrame;
        }
    }

    /// <summary> Resets the timing of the current state </summary>
    /// <param name="layer"> the layer to replay the current state on </param>
    /// <param name="startTime"> the normalized time to start from </param>
    public static void ReplayCurrentStateInstant(this Animator anim, int layer = 0, float startTime = 0f)
    {
        // Uses the full path hash, so the same state restarts on that layer at startTime.
        PlayInstant(anim, anim.GetCurrentAnimatorStateInfo(layer).fullPathHash, layer, startTime);
    }

    /// <summary> Moves to the specified state immediately </summary>
    public static void PlayInstant(this Animator anim, int stateHash, int layer, float startTime)
    {
        // Play only queues the change. Update(0f) applies it before this method returns.
        anim.Play(stateHash, layer, startTime);
        anim.Update(0f);
    }

    /// <summary> Sets the trigger parameter of the animator and waits while we are in the resulting state </summary>
    /// <param name="triggerHash"> the animator hash to trigger and wait for </param>
    public static IEnumerator PlayAnim(this Animator anim, int triggerHash)
    {
        SetTriggerInstant(anim, triggerHash);
        // Waits on layer 0, whatever layer the trigger affects.
        yield return WaitForCurrentAnimToFinish(anim);
    }

    /// <summary> Sets the trigger parameter of the animator and waits while we are in the resulting state </summary>
    /// <param name="triggerName"> the animator name to trigger and wait for </param>
    public static IEnumerator PlayAnim(this Animator anim, string triggerName)
    {
        SetTriggerInstant(anim, triggerName);
        yield return WaitForCurrentAnimToFinish(anim);
    }

    /// <summary> Triggers the animator into the corresponding state and executes a function once the animation is complete </summary>
    /// <param name="triggerHash"> the animator trigger to set and wait for </param>
    /// <param name="OnComplete"> the function to execute at completion </param>
    public static IEnumerator PlayAndExecute(this Animator anim, int triggerHash, Action OnComplete)
    {
        SetTriggerInstant(anim, triggerHash);
        // Unlike the other overloads, this one also advances the animator by one frame's delta
        // time before the wait. The wait therefore starts one frame into the new state.
        anim.Update(Time.deltaTime);
        yield return WaitForCurrentAnimToFinish(anim);
        // OnComplete may be null. Nothing then runs.
        OnComplete?.Invoke();
    }

    /// <summary> Triggers the animator into the corresponding state and executes a function once the animation is complete </summary>
    /// <param name="triggerName"> the trigger name to set and wait for </param>
    /// <param name="OnComplete"> the function to execute at completion </param>
    public static IEnumerator PlayAndExecute(this Animator anim, string triggerName, Action OnComplete)
    {
        SetTriggerInstant(anim, triggerName);
        yield return WaitForCurrentAnimToFinish(anim);
        OnComplete?.Invoke();
    }

    /// <summary> Triggers the animator into the corresponding state and executes a function once the animation is complete </summary>
    /// <param name="triggerHash"> the animator trigger to trigger and wait for </param>
    /// <param name="layer"> the animator layer to wait on </param>
    /// <param name="OnComplete"> the function to execute at completion </param>
    public static IEnumerator PlayAndExecute(this Animator anim, int triggerHash, int layer, Action OnComplete)
    {
        SetTriggerInstant(anim, triggerHash);
        // The trigger applies to the whole animator. Only the wait is limited to the given layer.
        yield return WaitForCurrentAnimToFinish(anim, layer);
        OnComplete?.Invoke();
    }
}
