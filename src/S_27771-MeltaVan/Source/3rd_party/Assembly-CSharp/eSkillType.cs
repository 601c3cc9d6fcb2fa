/// <summary>
/// Three skill types: active is 0 and the default, passive is 1 and booster is 2.
/// </summary>
public enum eSkillType
{
	active,
	passive,
	booster
}
