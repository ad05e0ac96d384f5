/*
 * Plays a single animation clip on an Animator for a scene event and reports when it ends. Every
 * instance registers in a static list on Awake, so PlayAnimation can find one by its dispatcher
 * reference. While the clip plays, the Animation game state is added and the camera socket is
 * enabled through broadcast messages. Afterwards the state is removed, the animator is disabled,
 * and the static end event and the caller's callback run, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using System;

public class SceneAnimation : MonoBehaviour
{
	public static List<SceneAnimation> sceneAnimations = new List<SceneAnimation>();
	public Animator anim;
    public AnimationClip clip;
	public CameraSocket cameraSocket;
	/// <summary>
	/// Created by PlayClip and destroyed in OnDestroy if still valid.
	/// </summary>
	PlayableGraph playableGraph;

	public EventDispatcherReference eventDispatcherReference;

	public static Action OnAnimationStarted;
	public static Action OnAnimationEnded;
	private void Awake()
	{
		if (anim == null) 
		{ 
			anim = GetComponent<Animator>();
		}

		sceneAnimations.Add(this);
	}

	private void OnDestroy()
	{
		sceneAnimations.Remove(this);

		if (playableGraph.IsValid())
		{
			playableGraph.Destroy();
		}
	}

	public void Play(Action OnCompleted)
	{
		StartCoroutine(PlayRoutine(OnCompleted));
	}

	IEnumerator PlayRoutine(Action OnAnimationCompleted)
    {
		// The animator is enabled only for the length of the clip and disabled again at the end.
		anim.enabled = true;

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.EnableCameraSocket, cameraSocket);

		SceneAnimation.OnAnimationStarted?.Invoke();

		AnimationPlayableUtilities.PlayClip(anim, clip, out playableGraph);
		// Evaluating at once applies the first frame now rather than on the next frame.
		playableGraph.Evaluate();

		// Waits the clip length in scaled time, so pausing or changing Time.timeScale stretches
		// the wait.
		yield return new WaitForSeconds(clip.length);

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
		anim.enabled = false;

		OnAnimationEnded?.Invoke();
		OnAnimationCompleted?.Invoke();
	}

	public static void PlayAnimation(EventDispatcherReference dispatcherReference, Action OnCompleted)
    {
		// Picks the first registered animation with this dispatcher reference; more than one match
		// is not detected.
		var anim = sceneAnimations.Find(sceneAnim => sceneAnim.eventDispatcherReference == dispatcherReference);

        if (anim)
		{
			anim.Play(OnCompleted);
		}
        else
        {
			Debug.LogError("Could not find animation to play with scene animation");
			// The callback still runs when nothing matches, so a caller waiting for completion is
			// not left hanging.
			OnCompleted?.Invoke();
		}
	}

	private void OnValidate()
	{
		if (eventDispatcherReference == null)
        {
			Debug.Log("There is no event dispatcher referenced in the Scene Animation. It will never be played.", this);
        }
	}
}
