/// <summary>
/// Four enemy quest actions valued 0 for spawned through 3 for kill, in declared order.
/// </summary>
public enum eQuestEnemyAction
{
	spawned,
	find,
	attack,
	kill
}
