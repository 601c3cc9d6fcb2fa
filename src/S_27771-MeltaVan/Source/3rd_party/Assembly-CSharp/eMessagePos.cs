/// <summary>
/// Three message positions: up is 0 and the default, center is 1 and down is 2.
/// </summary>
public enum eMessagePos
{
	up,
	center,
	down
}
