/*
 * Fires the IdleBreak trigger at random intervals while the state is active, using unscaled time.
 * When the game is in a cinematic or dialogue state, it reschedules instead of firing.
 */
using UnityEngine;

public class IdleBreakBehaviour : StateMachineBehaviour
{
	[SerializeField] private bool enabled;
	[SerializeField] int minTime = 15;
	[SerializeField] int maxTime = 45;

	/// <summary>
	/// Zero means not yet scheduled. Once set, the time carries over between entries to the state.
	/// </summary>
	float nextBreak;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Integer Random.Range excludes the maximum, so the defaults give a delay of 15 to 44
		// seconds.
		if (nextBreak == 0)
			nextBreak = Time.unscaledTime + Random.Range(minTime, maxTime);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!enabled)
			return;

		if (Time.unscaledTime > nextBreak)
		{
			// During a cinematic or dialogue, the break is skipped and the timer restarts.
			if (GameManager.States.Contains(GameState.Cinematic) ||
				GameManager.States.Contains(GameState.Dialogue))
			{
				nextBreak = Time.unscaledTime + Random.Range(minTime, maxTime);
				return;
			}

			nextBreak = Time.unscaledTime + Random.Range(minTime, maxTime);
			animator.SetTrigger(DCHashes.IdleBreak);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (nextBreak == 0)
			nextBreak = Time.unscaledTime + Random.Range(minTime, maxTime);
		// Clears any pending trigger so that a break does not fire after the state has been left.
		animator.ResetTrigger(DCHashes.IdleBreak);
	}
}
