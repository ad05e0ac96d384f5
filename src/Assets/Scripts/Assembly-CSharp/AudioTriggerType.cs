/// <summary>
/// Six named values, numbered zero to five in declaration order.
/// </summary>
public enum AudioTriggerType
{
	IdleBreak,
	Hit,
	Block,
	Death,
	Victory,
	Item
}
