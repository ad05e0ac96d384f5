/*
 * Cinematic step that fades the unit found by unitHash to targetColor over transitionTime seconds
 * and waits until the fade completes.
 */
using UnityEngine;
using System.Collections;

[Name("Unit/Change Color")]
public class CinematicChangeUnitColor : CinematicAction
{
	public int unitHash;
	public int actorHash;
	public Color targetColor = Color.white;
	public float transitionTime = 1;

	public override IEnumerator Perform(MonoBehaviour behaviour)
	{
		Unit unit = CinematicManager.Instance.GetActorComponent<Unit>(unitHash);
		yield return unit.FadeToColor(targetColor, transitionTime);
	}
}
