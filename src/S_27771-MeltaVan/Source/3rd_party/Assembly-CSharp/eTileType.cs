/// <summary>
/// Four tile types: none is 0 and the default, empty is 1, wall 2 and obstacle 3.
/// </summary>
public enum eTileType
{
	none,
	empty,
	wall,
	obstacle
}
