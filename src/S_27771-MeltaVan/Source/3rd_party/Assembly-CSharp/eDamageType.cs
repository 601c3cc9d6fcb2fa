/// <summary>
/// Six damage kinds valued 0 for physic through 5 for ice, with physic as the default.
/// </summary>
public enum eDamageType
{
	physic,
	fire,
	poison,
	bleeding,
	magic,
	ice
}
