/// <summary>
/// Five skill effect kinds, where none is 0 and the default, and Grenade is 4.
/// </summary>
public enum eSkillEffect
{
	none,
	Components,
	AttackEffect,
	TileEffect,
	Grenade
}
