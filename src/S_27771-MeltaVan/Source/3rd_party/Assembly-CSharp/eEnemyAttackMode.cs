/// <summary>
/// Six attack modes; none is last at value 5, so the default value is melee.
/// </summary>
public enum eEnemyAttackMode
{
	melee,
	ranged,
	spray,
	grenade,
	rammer,
	none
}
