/// <summary>
/// Seven tile shapes valued 0 for empty through 6 for four, in declared order.
/// </summary>
public enum eSectorTileType
{
	empty,
	blocked,
	deadEnd,
	two90,
	two180,
	three,
	four
}
