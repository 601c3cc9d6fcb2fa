public enum eEnemyList
{
	active,
	targetable,
	inFight
}
