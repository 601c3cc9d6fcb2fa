/// <summary>
/// Five mixer channels, Master through Action, with implicit values 0 to 4.
/// </summary>
public enum eAudioMixerType
{
    Master,
    Music,
    Ambient,
    Interface,
    Action
}
