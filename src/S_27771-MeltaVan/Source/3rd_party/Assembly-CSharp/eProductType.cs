/// <summary>
/// Three product kinds: VIP is 0 and the default, UpgradeLevelCap is 1 and ShowAd is 2.
/// </summary>
public enum eProductType
{
	VIP,
	UpgradeLevelCap,
	ShowAd
}
