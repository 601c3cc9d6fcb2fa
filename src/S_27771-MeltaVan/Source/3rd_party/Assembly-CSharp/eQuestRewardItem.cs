/// <summary>
/// Ten reward item kinds, where none is 0 and the default, and potion is 9.
/// </summary>
public enum eQuestRewardItem
{
	none,
	armor,
	boots,
	ranged,
	gloves,
	helmet,
	melee,
	jewelry,
	shield,
	potion
}
