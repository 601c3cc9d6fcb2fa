/// <summary>
/// Seven ordered amounts, valued 0 for none through 6 for all, so numeric comparison follows
/// declaration order.
/// </summary>
public enum eCount
{
	none,
	one,
	few,
	normal,
	many,
	crowded,
	all
}
