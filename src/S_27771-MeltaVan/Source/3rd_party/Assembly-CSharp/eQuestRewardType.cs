/// <summary>
/// Four reward types valued 0 to 3 in declared order, with XP as the default.
/// </summary>
public enum eQuestRewardType
{
	XP,
	Statpoints,
	Skillpoints,
	Gold
}
