/*
 * Event asset that fades out and loads the scene named ReloadScene.
 */
using UnityEngine;

[Name("Demo/End Demo")]
public class EndDemo : GameEvent
{
	public override void Execute()
	{
		SceneController.Instance.FadeAndLoadScene("ReloadScene");
	}
}
