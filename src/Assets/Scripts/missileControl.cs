/*
 * Pools and moves missiles, with one pool per eMissFX index in missileStack and separate active
 * lists for player and enemy missiles. A launch takes the first pooled entry, growing the pool by
 * one when it is empty; every removal plays the hit effects and puts the missile back in its own
 * pool. At launch, a player missile looks ahead with a linecast to fix its target and impact
 * distance, and hits when its travelled distance reaches that value. A hit can spawn tile effects,
 * splinter damage or a pierce that picks a new target. Enemy missiles are checked only when they
 * enter a new tile: against walls, against a lost owner, and against distance to the player.
 * Initialize must run before Update, because splinterList and missileStack are null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class missileControl : MonoBehaviour
{
    /// <summary>
    /// Per-effect settings. The missile array is indexed by (int)eMissFX, so its order must follow
    /// the enum.
    /// </summary>
    [Serializable] public struct structMissile
    {
        public eMissFX type;
        public GameObject body;
        public float hitRadius;
        public GameObject hitFxParticle;
        public AudioClip[] hitFxAudioclip;
    }
    public structMissile[] missile;
    public List<MissileClass> missilesPlayer = new List<MissileClass>();
    public List<MissileClass> missilesEnemy = new List<MissileClass>();

    /// <summary>
    /// Inactive missiles waiting to be reused, one list per effect index.
    /// </summary>
    public List<MissileClass>[] missileStack;
    private Dungeon_Control dungeonControl;
    public Player_Control playerControl;
    private Game_Control gameControl;

    public AudioSource thisAudio;
    public AudioClip[] sfxSplinter;

    /// <summary>
    /// Pending splinter damage, applied in Update once Time.time passes startTime.
    /// </summary>
    public struct strSplinter
    {
        public float startTime;
        public Enemy_Control enemy;
        public float damage;
    }
    public List<strSplinter> splinterList = null;

    private GameObject missilesGO;
    private Vector2Int misPos;
    private float traveled;
    private Camera gameCam;
    private LayerMask maskEnemyCol = 1 << 11;
    /// <summary>
    /// Shared hit result that every linecast in this class overwrites.
    /// </summary>
    private RaycastHit colHit = new RaycastHit();

    //==============================================================================
    public void CleanUp()
    {
        for (int i = 0; i < missileStack.Length; ++i)
        {
            // Pooled missiles are children of missilesGO, which is destroyed below, so the pools
            // must be emptied too or they would hold destroyed bodies.
            missileStack[i].Clear();
        }

        splinterList.Clear();
        missilesPlayer.Clear();
        missilesEnemy.Clear();
        DestroyImmediate(missilesGO);
        // A fresh parent is needed because EnlargeMissileStack parents new bodies to missilesGO.
        missilesGO = new GameObject("Missiles");        
    }

    //==============================================================================
    public void Initialize()
    {
        dungeonControl = InstanceFinder.Find<Dungeon_Control>();
        gameControl = InstanceFinder.Find<Game_Control>();
        gameCam = gameControl.gameCam.GetComponent<Camera>();

        missilesGO = new GameObject("Missiles");
        thisAudio = this.gameObject.AddComponent<AudioSource>();
        gameControl.SetupAudioSource(thisAudio, eAudioMixerType.Action);
        splinterList = new List<strSplinter>();
        
        // Five slots indexed by casting eMissFX, so every effect value used must be 0 to 4.
        missileStack = new List<MissileClass>[5];
        missileStack[(int)eMissFX.physic] = new List<MissileClass>();
        missileStack[(int)eMissFX.fire] = new List<MissileClass>();
        missileStack[(int)eMissFX.ice] = new List<MissileClass>();
        missileStack[(int)eMissFX.poison] = new List<MissileClass>();
        missileStack[(int)eMissFX.magic] = new List<MissileClass>();
    }

    //==============================================================================
    private void Update()
    {
        // CHECK IF DELAYED SPLINTERS CAN HIT THE ENEMY
        if (splinterList.Count > 0)
        {
            // Iterating backwards lets RemoveAt run without skipping entries.
            for (int n=splinterList.Count-1; n>=0; --n)
            {
                // A splinter whose enemy is destroyed or dead is dropped without dealing damage.
                if (splinterList[n].enemy != null && splinterList[n].enemy.AI.isAlive)
                {
                    if (Time.time > splinterList[n].startTime)
                    {
                        // Moves this object to the enemy so the sound plays from that spot.
                        transform.position = splinterList[n].enemy.transform.position;
                
                        thisAudio.clip = sfxSplinter[UnityEngine.Random.Range(0, sfxSplinter.Length)];
                        thisAudio.Play();

                        splinterList[n].enemy.ApplyDamageToLife(new DamageClass(eDamageType.physic, splinterList[n].damage));

                        splinterList.RemoveAt(n);
                    }
                } else
                {
                    splinterList.RemoveAt(n);
                }
            }
        }


        // MOVE PLAYER-FIRED MISSILES
        if (missilesPlayer.Count > 0)
        {
            
            // Reversed so that removing the current missile does not shift the ones still to be
            // visited.
            for (int m=missilesPlayer.Count-1; m>=0; --m)
            {
                // The traveled field here holds only this frame's step; the missile's own traveled
                // field accumulates the total.
                traveled = missilesPlayer[m].speed * Time.deltaTime;
                missilesPlayer[m].body.transform.Translate(Vector3.forward * traveled);
                missilesPlayer[m].traveled += traveled;

                if (missilesPlayer[m].traveled >= missilesPlayer[m].impactDistance)
                {
                    // MISSILE HIT - CHECK TILE EFFECTS
                    if (missilesPlayer[m].userAttack != null && missilesPlayer[m].userAttack.tileEffectAtTarget != null && UnityEngine.Random.value < missilesPlayer[m].userAttack.tileEffectAtTarget.chance / 100)
                    {
                        TileEffect_Control tileEffectControl = InstanceFinder.Find<TileEffect_Control>();
                        Vector2Int missPos = Dungeon_Control.Pos2Tile(missilesPlayer[m].body.transform.position);
                        // The radius is twice spawnRange, truncated to an int, and the test is
                        // strict. For rangeTmp 2 that covers the centre, four edge neighbours and
                        // four diagonals (1+1 < 4), 9 tiles in all, but not (2,0). A rangeTmp of 0
                        // covers nothing.
                        int rangeTmp = (int) missilesPlayer[m].userAttack.tileEffectAtTarget.spawnRange * 2;
                        float timeTmp = 6;
                        eDamageType fxDamageType = missilesPlayer[m].userAttack.tileEffectAtTarget.type;
                        float fxDamage = missilesPlayer[m].userAttack.tileEffectAtTarget.damage;

                        for (int x = missPos.x - rangeTmp; x <= missPos.x + rangeTmp; ++x)
                        {
                            for (int y = missPos.y - rangeTmp; y <= missPos.y + rangeTmp; ++y)
                            {
                                bool withinCircle = (y - missPos.y) * (y - missPos.y) + (x - missPos.x) * (x - missPos.x) < rangeTmp * rangeTmp;
                                // Only empty tiles get an effect. For radii above 1, about a
                                // quarter of them get noRain false at random; for radius 1, only
                                // the centre tile does.
                                bool noRain = false;
                                if (withinCircle && dungeonControl.TileIsEmpty(new Vector2Int(x, y)))
                                {
                                    noRain = true;
                                    if (rangeTmp > 1)   // create some clustering
                                    {
                                        if (UnityEngine.Random.value > 0.75)
                                        {
                                            noRain = false;
                                        }  
                                    } else if (x == missPos.x && y == missPos.y)
                                    {
                                        noRain = false;
                                    }

                                    tileEffectControl.AddTileEffect(new Vector2Int(x, y), fxDamageType, fxDamage, timeTmp, noRain);
                                }
                            }
                        }
                    }

                    // MISSILE HIT TARGET?
                    if (missilesPlayer[m].impactEnemy != null && missilesPlayer[m].impactEnemy.AI.isAlive)
                    {
                        // The splinter roll below uses the player's ranged attack chance as a
                        // percentage, not a value stored on the missile.
                        playerControl.HitEnemy(missilesPlayer[m].impactEnemy, missilesPlayer[m].userAttack);

                        // SPLINTER?
                        if (UnityEngine.Random.value < playerControl.attack[(int)eAttackMode.ranged].splinterChance / 100)
                        {
                            playerControl.SplinterDamage(missilesPlayer[m].impactEnemy);
                            // remove missile
                            ReturnFromMissilesPlayer(missilesPlayer[m]);
                            // Break ends this frame's pass over player missiles, so missiles at
                            // lower indices move again next frame.
                            break;
                        }

                        // PIERCE?
                        if (UnityEngine.Random.value < missilesPlayer[m].pierceChance)
                        {
                            ParticleSystem ps = missilesPlayer[m].body.transform.GetComponentInChildren<ParticleSystem>();
                            // Stopping and then playing restarts the effect so it replays on each
                            // pierce.
                            if (ps != null && ps.transform.tag == "pierceFX")
                            {
                                ps.Stop();
                                ps.Play();
                            }
                            
                            // SEARCH FOR A NEW TARGET
                            Vector3 targetDir = missilesPlayer[m].body.transform.position + missilesPlayer[m].body.transform.forward * 20f;
                            if (Physics.Linecast(missilesPlayer[m].body.transform.position, targetDir, out colHit, maskEnemyCol))
                            {
                                missilesPlayer[m].impactEnemy = colHit.transform.GetComponent<Enemy_Control>();
                                missilesPlayer[m].impactDistance = Vector3.Distance(colHit.point, missilesPlayer[m].body.transform.position);
                                missilesPlayer[m].traveled = 0;
                            } else
                            {
                                missilesPlayer[m].impactEnemy = null;
                                missilesPlayer[m].impactDistance = 20;
                                missilesPlayer[m].traveled = 0;
                            }
                        } else
                        {
                            // remove missile
                            ReturnFromMissilesPlayer(missilesPlayer[m]);
                            break;
                        }

                    } else
                    {
                        // remove missile
                        ReturnFromMissilesPlayer(missilesPlayer[m]);
                        break;
                    }
                } 


                #region Check if missile is outside the floor tile or behind a wall tile ========
                // Bounds and wall checks run only when the missile enters a new tile, which avoids
                // a camera projection and tile lookup every frame.
                misPos = Dungeon_Control.Pos2Tile (missilesPlayer[m].body.transform.position);
                if (misPos != missilesPlayer[m].oldPos)
                {
                    missilesPlayer[m].oldPos = misPos;

                    var viewpos = gameCam.WorldToViewportPoint(missilesPlayer[m].body.transform.position);
                    // Rect.Contains uses the viewport point's x and y, so missiles leave once they
                    // move outside the targetable screen area.
                    if (!gameControl.rectTargetable.Contains(viewpos) || dungeonControl.TileOutOrWallBlocked(misPos))
                    {
                        ReturnFromMissilesPlayer(missilesPlayer[m]);
                    }
                }
                #endregion
            }
        }


        // MOVE ENEMY-FIRED MISSILES
        if (missilesEnemy.Count > 0)
        {
            for (int m = missilesEnemy.Count-1; m>=0; --m)
            {
                missilesEnemy[m].body.transform.Translate(Vector3.forward * missilesEnemy[m].speed * Time.deltaTime);

                misPos = Dungeon_Control.Pos2Tile(missilesEnemy[m].body.transform.position);
                // Collision is checked only on tile changes, so a missile that comes within
                // hitRadius while still in one tile counts only after it crosses into the next.
                if (misPos != missilesEnemy[m].oldPos)
                {
                    missilesEnemy[m].oldPos = misPos;

                    // If dungeon wasn't build correctly setToPos turn up out of the dungeon range
                    // So the following function can not return a correct index in the tiles[] array and the game will crash
                    float distance = Vector2.Distance(new Vector2(missilesEnemy[m].body.transform.position.x, missilesEnemy[m].body.transform.position.z), new Vector2(playerControl.transform.position.x, playerControl.transform.position.z));

                    // A missile whose owner is gone is removed without damage, and walls are
                    // checked before any hit on the player.
                    if (dungeonControl.TileOutOrWallBlocked(misPos) || missilesEnemy[m].fromEnemy == null)
                    {
                        ReturnFromMissilesEnemy(missilesEnemy[m]);
                    } else if (distance < missilesEnemy[m].hitRadius)
                    {
                        if (missilesEnemy[m].fromEnemy != null)
                        {
                            // The hit's effect comes from the firing enemy's MakeDamage, not from
                            // this class.
                            missilesEnemy[m].fromEnemy.MakeDamage();
                        }
                        ReturnFromMissilesEnemy(missilesEnemy[m]);
                    }
                }
            }
        }
    }

    //==============================================================================
    public void launchMissilePlayer(Vector3 launchPos, Quaternion rotation, float pierceChance, UserAttack newUserAttack, eMissFX missFX = eMissFX.physic)
    {
        // Player missiles always fly at 25. The linecast reaches 20 units ahead, and without a hit
        // impactDistance is 20 because forward is a unit vector.
        int index = (int)missFX;

        if (missileStack[index].Count == 0)
        {
            // Grows the pool by one so that index 0 below always exists.
            EnlargeMissileStack(index);
        }

        missileStack[index][0].userAttack = newUserAttack;

        missileStack[index][0].speed = 25;
        missileStack[index][0].body.SetActive(true);
        missileStack[index][0].body.transform.position = launchPos;
        missileStack[index][0].body.transform.rotation = rotation;
        missileStack[index][0].pierceChance = pierceChance;
        // oldPos is seeded with the launch tile, so the first tile check in Update fires only
        // after the missile leaves it.
        missileStack[index][0].oldPos = Dungeon_Control.Pos2Tile(missileStack[index][0].body.transform.position);

        Vector3 targetDir = launchPos + missileStack[index][0].body.transform.forward * 20f;
        if (Physics.Linecast(launchPos, targetDir, out colHit, maskEnemyCol))
        {
            missileStack[index][0].impactEnemy = colHit.transform.GetComponent<Enemy_Control>();
            missileStack[index][0].impactDistance = Vector3.Distance(colHit.point, launchPos);
        }
        else
        {
            missileStack[index][0].impactEnemy = null;
            missileStack[index][0].impactDistance = Vector3.Distance(targetDir, launchPos);
        }

        missileStack[index][0].traveled = 0;
        missilesPlayer.Add(missileStack[index][0]);
        // The missile is added to the active list before it is removed from the pool, so it is
        // never out of both lists.
        missileStack[index].RemoveAt(0);
    }

    //==============================================================================
    public void launchMissileEnemy (Enemy_Control enemy, Transform missTransform, eMissFX fx)
    {
        int index = (int)fx;

        if (missileStack[index].Count == 0)
        {
            EnlargeMissileStack(index);
        }

        missileStack[index][0].fromEnemy = enemy;
        // Enemy missiles fly at 15, except magic at 4, and start 1.5 units above the launch
        // transform.
        missileStack[index][0].speed = 15;
        if (fx == eMissFX.magic)
        {
            missileStack[index][0].speed = 4;
        }
        missileStack[index][0].body.SetActive(true);
        missileStack[index][0].body.transform.position = new Vector3(missTransform.transform.position.x, missTransform.transform.position.y + 1.5f, missTransform.transform.position.z);
        missileStack[index][0].body.transform.rotation = missTransform.transform.rotation;
        missileStack[index][0].oldPos = Dungeon_Control.Pos2Tile(missileStack[index][0].body.transform.position);
        missilesEnemy.Add(missileStack[index][0]);
        missileStack[index].RemoveAt(0);
    }

    //==============================================================================
    private void EnlargeMissileStack(int fx)
    {
        // Callers invoke this only when the list is empty, so index 0 is the new entry configured
        // below.
        missileStack[fx].Add(new MissileClass());
        missileStack[fx][0].body = Instantiate(missile[fx].body);
        missileStack[fx][0].hitRadius = missile[fx].hitRadius;
        missileStack[fx][0].fx = (eMissFX)fx;
        // Parenting under missilesGO lets CleanUp dispose of every pooled body at once.
        missileStack[fx][0].body.transform.parent = missilesGO.transform;
        missileStack[fx][0].body.SetActive(false);
    }

    //==============================================================================
    private void ReturnFromMissilesPlayer (MissileClass miss)
    {
        // Effects play at the missile's current position before it is deactivated and returned to
        // the pool matching its fx.
        PlayHitFX(miss);

        missilesPlayer.Remove(miss);
        miss.body.SetActive(false);
        missileStack[(int)miss.fx].Add(miss);
    }

    //==============================================================================
    private void ReturnFromMissilesEnemy(MissileClass miss)
    {
        PlayHitFX(miss);

        missilesEnemy.Remove(miss);
        miss.body.SetActive(false);
        missileStack[(int)miss.fx].Add(miss);
    }

    //==============================================================================
    private void PlayHitFX(MissileClass miss)
    {
        if (missile[(int)miss.fx].hitFxParticle != null)
        {
            // The particle instance is destroyed after one second.
            Destroy(Instantiate(missile[(int)miss.fx].hitFxParticle, miss.body.transform.position, miss.body.transform.rotation), 1.0f);
        }

        if (missile[(int)miss.fx].hitFxAudioclip!=null && missile[(int)miss.fx].hitFxAudioclip.Length > 0)
        {
            // Moves the shared AudioSource to the impact point before playing a random clip from
            // the list.
            transform.position = miss.body.transform.position;
            thisAudio.clip = missile[(int)miss.fx].hitFxAudioclip[UnityEngine.Random.Range(0, missile[(int)miss.fx].hitFxAudioclip.Length)];
            thisAudio.Play();
        }
    }
}
