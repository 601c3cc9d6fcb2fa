/// <summary>
/// Four speaker kinds valued 0 to 3, with voice as the default value.
/// </summary>
public enum eEnemySpeakerType
{
	voice,
	weapon,
	body,
	fx
}
