using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/////////////////////////////////////////////////////
//// CLASS: Missile: For all Ranged and magic weapon usage
/////////////////////////////////////////////////////

public class MissileClass
{
    public UserAttack userAttack;
    public GameObject body;
    public float speed;
    public Vector2Int pos;
    public Vector2Int oldPos;

    public eMissFX fx;

    // Special
    public Enemy_Control fromEnemy;
    public float pierceChance;

    // Impact
    public float hitRadius;
    public float impactDistance;
    public float traveled;
    public Enemy_Control impactEnemy;
}

/////////////////////////////////////////////////////
//// CLASS: Grenade: Thrown objects with area effect
/////////////////////////////////////////////////////

public class GrenadeClass
{
    public GameObject body;
    public Vector2 step;
    public float speed;
    public eGrenadeType type;

    // Flight
    public float distanceFull;
    public Vector2 endPos;
    public float endHeight;

    // Effect
    public float damage;
    public float life;
    public float duration;
    public float range;
    public bool fromEnemy;
}
