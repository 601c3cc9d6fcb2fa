/// <summary>
/// Five sector sets valued 0 for courtyard through 4 for mines, in declared order.
/// </summary>
public enum eSectorSet
{
	courtyard,
	winery,
	abbey,
	apocalypse,
	mines
}
