/// <summary>
/// Six item origins valued 0 to 5, with inventory as the default value.
/// </summary>
public enum eItemFrom
{
	inventory,
	body,
	stash,
	loot,
	merchant,
	gambler
}
