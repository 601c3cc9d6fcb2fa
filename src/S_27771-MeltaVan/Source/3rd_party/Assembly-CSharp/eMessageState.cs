/// <summary>
/// Three message phases valued 0 to 2 in declared order, with fadeIn as the default.
/// </summary>
public enum eMessageState
{
	fadeIn,
	stay,
	fadeOut
}
