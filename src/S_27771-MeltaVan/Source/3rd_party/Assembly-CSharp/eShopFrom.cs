/// <summary>
/// Four shop entry sources valued 0 to 3, with death as the default value.
/// </summary>
public enum eShopFrom
{
	death,
	reward,
	menue,
	startMenue
}
