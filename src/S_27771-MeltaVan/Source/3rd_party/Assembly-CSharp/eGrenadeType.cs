/// <summary>
/// Five grenade kinds valued 0 to 4, with spit as the default value.
/// </summary>
public enum eGrenadeType
{
	spit,
	fire,
	poison,
	bait,
	magic
}
