/// <summary>
/// Four ad kinds valued 0 to 3, with Vid1SP as the default value.
/// </summary>
public enum eShowAdType
{
	Vid1SP,
	Vid2SP,
	Vid1Gold,
	Vid2Gold
}
