/// <summary>
/// Three dot colors, where standard is 0 and therefore the default value.
/// </summary>
public enum eDotColor
{
	standard,
	poison,
	freeze
}
