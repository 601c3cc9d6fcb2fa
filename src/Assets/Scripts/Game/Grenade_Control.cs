/*
 * Runs lobbed projectiles ("grenades") from a thrower to a target point, using one reusable pool
 * of objects per grenade type. launchGrenade takes an inactive entry from that type's pool, sets
 * its flight data, and moves it into the active list. Each frame, Update moves every active
 * grenade along its ground-plane direction and changes its height by a sine-shaped vertical rate.
 * When a falling grenade drops below the ground height of its target, the code plays its effect
 * and sound and applies the type's result: a bait via Dungeon_Control, or tile effects via
 * TileEffect_Control. The grenade then goes back to its pool. Initialize must run before any
 * launch.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// none is -1 so the real types start at 0 and can index per-type arrays; System.Enum.GetNames
/// still counts all six names, none included.
/// </summary>
public enum eGrenadeType
{
  none = -1,
  bait,
  spit,
  fire,
  magic,
  poison
}

// instance of a grenade, sitting in stack
public class GrenadeClass
{
  /// <summary>
  /// Pooled scene object, kept inactive while it sits in the pool and reused on each launch.
  /// </summary>
  public GameObject               body;       // body when in scene
                                              // state vars
  public eGrenadeType             type;
  /// <summary>
  /// Unit direction on the ground plane, x and z, from start to target.
  /// </summary>
  public Vector2                  step;       // alone in x, z
  public Vector2                  endPos;     // x, z
  /// <summary>
  /// Horizontal start-to-target distance; Update divides by it, so zero gives NaN.
  /// </summary>
  public float                    distanceFull;
  /// <summary>
  /// Ground height at the target, used as the impact threshold.
  /// </summary>
  public float                    endHeight;

                                              // params to pass to thrower
  public float                    speed;
  public float                    damage;
  /// <summary>
  /// Read only by the bait case, which hands it to addBait.
  /// </summary>
  public float                    life;       // timer for next tile to show effect
  public float                    duration;
  /// <summary>
  /// Radius in tiles of the effect area; 0 places no tile effects.
  /// </summary>
  public int                      range;
  public bool                     fromEnemy;  // can it damage the player?
}

public class Grenade_Control : MonoBehaviour
{
  /// <summary>
  /// These three arrays are indexed by (int)type, so their entries must follow the enum order
  /// starting at bait.
  /// </summary>
  public GameObject[]             grenadeBody;
  public GameObject[]             particleFX;
  public AudioClip[]              sfx;        // on impact

  /// <summary>
  /// Base horizontal speed per type, scaled by distance at launch.
  /// </summary>
  private float[]                 grenadeSpeed;

  /// <summary>
  /// Inactive grenades per type; launch takes index 0 and returns are appended at the end.
  /// </summary>
  private List<GrenadeClass>[]    grenadeStack;     // [type]
  private List<GrenadeClass>      grenadeList = new List<GrenadeClass>();     // active grenades

  private TileEffect_Control      tileEffectControl;
  private Dungeon_Control         dungeonControl;

  private AudioSource             thisAudio;

  private GameObject              grenadesGO;     // hierarchy object
  private Vector2Int              grenadePos;
  /// <summary>
  /// Scratch values recomputed for each grenade inside Update, not kept per grenade.
  /// </summary>
  private float                   elevation;      // for y position depends on distance
  private float                   elevationMulti;
  private float                   speedMulti;
  private float                   distanceNorm;


  /// <summary>
  /// Requires Initialize to have created the pools; pooled and active entries are dropped together.
  /// </summary>
  public void  CleanUp()    // destroy all objects
  {
    for (int i = 0; i < grenadeStack.Length; i++)
    {
      grenadeStack[i].Clear();
    }

    grenadeList.Clear();

    // Pooled bodies are parented under this object, so destroying it also removes every grenade
    // body.
    DestroyImmediate(grenadesGO);           // error in editor, for possible future enemy editor

    // create new hierarchy branch
    grenadesGO = new GameObject("Grenades");
  }

  /// <summary>
  /// Sets up audio, controller lookups and one empty pool per enum name, and must precede
  /// launchGrenade and CleanUp.
  /// </summary>
  public void    Initialize()
  {
    grenadesGO = new GameObject("Grenades");
    thisAudio = gameObject.AddComponent<AudioSource>();
    thisAudio.outputAudioMixerGroup = InstanceFinder.Find<Game_Control>().mixerGame;
    tileEffectControl = InstanceFinder.Find<TileEffect_Control>();
    dungeonControl = InstanceFinder.Find<Dungeon_Control>();

    // init stacks
    grenadeStack = new List<GrenadeClass>[System.Enum.GetNames(typeof(eGrenadeType)).Length];
    grenadeSpeed = new float[System.Enum.GetNames(typeof(eGrenadeType)).Length];

    for (int i = 0; i < System.Enum.GetNames(typeof(eGrenadeType)).Length; i++)
    {
      grenadeStack[i] = new List<GrenadeClass>();
      // Every type starts with the same base speed of 12.
      grenadeSpeed[i] = 12;
    }

    // With speed = 12 * distance * 0.14, horizontal flight time is distance / speed = 1 / 1.68,
    // about 0.6 s, for any distance; a 5-unit throw moves at 8.4 units/s.
    elevationMulti = 18;
    speedMulti = 0.14f;
  }


  /// <summary>
  /// grenadeList is created with the field, so this is safe to run before Initialize while the list
  /// is empty.
  /// </summary>
  private void Update()
  {
    if (grenadeList.Count > 0)
    {
      // Walking backwards lets ReturnFromGrenadeList remove the current entry without skipping the
      // next one.
      for (int i = grenadeList.Count - 1; i >= 0; i--)        // revers for remove from list on the fly
      {
        // Progress along the throw, from 0 at the start to about 1 at the target, based on
        // remaining horizontal distance.
        distanceNorm = 1-Vector2.Distance(new Vector2(grenadeList[i].body.transform.position.x, grenadeList[i].body.transform.position.z), grenadeList[i].endPos) / grenadeList[i].distanceFull;
        // This is a vertical rate, not a height: at progress 0 it is sin(2.5)*18, about +10.8; it
        // crosses zero near progress 0.4, where 1.6*p+2.5 reaches pi, and ends near sin(4.1)*18,
        // about -14.7.
        elevation = Mathf.Sin(distanceNorm * 1.6f + 2.5f) * elevationMulti;   // pi = 3.14 !!!

        Vector3 pos = new Vector3(grenadeList[i].body.transform.position.x + grenadeList[i].step.x * grenadeList[i].speed * Time.deltaTime,
                                  grenadeList[i].body.transform.position.y + elevation * Time.deltaTime,
                                  grenadeList[i].body.transform.position.z + grenadeList[i].step.y * grenadeList[i].speed * Time.deltaTime);




        // A zero distanceFull (start equals target) makes 0/0 above, so the grenade is returned
        // without impact effects.
        if (float.IsNaN(pos.y))   // return if fails
        {
          ReturnFromGrenadeList(grenadeList[i]);
          continue;
        }

        grenadeList[i].body.transform.position = pos;


        // The impact test runs only on the way down, so a target higher than the launch point does
        // not trigger at lift-off.
        if (elevation < 0)   // when goes down
        {
          if (grenadeList[i].endHeight > grenadeList[i].body.transform.position.y)    // impact with ground
          {
            Vector2Int impactTile = Dungeon_Control.Pos2Tile( grenadeList[i].body.transform.position );

            if (particleFX[(int)grenadeList[i].type] != null)
            {
              // The effect instance is destroyed after one second.
              Destroy(Instantiate(particleFX[(int)grenadeList[i].type], grenadeList[i].body.transform.position, Quaternion.identity), 1);
            }

            thisAudio.clip = sfx[(int)grenadeList[i].type];
            thisAudio.Play();

            eDamageType eType;
            float damage    = grenadeList[i].damage;      // is in percent !!!  normally enemy set it up as attack value * damageMul
            float life      = grenadeList[i].life;
            float duration  = grenadeList[i].duration;    // damage for tileEffect
            int   range     = grenadeList[i].range;

            switch (grenadeList[i].type)
            {
              case eGrenadeType.bait:
              dungeonControl.addBait( impactTile, life, duration, range, damage );     
              break;

              case eGrenadeType.spit:
              case eGrenadeType.poison:
              eType = eDamageType.poison;

              // Scans the square around the impact tile and keeps the tiles whose squared distance
              // is strictly below range squared.
              for (int x = impactTile.x - range; x <= impactTile.x + range; x++)
              {
                for (int y = impactTile.y - range; y <= impactTile.y + range; y++)
                {
                  // Because the test is strict, range 1 keeps only the impact tile, and range 2
                  // keeps the 3x3 block (diagonal 2 < 4, but straight distance 2 gives 4, not <
                  // 4).
                  bool inCircle = ((y - impactTile.y) * (y - impactTile.y) + (x - impactTile.x) * (x - impactTile.x) < (range * range));

                  bool fill = false;
                  if (inCircle && dungeonControl.TileIsEmpty(new Vector2Int(x, y)))    // ony put tiles on empty tiles
                  {
                    fill = true;

                    // For wide spits about 40% of tiles get fill false; a range-1 hit always
                    // leaves its single tile unfilled.
                    if (range > 1)     // is not single effect
                    {
                      if ( Random.value > 0.6) fill = false;
                    }
                    else if (x == impactTile.x && y == impactTile.y)
                    {
                      fill = false;
                    }

                    tileEffectControl.AddTileEffect(new Vector2Int(x, y),
                                                    eType,
                                                    damage,
                                                    duration,
                                                    fill,
                                                    grenadeList[i].fromEnemy);
                  } 
                }  
              }
              break;

              case eGrenadeType.fire:
              eType = eDamageType.fire;

              for (int x = impactTile.x - range; x <= impactTile.x + range; x++)
              {
                for (int y = impactTile.y - range; y <= impactTile.y + range; y++)
                {
                  bool inCircle = ((y - impactTile.y) * (y - impactTile.y) + (x - impactTile.x) * (x - impactTile.x) < (range * range));

                  bool fill = false;
                  if (inCircle && dungeonControl.TileIsEmpty(new Vector2Int(x, y)))    // ony put tiles on empty tiles
                  {
                    fill = false;
                    // Fire and magic get fill true on about half of the tiles.
                    if (Random.value > 0.5f) fill = true;

                    tileEffectControl.AddTileEffect(new Vector2Int(x, y),
                                                    eType,
                                                    damage,
                                                    duration,
                                                    fill,
                                                    grenadeList[i].fromEnemy);
                  }
                }
              }
              break;

              case eGrenadeType.magic:
              eType = eDamageType.magic;

              for (int x = impactTile.x - range; x <= impactTile.x + range; x++)
              {
                for (int y = impactTile.y - range; y <= impactTile.y + range; y++)
                {
                  bool inCircle = ((y - impactTile.y) * (y - impactTile.y) + (x - impactTile.x) * (x - impactTile.x) < (range * range));

                  bool fill = false;
                  if (inCircle && dungeonControl.TileIsEmpty(new Vector2Int(x, y)))    // ony put tiles on empty tiles
                  {
                    fill = false;
                    if (Random.value > 0.5f) fill = true;

                    tileEffectControl.AddTileEffect(new Vector2Int(x, y),
                                                    eType,
                                                    damage,
                                                    duration,
                                                    fill,
                                                    grenadeList[i].fromEnemy);
                  }
                }
              }
              break;
            }

            // Reached only after impact; grenades still in flight stay in the list.
            ReturnFromGrenadeList(grenadeList[i]);      // gets here when new position hits the ground
          }
        }
      }
    }
  }


  // launch grenade simple from one point to another one using 2d step and elevation with time to middle
  // start height param is a minimum to get destination !!! (in fact, for arrow is their ground plane 2m above ground) 
  // for needs of bait, trap, spits... need that tile effects are getting from thrower class

  public void  launchGrenade( Vector3 startPos, Vector3 endPos, Quaternion rotation, eGrenadeType type, float damage, float duration, int range = 0, bool fromEnemy = true, float life = 0)
  {
    // A target whose ground height is below -50 launches nothing.
    if (Dungeon_Control.GetHeight(endPos) < -50) return;          // fix weird launch

    // After refilling an empty pool, index 0 is the newly created entry.
    if (grenadeStack[(int)type].Count == 0)  EnlargeGrenadeStack(type);

    grenadeStack[(int)type][0].fromEnemy = fromEnemy;
    grenadeStack[(int)type][0].type = type;
    grenadeStack[(int)type][0].endPos = new Vector2(endPos.x, endPos.z);
    grenadeStack[(int)type][0].distanceFull = Vector2.Distance(new Vector2(startPos.x, startPos.z), new Vector2(endPos.x, endPos.z));
    grenadeStack[(int)type][0].step = GetStep(startPos, endPos);
    // Speed grows with distance, so every throw takes about the same time; see the worked figure
    // in Initialize.
    grenadeStack[(int)type][0].speed = grenadeSpeed[(int)type] * (grenadeStack[(int)type][0].distanceFull * speedMulti);
    grenadeStack[(int)type][0].endHeight = Dungeon_Control.GetHeight(endPos); 
    grenadeStack[(int)type][0].damage = damage;
    grenadeStack[(int)type][0].life = life;
    grenadeStack[(int)type][0].duration = duration;
    grenadeStack[(int)type][0].range = range;

    grenadeStack[(int)type][0].body.SetActive(true);
    // Starts 0.8 above the given start point.
    grenadeStack[(int)type][0].body.transform.position = new Vector3(startPos.x, startPos.y+0.8f, startPos.z);
    grenadeStack[(int)type][0].body.transform.rotation = rotation;

    if (grenadeStack[(int)type][0].body.GetComponent<AudioSource>() != null)
    {
      grenadeStack[(int)type][0].body.GetComponent<AudioSource>().Play();
    }


    // put animation here
    Animation anim = grenadeStack[(int)type][0].body.GetComponent<Animation>();
    if (anim != null)
    {
      foreach (AnimationState state in anim) 
      {
        state.speed = 1;
      }
      // Resets every clip speed to 1 and plays the default clip, which must be set when an
      // Animation is present.
      anim.Play(anim.clip.name);
    }


    // add in active list
    grenadeList.Add(grenadeStack[(int)type][0]);
    // Moves the configured entry out of the pool; the same object is now only in the active list.
    grenadeStack[(int)type].RemoveAt(0);
  }



  /// <summary>
  /// Returns a zero vector when both points share x and z, so such a grenade moves only vertically.
  /// </summary>
  private Vector2 GetStep(Vector3 a, Vector3 b)
  {
    Vector2 a2 = new Vector2(a.x, a.z);
    Vector2 b2 = new Vector2(b.x, b.z);
    return (b2 - a2).normalized;
  }

  private void   EnlargeGrenadeStack(eGrenadeType type)
  {
    grenadeStack[(int)type].Add( new GrenadeClass() );
    // The pool is empty when this is called, so index 0 is the entry just added.
    grenadeStack[(int)type][0].body = Instantiate( grenadeBody[(int)type] );
    grenadeStack[(int)type][0].type = type;
    grenadeStack[(int)type][0].body.transform.parent = grenadesGO.transform;
    grenadeStack[(int)type][0].body.SetActive(false);
  }

  /// <summary>
  /// Stops the body's looping audio, hides it, and makes it available to the next launch of its
  /// type.
  /// </summary>
  private void ReturnFromGrenadeList(GrenadeClass grenade)
  {
    // deactivate body components
    grenadeList.Remove(grenade);
    if (grenade.body.GetComponent<AudioSource>() != null)
    {
      grenade.body.GetComponent<AudioSource>().Stop();
    }

    grenade.body.SetActive(false);

    // add to stack
    grenadeStack[(int)grenade.type].Add(grenade);
  }


}
