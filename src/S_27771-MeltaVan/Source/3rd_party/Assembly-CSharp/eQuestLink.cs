/// <summary>
/// Three quest link kinds: level is 0 and the default, trigger is 1 and enemy is 2.
/// </summary>
public enum eQuestLink
{
	level,
	trigger,
	enemy
}
