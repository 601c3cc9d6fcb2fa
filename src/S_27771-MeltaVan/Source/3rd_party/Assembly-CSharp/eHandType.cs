/// <summary>
/// Three hand kinds: none is 0 and the default, oneHand is 1 and twoHand is 2.
/// </summary>
public enum eHandType
{
	none,
	oneHand,
	twoHand
}
