/// <summary>
/// Ten product identifiers valued 0 to 9, where ToString yields each member name exactly as
/// written.
/// </summary>
public enum eProductID
{
	vip_android,
	vip_25_android,
	vip_35_android,
	vip_45_android,
	upgrade_1_atrium_android,
	upgrade_1_purgatory_android,
	upgrade_1_inferno_android,
	upgrade_2_purgatory_android,
	upgrade_2_inferno_android,
	upgrade_3_inferno_android
}
