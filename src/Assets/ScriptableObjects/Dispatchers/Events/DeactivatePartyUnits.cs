/*
 * Event asset that hides the GameObject of each unit in the party's active-units list.
 */
using UnityEngine;

[Name("Party/Disable Units")]
	public class DeactivatePartyUnits : GameEvent
	{
		public override void Execute()
		{
			// The list itself is not changed; only the objects are deactivated.
			for (int i = 0; i < PartyManager.Instance.activeUnits.Count; i++)
			{
				PartyManager.Instance.activeUnits[i].gameObject.SetActive(false);
			}
		}
	}
