/// <summary>
/// Six quality tiers valued 0 for normal through 5 for god, in declared order.
/// </summary>
public enum eEnemyQualityType
{
	normal,
	champion,
	rare,
	unique,
	super,
	god
}
