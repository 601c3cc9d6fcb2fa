/// <summary>
/// Three level kinds: standard is 0 and the default, hub is 1 and hell is 2.
/// </summary>
public enum eLevelType
{
	standard,
	hub,
	hell
}
