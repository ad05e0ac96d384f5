/*
 * Sets an animator integer parameter to a random value on entering the state.
 */
using System;
using UnityEngine;

public class IntRandomizerBehaviour : StateMachineBehaviour
{
	public int min;
	public int max;
	public string paramName;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Adding 1 to max makes it inclusive; min 1 and max 3 give 1, 2 or 3.
		animator.SetInteger(paramName, UnityEngine.Random.Range(min, max + 1));
	}
}
