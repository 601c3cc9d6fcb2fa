/// <summary>
/// Two skill kinds, where none is 0 and the default, and resurrect is 1.
/// </summary>
public enum eEnemySkillType
{
	none,
	resurrect
}
