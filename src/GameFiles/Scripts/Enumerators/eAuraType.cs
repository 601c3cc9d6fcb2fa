/// <summary>
/// Ten aura kinds; none comes first, so a default aura value is none.
/// </summary>
public enum eAuraType
{
    none,
    heal,
    speed,
    damage,
    defense,
    fire,
    poison,
    immortal,
    thorns,
    ice
}
