/// <summary>
/// Three attribute requirements valued 0 to 2, with strength as the default value.
/// </summary>
public enum eRequirement
{
	strength,
	dexterity,
	vitality
}
