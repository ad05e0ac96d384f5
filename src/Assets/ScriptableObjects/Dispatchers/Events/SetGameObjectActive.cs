/*
 * Event asset that sets a referenced GameObject active or inactive.
 */
using UnityEngine;

[Name("Scene/Set Object Active")]
public class SetGameObjectActive : GameEvent {
	public GameObject obj;
	public bool active = true;

	public override void Execute()
	{
		obj.SetActive(active);
	}
}
