/// <summary>
/// Five attack modes; none is last, so its underlying value is 4.
/// </summary>
public enum eAttackMode
{
    fist,
    melee,
    ranged,
    auto,
    none
}
