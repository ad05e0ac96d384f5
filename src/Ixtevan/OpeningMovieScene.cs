/*
 * Plays the opening video with its voice track and subtitle animation, then runs the scene event
 * to move on. The video's end triggers that only after preparation has finished, and a missing
 * clip falls back to continuing after half a second. While enabled, the scene holds the Animation
 * and CameraDisabled game states and pauses or resumes playback on the system pause messages.
 */
using UnityEngine;
using UnityEngine.Video;

public class OpeningMovieScene : MonoBehaviour
{
	[SerializeField] private Animation subtitlesAnim;
	[SerializeField] private VideoPlayer videoPlayer;
	[SerializeField] private AudioSource voiceSource;
	[SerializeField] private SceneEvent sceneEvent;

	/// <summary>
	/// Set once the video is prepared and cleared by Continue, so the loop-end event runs the scene
	/// event at most once per preparation.
	/// </summary>
	private bool canSkip;

	private void Awake()
	{
		videoPlayer.loopPointReached += Continue;
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
	}

	private void Start()
	{
		videoPlayer.prepareCompleted += VideoPrepared;
		videoPlayer.Prepare();

		if (videoPlayer.clip == null)
			Invoke(nameof(Continue), .5f);
	}

	private void VideoPrepared(VideoPlayer source)
	{
		canSkip = true;
		source.Play();
		voiceSource.Play();
		subtitlesAnim.Play();
	}

	private void OnEnable()
	{
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.PauseGame, OnPause);
		AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResumeGame, OnResume);

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.Animation);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AddGameState, GameState.CameraDisabled);
	}

	private void OnDisable()
	{
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.PauseGame, OnPause);
		AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResumeGame, OnResume);

		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.Animation);
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.RemoveGameState, GameState.CameraDisabled);
	}

	private void Continue(VideoPlayer source)
	{
		if (canSkip)
			Continue();
	}

	/// <summary>
	/// This public entry runs the scene event whatever canSkip holds.
	/// </summary>
	public void Continue()
	{
		canSkip = false;

		sceneEvent.Execute();
	}

	private void OnPause()
	{
		videoPlayer.Pause();
		voiceSource.Pause();
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.PauseMusic);
	}

	private void OnResume()
	{
		videoPlayer.Play();
		voiceSource.UnPause();
		AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.ResumeMusic);
	}
}
