/*
 * Plays one random clip on entering the state. Looping clips are kept and destroyed on exit.
 */
using UnityEngine;

public class PlayAudioStateBehaviour : StateMachineBehaviour
{
	public bool looping;
	public bool maySkipClip;
	public AudioClip[] clips;
	AudioSource instance;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// With maySkipClip set, 30 of the 100 possible rolls skip playback.
		if (clips.Length == 0 || (maySkipClip && Random.Range(0, 100) < 30))
			return;

		int index = Random.Range(0, clips.Length);
		if (looping)
			instance = AudioManager.PlayLoopingClip(clips[index]);
		else
			AudioManager.PlayClip(clips[index], true, 1f);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Only looping clips are tracked; one-shot clips are not stopped on exit.
		if (looping && instance)
			Destroy(instance.gameObject);
	}
}
