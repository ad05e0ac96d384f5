/*
 * Event asset that opens a dialogue, optionally after loading a scene first. With an empty
 * sceneName, the dialogue opens in the current scene. Otherwise the scene is faded in with a 0.5
 * second transition, and the dialogue opens in the second callback, matching LoadScene's callback
 * order.
 */
using UnityEngine;

[Name("Dialogue/Open Dialogue")]
public class OpenDialogue : GameEvent {
	public string sceneName = string.Empty;
	public Dialogue dialogue;
	public StartPhase startPhase;

	public override void Execute()
	{
		if (!string.IsNullOrEmpty(sceneName))
		{
			// No first callback is given, and false fills the same slot as LoadScene's isFairy.
			SceneController.Instance.FadeAndLoadScene(sceneName, null, 
				() => 
				{ 
					DialogueManager.Instance.OpenDialogue(dialogue, startPhase);
				},
				false, 
				0.5f);
		}
		else
		{
			DialogueManager.Instance.OpenDialogue(dialogue, startPhase);
		}
	}
}
