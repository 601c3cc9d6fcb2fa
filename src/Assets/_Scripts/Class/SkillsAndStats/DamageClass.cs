/// <summary>
/// Immutable damage description. Type, scale, duration and infectOther are readonly and are set
/// only by the two constructors: one copies another instance, the other fills in a per-type default
/// duration when none is given.
/// </summary>
[System.Serializable]
public class DamageClass {
    public readonly eDamageType type;
    public readonly float scale;
    public readonly float duration;
    public readonly float infectOther;
    
    /// <summary>
    /// Copies all four values field by field, so other must not be null.
    /// </summary>
    public DamageClass(DamageClass other) {
        duration = other.duration;
        scale = other.scale;
        type = other.type;
        infectOther = other.infectOther;
    }

    public DamageClass(eDamageType type, float scale, float duration = 0, float infectOther = 0) {
        this.type = type;
        this.scale = scale;
        this.duration = duration;
        this.infectOther = infectOther;

        // A duration of 0, whether passed or defaulted, is replaced by the type's default: poison
        // 6, bleeding 10, ice 3, and every other type stays 0. For example, (poison, 1.5) gives
        // duration 6.
        if (duration == 0) {
            switch (type) {
                case eDamageType.physic: this.duration = 0.0f; break;
                case eDamageType.fire: this.duration = 0.0f; break;
                case eDamageType.poison: this.duration = 6.0f; break;
                case eDamageType.bleeding: this.duration = 10.0f; break;
                case eDamageType.magic: this.duration = 0.0f; break;
                case eDamageType.ice: this.duration = 3.0f; break;
            }
        }
    }
}
