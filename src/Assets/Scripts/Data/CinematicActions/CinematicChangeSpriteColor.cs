/*
 * Cinematic step that fades the SpriteRenderer of the actor found by actorHash to targetColor over
 * transitionTime seconds and waits for the fade to finish.
 */
using UnityEngine;
using System.Collections;

[Name("Effects/Change Sprite Color")]
public class CinematicChangeSpriteColor : CinematicAction
{
	public int actorHash;
	public Color targetColor;
	public float transitionTime = 1;

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		SpriteRenderer spriteRenderer = CinematicManager.Instance.GetActorComponent<SpriteRenderer>(actorHash);
		yield return spriteRenderer.FadeColor(targetColor, transitionTime);
	}
}
