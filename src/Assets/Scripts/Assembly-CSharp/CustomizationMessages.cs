/// <summary>
/// Seven named values, numbered zero to six in declaration order.
/// </summary>
public enum CustomizationMessages
{
	CustomizeOpened,
	CustomizeClosed,
	CustomizeUnitChanged,
	CustomizeEquipmentChanged,
	CustomizeItemUsed,
	CustomizeSkillChanged,
	AttributeUnlocked
}
