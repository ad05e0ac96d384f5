/// <summary>
/// Event asset that changes the chaos balance. A positive chaos value goes to AddChaos. Zero or a
/// negative value goes to AddOrder unchanged; for example, -2 calls AddOrder(-2).
/// </summary>
[Name("Give Chaos")]
public class GiveChaos : GameEvent
{
	public int chaos = 1;

	public override void Execute()
	{
		var chaosManager = ChaosManager.Instance;

		if (chaos > 0)
		{
			chaosManager.AddChaos(chaos);
		}
		else
		{
			chaosManager.AddOrder(chaos);
		}
	}
}
