/*
 * Event asset that sets a named trigger on an assigned Animator.
 */
using UnityEngine;

[Name("Scene/Set Animator Trigger")]
public class SetAnimatorTrigger : GameEvent {
	public Animator anim;
	public string triggerName;

	public override void Execute()
	{
		anim.SetTrigger(triggerName);
	}
}
