/// <summary>
/// Six merchant kinds valued 0 to 5, with support as the default value.
/// </summary>
public enum eMerchantType
{
	support,
	blacksmith,
	gambler,
	healer,
	sheep,
	identifier
}
