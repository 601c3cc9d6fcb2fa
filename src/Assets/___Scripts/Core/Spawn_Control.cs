/*
 * Spawns, tracks and removes enemies, places the player and drops loot in a tile-based dungeon.
 * Enemies live in per-category lists indexed by eEnemyList, which Initialize allocates, so
 * Initialize must run before Update, CleanUp or any list call. Enemies come either from a sector's
 * stored spawn entries (SpawnEnemySector) or from a timed queue (InitSpawnNewEnemy, then Update,
 * then SpawnNewEnemy). Both paths register the enemy on the tile map and its sector, scale its
 * stats by level and difficulty, then roll auras and name prefixes in AdjustSpecialEnemy.
 * EnemyDied unregisters an enemy, raises quest events and checks the dungeon stats for a full
 * clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Spawn_Control : MonoBehaviour {

  /// <summary>
  /// Found through InstanceFinder in Initialize and null before it runs.
  /// </summary>
  private Game_Control gameControl;
  private Dungeon_Control dungeonControl;
  private missileControl missControl;
  private Quest_Manager questControl;
  private GUI_target targetControl;

  /// <summary>
  /// Assigned by SpawnPlayer. Update drops queued spawns while it is null.
  /// </summary>
  public Player_Control playerControl;

  /// <summary>
  /// Cap on the size of the targetable list in AddToEnemyList.
  /// </summary>
  public int maxTargetable;
  /// <summary>
  /// Distance threshold for the targetable list: it rises whenever an added enemy is farther away,
  /// and it is reset to the evicted enemy's distance when a closer enemy displaces one. A full list
  /// accepts a newcomer only if it is closer than this value.
  /// </summary>
  private float maxDistanceTargetable;

  /// <summary>
  /// A delayed spawn request that holds the arguments later passed to SpawnNewEnemy.
  /// </summary>
  private struct StructSpawnQueue {
    public Vector3 centerPos;
    public MonsterClass monClass;
    public int lvl;
    public eEnemyQualityType qualityType;
    public float range;

    /// <summary>
    /// Absolute Time.time after which Update spawns this entry, not a duration.
    /// </summary>
    public float timer;
  }

  private List<StructSpawnQueue> spawnQueue = new List<StructSpawnQueue>();

  /// <summary>
  /// One list per eEnemyList value, indexed by its integer cast. Removing an enemy from active also
  /// removes it from inFight and targetable. An enemy only enters inFight if it is already
  /// targetable.
  /// </summary>
  public List<Enemy_Control>[] enemies;
  /// <summary>
  /// Counts enemies this component spawned and deaths it handled; CleanUp resets both. The dungeon
  /// stats arrays keep separate per-quality totals.
  /// </summary>
  public int totalEnemies;
  public int killedEnemies;

  /// <summary>
  /// Indexed by (int)eEnemyQualityType for quality settings and name prefixes.
  /// </summary>
  public EnemyQualityClass[] enemyQuality;

  public MonsterClass[] monClassStandard;
  public MonsterClass[] monClassUnique;

  // enemy Affixes
  public GameObject[] buffFX;
  public AudioClip[] buffSFX;
  public EnemyAuraPrefix enemyAuraPrefix;

  public EnemyStats enemyStatTable;

  /// <summary>
  /// Stat multipliers indexed by (int)gameControl.arcade.difficulty and applied on top of the
  /// per-level enemyStatTable values.
  /// </summary>
  public float[] enemyHpBonusOnDiff;
  public float[] enemyDamBonusOnDiff;
  public float[] enemyAttackBonusOnDiff;
  public float[] enemyDefenseBonusOnDiff;

  /// <summary>
  /// Reused for every quest event and replaced with a new instance before each one is sent.
  /// </summary>
  private EventClass newEvent;

  /// <summary>
  /// Written by FindPlayerSpawn and read right after it by SpawnPlayer and RespawnPlayer.
  /// </summary>
  private Vector3 playerSpawnPos;
  private Quaternion playerSpawnRot;

  public GameObject lootPlane;
  public GameObject uniqueItemBeam;

  public GameObject prefabHero;

  void Update() {
    // About every 1.3 seconds, destroyed enemies are purged; Unity's overloaded == makes destroyed
    // objects compare equal to null. The loop walks backwards so RemoveAt does not skip an entry.
    if (Time.time - cleanTimerLast > 1.3f) {
      cleanTimerLast = Time.time;
      for (int e = 0; e < enemies.Length; e++) {
        for (int i = enemies[e].Count - 1; i >= 0; i--) {
          if (enemies[e][i] == null) {
            enemies[e].RemoveAt(i);
          }
        }
      }
    }

    // use Queue for avoiding pauses due to immediate Instantiation of enemys i.e. with Monolith-Spawnspell
    if (spawnQueue.Count > 0) {
      // Walks backwards so RemoveAt(i) only shifts entries already visited.
      for (int i = spawnQueue.Count - 1; i >= 0; i--) {
        if (spawnQueue[i].timer < Time.time) {
          // The first due entry found while the player is missing or dead, the level is not ready,
          // or the dungeon is a hub discards the whole queue instead of postponing it. Entries
          // that are not yet due are never checked against these conditions.
          if (playerControl != null && !playerControl.AI.dead && gameControl.LevelLoadingEvent.dungeonIsReadyToPlay && gameControl.dungeon.type != eLevelType.hub) {
            SpawnNewEnemy(spawnQueue[i].centerPos, spawnQueue[i].monClass, spawnQueue[i].lvl, spawnQueue[i].qualityType, spawnQueue[i].range);
            spawnQueue.RemoveAt(i);
          } else {
            // Clearing invalidates the loop index, hence the break.
            spawnQueue.Clear();
            break;
          }
        }
      }
    }
  }

  private float cleanTimerLast;

  /// <summary>
  /// Resets the counters and empties the lists; spawnQueue and maxDistanceTargetable are left as
  /// they are.
  /// </summary>
  public void CleanUp() {
    totalEnemies = 0;
    killedEnemies = 0;

    for (int i = 0; i < enemies.Length; i++) {
      enemies[i].Clear();
    }
  }

  public void Initialize() {
    // Sized by the number of eEnemyList names, so each enum value cast to int indexes its own
    // list.
    enemies = new List<Enemy_Control>[Enum.GetNames(typeof(eEnemyList)).Length];
    for (int i = 0; i < enemies.Length; i++) {
      enemies[i] = new List<Enemy_Control>();
    }

    questControl = InstanceFinder.Find<Quest_Manager>();
    dungeonControl = InstanceFinder.Find<Dungeon_Control>();
    missControl = InstanceFinder.Find<missileControl>();
    gameControl = InstanceFinder.Find<Game_Control>();
    targetControl = InstanceFinder.Find<GUI_target>();
  }

  private void sortAiDistance(List<Enemy_Control> aiList) {
    // The order comes from Enemy_Control.CompareAIDist; AddToEnemyList evicts whichever enemy ends
    // up last.
    aiList.Sort(Enemy_Control.CompareAIDist);
  }

  public void AddToEnemyList(eEnemyList type, Enemy_Control enemy) {
    // Dead enemies are ignored for every list type.
    if (!enemy.AI.isAlive) {
      return;
    }

    // Three cases: active simply adds; inFight adds only for an enemy already targetable; anything
    // else, including inFight for a non-targetable enemy, goes through the capped targetable
    // logic.
    if (type == eEnemyList.active) {
      if (!enemies[(int)eEnemyList.active].Contains(enemy)) {
        enemies[(int)eEnemyList.active].Add(enemy);
      }
      enemy.SetDebugSphere(type, true);
    }
    else if (type == eEnemyList.inFight && enemies[(int)eEnemyList.targetable].Contains(enemy)) {
      if (!enemies[(int)eEnemyList.inFight].Contains(enemy)) {
        enemies[(int)eEnemyList.inFight].Add(enemy);
      }
      enemy.SetDebugSphere(type, true);
    }
    else {
      if (!enemies[(int)eEnemyList.targetable].Contains(enemy)) {
        // Below the cap the enemy is added and woken. When the list is full it replaces the last
        // enemy after sorting, and only if it is closer than the threshold. Example: cap 3,
        // entries at 4, 7 and 9, threshold 9, newcomer at 5; if the sort puts 9 last, that enemy
        // is evicted and the threshold is set to 9.
        if (enemies[(int)eEnemyList.targetable].Count < maxTargetable) {
          enemies[(int)eEnemyList.targetable].Add(enemy);
          enemy.GetReadyToFight(true);
          enemy.SetDebugSphere(type, true);
          if (enemy.distanceToPlayer > maxDistanceTargetable) {
            maxDistanceTargetable = enemy.distanceToPlayer;
          }
        }
        else if (enemy.distanceToPlayer < maxDistanceTargetable) {

          sortAiDistance(enemies[(int)eEnemyList.targetable]);
          Enemy_Control opponent = enemies[(int)eEnemyList.targetable][(enemies[(int)eEnemyList.targetable].Count - 1)];
          // The threshold takes the evicted enemy's distance before the newcomer is added and is
          // not recomputed afterwards.
          maxDistanceTargetable = opponent.distanceToPlayer;
          opponent.GetReadyToFight(false);
          opponent.SetDebugSphere(eEnemyList.active, true);
          // The evicted enemy is also dropped from inFight, so inFight stays inside targetable.
          enemies[(int)eEnemyList.inFight].Remove(opponent);
          enemies[(int)eEnemyList.targetable].Remove(opponent);

          enemies[(int)eEnemyList.targetable].Add(enemy);
          enemy.GetReadyToFight(true);
          enemy.SetDebugSphere(type, true);
        }
      }
      else {
        // An enemy already in the list gets only its readyToFight flag set, not GetReadyToFight,
        // and may raise the threshold.
        enemy.AI.readyToFight = true;
        enemy.SetDebugSphere(type, true);
        if (enemy.distanceToPlayer > maxDistanceTargetable) {
          maxDistanceTargetable = enemy.distanceToPlayer;
        }
      }
    }
  }

  public void RemoveFromEnemyList(eEnemyList type, Enemy_Control enemy) {
    // Does nothing unless the enemy is in the named list. Removing from inFight leaves it
    // targetable. Removing from active or targetable also drops it from the lower lists and
    // retargets the player if it was the player's target.
    if (enemies[(int)type].Contains(enemy)) {
      if (type == eEnemyList.inFight) {
        enemies[(int)eEnemyList.inFight].Remove(enemy);
        enemy.SetDebugSphere(eEnemyList.targetable, true);
      }
      else {
        if (type == eEnemyList.active) {
          enemies[(int)eEnemyList.active].Remove(enemy);
          enemies[(int)eEnemyList.inFight].Remove(enemy);
          enemies[(int)eEnemyList.targetable].Remove(enemy);
          // Removing from active hides the debug sphere; removing from targetable puts the enemy
          // to sleep and shows it as active.
          enemy.SetDebugSphere(type, false);
        }
        else {
          enemies[(int)eEnemyList.inFight].Remove(enemy);
          enemies[(int)eEnemyList.targetable].Remove(enemy);
          enemy.GetReadyToFight(false);
          enemy.SetDebugSphere(eEnemyList.active, true);
        }

        if (playerControl.AI.targetEnemy == enemy) {
          playerControl.AI.targetEnemy = playerControl.ChooseAttacker();
        }
      }
    }
  }

  public void SetEnemiesSleep() {
    // Only calls GetReadyToFight(false); list membership is left unchanged.
    foreach (Enemy_Control enemy in enemies[(int)eEnemyList.active]) {
      enemy.GetReadyToFight(false);
    }
  }

  void FindPlayerSpawn(eSpawnType spawnType) {
    SpawnClass[] spawns = FindObjectsOfType<SpawnClass>();

    // Checkpoint and revive spawns use the dungeon checkpoint, with the height corrected, and
    // never read the markers.
    if (spawnType == eSpawnType.playerCheckpoint || spawnType == eSpawnType.playerRevive) {
      playerSpawnPos = Dungeon_Control.UpdatePosHeight(gameControl.dungeon.checkpointPos);
      playerSpawnRot = gameControl.dungeon.checkpointRot;
    }
    else {
      List<Transform> tList = new List<Transform>();
      foreach (SpawnClass t in spawns) {
        if (t.type == spawnType) {
          tList.Add(t.transform);
        }
      }
      playerSpawnPos = Vector3.zero;
      if (tList.Count > 0) {
        // With several matching markers, the first one whose yaw lies strictly between 60 and 210
        // degrees is chosen.
        if (tList.Count > 1) {
          for (int i = 0; i < tList.Count; i++) {
            if (tList[i].transform.rotation.eulerAngles.y > 60 && tList[i].transform.rotation.eulerAngles.y < 210) { // try to spawn outside flames (eg on sheet of table
              playerSpawnPos = tList[i].position;
              playerSpawnRot = tList[i].rotation;
              break;
            }
          }
        }
        // An x of 0 means no marker was picked yet, so the first matching marker is used. If no
        // marker matches, the position stays at zero and the rotation keeps its previous value.
        if (playerSpawnPos.x == 0) {
          playerSpawnPos = tList[0].position;
          playerSpawnRot = tList[0].rotation;
        }
      }
      else {
        Debug.Log("Error! cannot find Player-Spawnpos: " + spawnType.ToString() + " out of " + spawns.Length + " Spawnpositions");
      }
    }

    // Every found marker is destroyed on every call, including the checkpoint and revive cases.
    foreach (SpawnClass s in spawns) {
      GameObject.Destroy(s.gameObject);
    }
    spawns = null;
  }

  public Player_Control SpawnPlayer(int lvl, eSpawnType spawnType) {
    FindPlayerSpawn(spawnType);

    // The 1.2 scale matches the scale applied to spawned enemies and to the respawned player.
    GameObject p = Instantiate(prefabHero);
    p.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

    p.transform.position = playerSpawnPos;
    p.transform.rotation = playerSpawnRot;
    p.SetActive(true);

    playerControl = p.GetComponent<Player_Control>();
    playerControl.Initialize(lvl);
    return playerControl;
  }

  public void RespawnPlayer(eSpawnType spawnType) {
    // Reuses the existing player, so SpawnPlayer must have run first. It marks the new tile as the
    // player's, resyncs the sector, reparents the player under that sector's LOGIC object and
    // resets the AI state, damage over time and hit effects.
    FindPlayerSpawn(spawnType);

    playerControl.transform.position = playerSpawnPos;
    playerControl.transform.rotation = playerSpawnRot;
    playerControl.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
    // The old path is cleared so the player does not keep walking from the previous position.
    playerControl.movement.path.Clear();
    playerControl.movement.tile = Dungeon_Control.Pos2Tile(playerControl.transform.position);
    dungeonControl.tileMap[playerControl.movement.tile.x, playerControl.movement.tile.y].entity = eTileEntity.player;
    playerControl.movement.sectorNow = dungeonControl.tileMap[playerControl.movement.tile.x, playerControl.movement.tile.y].sector;
    playerControl.movement.sectorLast = playerControl.movement.sectorNow;
    playerControl.transform.parent = dungeonControl.Sector[playerControl.movement.sectorNow].LOGIC.transform;

    playerControl.UpdateStats();
    playerControl.AI.attackStarted = false;
    playerControl.AI.autoFight = false;
    playerControl.AI.state = ePlayerState.observe;
    playerControl.AI.sleep = false;
    playerControl.AI.targetEnemy = null;
    playerControl.DoT.Clear();
    for (int i = 0; i < playerControl.bodyHitFX.Length; i++) {
      playerControl.bodyHitFX[i].Stop();
    }
  }

  /// <summary>
  /// Only queues the request. Example: called at Time.time 12.5 with timer 1.0, it is spawned by
  /// the first Update after 13.5, and only if the conditions checked there hold.
  /// </summary>
  public void InitSpawnNewEnemy(Vector3 spawnPos, MonsterClass monClass, int lvl, eEnemyQualityType quality, float range = 1f, float timer = 1.0f) {
    StructSpawnQueue squ = new StructSpawnQueue();
    squ.centerPos = spawnPos;
    squ.monClass = monClass;
    squ.lvl = lvl;
    squ.qualityType = quality;
    squ.range = range;
    squ.timer = Time.time + timer;
    spawnQueue.Add(squ);
  }

  public Enemy_Control SpawnNewEnemy(Vector3 spawnPos, MonsterClass monClass, int lvl, eEnemyQualityType quality, float range) {
    // Returns null if the sector at spawnPos does not exist or no valid free tile is found within
    // range of the requested tile.
    int sectorIndex = dungeonControl.Pos2Sector(spawnPos);
    if (dungeonControl.Sector[sectorIndex] != null) {
      EnemySpawn spawn = new EnemySpawn();
      spawn.monClass = monClass;
      spawn.pos = dungeonControl.GetEmptyTile(Dungeon_Control.Pos2Tile(spawnPos), range);
      if (!dungeonControl.TileIsValidSpawn(spawn.pos)) {
        Debug.Log("Cannot spawn new Enemy -> tile is blocked");
        return null;
      }
      spawn.quality = quality;
      spawn.lvl = lvl;

      Vector3 enemySpawnPos = Dungeon_Control.Tile2Pos(spawn.pos, true);
      // Each enemy gets a random yaw between 0 and 360 degrees.
      GameObject e = Instantiate(spawn.monClass.body, enemySpawnPos, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
      e.name = spawn.nameID;
      e.transform.localScale *= 1.2f;
      e.transform.parent = dungeonControl.Sector[sectorIndex].LOGIC.transform;

      Enemy_Control c = e.AddComponent<Enemy_Control>();

      totalEnemies++;

      dungeonControl.Sector[sectorIndex].enemy.Add(c);
      dungeonControl.tileMap[spawn.pos.x, spawn.pos.y].enemy = c;
      dungeonControl.tileMap[spawn.pos.x, spawn.pos.y].entity = eTileEntity.enemy;

      c.monClass = spawn.monClass;
      c.TCtype = c.monClass.TCtype;
      c.quality = spawn.quality;

      c.lvl = spawn.lvl;
      c.auraType = spawn.auraType;

      // spawn.lvl indexes the stat tables directly, so it must be a valid row. Example: life 100
      // at that level and an HP multiplier of 1.5 give lifeMax 150. damMin and damMax receive the
      // same value, and the int casts truncate, so 12.7 becomes 12.
      c.xp = enemyStatTable.experience[spawn.lvl];
      c.lifeMax = enemyStatTable.life[spawn.lvl] * enemyHpBonusOnDiff[(int)gameControl.arcade.difficulty];
      c.init.damMin = enemyStatTable.damage[spawn.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
      c.init.damMax = enemyStatTable.damage[spawn.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
      c.init.attackRating = (int)(enemyStatTable.attackRating[spawn.lvl] * enemyAttackBonusOnDiff[(int)gameControl.arcade.difficulty]);
      c.init.defense = (int)(enemyStatTable.defense[spawn.lvl] * enemyDefenseBonusOnDiff[(int)gameControl.arcade.difficulty]);

      // Set before Initialize; SpawnEnemySector does not set it.
      c.resurrected = true;
      c.Initialize(playerControl, missControl, enemyQuality[(int)c.quality]);

      // Affixes are rolled after Initialize, because the heal aura value is derived from lifeMax.
      c = AdjustSpecialEnemy(c);

      c.isEntity = spawn.isEntity;
      c.entityID = spawn.entityID;

      // The per-quality dungeon total is raised here so the clear check in EnemyDied counts queued
      // spawns.
      gameControl.dungeon.stats.totalEnemies[(int)c.quality]++;
      return c;
    }
    return null;
  }

  public void SpawnEnemySector(int sectorIndex) {
    // Creates every stored spawn of the sector, then empties the list and deactivates the sector
    // ROOT, so a second call does nothing.
    if (dungeonControl.Sector[sectorIndex] != null && dungeonControl.Sector[sectorIndex].enemySpawn.Count > 0) {
      SectorTile s = dungeonControl.Sector[sectorIndex];
      for (int i = 0; i < s.enemySpawn.Count; i++) {
        EnemySpawn spawn = s.enemySpawn[i];

        Vector3 spawnPos = Dungeon_Control.Tile2Pos(spawn.pos, true);
        GameObject enemy = Instantiate(spawn.monClass.body, spawnPos, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
        enemy.name = spawn.nameID;
        enemy.transform.localScale *= 1.2f;
        enemy.transform.parent = s.LOGIC.transform;

        Enemy_Control e = enemy.AddComponent<Enemy_Control>();

        totalEnemies++;
        s.enemy.Add(e);
        dungeonControl.tileMap[spawn.pos.x, spawn.pos.y].enemy = e;
        dungeonControl.tileMap[spawn.pos.x, spawn.pos.y].entity = eTileEntity.enemy;

        e.monClass = spawn.monClass;
        e.TCtype = e.monClass.TCtype;
        e.quality = spawn.quality;

        e.lvl = spawn.lvl;
        e.auraType = spawn.auraType;

        e.xp = enemyStatTable.experience[spawn.lvl];
        e.lifeMax = enemyStatTable.life[spawn.lvl] * enemyHpBonusOnDiff[(int)gameControl.arcade.difficulty];
        e.init.damMin = enemyStatTable.damage[spawn.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
        e.init.damMax = enemyStatTable.damage[spawn.lvl] * enemyDamBonusOnDiff[(int)gameControl.arcade.difficulty];
        e.init.attackRating = (int)(enemyStatTable.attackRating[spawn.lvl] * enemyAttackBonusOnDiff[(int)gameControl.arcade.difficulty]);
        e.init.defense = (int)(enemyStatTable.defense[spawn.lvl] * enemyDefenseBonusOnDiff[(int)gameControl.arcade.difficulty]);

        e.Initialize(playerControl, missControl, enemyQuality[(int)e.quality]);

        // create magical/rare/champion Affixes
        e = AdjustSpecialEnemy(e);

        e.isEntity = spawn.isEntity;
        e.entityID = spawn.entityID;

        // A stored life above zero replaces the life value after initialization.
        if (spawn.life > 0) {
          e.life = spawn.life;
        }
      }
      s.enemySpawn.Clear();
      s.ROOT.SetActive(false);
    }
  }

  private Enemy_Control AdjustSpecialEnemy(Enemy_Control enemy) {
    Enemy_Control newEnemy = enemy;

    // Normal enemies are returned untouched.
    if (newEnemy.quality == eEnemyQualityType.normal) {
      return newEnemy;
    }

    // Super and unique enemies whose monster class has no aura keep both their name and no aura.
    if (newEnemy.monClass.auraType == 0) {
      if (newEnemy.quality == eEnemyQualityType.super || newEnemy.quality == eEnemyQualityType.unique) {
        return newEnemy;
      }
    }
    eAuraType aura = newEnemy.monClass.auraType;
    float auraRange = newEnemy.monClass.auraRange;
    float auraValue = newEnemy.monClass.auraValue;

    // Auras are rolled and defaults filled only after stage index 1; earlier stages use the
    // monster class values as they are, which may be zero.
    if (gameControl.arcade.stageIndex > 1) {
      if (aura == eAuraType.none) {
        // Falls back to the aura already on the enemy.
        aura = newEnemy.auraType;
      }

      if (aura == eAuraType.none && UnityEngine.Random.value < newEnemy.monClass.auraChance) {
        if (newEnemy.monClass.noDamageAura) {
          // The integer Range upper bound is exclusive, so r is 0 to 4 and every case is
          // reachable.
          int r = UnityEngine.Random.Range(0, 5);
          switch (r) {
            case 0:
              aura = eAuraType.defense;
              break;
            case 1:
              aura = eAuraType.heal;
              break;
            case 2:
              aura = eAuraType.immortal;
              break;
            case 3:
              aura = eAuraType.speed;
              break;
            case 4:
              aura = eAuraType.thorns;
              break;
            default:
              break;
          }
        } else {
          // Picks any aura value from 1 up to the last enum index; the exclusive upper bound keeps
          // it in range, and 0 is never picked.
          aura = (eAuraType)UnityEngine.Random.Range(1, System.Enum.GetNames(typeof(eAuraType)).Length);
        }

        if (aura == eAuraType.defense) {
          Debug.Log("Defense");
        }
      }

      // Defaults apply only when the monster class gives no value. Heal scales with life: lifeMax
      // 200 gives 40 to 50.
      if (auraValue == 0) {
        switch (aura) {
          case eAuraType.heal:
            auraValue = UnityEngine.Random.Range(0.2f * newEnemy.lifeMax, 0.25f * newEnemy.lifeMax);
            break;
          case eAuraType.speed:
            auraValue = UnityEngine.Random.Range(0.15f, 0.3f);
            break;
          case eAuraType.damage:
            auraValue = UnityEngine.Random.Range(0.5f, 1f);
            break;
          case eAuraType.defense:
            auraValue = UnityEngine.Random.Range(3f, 4.8f);
            break;
          case eAuraType.fire:
            auraValue = UnityEngine.Random.Range(0.5f, 1f);
            break;
          case eAuraType.ice:
            auraValue = UnityEngine.Random.Range(0.5f, 1f);
            break;
          case eAuraType.poison:
            auraValue = UnityEngine.Random.Range(0.9f, 1.1f);
            break;
          case eAuraType.immortal:
            auraValue = UnityEngine.Random.Range(50f, 75f);
            break;
          case eAuraType.thorns:
            auraValue = UnityEngine.Random.Range(5f, 20f);
            break;
        }
      }

      if (auraRange == 0) {
        auraRange = 6;
      }
    }

    newEnemy.auraType = aura;
    // InitAura is skipped when the aura is none, but auraType is still written.
    if (aura != eAuraType.none) {
      newEnemy.InitAura(aura, auraValue, auraRange);
    }

    string prefix = string.Empty;
    // Only champions and rares are renamed, as aura word + quality prefix + " " + a random special
    // name. If there is no aura, the aura word is left out.
    if (newEnemy.quality == eEnemyQualityType.champion || newEnemy.quality == eEnemyQualityType.rare) {
      if (aura != eAuraType.none) {
        prefix = enemyAuraPrefix.monSpecialStats[(int)aura].nameID[UnityEngine.Random.Range(0, enemyAuraPrefix.monSpecialStats[(int)aura].nameID.Length)];
      }
      switch (newEnemy.quality) {
        case eEnemyQualityType.champion:
          prefix += enemyQuality[(int)eEnemyQualityType.champion].monPrefix[UnityEngine.Random.Range(0, enemyQuality[(int)eEnemyQualityType.champion].monPrefix.Length)];
          newEnemy.TCtype = eLootType.monChampion;
          break;
        case eEnemyQualityType.rare:
          prefix += enemyQuality[(int)eEnemyQualityType.rare].monPrefix[UnityEngine.Random.Range(0, enemyQuality[(int)eEnemyQualityType.rare].monPrefix.Length)];
          newEnemy.TCtype = eLootType.monRare;
          break;
        default:
          break;
      }
      prefix = prefix + " " + newEnemy.monClass.specialName[UnityEngine.Random.Range(0, newEnemy.monClass.specialName.Length)];
    }

    if (!string.IsNullOrEmpty(prefix)) {
      newEnemy.nameID = prefix;
    }

    return newEnemy;
  }

  public void EnemyDied(Enemy_Control enemy) {
    // Removal from the active list also clears the enemy from the targetable and inFight lists and
    // retargets the player if needed.
    RemoveFromEnemyList(eEnemyList.active, enemy);

    gameControl.dungeon.stats.killedEnemies[(int)enemy.quality]++;
    this.killedEnemies++;
    dungeonControl.Sector[enemy.movement.sectorNow].enemy.Remove(enemy);

    if (enemy.isEntity) {
      newEvent = new EventClass();
      newEvent.entityID = enemy.entityID;
      newEvent.dungeon = gameControl.dungeon;
      newEvent.eventID = eEventID.dungeonEntityKilled;
      // Entity kills send their own event before the general enemyKilled event.
      questControl.EventListener(newEvent);
    }

    newEvent = new EventClass();
    newEvent.monClass = enemy.monClass;
    newEvent.enemyQuality = enemy.quality;
    newEvent.eventID = eEventID.enemyKilled;
    questControl.EventListener(newEvent);

    List<string> message = new List<string>();

    int totalEnemies = 0;
    // The clear check sums the dungeon's per-quality stats, not this component's counters.
    foreach (int i in gameControl.dungeon.stats.totalEnemies) {
      totalEnemies += i;
    }

    int killedEnemies = 0;
    foreach (int i in gameControl.dungeon.stats.killedEnemies) {
      killedEnemies += i;
    }

    if (killedEnemies == totalEnemies) {
      // Playtime is formatted as minutes and seconds from the TimeSpan, and hours are dropped.
      // Example: 754 seconds gives "12:34".
      gameControl.dungeon.stats.playtime = Time.time - gameControl.dungeon.stats.startTime;
      gameControl.dungeon.stats.cleared = true;

      TimeSpan t = TimeSpan.FromSeconds(gameControl.dungeon.stats.playtime);
      gameControl.dungeon.stats.clearedText = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
      message.Add("Dungeon Cleared (" + gameControl.dungeon.stats.clearedText + ")\ntake your loot and exit dungeon");
      gameControl.InitOnScreenMessage(eMessageType.center, message, eMessagePos.up, 5f);

      gameControl.SfxPlay(eUIsoundType.user, eUIspeakerType.select, gameControl.sfxDungeonEvent[(int)eDungeonEventSound.killCount]);

      newEvent = new EventClass();
      newEvent.eventID = eEventID.dungeonKilledAllEnemies;
      newEvent.dungeon = gameControl.dungeon;
      questControl.EventListener(newEvent);
    }
    else {
      int diff = totalEnemies - killedEnemies;
      // Example: 30 total and 27 killed gives a difference of 3 and 27 ≥ 27, so "3 Creatures left"
      // is shown. With 26 killed, 26 is below 27 and nothing is shown.
      if (diff <= 5 && killedEnemies >= (totalEnemies * 0.9f)) {
        message.Add(diff.ToString() + " Creatures left");
        gameControl.InitOnScreenMessage(eMessageType.center, message, eMessagePos.up, 2f);
      }
    }
  }

  public GameObject SpawnItem(Vector3 pos, eItemQuality quality) {
    Vector2Int tile = Dungeon_Control.Pos2Tile(pos);

    Vector2Int spawnTile = tile;

    int counter = 0;
    // Up to 10 random tiles with offsets from -5 to 4 on each axis are tried. A counter of 10
    // falls back to the drop's own tile.
    do {
      spawnTile = new Vector2Int(tile.x + UnityEngine.Random.Range(-5, 5), tile.y + UnityEngine.Random.Range(-5, 5));
      counter++;
    }
    while (!dungeonControl.TileIsEmpty(spawnTile) && counter < 10);
    pos = Dungeon_Control.Tile2Pos(spawnTile, false);
    if (counter >= 10) {
      pos = Dungeon_Control.Tile2Pos(tile, false);
    }

    // Casts straight down from y 30 to y -30 against layer 8 only, and lifts the plane 0.02 to 0.1
    // above the hit point. If nothing is hit, it uses the player's height plus 0.1.
    LayerMask layer = 1 << 8;
    RaycastHit hit;
    hit = new RaycastHit();

    Vector3 p1 = pos;
    p1.y = 30;

    Vector3 v3;
    v3 = new Vector3();
    v3.y = 60;

    if (Physics.Linecast(p1, p1 - v3, out hit, layer)) {
      pos.y = hit.point.y + UnityEngine.Random.Range(0.02f, 0.1f);
    }
    else {
      pos.y = playerControl.transform.position.y + 0.1f;
    }

    GameObject item = Instantiate(lootPlane, pos, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
    // Unique drops get a beam as a child, so it moves and is destroyed with the item.
    if (quality == eItemQuality.unique) {
      GameObject beam = Instantiate(uniqueItemBeam, pos, Quaternion.identity);
      beam.transform.parent = item.transform;
    }
    // The item is parented under the VIS object of the sector that contains its final position.
    item.transform.parent = dungeonControl.Sector[dungeonControl.Pos2Sector(item.transform.position)].VIS.transform;
    return item;
  }
}
