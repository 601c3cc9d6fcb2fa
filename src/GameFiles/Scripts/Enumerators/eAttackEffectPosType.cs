/// <summary>
/// Two places an attack effect can be positioned: the target or the player.
/// </summary>
public enum eAttackEffectPosType
{
    onTargetPos,
    onPlayerPos
}
