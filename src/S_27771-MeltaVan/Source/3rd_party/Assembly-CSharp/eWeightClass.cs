/// <summary>
/// Six weight classes, where all is 0 and the default, and misc is 5.
/// </summary>
public enum eWeightClass
{
	all,
	dexterity,
	mix,
	strength,
	potion,
	misc
}
