/*
 * Asset for one enemy quality tier: an FX shader with colour and strength, an outline colour,
 * multiplier values for stats and AI ranges, per-state multipliers, then additive values and name
 * prefixes.
 */
using UnityEngine;

public class EnemyQualityClass : ScriptableObject {
    public eEnemyQualityType qualityType;

    [Header("FX Shader Settings")]
    public Shader fxShader;
    public Color fxColor;
    public float fxStrength;

    [Header("Outline Settings")]
    public Color outlineColor;

    [Header("Multiply Value")]
    public float experience;
    public float life;
    public float mana;
    public float rushSpeed;
    public float damage;
    public float attackRating;
    public float attackSpeed;
    public float attackRate;
    public float defenseRating;
    public float spotRange;
    public float chanceToSpot;
    public float agroRange;
    public float agroDuration;
    public float rushRange;
    public float alertChance;
    [System.Serializable]
    public struct strStateMulti {
        public eEnemyState state;
        public float multiplier;
    }
    public strStateMulti[] enemyState;

    [Header("Add Value")]
    public float regeneration;
    public float chanceToCrit;
    public float chanceToBlock;
    public float resistances;
    /// <summary>
    /// Sits among the additive values but holds name prefix strings, not a number.
    /// </summary>
    public string[] monPrefix;
    public float resurrectAbilityAdd;
}
