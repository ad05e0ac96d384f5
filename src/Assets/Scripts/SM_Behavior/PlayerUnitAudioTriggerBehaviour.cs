/*
 * Plays the unit's audio for the configured trigger type whenever the state is entered.
 */
using UnityEngine;

public class PlayerUnitAudioTriggerBehaviour : StateMachineBehaviour
{
	[SerializeField] private AudioTriggerType audioTriggerType;

	PlayerUnitAudio playerUnitAudio;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The component lookup is cached after the first entry that finds it.
		if (playerUnitAudio == null)
			playerUnitAudio = animator.GetComponent<PlayerUnitAudio>();
		if (playerUnitAudio)
			playerUnitAudio.PlayAudio(audioTriggerType);
	}
}
