/*
 * Event asset that equips the unit with identifier Hellaron with either a chaos or an order skill,
 * depending on the chaos balance.
 */
using UnityEngine;

[Name("Set Hellaron Skill")]
public class SetHellaronSkill : GameEvent
{

	public Skill chaosSkill;
	public Skill orderSkill;
	public override void Execute()
	{
		var chaosManager = ChaosManager.Instance;
		var hellaron = PartyManager.Instance.GetUnit("Hellaron");
		// A missing unit logs an error and leaves everything unchanged.
		if (hellaron == null)
		{
			Debug.LogError("Tried to Set Hellaron Skill without a Hellaron in PartyManager!");
			return;
		}

		// A tie goes to chaos. For example, a ChaosDifference of 0 equips chaosSkill, and -1
		// equips orderSkill.
		if (chaosManager.ChaosDifference >= 0)
		{
			// Both branches pass the same second argument, 2, so only the chosen skill differs.
			hellaron.EquipSkill(chaosSkill, 2);
		}
		else
		{
			hellaron.EquipSkill(orderSkill, 2);
		}
	}
}
