/// <summary>
/// Eleven weapon types, where all sits at 8, between sword at 7 and staff at 9.
/// </summary>
public enum eWeaponType
{
	axe,
	bow,
	xbow,
	dagger,
	mace,
	polearm,
	spear,
	sword,
	all,
	staff,
	wand
}
