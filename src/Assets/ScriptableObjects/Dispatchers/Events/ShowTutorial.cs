/*
 * Event asset that broadcasts a ShowTutorial system message with a tutorial asset and a completion
 * callback.
 */
using UnityEngine;
using LastPrincess.Tutorial;

[Name("Show Tutorial")]
public class ShowTutorial : GameEvent
{
	public TutorialAsset tutorialAsset;
	/// <summary>
	/// Hidden from the inspector, yet it must be set, because its Execute method is bound as the
	/// callback.
	/// </summary>
	[HideInInspector]
	public EventCollection onCompleteEvents;

	public override void Execute()
	{
		AbstractMessenger<SystemMessages>.Broadcast(SystemMessages.ShowTutorial, tutorialAsset, onCompleteEvents.Execute);
	}
}
