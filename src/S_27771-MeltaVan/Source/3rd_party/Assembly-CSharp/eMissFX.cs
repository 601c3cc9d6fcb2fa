/// <summary>
/// Six miss effects; none is last at value 5, so the default value is physic.
/// </summary>
public enum eMissFX
{
	physic,
	fire,
	poison,
	magic,
	ice,
	none
}
