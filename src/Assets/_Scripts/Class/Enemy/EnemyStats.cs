/*
 * Enemy stat table asset: maxLevel plus per-level integer arrays for experience, life, defense,
 * damage and attack rating, each next to an AnimationCurve.
 */
using UnityEngine;

public class EnemyStats : ScriptableObject {
    public int maxLevel;
    public int[] experience;            public AnimationCurve experienceCurve;
    public int[] life;                  public AnimationCurve lifeCurve;
    public int[] defense;               public AnimationCurve defenseCurve;
    public int[] damage;                public AnimationCurve damageCurve;
    public int[] attackRating;          public AnimationCurve attackRatingCurve;
}
