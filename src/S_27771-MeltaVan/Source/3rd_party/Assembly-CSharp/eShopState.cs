/// <summary>
/// Three shop states: none is 0 and the default, showBonus is 1 and addBonus is 2.
/// </summary>
public enum eShopState
{
	none,
	showBonus,
	addBonus
}
