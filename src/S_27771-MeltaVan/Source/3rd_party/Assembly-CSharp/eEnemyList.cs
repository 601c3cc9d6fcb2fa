/// <summary>
/// roaming aliases active, so both equal 0 and compare equal, leaving three distinct values.
/// </summary>
public enum eEnemyList
{
	active,
	targetable,
	inFight,
	roaming = active
}
