/// <summary>
/// Three skill trees valued 0 to 2, with Warrior as the default value.
/// </summary>
public enum eSkillTreeType
{
	Warrior,
	Hunter,
	Exorcist
}
