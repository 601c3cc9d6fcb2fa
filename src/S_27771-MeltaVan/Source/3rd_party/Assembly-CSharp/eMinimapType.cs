/// <summary>
/// Twelve minimap cell kinds, where none is 0 and the default, and corpse is 11.
/// </summary>
public enum eMinimapType
{
	none,
	floor,
	wall,
	obstacle,
	entry,
	exit,
	exitHub,
	hellgate,
	checkpoint,
	shrine,
	quest,
	corpse
}
