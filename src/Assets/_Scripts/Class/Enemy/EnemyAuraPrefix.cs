/*
 * ScriptableObject asset mapping each aura type to name IDs, which go between the quality prefix
 * and the monster suffix in enemy names.
 */
using UnityEngine;

public class EnemyAuraPrefix : ScriptableObject {
    [System.Serializable]
    public struct strAuraPrefixName {
        public eAuraType auraType;
        public string[] nameID;
    }

    [Header("Enemy Name = Quality.Prefix + nameID + Monster.Suffix")]
    public strAuraPrefixName[] monSpecialStats;
}
