/*
 * Invokes the subscribed callbacks when the state is entered and exited, and exposes the
 * identifier's hash.
 */
using System;
using UnityEngine;

public class StateEventsBehaviour : StateMachineBehaviour
{
	public string identifier;
	public int hash;

	public Action OnEnterEvents;
	public Action OnExitEvents;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		OnEnterEvents?.Invoke();
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		OnExitEvents?.Invoke();
	}

	private void OnValidate()
	{
		// Recomputed in the editor whenever the identifier changes, keeping hash in step with it.
		hash = Animator.StringToHash(identifier);
	}
}
