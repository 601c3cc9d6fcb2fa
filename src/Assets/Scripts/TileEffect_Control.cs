/*
 * Keeps timed damage effects tied to dungeon tiles, hurting whatever stands on each tile and
 * expiring them when their duration runs out. AddTileEffect records an effect both in
 * tileEffectList and in the tile map's tileEffect slot, so each tile holds at most one effect. It
 * can also spawn a sound and particle object under a shared parent. Update wakes at most once per
 * tileEffectInterval, walks the list backwards to remove expired effects, and damages a capped
 * number of pending ones. Initialize must run before Update or AddTileEffect, because it looks up
 * the dungeon and game controllers and creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileEffect_Control : MonoBehaviour
{

    public List<TileEffectClass> tileEffectList;
    /// <summary>
    /// Indexed by (int)eDamageType in AddTileEffect, so element order must follow the enum order.
    /// </summary>
    public GameObject[] tileEffectFX;

    /// <summary>
    /// lastTileEffectInterval holds the Time.time of the last tick, and tileEffectInterval is the
    /// minimum gap in seconds between ticks.
    /// </summary>
    public float lastTileEffectInterval, tileEffectInterval;
    public int maxTileEffects;

    public Player_Control playerControl;
    Dungeon_Control dungeonControl;
    Game_Control gameControl;

    GameObject tileEffectsGO;
    /// <summary>
    /// Scratch reference that both Update and AddTileEffect overwrite.
    /// </summary>
    TileEffectClass newTileEffect;

    // Use this for initialization
    public void Initialize()
    {
        dungeonControl = InstanceFinder.Find<Dungeon_Control>();
        gameControl = InstanceFinder.Find<Game_Control>();
        tileEffectList = new List<TileEffectClass>();
        tileEffectsGO = new GameObject ("TileEffects");
    }

    public void CleanUp()
    {
        // Destroying the parent also destroys every effect object that AddTileEffect parented
        // under it.
        DestroyImmediate (tileEffectsGO);
        tileEffectList.Clear();
        tileEffectsGO = new GameObject ("TileEffects");
    }

    // Update is called once per frame
    void Update()
    {
        // The real elapsed time since the last tick, used later to scale damage. For example, with
        // an interval of 0.5 and a tick arriving 0.52 s after the last one, delta is 0.52.
        float delta = Time.time - lastTileEffectInterval;
        if (delta > tileEffectInterval)
        {
            lastTileEffectInterval = Time.time;
            if (tileEffectList.Count > 0)
            {
                int effectsLeft = maxTileEffects;
                // Iterating backwards lets RemoveAt(i) run without shifting entries that have not
                // been visited yet.
                for (int i = tileEffectList.Count - 1; i >= 0; i--)
                {
                    newTileEffect = tileEffectList[i];
                    if (Time.time - newTileEffect.startTime > newTileEffect.duration)
                    {
                        if (newTileEffect.particleAndSoundFX != null)
                            Destroy(newTileEffect.particleAndSoundFX);
                        // Frees the tile slot so a later AddTileEffect on this tile starts a fresh
                        // effect.
                        dungeonControl.tileMap[newTileEffect.tile.x, newTileEffect.tile.y].tileEffect = null;
                        tileEffectList.RemoveAt(i);
                    }
                    else if (effectsLeft > 0 && !newTileEffect.updated)
                    {
                        // Each tick damages at most maxTileEffects effects. The updated flag makes
                        // effects skipped this tick get their turn on later ticks.
                        effectsLeft--;
                        newTileEffect.updated = true;
                        eTileEntity entity = dungeonControl.tileMap[newTileEffect.tile.x, newTileEffect.tile.y].entity;
                        if (entity == eTileEntity.player)
                        {
                            if (!playerControl.AI.dead)
                            {
                                float damage = newTileEffect.damage;
                                // Poison and bleeding deal their damage unscaled; other types
                                // scale by delta. For example, damage 10 with delta 0.5 gives 5,
                                // and if fromEnemy is false that drops to 1.
                                if (newTileEffect.type != eDamageType.poison && newTileEffect.type != eDamageType.bleeding)
                                    damage *= delta;
                                if (!newTileEffect.fromEnemy)
                                    damage *= 0.2f;
                                List<DamageClass> newDamageList = new List<DamageClass>();
                                newDamageList.Add(new DamageClass(newTileEffect.type, damage, newTileEffect.duration));
                                playerControl.GetDamage(newDamageList);
                                gameControl.dungeon.stats.gotHitTileEffect++;
                            }
                        }
                        else
                        {
                            Enemy_Control enemy = dungeonControl.tileMap[newTileEffect.tile.x, newTileEffect.tile.y].enemy;
                            if (enemy != null)
                                if (enemy.AI.isAlive)
                            {
                                // Enemies always take delta-scaled damage, whatever the type or
                                // the fromEnemy flag.
                                float damage = newTileEffect.damage * delta;
                                List<DamageClass> newDamageList = new List<DamageClass>();
                                newDamageList.Add(new DamageClass(newTileEffect.type, damage, newTileEffect.duration));
                                enemy.GetDamage(newDamageList, false);
                            }
                        }
                    }
                    else if (i == 0 && newTileEffect.updated)
                    {
                        // Reaching index 0 when it has already been updated means the round has
                        // finished, so every flag is cleared and the next tick starts a new round.
                        foreach (TileEffectClass tileEffect in tileEffectList)
                            tileEffect.updated = false;
                    }
                }
            }
        }
    }

    public void AddTileEffect(Vector2Int tilePos, eDamageType damageType, float damage, float duration, bool invisible, bool fromEnemy = false)
    {
        newTileEffect = new TileEffectClass();
        newTileEffect.tile = tilePos;
        newTileEffect.type = damageType;
        newTileEffect.damage = damage;
        newTileEffect.duration = duration;
        newTileEffect.startTime = Time.time;
        newTileEffect.particleAndSoundFX = null;
        newTileEffect.fromEnemy = fromEnemy;

        bool addNew = true;

        // A tile already holding an effect decides whether the new one merges, replaces it or is
        // dropped.
        if (dungeonControl.tileMap[newTileEffect.tile.x, newTileEffect.tile.y].tileEffect != null)
        {
            TileEffectClass oldTileEffect = dungeonControl.tileMap[newTileEffect.tile.x, newTileEffect.tile.y].tileEffect;
            if (oldTileEffect.type == damageType)
            {
                if (newTileEffect.particleAndSoundFX != null && oldTileEffect.particleAndSoundFX == null)
                {
                    oldTileEffect.particleAndSoundFX = newTileEffect.particleAndSoundFX;
                }
                else
                {
                    if (newTileEffect.particleAndSoundFX != null)
                        Destroy(newTileEffect.particleAndSoundFX);
                }
                // A same-type effect is refreshed in place: its damage and duration are
                // overwritten and its timer restarts, so no second list entry is made.
                oldTileEffect.damage = damage;
                oldTileEffect.duration = duration;
                oldTileEffect.startTime = Time.time;
                addNew = false;
            }
            else if (Random.value > 0.5f)
            {
                // For a different type, there is a 50% chance the old effect is removed and the
                // new one takes its place; the tile slot is overwritten later at the add step.
                // Otherwise the new effect is discarded.
                if (oldTileEffect.particleAndSoundFX != null)
                    Destroy(oldTileEffect.particleAndSoundFX);
                tileEffectList.Remove(oldTileEffect);
            }
            else
                addNew = false;
        }

        if (addNew)
        {
            tileEffectList.Add(newTileEffect);
            dungeonControl.tileMap[newTileEffect.tile.x, newTileEffect.tile.y].tileEffect = newTileEffect;
            if (!invisible)
            {
                // Invisible effects still deal damage but get no spawned object.
                newTileEffect.particleAndSoundFX = Instantiate(tileEffectFX[(int)damageType]);
                Vector3 newPos = Dungeon_Control.Tile2Pos(tilePos);
                // Lifts the object slightly above the tile and gives it a random yaw.
                newPos.y += Random.Range(0.01f, 0.05f);
                newTileEffect.particleAndSoundFX.transform.position = newPos;
                Vector3 newRot = newTileEffect.particleAndSoundFX.transform.eulerAngles;
                newRot.y = Random.Range(0f, 360f);
                newTileEffect.particleAndSoundFX.transform.eulerAngles = newRot;
                newTileEffect.particleAndSoundFX.GetComponent<AudioSource>().Play();
                // Parenting the object under tileEffectsGO lets CleanUp destroy it along with the
                // rest.
                newTileEffect.particleAndSoundFX.transform.parent = tileEffectsGO.transform;
            }
        }

    }

}
