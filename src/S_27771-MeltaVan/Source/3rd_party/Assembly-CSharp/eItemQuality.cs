/// <summary>
/// Eight quality values, where none is 0, unique is 1 and lowQ is 7, the last.
/// </summary>
public enum eItemQuality
{
	none,
	unique,
	set,
	rare,
	magic,
	highQ,
	normalQ,
	lowQ
}
