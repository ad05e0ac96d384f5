/*
 * Event asset that shows the game-over screen.
 */
using UnityEngine;

[Name("Cinematic/Show Game Over Screen")]
public class ShowGameOverScreen : GameEvent
{
	public override void Execute()
	{
		GameOverScreen.Instance.Show();
	}
}
