/*
 * Event asset that shows the scribe screen for the assigned store.
 */
using UnityEngine;

[Name("Stores/Open Store")]
public class OpenStore : GameEvent
{
	public Store stash;

	public override void Execute()
	{
		ScribeScreen.Instance.Show(stash);
	}
}
