	/*
	 * Event asset that fades the screen overlay in or out and then runs a nested collection.
	 * Execute adds the SceneTransition game state and starts the fade on the GameManager.
	 * OnFadeComplete removes that state and runs the collection. The asset owns that collection
	 * and destroys it along with itself.
	 */
	using UnityEngine;

	[Name("Fade Screen")]
	public class FadeScreen : GameEvent
	{
		/// <summary>
		/// FadeIn fades the overlay to alpha 0, clearing it. FadeOut fades it to alpha 1, covering
		/// the screen.
		/// </summary>
		enum FadeType
		{
			FadeIn,
			FadeOut
		}

		[SerializeField]
		FadeType fadeType;
		[SerializeField]
		float fadeDuration = 0.2f;

		[HideInInspector]
		public EventCollection events;

		public override void Execute()
		{
			var gameManager = GameManager.Instance;
			var screenFader = ScreenFader.Instance;

			// Paired with the RemoveGameState call in OnFadeComplete, so the state lasts exactly
			// for the fade.
			AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.SceneTransition);
			
			switch (fadeType)
			{
				case FadeType.FadeIn:
					gameManager.StartCoroutine(screenFader.FadeToAlpha(0f, fadeDuration, OnFadeComplete));
					break;
				case FadeType.FadeOut:
					gameManager.StartCoroutine(screenFader.FadeToAlpha(1f, fadeDuration, OnFadeComplete));
					break;
			}
		}

		/// <summary>
		/// Callback passed to FadeToAlpha. It clears the transition state before the follow-up
		/// events run.
		/// </summary>
		void OnFadeComplete()
		{
			AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.SceneTransition);

			events.Execute();
		}

		void OnDestroy()
		{
			// The true argument allows destroying asset objects, which the owned collection is.
			DestroyImmediate(events, true);
		}
	}
