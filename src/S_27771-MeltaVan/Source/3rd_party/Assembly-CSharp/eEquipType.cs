/// <summary>
/// Six equip kinds valued 0 to 5, with oneHand as the default value.
/// </summary>
public enum eEquipType
{
	oneHand,
	twoHand,
	spear,
	bow,
	shield,
	helmet
}
