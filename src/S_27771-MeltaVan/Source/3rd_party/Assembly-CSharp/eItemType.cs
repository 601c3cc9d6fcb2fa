/// <summary>
/// Thirteen item types valued 0 for melee through 12 for quest, in declared order.
/// </summary>
public enum eItemType
{
	melee,
	ranged,
	armor,
	helm,
	gloves,
	boots,
	shield,
	potion,
	amulet,
	ring,
	relic,
	gold,
	quest
}
