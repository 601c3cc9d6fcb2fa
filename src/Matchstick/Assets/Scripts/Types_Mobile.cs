/*
 * Holds the state of one missile in flight: the attack it carries, its scene body, speed, current
 * and previous grid tile, and impact data such as radius, distance travelled and enemy hit.
 */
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
