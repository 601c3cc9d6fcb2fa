/// <summary>
/// Six craft kinds valued 0 to 5 in declared order, with ruby as the default value.
/// </summary>
public enum eCraftType
{
	ruby,
	emerald,
	onyx,
	curse,
	rune,
	essence
}
