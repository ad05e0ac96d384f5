/// <summary>
/// Item kinds with explicit values declared out of numeric order: 1000, 100, 500.
/// </summary>
public enum ItemType
{
	Trinket = 1000,
	Equipment = 100,
	Consumable = 500
}
