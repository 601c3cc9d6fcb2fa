/// <summary>
/// Five reward qualities valued 0 for normal through 4 for unique, in declared order.
/// </summary>
public enum eQuestRewardItemQuality
{
	normal,
	magic,
	rare,
	set,
	unique
}
