/*
 * Event asset that plays a scene animation from a dispatcher reference and then runs follow-up
 * steps. When the animation ends, it can show the player UI, runs onEndedEvents, and can broadcast
 * an autosave last. This is the same sequence as LoadScene's transition-complete handler.
 */
using UnityEngine;

[Name("Scene/Play Scene Animation")]
public class PlaySceneAnimation : GameEvent {
	public EventDispatcherReference eventDispatcherReference;
	public bool showUI;
	public bool autoSave;
	public EventCollection onEndedEvents;

	public override void Execute()
	{
		// The end handler is passed as a callback; nothing more happens until SceneAnimation calls
		// it.
		SceneAnimation.PlayAnimation(eventDispatcherReference, ExecuteEventsOnAnimationEnd);
	}

	/// <summary>
	/// The autosave comes after the events so it follows their changes.
	/// </summary>
	void ExecuteEventsOnAnimationEnd()
	{
		if (showUI)
		{
			PlayerScreen.Instance.Show();
		}

		onEndedEvents.Execute();

		if (autoSave)
		{
			AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.AutoSave);
		}
	}
}
