/*
 * The animation played when a scene is entered. Instance is whichever component ran Awake last.
 * Play is a coroutine for the caller to yield on. It wraps the animator's current animation in the
 * Animation game state and the static start and end events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class SceneEnterAnimation : MonoBehaviour
{
	public static SceneEnterAnimation Instance;
	public Animator anim;

	public CameraSocket cameraSocket;

	public static Action OnAnimationStarted;
	public static Action OnAnimationEnded;

	private void Awake()
	{
		Instance = this;
	}

	public IEnumerator Play()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);

		OnAnimationStarted?.Invoke();

        yield return anim.WaitForCurrentAnimToFinish();

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);

		OnAnimationEnded?.Invoke();
	}

	private void OnValidate()
	{
		// Falls back to an Animator on the same object and logs an error if there is still none.
		if(anim == null)
		{
			anim = GetComponent<Animator>();
		}

		if (anim == null)
		{
			Debug.LogError("No Animator defined for scene animation component!");
		}
	}
}
