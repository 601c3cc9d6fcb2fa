/// <summary>
/// Three particle effects valued 0 to 2, with respawn as the default value.
/// </summary>
public enum eParticleFX
{
	respawn,
	respawnPrepare,
	evilShrineFog
}
