/// <summary>
/// Four spawn distance options valued 0 to 3, with even as the default value.
/// </summary>
public enum eSpawnDistance2Goal
{
	even,
	near2Goal,
	middle,
	far2Goal
}
