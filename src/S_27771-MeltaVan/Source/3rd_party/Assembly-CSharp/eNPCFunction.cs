/// <summary>
/// Three NPC functions valued 0 to 2, with merchant as the default value.
/// </summary>
public enum eNPCFunction
{
	merchant,
	crafter,
	traveler
}
