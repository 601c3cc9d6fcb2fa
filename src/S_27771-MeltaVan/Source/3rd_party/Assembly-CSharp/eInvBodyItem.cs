/// <summary>
/// Thirteen body slots valued 0 to 12, where ring1 is 9, ring2 is 11 and gold is 12.
/// </summary>
public enum eInvBodyItem
{
	relic,
	amulet,
	helm,
	potion,
	ranged,
	melee,
	armor,
	shield,
	gloves,
	ring1,
	boots,
	ring2,
	gold
}
