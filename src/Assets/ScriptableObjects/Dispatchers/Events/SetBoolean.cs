/*
 * Event asset that writes newValue, which defaults to true, into a Boolean asset.
 */
using UnityEngine;

[Name("Booleans/Set Boolean Value")]
	public class SetBooleanValue : GameEvent
	{
		public Boolean boolean;
		public bool newValue = true;

		public override void Execute()
		{
			boolean.isTrue = newValue;
		}
	}
