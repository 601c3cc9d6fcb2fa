/*
 * Builds, runs and restores a tile-based dungeon made of 64 x 64-tile sectors, and answers grid,
 * height and path queries for the rest of the game. Initialize finds the other controllers first.
 * Generation then runs in a fixed order, because each step reads what the one before it wrote.
 * CreateSectors (or CreateSectorHub) fills the Sector array. EditPlaceholder turns placeholder
 * objects into LogicObject records under each sector's LOGIC parent. CreateTiles raycasts every
 * tile into tileMap and collects spawn tiles and trigger tiles, and CreateEnemySpawnNormal spends
 * those spawn tiles on enemy spawns. SaveDungeon stores the live sectors, tiles, enemies and floor
 * loot in dungeonSaveList, LoadDungeon rebuilds the scene from such a save, and a single timed
 * bait with an optional fire blast is managed alongside.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Dungeon_Control : MonoBehaviour
{
    /// <summary>
    /// Static so that the static height probes GetHeight and GetHeightCheck can read it together
    /// with colHit and colGoal.
    /// </summary>
    private static LayerMask maskFloorCol = 1 << 8;
    /// <summary>
    /// Shared hit record that every GetHeight or GetHeightCheck call overwrites, so it is only
    /// meaningful right after the call that filled it.
    /// </summary>
    private static RaycastHit colHit;
    /// <summary>
    /// Vertical offset for the height probes: each line runs from 10 units above the point to 10
    /// units below it, so only floors inside that band are found.
    /// </summary>
    private static Vector3 colGoal = new Vector3(0f, 10f, 0f);

    /// <summary>
    /// Materials for DebugVisTiles, indexed by the integer value of eDebugTile, so their order has
    /// to follow that enum.
    /// </summary>
    public Material[] debugMat;
    /// <summary>
    /// One entry per visited dungeon, matched in SaveDungeon by reference to gameControl.dungeon;
    /// Initialize replaces the list with an empty one.
    /// </summary>
    public List<DungeonSave> dungeonSaveList = new List<DungeonSave>();
    // 64 x 64 Tiles pro Sector
    public Vector2Int mapRange;
    /// <summary>
    /// Sectors flattened row by row as x + y * sectorRange.x, with null for blocked cells;
    /// Pos2Sector and CreateTiles compute the same index from world or tile positions.
    /// </summary>
    public SectorTile[] Sector;
    /// <summary>
    /// Grid for the whole map, indexed [x, y] at 0.5 world units per tile; CreateTiles builds it
    /// and LoadDungeon restores it from a save.
    /// </summary>
    public TileClass[,] tileMap;

    /// <summary>
    /// Four orthogonal steps (+y, +x, -y, -x) that MakePath uses to expand neighbours; diagonal
    /// moves come only from its line-of-sight jumps.
    /// </summary>
    private Vector2Int[] checkDir = new Vector2Int[] { new Vector2Int(0, 1), new Vector2Int(1, 0), new Vector2Int(0, -1), new Vector2Int(-1, 0) };

    /// <summary>
    /// Sector grid size; its x value is the row stride of the flat Sector array.
    /// </summary>
    private Vector2Int sectorRange;
    /// <summary>
    /// Count of non-null sectors, saved and restored with the dungeon.
    /// </summary>
    private int sectorCount;
    /// <summary>
    /// Highest G value of the level, copied from the level generator; the G-based placement rules
    /// in GetSectorindexFromSectorpos scale their target by it.
    /// </summary>
    private int maxG = 0;
    /// <summary>
    /// Round counter for MakePath, checked against maxDepth and also raised by line-of-sight jumps.
    /// </summary>
    private int depth;
    /// <summary>
    /// Search lists shared by all MakePath calls; each call clears them before it starts.
    /// </summary>
    private List<NodeClass> openList = new List<NodeClass>();
    private List<NodeClass> closedList = new List<NodeClass>();
    private NodeClass neighbourNode;
    /// <summary>
    /// Holds the last path; MakePath assigns a new list before filling it, so a path returned
    /// earlier is not altered by later calls.
    /// </summary>
    private List<Vector2Int> path2 = new List<Vector2Int>();
    /// <summary>
    /// Scratch for MakePath: helpTile holds the line-of-sight result and pointer walks closedList
    /// while the path is read back.
    /// </summary>
    private Vector2Int helpTile;
    private int pointer;
    /// <summary>
    /// Controller references filled by Initialize; every method that touches them needs Initialize
    /// to have run first.
    /// </summary>
    private Trigger_Manager triggerControl;
    private LevelGenerator levelControl;
    private Spawn_Control spawnControl;
    private Game_Control gameControl;
    private floorLoot floorLootControl;
    private Quest_Manager questControl;
    /// <summary>
    /// Total placeholders found across all sectors in the last EditPlaceholder call.
    /// </summary>
    private int placeHolderCount = 0;
    /// <summary>
    /// Enemy spawns planned by CreateEnemySpawnNormal or restored by LoadDungeon; both reset it to
    /// 0 before counting.
    /// </summary>
    public int enemyCount = 0;


    /// <summary>
    /// State of the one bait that can exist; addBait and removeBait keep active, model and animator
    /// in step with each other.
    /// </summary>
    [System.Serializable]
    public struct structBait
    {
        public bool active;
        public Vector3 pos;
        /// <summary>
        /// Tile the bait sits on; pos is derived from it by Tile2Pos with floor height.
        /// </summary>
        public Vector2Int tilePos;
        /// <summary>
        /// Hit points left; damageToBait removes the bait once this reaches 0 or below.
        /// </summary>
        public float life;
        /// <summary>
        /// Seconds after birthTime at which Update removes the bait.
        /// </summary>
        public float duration;
        public float birthTime;
        public GameObject model;
        public Animator animator;
        /// <summary>
        /// Fire damage dealt when the bait is removed; 0 means removal spawns no blast.
        /// </summary>
        public float damage;
        /// <summary>
        /// Blast radius in world units, compared with a strict less-than against enemy positions.
        /// </summary>
        public float range;
    }

    /// <summary>
    /// Only one bait exists at a time, and addBait replaces any earlier one.
    /// </summary>
    [Header("Bait")]
    public structBait bait;
    public GameObject baitModel;
    public GameObject baitParticle;
    public GameObject baitExplosionParticle;

    /// <summary>
    /// Shrine prefabs for one sector set. setPrefabs is indexed by the integer value of the
    /// dungeon's setType, and prefabShrine by the integer value of a shrine type.
    /// </summary>
    [System.Serializable]
    public struct structSectorSetPrefabs
    {
        public eSectorSet setType;
        public GameObject[] prefabShrine;
    }
    /// <summary>
    /// Needs an entry for every eSectorSet value a dungeon uses, in enum order, because
    /// EditPlaceholder indexes it by (int)setType without searching.
    /// </summary>
    public structSectorSetPrefabs[] setPrefabs;

    /// <summary>
    /// Expires the bait once its duration has passed since birthTime, measured with Time.time.
    /// Example: birthTime 12 and duration 5 remove it on the first frame after time 17.
    /// </summary>
    void Update()
    {
        if (bait.active)
        {
            if (Time.time - bait.birthTime > bait.duration)
            {
                removeBait();
            }
        }
    }

    /// <summary>
    /// Places a new bait on a tile, first removing any existing one, which also detonates it if it
    /// has damage. range and damage default to 0, which gives a bait that only expires or breaks
    /// without a blast. The model gets a random Y rotation, and its open animation and its sound
    /// start at once.
    /// </summary>
    public void addBait(Vector2Int tilePos, float life, float duration, float range = 0f, float damage = 0f)
    {
        if (bait.active)
        {
            removeBait();
        }
        bait.active = true;
        bait.tilePos = tilePos;
        // World position is the tile centre, with the floor height taken from a vertical raycast.
        bait.pos = Tile2Pos(bait.tilePos, true);
        bait.birthTime = Time.time;
        bait.duration = duration;
        bait.life = life;
        bait.damage = damage;
        bait.range = range;
        // The bait prefab is expected to carry an Animator and an AudioSource, since both are
        // fetched and used right away.
        bait.model = Instantiate(baitModel, bait.pos, Quaternion.Euler(0, Random.Range(0, 360f), 0));
        bait.animator = bait.model.GetComponent<Animator>();
        bait.animator.SetTrigger("open");
        bait.model.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Does nothing unless a bait is active, so the calls from Update, damageToBait and addBait
    /// cannot remove one bait twice. Otherwise it destroys the model at once, leaves a one-second
    /// particle effect and plays the explosion sound.
    /// </summary>
    public void removeBait()
    {
        if (bait.active)
        {
            // Cleared before anything else, so a second call in the same frame finds no active
            // bait.
            bait.active = false;
            DestroyImmediate(bait.model);
            Destroy(Instantiate(baitParticle, bait.pos, Quaternion.identity), 1f);
            gameControl.SfxPlay(eUIsoundType.bait_explosion, eUIspeakerType.ambient, null);
            // detonate bait explosion
            if (bait.damage > 0f)
            {
                Destroy(Instantiate(baitExplosionParticle, bait.pos, Quaternion.identity), 1f);
                // The blast only considers the active enemy list; enemies that
                // UpdateSectorOcclusion dropped from it are not hit.
                if (spawnControl.enemies[(int)eEnemyList.active].Count > 0)
                {
                    List<DamageClass> baitExplosion = new List<DamageClass>();
                    baitExplosion.Add(new DamageClass(eDamageType.fire, bait.damage));
                    // Hits are gathered first and damaged afterwards, so GetDamage runs outside
                    // the loop over the active enemy list.
                    List<Enemy_Control> hitEnemies = new List<Enemy_Control>();
                    foreach (Enemy_Control enemy in spawnControl.enemies[(int)eEnemyList.active])
                    {
                        // Example: with range 3, an enemy 2.9 units away is hit and one at exactly
                        // 3 is not.
                        if (Vector3.Distance(bait.pos, enemy.transform.position) < bait.range)
                        {
                            hitEnemies.Add(enemy);
                        }
                    }

                    if (hitEnemies.Count > 0)
                    {
                        foreach (Enemy_Control enemy in hitEnemies)
                        {
                            // Every hit enemy receives the same one-entry fire damage list at full
                            // bait damage, with no falloff by distance.
                            enemy.GetDamage(baitExplosion);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subtracts damage from bait life and plays the hit animation, using the animator from the
    /// last addBait, so it expects an active bait. Example: life 10 hit for 4 and then for 6 is
    /// removed on the second hit, because life reaches 0.
    /// </summary>
    public void damageToBait(float newDamage)
    {
        bait.animator.SetTrigger("hit");
        bait.life -= newDamage;
        if (bait.life <= 0)
        {
            removeBait();
        }
    }


    #region LOAD/SAVE Dungeons
    /// <summary>
    /// Starts with no saved dungeons and looks up the floor loot, level, spawn, game, quest and
    /// trigger controllers. It has to run before removeBait, the save and load methods and the
    /// generation steps, which all use these references.
    /// </summary>
    public void Initialize()
    {
        dungeonSaveList = new List<DungeonSave>();

        floorLootControl = InstanceFinder.Find<floorLoot>();
        levelControl = InstanceFinder.Find<LevelGenerator>();
        spawnControl = InstanceFinder.Find<Spawn_Control>();
        gameControl = InstanceFinder.Find<Game_Control>();
        questControl = InstanceFinder.Find<Quest_Manager>();
        triggerControl = InstanceFinder.Find<Trigger_Manager>();
    }

    /// <summary>
    /// Stores the current dungeon in dungeonSaveList. It reuses the entry whose dungeon is the same
    /// object as gameControl.dungeon, or appends a new one. Arrays and lists are stored by
    /// reference, so the save shares Sector, tileMap and each SectorTile with the live controller
    /// instead of copying them. The method then marks used logic objects and records the live
    /// enemies as EnemyObject entries inside those shared sectors.
    /// </summary>
    public void SaveDungeon()
    {
        // -1 means no save exists yet for this dungeon.
        int saveIndex = -1;
        if (dungeonSaveList.Count > 0)
        {
            for (int i = 0; i < dungeonSaveList.Count; i++)
            {
                if (dungeonSaveList[i].dungeon == gameControl.dungeon)
                {
                    saveIndex = i;
                    break;
                }
            }
        }
        // option to never save this dungeon
        // usefull for quests with spawning npc when dungeon level is visited
        if (gameControl.dungeon.forceCreateThisDungeonNew)
        {
            // Any earlier save is dropped and the flag is reset, so only the next visit generates
            // the level anew; later visits save normally again.
            if (saveIndex >= 0)
            {
                dungeonSaveList.RemoveAt(saveIndex);
            }
            gameControl.dungeon.forceCreateThisDungeonNew = false;
            return;
        }
        // When no entry matched, a new one is appended and its index is used from here on.
        if (saveIndex < 0)
        {
            dungeonSaveList.Add(new DungeonSave());
            saveIndex = dungeonSaveList.Count - 1;
        }

        dungeonSaveList[saveIndex].dungeon = gameControl.dungeon;
        dungeonSaveList[saveIndex].mapRange = mapRange;
        dungeonSaveList[saveIndex].maxG = maxG;
        // minimap & fog
        dungeonSaveList[saveIndex].texMinimap = gameControl.minimap.GetComponent<MinimapControl>().texMinimap;
        // Paired with the minimap texture above; LoadDungeon hands both back to
        // MinimapControl.ResetTexFoW4newDungeon.
        dungeonSaveList[saveIndex].texFoW = gameControl.minimap.GetComponent<MinimapControl>().texFoW;
        // Stores a reference, not a copy, so later changes to these sectors also show in the save.
        dungeonSaveList[saveIndex].Sector = Sector;
        dungeonSaveList[saveIndex].sectorCount = sectorCount;
        dungeonSaveList[saveIndex].sectorRange = sectorRange;
        dungeonSaveList[saveIndex].tile = tileMap;

        // Null entries are the blocked cells from CreateSectors and are skipped.
        for (int i = 0; i < dungeonSaveList[saveIndex].Sector.Length; i++)
        {
            if (dungeonSaveList[saveIndex].Sector[i] != null)
            {
                // save sector logic objects
                if (dungeonSaveList[saveIndex].Sector[i].goLogicList != null)
                {
                    for (int j = 0; j < dungeonSaveList[saveIndex].Sector[i].goLogicList.Count; j++)
                    {
                        // Only these logic types get a used flag here. It is set once their
                        // trigger has been activated and is never cleared here. LoadDungeon reads
                        // it for chests, breakables, hellgates, shrines and unique triggers that
                        // have no quest link.
                        switch (dungeonSaveList[saveIndex].Sector[i].goLogicList[j].type)
                        {
                            case eLogicObject.chestRandom:
                            case eLogicObject.chestEnd:
                            case eLogicObject.chestUnique:
                            case eLogicObject.hellgate:
                            case eLogicObject.shrine:
                            case eLogicObject.portal:
                            case eLogicObject.breakable:
                            case eLogicObject.triggerUnique:
                                {
                                    // obj.trigger is the TriggerClass linked at creation or at
                                    // load, so this reads the trigger's current activation.
                                    if (dungeonSaveList[saveIndex].Sector[i].goLogicList[j].trigger.activated)
                                    {
                                        dungeonSaveList[saveIndex].Sector[i].goLogicList[j].used = true;
                                    }
                                    break;
                                }
                        }
                    }
                }

                // The enemy record list is rebuilt on every save, so only enemies still in
                // Sector.enemy are carried over.
                dungeonSaveList[saveIndex].Sector[i].goEnemyList = new List<EnemyObject>();
                // save sector enemy objects        
                if (dungeonSaveList[saveIndex].Sector[i].enemy.Count > 0)
                {
                    for (int j = 0; j < dungeonSaveList[saveIndex].Sector[i].enemy.Count; j++)
                    {
                        Enemy_Control enemy = dungeonSaveList[saveIndex].Sector[i].enemy[j];
                        // Destroyed Unity objects compare equal to null, so killed enemies that
                        // are still listed are skipped here.
                        if (enemy == null)
                        {
                            continue;
                        }
                        EnemyObject newEnemy = new EnemyObject();
                        newEnemy.enemy = enemy;
                        newEnemy.goName = enemy.name;
                        // The enemy's current tile is stored, not its spawn tile, so it comes back
                        // where it was when the level was left.
                        newEnemy.pos = enemy.movement.tile;
                        newEnemy.level = enemy.lvl;
                        newEnemy.isEntity = enemy.isEntity;
                        newEnemy.entityID = enemy.entityID;
                        // Full health is stored as 0, which LoadDungeon passes on as a spawn with
                        // default life. Example: 80 of 80 saves 0, and 35 of 80 saves 35.
                        if (enemy.life == enemy.lifeMax)
                        {
                            newEnemy.life = 0f;
                        }
                        else
                        {
                            newEnemy.life = enemy.life;
                        }
                        newEnemy.maxLife = enemy.lifeMax;
                        newEnemy.monClass = enemy.monClass;
                        newEnemy.quality = enemy.quality;
                        newEnemy.auraType = enemy.auraType;
                        dungeonSaveList[saveIndex].Sector[i].goEnemyList.Add(newEnemy);
                    }
                }


                // save floorloot
                dungeonSaveList[saveIndex].floorLoot = floorLootControl.floorItems.ToArray();
            }
        }
    }

    /// <summary>
    /// Rebuilds a saved dungeon in the scene. It restores the grid fields and re-instantiates each
    /// sector prefab under a new ROOT, VIS and LOGIC hierarchy. It recreates the logic objects with
    /// their triggers linked back into tileMap, turns saved enemies into spawn entries and
    /// recreates floor loot. The save's floorLoot is moved into floorLootControl and set to null,
    /// so it stays null until SaveDungeon fills it again.
    /// </summary>
    public void LoadDungeon(DungeonSave newDungeon)
    {
        // Reset because the enemy loop below counts every restored spawn.
        enemyCount = 0;
        maxG = newDungeon.maxG;
        sectorRange = newDungeon.sectorRange;
        sectorCount = newDungeon.sectorCount;
        tileMap = newDungeon.tile;
        Sector = newDungeon.Sector;
        mapRange = newDungeon.mapRange;

        for (int i = 0; i < newDungeon.Sector.Length; i++)
        {
            if (Sector[i] != null)
            {
                // load & create Sector
                GameObject newSector = (GameObject)Instantiate(Resources.Load(Sector[i].sectorPath));
                // sectorPath is the Resources path recorded at generation; the instance is placed
                // at the saved position and rotation.
                newSector.transform.position = Sector[i].sectorPosition;
                newSector.transform.rotation = Sector[i].sectorRotation;

                // rotation counts quarter turns. The UVs of children tagged turnUV are turned by
                // -90 degrees per step around the UV point (2, 2). Example with rotation 1: uv (3,
                // 2) becomes offset (1, 0), is turned to (0, -1) and is shifted back to (2, 1).
                int rotation = Sector[i].rotation;
                foreach (Transform model in newSector.transform)
                {
                    if (model.tag == "turnUV")
                    {
                        // Reading MeshFilter.mesh gives this instance its own mesh copy in Unity,
                        // so the turned UVs do not change the shared mesh asset.
                        Vector2[] newUv = model.GetComponent<MeshFilter>().mesh.uv;
                        for (int j = 0; j < newUv.Length; j++)
                        {
                            newUv[j] = Quaternion.AngleAxis(rotation * -90, Vector3.forward) * (newUv[j] - new Vector2(2, 2));
                            newUv[j] += new Vector2(2, 2);
                        }
                        model.GetComponent<MeshFilter>().mesh.uv = newUv;
                    }
                }

                // create main parent
                GameObject newRoot = new GameObject(Sector[i].sectorName);
                newRoot.transform.position = Sector[i].sectorPosition;
                // ROOT, VIS and LOGIC are new objects on every load and replace whatever objects
                // the save referenced from the earlier scene.
                Sector[i].ROOT = newRoot;

                // create VIS parent
                GameObject newVIS = new GameObject("VIS");
                newVIS.transform.position = Sector[i].sectorPosition;
                Sector[i].VIS = newVIS;
                newVIS.transform.parent = newRoot.transform;

                // add Sector to VIS parent
                newSector.transform.parent = newVIS.transform;

                // create LOGIC parent
                GameObject newLOGIC = new GameObject("LOGIC");
                newLOGIC.transform.position = Sector[i].sectorPosition;
                Sector[i].LOGIC = newLOGIC;
                newLOGIC.transform.parent = newRoot.transform;

                // Placeholders inside the sector prefab are removed because EditPlaceholder
                // already turned them into logic objects, which are rebuilt from goLogicList
                // below; DestroyImmediate removes them at once.
                Placeholder[] placeholders = Sector[i].ROOT.GetComponentsInChildren<Placeholder>();
                Sector[i].ROOT.SetActive(true);
                foreach (Placeholder placeholder in placeholders)
                {
                    GameObject.DestroyImmediate(placeholder.gameObject);
                }

                // instanciate VisObjects
                if (Sector[i].goVisPrefabList.Count > 0)
                {
                    // Visual extras are recreated under VIS from their saved prefab, name and
                    // transform.
                    for (int j = 0; j < Sector[i].goVisPrefabList.Count; j++)
                    {
                        VisObject obj = Sector[i].goVisPrefabList[j];
                        GameObject newGoVisPrefab = Instantiate(obj.prefab);
                        newGoVisPrefab.gameObject.name = obj.name;
                        newGoVisPrefab.transform.position = obj.position;
                        newGoVisPrefab.transform.rotation = obj.rotation;
                        newGoVisPrefab.transform.parent = Sector[i].VIS.transform;
                    }
                }
                // instanciate LogicObjects
                if (Sector[i].goLogicList.Count > 0)
                {
                    for (int j = 0; j < Sector[i].goLogicList.Count; j++)
                    {
                        // obj is the saved record; each logic object is re-instantiated from its
                        // saved prefab, and obj.trigger is pointed at the new instance further
                        // down.
                        LogicObject obj = Sector[i].goLogicList[j];
                        GameObject newGoLogicPrefab = Instantiate(obj.prefab);
                        // reassign trigger type for triggerUnique orange prefab
                        if (obj.type == eLogicObject.exitToHubFromD2)
                        {
                            // EditPlaceholder derived these logic types from the trigger's own
                            // type, so copying them back gives the new instance the same trigger
                            // type it had when the level was generated.
                            newGoLogicPrefab.GetComponent<TriggerClass>().type = eTriggerType.exitToHubFromD2;
                        }
                        else if (obj.type == eLogicObject.exitToHubFromD3)
                        {
                            newGoLogicPrefab.GetComponent<TriggerClass>().type = eTriggerType.exitToHubFromD3;
                        }

                        newGoLogicPrefab.gameObject.name = obj.name;
                        newGoLogicPrefab.transform.position = obj.position;
                        newGoLogicPrefab.transform.rotation = obj.rotation;
                        newGoLogicPrefab.transform.parent = Sector[i].LOGIC.transform;

                        // assign trigger while instaciating
                        switch (obj.type)
                        {
                            // For every trigger-bearing type, the new TriggerClass takes the saved
                            // spawn level, tile list, entity data and quest link, and each saved
                            // tile in tileMap is pointed at it. Player spawns have no trigger and
                            // are not in this list.
                            case eLogicObject.chestRandom:
                            case eLogicObject.chestEnd:
                            case eLogicObject.chestUnique:
                            case eLogicObject.entry:
                            case eLogicObject.exit:
                            case eLogicObject.stash:
                            case eLogicObject.hellgate:
                            case eLogicObject.shrine:
                            case eLogicObject.crafting:
                            case eLogicObject.portal:
                            case eLogicObject.exitToHubFromD2:
                            case eLogicObject.exitToHubFromD3:
                            case eLogicObject.exitD2:
                            case eLogicObject.exitD3:
                            case eLogicObject.breakable:
                            case eLogicObject.triggerUnique:
                                {
                                    obj.trigger = newGoLogicPrefab.GetComponent<TriggerClass>();
                                    newGoLogicPrefab.GetComponent<TriggerClass>().spawnLvl = obj.spawnLvl;
                                    newGoLogicPrefab.GetComponent<TriggerClass>().tiles = obj.triggerTiles;
                                    foreach (Vector2Int pos in newGoLogicPrefab.GetComponent<TriggerClass>().tiles)
                                    {
                                        // triggerTiles were filled by CreateTiles during
                                        // generation, and here they map back onto the restored
                                        // grid.
                                        tileMap[pos.x, pos.y].trigger = newGoLogicPrefab.GetComponent<TriggerClass>();
                                    }
                                    newGoLogicPrefab.GetComponent<TriggerClass>().isEntity = obj.isEntity;
                                    newGoLogicPrefab.GetComponent<TriggerClass>().entityID = obj.entityID;
                                    newGoLogicPrefab.GetComponent<TriggerClass>().questLinked = obj.questLinked;
                                    break;
                                }
                        }
                        // Second pass restores the visible state: used chests, breakables, shrines
                        // and hellgates switch to their activated state, and a used hellgate also
                        // loses its SpawnClass child.
                        switch (obj.type)
                        {
                            case eLogicObject.chestRandom:
                            case eLogicObject.chestEnd:
                            case eLogicObject.chestUnique:
                                {
                                    if (obj.used)
                                    {
                                        triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, obj.trigger);
                                    }
                                    break;
                                }
                            case eLogicObject.triggerUnique:
                                {
                                    // Quest-linked unique triggers take their state from the quest
                                    // lists, not from used. A quest in the closed list, or found
                                    // in questIDList while not open, activates the trigger. An
                                    // open quest leaves it as instantiated, and any other case
                                    // makes it inactive.
                                    if (obj.trigger.questLinked.Length > 0)
                                    {
                                        // if quest not complete set to active
                                        bool isCompleted = false;
                                        bool isCurrent = false;
                                        foreach (QuestClass q in questControl.questList[(int)eQuestList.closed])
                                        {
                                            if (q.questID == obj.trigger.questLinked)
                                            {
                                                isCompleted = true;
                                            }
                                        }
                                        if (!isCompleted)
                                        {
                                            foreach (QuestClass q in questControl.questList[(int)eQuestList.open])
                                            {
                                                if (q.questID == obj.trigger.questLinked)
                                                {
                                                    isCurrent = true;
                                                }
                                            }
                                        }
                                        if (!isCurrent)
                                        {
                                            foreach (string s in questControl.questIDList)
                                            {
                                                if (s == obj.trigger.questLinked)
                                                {
                                                    isCompleted = true;
                                                }
                                            }
                                        }

                                        // Example: a quest found only in questIDList activates the
                                        // trigger, and one found in none of the lists makes it
                                        // inactive.
                                        if (isCompleted)
                                        {
                                            triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, obj.trigger);
                                        }
                                        else if (!isCurrent)
                                        {
                                            triggerControl.SwitchTriggerComponent(eTriggerFunction.inactive, obj.trigger);
                                        }
                                    }
                                    else
                                    {
                                        // if no quest connected
                                        if (obj.used)
                                        {
                                            triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, obj.trigger);
                                        }
                                    }
                                    break;
                                }
                            case eLogicObject.breakable:
                                {
                                    if (obj.used)
                                    {
                                        triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, obj.trigger);
                                    }
                                    break;
                                }
                            case eLogicObject.hellgate:
                                {
                                    if (obj.used)
                                    {
                                        triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, obj.trigger);
                                        Destroy(newGoLogicPrefab.GetComponentInChildren<SpawnClass>().gameObject);
                                    }
                                    break;
                                }
                            case eLogicObject.shrine:
                                {
                                    if (obj.used)
                                    {
                                        triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, obj.trigger);
                                    }
                                    break;
                                }
                        }
                    }
                }

                // Live enemy references are cleared, and the saved records become plain EnemySpawn
                // entries, so enemies are created again from enemySpawn like in a fresh level,
                // carrying their saved life, tile, quality and entity data.
                Sector[i].enemySpawn.Clear();
                Sector[i].enemy.Clear();
                // load sector enemy objects
                for (int j = 0; j < Sector[i].goEnemyList.Count; j++)
                {
                    EnemyObject obj = Sector[i].goEnemyList[j];
                    EnemySpawn newEnemySpawn = new EnemySpawn();
                    newEnemySpawn.monClass = obj.monClass;
                    newEnemySpawn.lvl = obj.level;
                    // obj.life is used for hp saving, may be mistaken as normal enemySpawn.life value
                    // if life = 0 set to normal
                    newEnemySpawn.life = obj.life;
                    newEnemySpawn.pos = obj.pos;
                    newEnemySpawn.quality = obj.quality;
                    
                    // The saved GameObject name becomes the spawn's nameID, so restored enemies
                    // keep their generated names.
                    newEnemySpawn.nameID = obj.goName;
                    newEnemySpawn.entityID = obj.entityID;
                    newEnemySpawn.isEntity = obj.isEntity;
                    newEnemySpawn.auraType = obj.auraType;

                    Sector[i].enemySpawn.Add(newEnemySpawn);
                    enemyCount++;
                }
            }
        }

        // instanciate FloorActions;
        floorLootControl.floorItems.AddRange(newDungeon.floorLoot);
        // The save gives up its loot array, and floorItems now holds those entries.
        newDungeon.floorLoot = null;
        // Every entry in floorItems gets a new body, including any that were there before this
        // load. Each body is scaled from its icon and parented to the VIS of the sector beneath
        // it, so it hides with that sector. Example: a 64 x 32 icon with iconSize 1.5 scales to
        // 0.64 x 0.32.
        for (int i = 0; i < floorLootControl.floorItems.Count; i++)
        {
            GameObject floorLoot = Instantiate(spawnControl.lootPlane, floorLootControl.floorItems[i].pos, Quaternion.identity);
            // Unique items also get a beam effect as a child of the loot plane, so it moves and
            // hides with it.
            if(floorLootControl.floorItems[i].Item.quality == eItemQuality.unique)
            {
                GameObject beam = Instantiate(spawnControl.uniqueItemBeam, floorLootControl.floorItems[i].pos, Quaternion.identity);
                beam.transform.parent = floorLoot.transform;
            }
            floorLoot.transform.parent = Sector[Pos2Sector(floorLoot.transform.position)].VIS.transform;
            floorLoot.GetComponentInChildren<Renderer>().material.mainTexture = floorLootControl.floorItems[i].Item.icon;
            floorLoot.transform.localScale = new Vector3(floorLootControl.floorItems[i].Item.icon.width * floorLootControl.floorItems[i].Item.iconSize / 150f, 1f, floorLootControl.floorItems[i].Item.icon.height * floorLootControl.floorItems[i].Item.iconSize / 150f);
            floorLootControl.floorItems[i].body = floorLoot;
            // Visibility follows the game's showFloorLoot setting.
            floorLootControl.floorItems[i].body.SetActive(gameControl.gameSettings.showFloorLoot);

            floorLootControl.itemCount++;
        }

        // The minimap is reset to this map size and to the saved minimap and fog textures.
        gameControl.minimap.GetComponent<MinimapControl>().ResetTexFoW4newDungeon(mapRange, newDungeon.texMinimap, newDungeon.texFoW);
    }
    #endregion

    #region Placeholder
    /// <summary>
    /// Turns the level generator's sector grid into the flat Sector array. Each open cell gets a
    /// new SectorTile with empty lists and a PVS list that starts with its own index, followed by
    /// the indices of its connected cells; blocked cells become null. It also adds a per-type
    /// estimate to the dungeon's averagePlayTime and sets mapRange at 64 tiles per sector.
    /// </summary>
    public void CreateSectors()
    {
        sectorCount = 0;
        // Generation itself happens in LevelGenerator, and maxG is read only after CreateLevelMap
        // has run.
        SectorTile[,] vertices = levelControl.CreateLevelMap(gameControl.dungeon);
        maxG = levelControl.maxG;

        // Init Sectors     
        sectorRange = new Vector2Int(vertices.GetLength(0), vertices.GetLength(1));
        Sector = new SectorTile[(sectorRange.x * sectorRange.y)];
        for (int x = 0; x < sectorRange.x; x++)
        {
            for (int y = 0; y < sectorRange.y; y++)
            {
                int arrayIndex = x + y * sectorRange.x;
                // Relies on enum order: every type after blocked counts as an open sector.
                if (vertices[x, y].type > eSectorTileType.blocked)
                {
                    // Example: a level with 2 dead ends, 3 two90 cells and 1 four cell adds 60 +
                    // 60 + 30 = 150 to averagePlayTime.
                    switch (vertices[x, y].type)
                    {
                        case eSectorTileType.deadEnd:
                            {
                                gameControl.dungeon.stats.averagePlayTime += 30;
                                break;
                            }
                        case eSectorTileType.two90:
                            {
                                gameControl.dungeon.stats.averagePlayTime += 20;
                                break;
                            }
                        case eSectorTileType.two180:
                            {
                                gameControl.dungeon.stats.averagePlayTime += 20;
                                break;
                            }
                        case eSectorTileType.three:
                            {
                                gameControl.dungeon.stats.averagePlayTime += 30;
                                break;
                            }
                        case eSectorTileType.four:
                            {
                                gameControl.dungeon.stats.averagePlayTime += 30;
                                break;
                            }
                    }
                    Sector[arrayIndex] = new SectorTile();
                    Sector[arrayIndex].enemy = new List<Enemy_Control>();
                    Sector[arrayIndex].enemySpawn = new List<EnemySpawn>();

                    Sector[arrayIndex].type = vertices[x, y].type;
                    Sector[arrayIndex].G = vertices[x, y].G;
                    Sector[arrayIndex].maxG = vertices[x, y].maxG;
                    Sector[arrayIndex].H = vertices[x, y].H;
                    Sector[arrayIndex].maxH = vertices[x, y].maxH;
                    Sector[arrayIndex].sectorFunction = vertices[x, y].sectorFunction;

                    Sector[arrayIndex].ROOT = vertices[x, y].ROOT;
                    Sector[arrayIndex].VIS = vertices[x, y].VIS;
                    Sector[arrayIndex].LOGIC = vertices[x, y].LOGIC;
                    Sector[arrayIndex].PVS = new List<int>();
                    Sector[arrayIndex].PVS.Add(arrayIndex);

                    // connPos holds offsets to the linked neighbour cells. Example: with
                    // sectorRange.x 4, cell (1, 2) has index 9, and offsets (1, 0) and (0, -1) add
                    // 10 and 5, giving PVS {9, 10, 5}.
                    for (int i = 0; i < vertices[x, y].connPos.Count; i++)
                    {
                        Vector2Int connPos = new Vector2Int(vertices[x, y].connPos[i].x, vertices[x, y].connPos[i].y);
                        int PVSindex = (x + connPos.x) + (y + connPos.y) * sectorRange.x;
                        Sector[arrayIndex].PVS.Add(PVSindex);
                    }

                    // spawnTiles and emptyTiles start empty; CreateTiles fills them and
                    // CreateEnemySpawnNormal uses them up.
                    Sector[arrayIndex].spawnTiles = new List<Vector2Int>();
                    Sector[arrayIndex].emptyTiles = 0;

                    Sector[arrayIndex].sectorName = vertices[x, y].sectorName;
                    Sector[arrayIndex].sectorPath = vertices[x, y].sectorPath;
                    Sector[arrayIndex].rotation = vertices[x, y].rotation;
                    Sector[arrayIndex].sectorPosition = vertices[x, y].sectorPosition;
                    Sector[arrayIndex].sectorRotation = vertices[x, y].sectorRotation;

                    Sector[arrayIndex].goLogicList = new List<LogicObject>();
                    Sector[arrayIndex].goEnemyList = new List<EnemyObject>();
                    Sector[arrayIndex].goVisPrefabList = new List<VisObject>();
                    sectorCount++;
                }
                else
                {
                    Sector[arrayIndex] = null;
                }
            }
        }
        // Example: a 3 x 2 sector grid gives a 192 x 128 tile map.
        mapRange = new Vector2Int(sectorRange.x * 64, sectorRange.y * 64);
    }

    /// <summary>
    /// Converts the Placeholder objects of every sector into logic objects. Each one is
    /// instantiated under the sector's LOGIC parent and recorded as a LogicObject in goLogicList,
    /// so SaveDungeon and LoadDungeon can rebuild it. Entries, exits, stash and hub exits are
    /// handled per sector right away, while breakables, random chests and shrines are thinned per
    /// sector. Lists gathered across sectors are resolved after the loop, mostly against the
    /// dungeon's entity list. Handled placeholders are destroyed along the way, and dungeon stats
    /// grow as objects are placed.
    /// </summary>
    public void EditPlaceholder()
    {
        placeHolderCount = 0;
        // These lists collect placeholders from all sectors and are resolved after the sector
        // loop, because their targets depend on entity positions or on a single choice for the
        // whole level.
        List<Placeholder> plhTrigger = new List<Placeholder>();
        List<Placeholder> plhChestUnique = new List<Placeholder>();
        List<Placeholder> plhEnemySpawn = new List<Placeholder>();
        List<Placeholder> plhPlayerSpawn = new List<Placeholder>();
        List<Placeholder> plhHellgate = new List<Placeholder>();
        List<Placeholder> plhCheckpoint = new List<Placeholder>();


        for (int i = 0; i < Sector.Length; i++)
        {
            if (Sector[i] != null)
            {
                // These lists are per sector, so breakable, chest and shrine limits apply to each
                // sector separately.
                List<Placeholder> plhShrine = new List<Placeholder>();
                List<Placeholder> plhBreakable = new List<Placeholder>();
                List<Placeholder> plhChestRandom = new List<Placeholder>();
                Placeholder[] holders = Sector[i].ROOT.GetComponentsInChildren<Placeholder>();
                placeHolderCount += holders.Count();
                foreach (Placeholder plh in holders)
                {
                    // plhResult is only filled by the entry, exit, stash and hub-exit cases; for
                    // the other cases it is discarded.
                    LogicObject plhResult = new LogicObject();
                    switch (plh.type)
                    {

                        case ePlaceholderType.chestRandom:
                            plhChestRandom.Add(plh);
                            break;

                        case ePlaceholderType.breakable:
                            plhBreakable.Add(plh);
                            break;

                        case ePlaceholderType.shrine:
                            plhShrine.Add(plh);
                            break;

                        case ePlaceholderType.checkpoint:
                            plhCheckpoint.Add(plh);
                            break;

                        case ePlaceholderType.chestUnique:
                            plhChestUnique.Add(plh);
                            break;

                        case ePlaceholderType.trigger:
                            plhTrigger.Add(plh);
                            break;

                        case ePlaceholderType.enemySpawn:
                            plhEnemySpawn.Add(plh);
                            break;

                        case ePlaceholderType.hellgate:
                            plhHellgate.Add(plh);
                            break;

                        case ePlaceholderType.playerSpawn:
                            plhPlayerSpawn.Add(plh);

                            break;
                        case ePlaceholderType.entry:
                            {
                                // Entries become triggers only in the start sector or in an
                                // exitToHub sector; in any other sector the placeholder is only
                                // destroyed.
                                if (Sector[i].sectorFunction == eSectorFunction.start)
                                {
                                    plhResult.position = plh.transform.position;
                                    plhResult.rotation = plh.transform.rotation;

                                    if (plh.prefab != null)
                                    {
                                        plhResult.prefab = plh.prefab;
                                    }
                                    else
                                    {
                                        Debug.Log("No Prefab");
                                    }

                                    GameObject newTrigger = Instantiate(plhResult.prefab);
                                    plhResult.name = string.Format("Trigger - {0}", newTrigger.GetComponent<TriggerClass>().nameID);
                                    plhResult.type = eLogicObject.entry;
                                    plhResult.trigger = newTrigger.GetComponent<TriggerClass>();
                                    plhResult.triggerTiles = new List<Vector2Int>();
                                    Sector[i].goLogicList.Add(plhResult);

                                    newTrigger.gameObject.name = plhResult.name;
                                    newTrigger.transform.position = plhResult.position;
                                    newTrigger.transform.rotation = plhResult.rotation;
                                    newTrigger.transform.parent = Sector[i].LOGIC.transform;
                                }
                                else if (Sector[i].sectorFunction == eSectorFunction.exitToHub)
                                {
                                    plhResult.position = plh.transform.position;
                                    plhResult.rotation = plh.transform.rotation;

                                    if (plh.prefab != null)
                                    {
                                        plhResult.prefab = plh.prefab;
                                    }
                                    else
                                    {
                                        Debug.Log("No Prefab");
                                    }

                                    GameObject newTrigger = Instantiate(plhResult.prefab);
                                    plhResult.name = string.Format("Exit to Hub - {0}", newTrigger.GetComponent<TriggerClass>().nameID);
                                    plhResult.trigger = newTrigger.GetComponent<TriggerClass>();
                                    // switch trigger type for setting up correct Orange trigger in hub
                                    if (plhResult.trigger.type == eTriggerType.exitToHubFromD2)
                                    {
                                        plhResult.type = eLogicObject.exitToHubFromD2;
                                    }
                                    else if (plhResult.trigger.type == eTriggerType.exitToHubFromD3)
                                    {
                                        plhResult.type = eLogicObject.exitToHubFromD3;
                                    }
                                    plhResult.triggerTiles = new List<Vector2Int>();
                                    Sector[i].goLogicList.Add(plhResult);

                                    newTrigger.gameObject.name = plhResult.name;
                                    newTrigger.transform.position = plhResult.position;
                                    newTrigger.transform.rotation = plhResult.rotation;
                                    newTrigger.transform.parent = Sector[i].LOGIC.transform;
                                }

                                // destroy placeholder
                                DestroyImmediate(plh.gameObject);
                            }
                            break;

                        case ePlaceholderType.exit:
                            {
                                // Exits are built only in the goal sector or anywhere in the hub.
                                // In the hub at the last arcade stage, the base prefab is placed
                                // instead under the name Blind, and it is not added to
                                // goLogicList, so SaveDungeon does not record it.
                                if (Sector[i].sectorFunction == eSectorFunction.goal || gameControl.dungeon.type == eLevelType.hub)
                                {
                                    if (gameControl.dungeon.type == eLevelType.hub && gameControl.arcade.stageIndex == gameControl.arcade.maxStage)
                                    {
                                        // final exit UI void - we did it :)
                                        if (plh.basePrefab != null)
                                        {
                                            plhResult.prefab = plh.basePrefab;
                                        }
                                        GameObject endGame = Instantiate(plhResult.prefab);
                                        plhResult.name = "Blind";
                                        endGame.gameObject.name = plhResult.name;
                                        endGame.transform.position = plh.transform.position;
                                        endGame.transform.rotation = plh.transform.rotation;
                                        endGame.transform.parent = Sector[i].LOGIC.transform;
                                    }
                                    else
                                    {
                                        if (plh.prefab != null)
                                        {
                                            plhResult.prefab = plh.prefab;
                                        }
                                        else
                                        {
                                            // Without a prefab on the placeholder, a default
                                            // stairs exit trigger is loaded from Resources.
                                            plhResult.prefab = Resources.Load<GameObject>("models/trigger/exit/trigger_exit_Stairs");
                                        }

                                        plhResult.position = plh.transform.position;
                                        plhResult.rotation = plh.transform.rotation;

                                        GameObject newTrigger = Instantiate(plhResult.prefab);
                                        plhResult.name = string.Format("Trigger - {0}", newTrigger.GetComponent<TriggerClass>().nameID);
                                        plhResult.type = eLogicObject.exit;
                                        plhResult.trigger = newTrigger.GetComponent<TriggerClass>();
                                        plhResult.triggerTiles = new List<Vector2Int>();
                                        Sector[i].goLogicList.Add(plhResult);

                                        newTrigger.gameObject.name = plhResult.name;
                                        newTrigger.transform.position = plhResult.position;
                                        newTrigger.transform.rotation = plhResult.rotation;
                                        newTrigger.transform.parent = Sector[i].LOGIC.transform;
                                    }
                                }

                                // destroy placeholder
                                DestroyImmediate(plh.gameObject);
                            }
                            break;

                        case ePlaceholderType.exitToD2:
                            {
                                // Hub only: outside the hub, this placeholder is destroyed without
                                // creating a trigger; the stash case below follows the same rule.
                                if (gameControl.dungeon.type == eLevelType.hub)
                                {
                                    plhResult.position = plh.transform.position;
                                    plhResult.rotation = plh.transform.rotation;

                                    if (plh.prefab != null)
                                    {
                                        plhResult.prefab = plh.prefab;
                                    }
                                    else
                                    {
                                        plhResult.prefab = Resources.Load<GameObject>("models/trigger/exit/trigger_exitToD2");
                                    }

                                    GameObject newTrigger = Instantiate(plhResult.prefab);
                                    plhResult.name = string.Format("Trigger - {0}", newTrigger.GetComponent<TriggerClass>().nameID);
                                    plhResult.type = eLogicObject.exitD2;
                                    plhResult.trigger = newTrigger.GetComponent<TriggerClass>();
                                    plhResult.triggerTiles = new List<Vector2Int>();
                                    Sector[i].goLogicList.Add(plhResult);

                                    newTrigger.gameObject.name = plhResult.name;
                                    newTrigger.transform.position = plhResult.position;
                                    newTrigger.transform.rotation = plhResult.rotation;
                                    newTrigger.transform.parent = Sector[i].LOGIC.transform;
                                }
                                // destroy placeholder
                                DestroyImmediate(plh.gameObject);
                            }
                            break;

                        case ePlaceholderType.exitToD3:
                            {
                                if (gameControl.dungeon.type == eLevelType.hub)
                                {
                                    plhResult.position = plh.transform.position;
                                    plhResult.rotation = plh.transform.rotation;

                                    if (plh.prefab != null)
                                    {
                                        plhResult.prefab = plh.prefab;
                                    }
                                    else
                                    {
                                        plhResult.prefab = Resources.Load<GameObject>("models/trigger/exit/trigger_exitToD3");
                                    }

                                    GameObject newTrigger = Instantiate(plhResult.prefab);
                                    plhResult.name = string.Format("Trigger - {0}", newTrigger.GetComponent<TriggerClass>().nameID);
                                    plhResult.type = eLogicObject.exitD3;
                                    plhResult.trigger = newTrigger.GetComponent<TriggerClass>();
                                    plhResult.triggerTiles = new List<Vector2Int>();
                                    Sector[i].goLogicList.Add(plhResult);

                                    newTrigger.gameObject.name = plhResult.name;
                                    newTrigger.transform.position = plhResult.position;
                                    newTrigger.transform.rotation = plhResult.rotation;
                                    newTrigger.transform.parent = Sector[i].LOGIC.transform;
                                }
                                // destroy placeholder
                                DestroyImmediate(plh.gameObject);
                            }
                            break;

                        case ePlaceholderType.stash:
                            {
                                if (gameControl.dungeon.type == eLevelType.hub)
                                {
                                    plhResult.position = plh.transform.position;
                                    plhResult.rotation = plh.transform.rotation;

                                    if (plh.prefab != null)
                                    {
                                        plhResult.prefab = plh.prefab;
                                    }
                                    else
                                    {
                                        plhResult.prefab = Resources.Load<GameObject>("models/trigger/chest/trigger_Stash");
                                    }

                                    GameObject newTrigger = Instantiate(plhResult.prefab);
                                    plhResult.name = "Stash";
                                    plhResult.type = eLogicObject.stash;
                                    plhResult.trigger = newTrigger.GetComponent<TriggerClass>();
                                    plhResult.triggerTiles = new List<Vector2Int>();
                                    Sector[i].goLogicList.Add(plhResult);

                                    newTrigger.gameObject.name = plhResult.name;
                                    newTrigger.transform.position = plhResult.position;
                                    newTrigger.transform.rotation = plhResult.rotation;
                                    newTrigger.transform.parent = Sector[i].LOGIC.transform;
                                }
                                // destroy placeholder
                                DestroyImmediate(plh.gameObject);
                            }
                            break;
                    }
                }
                // The dungeon's maxBreakableCount decides how many breakable placeholders in this
                // sector are removed at random. none removes all, one keeps one, and all keeps
                // every one. Any other value v removes (int)((6 - v) / 5 * count). Example: v = 4
                // with 10 placeholders removes (int)(0.4 * 10) = 4 and keeps 6.
                if(plhBreakable != null && plhBreakable.Count > 0)
                {
                    int destroyCount = 0;
                    if(gameControl.dungeon.maxBreakableCount == eCount.none)
                    {
                        destroyCount = plhBreakable.Count;
                    }
                    else if(gameControl.dungeon.maxBreakableCount == eCount.one)
                    {
                        destroyCount = plhBreakable.Count - 1;
                    }
                    else if(gameControl.dungeon.maxBreakableCount == eCount.all)
                    {
                        destroyCount = 0;
                    }
                    else
                    {
                        destroyCount = (int)((6 - (int)gameControl.dungeon.maxBreakableCount) / 5f * plhBreakable.Count);
                    }

                    // A random index is drawn each time and removed from the list, so no
                    // placeholder is picked twice.
                    for(int d = 0; d < destroyCount; d++)
                    {
                        int delPointer = UnityEngine.Random.Range(0, plhBreakable.Count);
                        DestroyImmediate(plhBreakable[delPointer].gameObject);
                        plhBreakable.RemoveAt(delPointer);
                    }
                    for (int b = 0; b < plhBreakable.Count; b++)
                    {
                        
                        LogicObject newLogicObj = new LogicObject();
                        newLogicObj.position = plhBreakable[b].transform.position;
                        newLogicObj.rotation = plhBreakable[b].transform.rotation;

                        if (plhBreakable[b].prefab != null)
                        {
                            newLogicObj.prefab = plhBreakable[b].prefab;
                        }
                        else
                        {                           
                            Debug.Log("Breakable Placeholder " + plhBreakable[b].type + " Prefab missing !");
                        }
                        GameObject newTrigger = Instantiate(newLogicObj.prefab);
                        // Names carry the per-sector index with two digits, for example
                        // breakable(03).
                        newLogicObj.name = string.Format("breakable({0:00}) - {1}", b, newTrigger.GetComponent<TriggerClass>().nameID);
                        newLogicObj.spawnLvl = gameControl.dungeon.spawnLvl;
                        newLogicObj.type = eLogicObject.breakable;
                        newLogicObj.trigger = newTrigger.GetComponent<TriggerClass>();
                        newLogicObj.triggerTiles = new List<Vector2Int>();
                        Sector[i].goLogicList.Add(newLogicObj);

                        newTrigger.gameObject.name = newLogicObj.name;
                        newTrigger.transform.position = newLogicObj.position;
                        newTrigger.transform.rotation = newLogicObj.rotation;
                        newTrigger.transform.parent = Sector[i].LOGIC.transform;
                        newTrigger.GetComponent<TriggerClass>().spawnLvl = newLogicObj.spawnLvl;

                        // destroy placeholder
                        DestroyImmediate(plhBreakable[b].gameObject);
                    }
                }                
                // Same thinning as for breakables, driven by maxChestCount. Each chest that is
                // kept adds one to totalChests and to averagePlayTime. A chest without its own
                // prefab takes a random entry of the dungeon's randomChest array.
                if (plhChestRandom != null && plhChestRandom.Count > 0)
                {
                    int destroyCount = 0;
                    if(gameControl.dungeon.maxChestCount == eCount.none)
                    {
                        destroyCount = plhChestRandom.Count;
                    }
                    else if(gameControl.dungeon.maxChestCount == eCount.one)
                    {
                        destroyCount = plhChestRandom.Count - 1;
                    }
                    else if(gameControl.dungeon.maxChestCount == eCount.all)
                    {
                        destroyCount = 0;
                    }
                    else
                    {
                        destroyCount = (int)((6 - (int)gameControl.dungeon.maxChestCount) / 5f * plhChestRandom.Count);
                    }

                    for(int d = 0; d < destroyCount; d++)
                    {
                        int delPointer = UnityEngine.Random.Range(0, plhChestRandom.Count);
                        DestroyImmediate(plhChestRandom[delPointer].gameObject);
                        plhChestRandom.RemoveAt(delPointer);
                    }
                    for (int c = 0; c < plhChestRandom.Count; c++)
                    {
                        // random chest stat
                        gameControl.dungeon.stats.totalChests += 1;
                        gameControl.dungeon.stats.averagePlayTime += 1;

                        LogicObject newLogicObj = new LogicObject();
                        newLogicObj.position = plhChestRandom[c].transform.position;
                        newLogicObj.rotation = plhChestRandom[c].transform.rotation;

                        if (plhChestRandom[c].prefab != null)
                        {
                            newLogicObj.prefab = plhChestRandom[c].prefab;
                        }
                        else
                        {
                            newLogicObj.prefab = gameControl.dungeon.randomChest[UnityEngine.Random.Range(0, gameControl.dungeon.randomChest.Length)];
                        }

                        GameObject newTrigger = Instantiate(newLogicObj.prefab);
                        
                        newLogicObj.name = string.Format("chestRandom({0:00}) - {1}", c, newTrigger.GetComponent<TriggerClass>().nameID);
                        newLogicObj.spawnLvl = gameControl.dungeon.spawnLvl;
                        newLogicObj.type = eLogicObject.chestRandom;
                        newLogicObj.trigger = newTrigger.GetComponent<TriggerClass>();
                        newLogicObj.triggerTiles = new List<Vector2Int>();
                        Sector[i].goLogicList.Add(newLogicObj);

                        newTrigger.gameObject.name = newLogicObj.name;
                        newTrigger.transform.position = newLogicObj.position;
                        newTrigger.transform.rotation = newLogicObj.rotation;
                        newTrigger.transform.parent = Sector[i].LOGIC.transform;
                        newTrigger.GetComponent<TriggerClass>().spawnLvl = newLogicObj.spawnLvl;

                        // destroy placeholder
                        DestroyImmediate(plhChestRandom[c].gameObject);
                    }
                }
                // At most one shrine per sector. With probability shrineChance percent, one random
                // shrine placeholder is used, and all others in the sector are destroyed either
                // way. Example: shrineChance 25 places a shrine when Random.value is below 0.25.
                if (plhShrine != null && plhShrine.Count > 0)
                {

                    if (gameControl.dungeon.shrineChance / 100f > UnityEngine.Random.value)
                    {
                        gameControl.dungeon.stats.totalShrines += 1;
                        gameControl.dungeon.stats.averagePlayTime += 1;

                        // select shrine placeholder
                        int selectShrine = UnityEngine.Random.Range(0, plhShrine.Count);
                        LogicObject newLogicObj = new LogicObject();
                        newLogicObj.position = plhShrine[selectShrine].transform.position;
                        newLogicObj.rotation = plhShrine[selectShrine].transform.rotation;
                        // destroy placeholder
                        DestroyImmediate(plhShrine[selectShrine].gameObject);
                        plhShrine.RemoveAt(selectShrine);

                        // select shrine prefab
                        int sumWeight = 0;
                        // The shrine type is a weighted pick: r is drawn from 0 to sumWeight
                        // inclusive, and the first entry whose running total reaches r wins.
                        // Example: weights 2 and 3 give sumWeight 5, so r 0 to 2 picks the first
                        // and 3 to 5 the second. The chosen type is then removed from the
                        // dungeon's own shrineList unless it is the last one, so later sectors
                        // pick from the remaining types.
                        for (int s = 0; s < gameControl.dungeon.shrineList.Count; s++)
                        {
                            sumWeight += gameControl.dungeon.shrineList[s].weight;
                        }
                        int r = UnityEngine.Random.Range(0, sumWeight + 1);
                        int s2 = 0;
                        for (int s = 0; s < gameControl.dungeon.shrineList.Count; s++)
                        {
                            s2 += gameControl.dungeon.shrineList[s].weight;
                            if (s2 >= r)
                            {
                                // setPrefabs needs an entry for the dungeon's setType, and its
                                // prefabShrine array needs a slot for every shrine type the list
                                // can yield.
                                newLogicObj.prefab = setPrefabs[(int)gameControl.dungeon.setType].prefabShrine[(int)gameControl.dungeon.shrineList[s].type];
                                if (gameControl.dungeon.shrineList.Count > 1)
                                {
                                    gameControl.dungeon.shrineList.RemoveAt(s);
                                }
                                break;
                            }
                        }
                        GameObject newTrigger = Instantiate(newLogicObj.prefab);
                        newLogicObj.name = string.Format("shrine - {0}", newTrigger.GetComponent<TriggerClass>().shrineType);
                        newLogicObj.spawnLvl = gameControl.dungeon.spawnLvl;
                        newLogicObj.type = eLogicObject.shrine;
                        newLogicObj.trigger = newTrigger.GetComponent<TriggerClass>();
                        newLogicObj.triggerTiles = new List<Vector2Int>();
                        Sector[i].goLogicList.Add(newLogicObj);

                        newTrigger.gameObject.name = newLogicObj.name;
                        newTrigger.transform.position = newLogicObj.position;
                        newTrigger.transform.rotation = newLogicObj.rotation;
                        newTrigger.transform.parent = Sector[i].LOGIC.transform;
                        newTrigger.GetComponent<TriggerClass>().spawnLvl = newLogicObj.spawnLvl;
                    }
                    foreach (Placeholder spawn in plhShrine)
                    {
                        DestroyImmediate(spawn.gameObject);
                    }
                    plhShrine.Clear();
                }

                // A dead-end sector other than the start rolls treasureChance percent once. On
                // success, the first unique-chest placeholder lying in this sector becomes an end
                // chest at dungeon spawn level + 3. It is removed from plhChestUnique, so the
                // entity pass below cannot reuse it. This sector's placeholders are already in
                // that shared list, because the switch above ran first.
                if (gameControl.dungeon.treasureChance > 0f && (Sector[i].type == eSectorTileType.deadEnd) && (Sector[i].sectorFunction != eSectorFunction.start) && (UnityEngine.Random.value < gameControl.dungeon.treasureChance / 100f))
                {
                    foreach (Placeholder chest in plhChestUnique)
                    {
                        if (Pos2Sector(chest.transform.position) == i)
                        {

                            gameControl.dungeon.stats.totalChests += 1;
                            gameControl.dungeon.stats.averagePlayTime += 1;

                            LogicObject newLogicObj = new LogicObject();
                            newLogicObj.position = chest.transform.position;
                            newLogicObj.rotation = chest.transform.rotation;

                            if (chest.prefab != null)
                            {
                                newLogicObj.prefab = chest.prefab;
                            }
                            else
                            {
                                newLogicObj.prefab = gameControl.dungeon.treasure;
                            }

                            GameObject newTrigger = Instantiate(newLogicObj.prefab);

                            newLogicObj.name = string.Format("treasureDeadEnd({0:00}) - {1}", i, newTrigger.GetComponent<TriggerClass>().nameID);
                            newLogicObj.spawnLvl = gameControl.dungeon.spawnLvl + 3;
                            newLogicObj.trigger = newTrigger.GetComponent<TriggerClass>();
                            newLogicObj.type = eLogicObject.chestEnd;
                            newLogicObj.triggerTiles = new List<Vector2Int>();
                            Sector[i].goLogicList.Add(newLogicObj);

                            newTrigger.gameObject.name = newLogicObj.name;
                            newTrigger.transform.position = newLogicObj.position;
                            newTrigger.transform.rotation = newLogicObj.rotation;
                            newTrigger.transform.parent = Sector[i].LOGIC.transform;

                            newTrigger.GetComponent<TriggerClass>().spawnLvl = newLogicObj.spawnLvl;

                            // destroy placeholder
                            DestroyImmediate(chest.gameObject);
                            plhChestUnique.Remove(chest);
                            break;
                        }
                    }
                }
            }
        }

        // move player spawn triggers into list of LogicObjects
        if (plhPlayerSpawn != null && plhPlayerSpawn.Count > 0)
        {
            // Each player-spawn placeholder becomes a spawn object in the sector beneath it; in
            // exitToHub sectors, the PlayerSpawnFromHub prefab replaces the placeholder's own. The
            // prefab needs a SpawnClass, whose type goes into the name, and the record has no
            // trigger, so LoadDungeon's trigger setup skips it.
            for (int c = 0; c < plhPlayerSpawn.Count; c++)
            {
                LogicObject newLogicObj = new LogicObject();
                newLogicObj.position = plhPlayerSpawn[c].transform.position;
                newLogicObj.rotation = plhPlayerSpawn[c].transform.rotation;

                if (Sector[Pos2Sector(newLogicObj.position)].sectorFunction == eSectorFunction.exitToHub)
                {
                    newLogicObj.prefab = Resources.Load<GameObject>("models/system/PlayerSpawnFromHub");
                }
                else
                {
                    newLogicObj.prefab = plhPlayerSpawn[c].prefab;
                }

                GameObject newTrigger = Instantiate(newLogicObj.prefab);

                newLogicObj.name = string.Format("SpawnPoint({0:00}) - {1}", c, newTrigger.GetComponent<SpawnClass>().type.ToString());
                newLogicObj.type = eLogicObject.playerSpawn;
                newLogicObj.triggerTiles = new List<Vector2Int>();
                Sector[Pos2Sector(newLogicObj.position)].goLogicList.Add(newLogicObj);

                newTrigger.gameObject.name = newLogicObj.name;
                newTrigger.transform.position = newLogicObj.position;
                newTrigger.transform.rotation = newLogicObj.rotation;
                newTrigger.transform.parent = Sector[Pos2Sector(newTrigger.transform.position)].LOGIC.transform;
            }
        }
        // destroy them all
        foreach (Placeholder spawn in plhPlayerSpawn)
        {
            DestroyImmediate(spawn.gameObject);
        }


        // change enemySpawn objects into spawn list for this Sector
        if (plhEnemySpawn != null && plhEnemySpawn.Count > 0 && gameControl.dungeon.entities.Count > 0)
        {
            // Each enemy entity claims the first remaining enemy-spawn placeholder in the sector
            // chosen by its position rule, and becomes a spawn marked isEntity with the entity's
            // ID. spawnLvl 0 on the entity means the dungeon's spawn level. Unclaimed placeholders
            // are destroyed below; normal enemies come from CreateEnemySpawnNormal instead.
            foreach (LevelClass.strEntities entity in gameControl.dungeon.entities)
            {
                if (entity.entity.type == eEntityType.enemy)
                {
                    for (int i = 0; i < plhEnemySpawn.Count; i++)
                    {
                        if (Pos2Sector(plhEnemySpawn[i].transform.position) == GetSectorindexFromSectorpos(entity.pos))
                        {
                            EnemySpawn entitySpawn = new EnemySpawn();
                            entitySpawn.isEntity = true;
                            entitySpawn.entityID = entity.entity.uniqueID;
                            entitySpawn.monClass = entity.entity.monClass;
                            entitySpawn.quality = entity.entity.monClass.quality;
                            if (entity.entity.spawnLvl == 0)
                            {
                                entitySpawn.lvl = gameControl.dungeon.spawnLvl;
                            }
                            else
                            {
                                entitySpawn.lvl = entity.entity.spawnLvl;
                            }
                            entitySpawn.life = 0f;
                            entitySpawn.pos = Pos2Tile(plhEnemySpawn[i].transform.position);
                            entitySpawn.nameID = entity.entity.nameID;

                            Sector[Pos2Sector(plhEnemySpawn[i].transform.position)].enemySpawn.Add(entitySpawn);

                            DestroyImmediate(plhEnemySpawn[i].gameObject);
                            // Removing the placeholder and then breaking out keeps the index loop
                            // valid and limits each entity to one placeholder.
                            plhEnemySpawn.Remove(plhEnemySpawn[i]);
                            // totalEnemies is indexed by quality, here the monster class's own
                            // quality.
                            gameControl.dungeon.stats.totalEnemies[(int)entitySpawn.quality] += 1;
                            break;
                        }
                    }
                }
            }
        }
        foreach (Placeholder spawn in plhEnemySpawn)
        {
            DestroyImmediate(spawn.gameObject);
        }

        // change entity placeholder objects into chest triggers for this Sector
        if (plhChestUnique != null && plhChestUnique.Count > 0 && gameControl.dungeon.entities.Count > 0)
        {
            // Each triggerChest entity turns the first unique-chest placeholder in its sector into
            // the entity's own trigger prefab. Quest link, entity ID and spawn level are copied
            // onto both the TriggerClass and the LogicObject, so LoadDungeon can restore them. The
            // dungeon level + 3 set first is replaced a few lines later by the entity's level, or
            // by the dungeon's level when the entity's is 0.
            foreach (LevelClass.strEntities entity in gameControl.dungeon.entities)
            {
                if (entity.entity.type == eEntityType.triggerChest)
                {
                    for (int i = 0; i < plhChestUnique.Count; i++)
                    {
                        if (Pos2Sector(plhChestUnique[i].transform.position) == GetSectorindexFromSectorpos(entity.pos))
                        {
                            // chest stat
                            gameControl.dungeon.stats.totalChests += 1;
                            gameControl.dungeon.stats.averagePlayTime += 1;

                            LogicObject newLogicObj = new LogicObject();
                            newLogicObj.position = plhChestUnique[i].transform.position;
                            newLogicObj.rotation = plhChestUnique[i].transform.rotation;

                            newLogicObj.prefab = entity.entity.triggerPrefab;

                            GameObject newTrigger = Instantiate(newLogicObj.prefab);

                            newLogicObj.spawnLvl = gameControl.dungeon.spawnLvl + 3;
                            TriggerClass triggerComponent = newTrigger.GetComponent<TriggerClass>();

                            triggerComponent.questLinked = entity.entity.questLinked;

                            newLogicObj.name = string.Format("Entity - treasure - {0}", triggerComponent.nameID);
                            newTrigger.gameObject.name = newLogicObj.name;
                            newTrigger.transform.position = newLogicObj.position;
                            newTrigger.transform.rotation = newLogicObj.rotation;
                            newTrigger.transform.parent = Sector[Pos2Sector(newLogicObj.position)].LOGIC.transform;

                            triggerComponent.isEntity = true;
                            triggerComponent.entityID = entity.entity.uniqueID;
                            newLogicObj.isEntity = triggerComponent.isEntity;
                            newLogicObj.entityID = triggerComponent.entityID;

                            if (entity.entity.spawnLvl == 0)
                            {
                                triggerComponent.spawnLvl = gameControl.dungeon.spawnLvl;
                            }
                            else
                            {
                                triggerComponent.spawnLvl = entity.entity.spawnLvl;
                            }

                            newLogicObj.spawnLvl = triggerComponent.spawnLvl;
                            newLogicObj.type = eLogicObject.chestUnique;
                            newLogicObj.trigger = newTrigger.GetComponent<TriggerClass>();
                            newLogicObj.triggerTiles = new List<Vector2Int>();
                            Sector[Pos2Sector(newLogicObj.position)].goLogicList.Add(newLogicObj);

                            DestroyImmediate(plhChestUnique[i].gameObject);
                            plhChestUnique.Remove(plhChestUnique[i]);
                            break;
                        }
                    }
                }
            }
        }
        // Unique-chest placeholders used neither as treasure nor by an entity are discarded.
        foreach (Placeholder goodies in plhChestUnique)
        {
            DestroyImmediate(goodies.gameObject);
        }

        // change entity placeholder objects into triggers for this Sector
        if (plhTrigger != null && plhTrigger.Count > 0 && gameControl.dungeon.entities.Count > 0)
        {
            // A triggerUnique entity needs both the sector match and a triggerUniqueID equal to
            // the placeholder's triggerID, so one sector can hold several distinct unique
            // triggers.
            foreach (LevelClass.strEntities entity in gameControl.dungeon.entities)
            {
                if (entity.entity.type == eEntityType.triggerUnique)
                {
                    for (int i = 0; i < plhTrigger.Count; i++)
                    {
                        if (Pos2Sector(plhTrigger[i].transform.position) == GetSectorindexFromSectorpos(entity.pos)
                            && entity.entity.triggerUniqueID == plhTrigger[i].triggerID)
                        {
                            // Unlike chests, the LogicObject here is built after the instance and
                            // copies its final name, transform, quest link and level.
                            GameObject newTrigger = Instantiate(entity.entity.triggerUniquePrefab);

                            TriggerClass triggerComponent = newTrigger.GetComponent<TriggerClass>();

                            triggerComponent.questLinked = entity.entity.questLinked;
                            triggerComponent.isEntity = true;
                            triggerComponent.entityID = entity.entity.uniqueID;

                            if (entity.entity.spawnLvl == 0)
                            {
                                triggerComponent.spawnLvl = gameControl.dungeon.spawnLvl;
                            }
                            else
                            {
                                triggerComponent.spawnLvl = entity.entity.spawnLvl;
                            }

                            newTrigger.gameObject.name = string.Format("Entity - Trigger - {0}", triggerComponent.nameID);
                            newTrigger.transform.position = plhTrigger[i].transform.position;
                            newTrigger.transform.rotation = plhTrigger[i].transform.rotation;

                            newTrigger.transform.parent = Sector[Pos2Sector(newTrigger.transform.position)].LOGIC.transform;


                            LogicObject newLogicObj = new LogicObject();
                            newLogicObj.position = newTrigger.transform.position;
                            newLogicObj.rotation = newTrigger.transform.rotation;

                            newLogicObj.prefab = entity.entity.triggerUniquePrefab;

                            newLogicObj.questLinked = triggerComponent.questLinked;
                            newLogicObj.name = newTrigger.gameObject.name;
                            newLogicObj.isEntity = triggerComponent.isEntity;
                            newLogicObj.entityID = triggerComponent.entityID;
                            newLogicObj.spawnLvl = triggerComponent.spawnLvl;
                            newLogicObj.type = eLogicObject.triggerUnique;
                            newLogicObj.trigger = newTrigger.GetComponent<TriggerClass>();

                            newLogicObj.triggerTiles = new List<Vector2Int>();
                            Sector[Pos2Sector(newLogicObj.position)].goLogicList.Add(newLogicObj);

                            DestroyImmediate(plhTrigger[i].gameObject);
                            plhTrigger.Remove(plhTrigger[i]);
                            break;
                        }
                    }
                }
            }
        }
        foreach (Placeholder trigger in plhTrigger)
        {
            DestroyImmediate(trigger.gameObject);
        }

        // select a hellgate
        if (plhHellgate != null && plhHellgate.Count > 0 && gameControl.dungeon.hellgateChance / 100f > UnityEngine.Random.value && gameControl.dungeon.hellgateLevel != null)
        {
            // At most one hellgate per level. It is chosen at random among all hellgate
            // placeholders, and only when the roll passes hellgateChance percent and the dungeon
            // has a hellgateLevel. Every other hellgate placeholder is destroyed.
            Placeholder hellgate = plhHellgate[UnityEngine.Random.Range(0, plhHellgate.Count)];
            plhHellgate.Remove(hellgate);

            LogicObject newLogicObj = new LogicObject();
            newLogicObj.position = hellgate.transform.position;
            newLogicObj.rotation = hellgate.transform.rotation;

            if (hellgate.prefab != null)
            {
                newLogicObj.prefab = hellgate.prefab;
            }
            else
            {
                Debug.Log("Cannot find prefab for Hellgate in Placeholder: " + hellgate.name);
            }
            GameObject newTrigger = Instantiate(newLogicObj.prefab);

            newLogicObj.name = string.Format("Trigger - {0}", newTrigger.GetComponent<TriggerClass>().nameID);
            newLogicObj.type = eLogicObject.hellgate;
            newLogicObj.trigger = newTrigger.GetComponent<TriggerClass>();
            newLogicObj.triggerTiles = new List<Vector2Int>();
            Sector[Pos2Sector(newLogicObj.position)].goLogicList.Add(newLogicObj);

            newTrigger.gameObject.name = newLogicObj.name;
            newTrigger.transform.position = newLogicObj.position;
            newTrigger.transform.rotation = newLogicObj.rotation;
            newTrigger.transform.parent = Sector[Pos2Sector(newLogicObj.position)].LOGIC.transform;

            // destroy placeholder
            DestroyImmediate(hellgate.gameObject);

            gameControl.dungeon.stats.averagePlayTime += 1;
        }
        // destroy abandoned placeholders
        foreach (Placeholder hellgate in plhHellgate)
        {
            DestroyImmediate(hellgate.gameObject);
        }
        // checkpoint select, clean ahead if required
        if (plhCheckpoint != null && plhCheckpoint.Count > 0 && gameControl.dungeon.hasCheckpoint == true)
        {
            // Candidates are the checkpoint placeholders in goal sectors, and if there are none,
            // every checkpoint placeholder is eligible. One is picked at random, and its position
            // and rotation are also stored on the dungeon as checkpointPos and checkpointRot.
            List<Placeholder> possibleCheckpoints = new List<Placeholder>();
            foreach (Placeholder checkpoint in plhCheckpoint)
            {
                if (Sector[Pos2Sector(checkpoint.transform.position)].sectorFunction == eSectorFunction.goal)
                {
                    possibleCheckpoints.Add(checkpoint);
                }
            }
            if (possibleCheckpoints.Count == 0)
            {
                Debug.Log("trouble finding enough CheckpointPlaceholders");
                possibleCheckpoints.AddRange(plhCheckpoint);
            }
            Placeholder checkpoint2spawn = possibleCheckpoints[UnityEngine.Random.Range(0, possibleCheckpoints.Count)];
            possibleCheckpoints.Clear();

            LogicObject checkpointLogic = new LogicObject();
            checkpointLogic.position = checkpoint2spawn.transform.position;
            checkpointLogic.rotation = checkpoint2spawn.transform.rotation;
            gameControl.dungeon.checkpointPos = checkpointLogic.position;
            gameControl.dungeon.checkpointRot = checkpointLogic.rotation;

            if (checkpoint2spawn.prefab != null)
            {
                checkpointLogic.prefab = checkpoint2spawn.prefab;
            }
            else
            {
                checkpointLogic.prefab = Resources.Load<GameObject>("models/trigger/checkpoint/trigger_checkpoint");
            }
            GameObject newTrigger = Instantiate(checkpointLogic.prefab);
            // remove checkpoint enemySpawn Trigger when injecting checkpoint
            foreach (Transform child in newTrigger.transform.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.layer == LayerMask.NameToLayer("noEnemySpawn"))
                {
                    DestroyImmediate(child.gameObject);
                }
            }


            checkpointLogic.name = string.Format("Trigger - {0}", newTrigger.GetComponent<TriggerClass>().nameID);
            // Checkpoints are recorded as portal logic objects, so SaveDungeon marks them used
            // once their trigger is activated.
            checkpointLogic.type = eLogicObject.portal;
            checkpointLogic.trigger = newTrigger.GetComponent<TriggerClass>();
            checkpointLogic.triggerTiles = new List<Vector2Int>();
            Sector[Pos2Sector(checkpointLogic.position)].goLogicList.Add(checkpointLogic);

            newTrigger.gameObject.name = checkpointLogic.name;
            newTrigger.transform.position = checkpointLogic.position;
            newTrigger.transform.rotation = checkpointLogic.rotation;
            newTrigger.transform.parent = Sector[Pos2Sector(checkpointLogic.position)].LOGIC.transform;
        }
        // Checkpoint placeholders are destroyed whether or not the dungeon has a checkpoint.
        foreach (Placeholder checkpoint in plhCheckpoint)
        {
            DestroyImmediate(checkpoint.gameObject);
        }
    }

    /// <summary>
    /// Plans normal enemy spawns for every sector with more than 100 spawnable tiles, using the
    /// spawnTiles that CreateTiles collected. The sector budget is emptyTiles / 35 scaled by
    /// maxEnemyCount percent and split among enemy groups by weight. Each group places clusters of
    /// random size around random spawn tiles and uses those tiles up. Each spawn may become a
    /// champion or rare within per-sector and per-level caps. Nothing is placed when maxEnemyCount
    /// is 0 or there are no groups, and enemyCount then stays 0.
    /// </summary>
    public void CreateEnemySpawnNormal()
    {
        enemyCount = 0;
        if (gameControl.dungeon.maxEnemyCount > 0 && gameControl.dungeon.enemyGroup != null && gameControl.dungeon.enemyGroup.Length > 0)
        {

            // Group shares: weights 3 and 1 give 0.75 and 0.25, and if all weights are 0 each
            // group gets an equal share.
            int weight = 0;
            for (int s = 0; s < gameControl.dungeon.enemyGroup.Length; s++)
            {
                weight += gameControl.dungeon.enemyGroup[s].weight;
            }
            for (int e = 0; e < gameControl.dungeon.enemyGroup.Length; e++)
            {
                if (weight > 0)
                {
                    gameControl.dungeon.enemyGroup[e].percent = (float)gameControl.dungeon.enemyGroup[e].weight / (float)weight;
                }
                else
                {
                    gameControl.dungeon.enemyGroup[e].percent = 1f / gameControl.dungeon.enemyGroup.Length;
                }
            }
            int rareCount = 0;
            int championCount = 0;
            int enemyIndex = 0;
            int spawnPointesCount = 0;
            for (int i = 0; i < Sector.Length; i++)
            {
                // emptyTiles counts the same tiles that were added to spawnTiles, so a sector
                // needs at least 101 of them to get enemies.
                if (Sector[i] != null && Sector[i].emptyTiles > 100)
                {
                    // Spawn enemies
                    spawnPointesCount += Sector[i].emptyTiles / 35;
                    // Example: 700 empty tiles and maxEnemyCount 50 give (int)(20 * 0.5) = 10
                    // enemies for the sector, and add 700 / 35 = 20 to spawnPointesCount.
                    int sectorEnemyCount = (int)((Sector[i].emptyTiles / 35f) * (gameControl.dungeon.maxEnemyCount / 100f));
                    int sectorChampionCount = 0;
                    int sectorRareCount = 0;

                    // For each group, maxGroupSpawn is its share of the sector budget, for example
                    // (int)(0.75 * 10) = 7. far2Goal scales it by G / maxG and near2Goal by 1 - G
                    // / maxG. With G 2 and maxG 8, far2Goal keeps (int)(0.25 * 7) = 1 and
                    // near2Goal keeps (int)(0.75 * 7) = 5.
                    for (int e = 0; e < gameControl.dungeon.enemyGroup.Length; e++)
                    {
                        // set max sector spawn count according to group percentage
                        int maxGroupSpawn = (int)(gameControl.dungeon.enemyGroup[e].percent * sectorEnemyCount);
                        // group spawn range
                        if (gameControl.dungeon.enemyGroup[e].distanceToGoal == eSpawnDistance2Goal.far2Goal)
                        {
                            // minimize to zero in start
                            maxGroupSpawn = (int)((Sector[i].G / (float)Sector[i].maxG) * maxGroupSpawn);
                        }
                        else if (gameControl.dungeon.enemyGroup[e].distanceToGoal == eSpawnDistance2Goal.near2Goal)
                        {
                            // minimize to zero in goal
                            maxGroupSpawn = (int)((1 - (Sector[i].G / (float)Sector[i].maxG)) * maxGroupSpawn);
                        }

                        // spawn enemy group per sector
                        int sectorGroupSpawnCount = 0;
                        // The do-while body runs at least once per group, so each group places at
                        // least one spawn in a qualifying sector even when maxGroupSpawn is 0. It
                        // then repeats while the group is under its cap and the sector still has
                        // more than 100 spawn tiles.
                        do
                        {
                            List<Vector2Int> newGroupSpawns = new List<Vector2Int>();
                            // find spawnPoint in sector
                            int s = UnityEngine.Random.Range(0, Sector[i].spawnTiles.Count);
                            // The seed tile is removed from spawnTiles, so no tile is used by two
                            // spawns.
                            Vector2Int randomSpawn = Sector[i].spawnTiles[s];
                            Sector[i].spawnTiles.RemoveAt(s);
                            newGroupSpawns.Add(randomSpawn);
                            sectorGroupSpawnCount++;

                            // arange spawnGroup
                            int spawnGroupSize = UnityEngine.Random.Range(gameControl.dungeon.enemyGroup[e].monsterClass.minGroup, gameControl.dungeon.enemyGroup[e].monsterClass.maxGroup + 1);


                            // Group size is drawn from minGroup to maxGroup inclusive. Extra
                            // members are only sought when the size is above 1 and the cap is not
                            // yet met. Random tiles are tried in a box around the seed, x from
                            // seed - size to seed + size - 1 and y from seed - size + 1 to seed +
                            // size, and a try only counts if that tile is still in spawnTiles. At
                            // most size * 20 tries are made, so a group can come out smaller than
                            // drawn.
                            if (spawnGroupSize > 1 && sectorGroupSpawnCount < maxGroupSpawn)
                            {
                                int match = 1;
                                int maximize = 0;
                                do
                                {
                                    Vector2Int spawnPoint = new Vector2Int(UnityEngine.Random.Range(randomSpawn.x - spawnGroupSize, randomSpawn.x + spawnGroupSize), UnityEngine.Random.Range(randomSpawn.y - spawnGroupSize, randomSpawn.y + spawnGroupSize) + 1);
                                    // Linear search over spawnTiles; a hit returns its index so
                                    // the tile can be removed.
                                    int currentMatch = FindVector2IntList(Sector[i].spawnTiles, spawnPoint);
                                    if (currentMatch >= 0)
                                    {
                                        newGroupSpawns.Add(spawnPoint);
                                        Sector[i].spawnTiles.RemoveAt(currentMatch);
                                        match++;
                                        sectorGroupSpawnCount++;
                                    }
                                    maximize++;
                                } while (match < spawnGroupSize && maximize < spawnGroupSize * 20 && sectorGroupSpawnCount < maxGroupSpawn);
                            }
                            // create enemySpawn
                            if (newGroupSpawns.Count > 0)
                            {
                                foreach (Vector2Int pos in newGroupSpawns)
                                {
                                    EnemySpawn newEnemySpawn = new EnemySpawn();
                                    newEnemySpawn.monClass = gameControl.dungeon.enemyGroup[e].monsterClass;
                                    // The level rises toward spawnLvl + maxEnemyLevelAdd as G
                                    // falls. Example: spawnLvl 10, maxEnemyLevelAdd 4, G 2 and
                                    // maxG 8 give (int)(10 + 0.75 * 4) = 13.
                                    newEnemySpawn.lvl = (int)(gameControl.dungeon.spawnLvl + ((Sector[i].maxG - Sector[i].G) / (float)Sector[i].maxG) * gameControl.dungeon.enemyGroup[e].maxEnemyLevelAdd);
                                    newEnemySpawn.life = 0f;
                                    newEnemySpawn.pos = pos;
                                    newEnemySpawn.quality = newEnemySpawn.monClass.quality;
                                    string addQualityText = string.Empty;
                                    // Champion is rolled first, and rare only when the champion
                                    // roll fails or its caps are full. Each upgrade needs both the
                                    // sector cap and the level-wide cap to have room.
                                    if (UnityEngine.Random.value < gameControl.dungeon.championChance / 100f && sectorChampionCount < gameControl.dungeon.championMaxSector && championCount < gameControl.dungeon.championMax)
                                    {
                                        newEnemySpawn.quality = eEnemyQualityType.champion;
                                        addQualityText = " <Champion>";
                                        sectorChampionCount++;
                                        championCount++;
                                    }
                                    else if (UnityEngine.Random.value < gameControl.dungeon.rareChance / 100f && sectorRareCount < gameControl.dungeon.rareMaxSector && rareCount < gameControl.dungeon.rareMax)
                                    {
                                        newEnemySpawn.quality = eEnemyQualityType.rare;
                                        addQualityText = " <Rare>";
                                        sectorRareCount++;
                                        rareCount++;
                                    }

                                    // Example name: enemy(007) - <NameID> lvl:13 <Rare>, with the
                                    // index running across all sectors.
                                    newEnemySpawn.nameID = string.Format("enemy({0:000}) - {1} lvl:{2:0}{3}", enemyIndex, newEnemySpawn.monClass.NameID, newEnemySpawn.lvl, addQualityText);
                                    Sector[i].enemySpawn.Add(newEnemySpawn);
                                    enemyIndex++;
                                    gameControl.dungeon.stats.totalEnemies[(int)newEnemySpawn.quality] += 1;
                                    // averagePlayTime grows by 2, 4, 10 or 30 for normal,
                                    // champion, rare or unique spawns.
                                    switch (newEnemySpawn.quality)
                                    {
                                        case eEnemyQualityType.normal:
                                            {
                                                gameControl.dungeon.stats.averagePlayTime += 2;
                                                break;
                                            }
                                        case eEnemyQualityType.champion:
                                            {
                                                gameControl.dungeon.stats.averagePlayTime += 4;
                                                break;
                                            }
                                        case eEnemyQualityType.rare:
                                            {
                                                gameControl.dungeon.stats.averagePlayTime += 10;
                                                break;
                                            }
                                        case eEnemyQualityType.unique:
                                            {
                                                gameControl.dungeon.stats.averagePlayTime += 30;
                                                break;
                                            }
                                    }
                                }
                            }
                        } while (sectorGroupSpawnCount < maxGroupSpawn && Sector[i].spawnTiles.Count > 100);
                    }

                }
            }
            // enemyIndex counted every spawn placed across all sectors.
            enemyCount = enemyIndex;

            // generate clean spawnpoints only through level generator
            if (UnityEngine.Application.isEditor)
            {
                // Only in the editor: the level asset at pathToLevelAsset gets spawnPointesCount
                // as its maxSpawnPoints, and a missing asset is ignored.
                LevelEditor leveleditor = Resources.Load<LevelEditor>(gameControl.dungeon.pathToLevelAsset);
                if (leveleditor != null)
                {
                    leveleditor.maxSpawnPoints = spawnPointesCount;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns the index of the first entry equal to searchPos, or -1; CreateEnemySpawnNormal uses
    /// it to find and remove a group member's tile.
    /// </summary>
    private int FindVector2IntList(List<Vector2Int> searchList, Vector2Int searchPos)
    {
        for (int i = 0; i < searchList.Count; i++)
        {
            if (searchList[i].x == searchPos.x)
            {
                if (searchList[i].y == searchPos.y)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Maps an entity's placement rule to a sector index, or to -1 when no sector fits or the rule
    /// is unknown. Named functions and tile types return the first matching sector in index order.
    /// The G-based rules pick a target G and return the first sector with exactly that G, so they
    /// give -1 when no sector has it.
    /// </summary>
    private int GetSectorindexFromSectorpos(eSectorPos pos)
    {
        int posG;
        switch (pos)
        {
            case eSectorPos.atGoal:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.goal);
                }
            case eSectorPos.atStart:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.start);
                }
            case eSectorPos.close2Goal:
                {
                    // Starts at 30% of maxG and subtracts a random share of it. The second branch
                    // draws a new Random.value, so the three bands occur about 33%, 22% and 45% of
                    // the time. Example: maxG 20 gives 6, and a 20% cut leaves 6 - (int)1.2 = 5.
                    // Results below 1 are raised to 1.
                    posG = (int)(maxG * 0.3f);
                    if (UnityEngine.Random.value < 0.33f)
                    {
                        posG -= (int)(posG * UnityEngine.Random.Range(0f, .3f));
                    }
                    else if (UnityEngine.Random.value < 0.33f)
                    {
                        posG -= (int)(posG * UnityEngine.Random.Range(.3f, .6f));
                    }
                    else
                    {
                        posG -= (int)(posG * UnityEngine.Random.Range(.6f, .9f));
                    }
                    if (posG <= 0)
                        posG = 1;

                    return GetSectorindexFromG(posG);
                }
            case eSectorPos.far2Goal:
                {
                    // Same draw as close2Goal, then mirrored from the top. Example: maxG 20 with a
                    // drawn 5 gives 15, and values of maxG or more are lowered to maxG - 1.
                    posG = (int)(maxG * 0.3f);
                    if (UnityEngine.Random.value < 0.33f)
                    {
                        posG -= (int)(posG * UnityEngine.Random.Range(0f, .3f));
                    }
                    else if (UnityEngine.Random.value < 0.33f)
                    {
                        posG -= (int)(posG * UnityEngine.Random.Range(.3f, .6f));
                    }
                    else
                    {
                        posG -= (int)(posG * UnityEngine.Random.Range(.6f, .9f));
                    }
                    posG = maxG - posG;

                    if (posG >= maxG)
                        posG = maxG - 1;

                    return GetSectorindexFromG(posG);
                }
            case eSectorPos.midRange:
                {
                    // Uniform between 33% and 66% of maxG, truncated; for example, maxG 20 with
                    // 0.5 gives 10.
                    posG = (int)((UnityEngine.Random.Range(.33f, .66f)) * maxG);
                    return GetSectorindexFromG(posG);
                }
            case eSectorPos.entity1:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.entity1);
                }
            case eSectorPos.entity2:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.entity2);
                }
            case eSectorPos.entity3:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.entity3);
                }
            case eSectorPos.entity4:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.entity4);
                }
            case eSectorPos.special1:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.special1);
                }
            case eSectorPos.special2:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.special2);
                }
            case eSectorPos.special3:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.special3);
                }
            case eSectorPos.special4:
                {
                    return GetSectorindexFromSectorfunc(eSectorFunction.special4);
                }
            case eSectorPos.on180:
                {
                    return GetSectorindexFromType(eSectorTileType.two180);
                }
            case eSectorPos.on4:
                {
                    return GetSectorindexFromType(eSectorTileType.four);
                }
            case eSectorPos.on90:
                {
                    return GetSectorindexFromType(eSectorTileType.two90);
                }
            case eSectorPos.onDeadEnd:
                {
                    return GetSectorindexFromType(eSectorTileType.deadEnd);
                }
            case eSectorPos.onT:
                {
                    return GetSectorindexFromType(eSectorTileType.three);
                }
            case eSectorPos.random:
                {
                    return GetSectorindexRandom();
                }
            default:
                {
                    return -1;
                }
        }
    }

    /// <summary>
    /// Picks uniformly among the non-null sectors, leaving out the start sector unless withStart is
    /// true, and returns -1 when none qualify. The random placement rule calls it with the default,
    /// so entities placed that way never land in the start sector.
    /// </summary>
    private int GetSectorindexRandom(bool withStart = false)
    {
        List<int> sectors = new List<int>();
        for (int i = 0; i < Sector.Length; i++)
        {
            if (Sector[i] != null)
            {
                if (Sector[i].sectorFunction != eSectorFunction.start)
                {
                    sectors.Add(i);
                }
                else if (withStart)
                {
                    sectors.Add(i);
                }
            }
        }
        if (sectors.Count > 0)
        {
            return sectors[UnityEngine.Random.Range(0, sectors.Count)];
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// First sector of the given layout type in index order, or -1; later sectors of the same type
    /// are not returned by this method.
    /// </summary>
    private int GetSectorindexFromType(eSectorTileType type)
    {
        for (int i = 0; i < Sector.Length; i++)
        {
            if (Sector[i] != null && Sector[i].type == type)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Exact G match only, and the first one in index order wins.
    /// </summary>
    private int GetSectorindexFromG(int G)
    {
        for (int i = 0; i < Sector.Length; i++)
        {
            if (Sector[i] != null && Sector[i].G == G)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// First sector with this function in index order, or -1 when the level has none.
    /// </summary>
    private int GetSectorindexFromSectorfunc(eSectorFunction func)
    {
        for (int i = 0; i < Sector.Length; i++)
        {
            if (Sector[i] != null && Sector[i].sectorFunction == func)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Walks every TriggerClass in the scene, and FindObjectsOfType only returns active objects.
    /// Triggers with spawnLvl 0 take the dungeon's spawn level. Quest-linked triggers are set
    /// activated when their quest is closed, or found in questIDList without being open. They are
    /// set inactive when the quest is in none of these lists, and left unchanged while it is open,
    /// the same rule LoadDungeon applies to unique triggers.
    /// </summary>
    public void CreateTriggerActions()
    {
        TriggerClass[] triggers = FindObjectsOfType<TriggerClass>();
        if (triggers.Length > 0)
        {
            for (int t = 0; t < triggers.Length; t++)
            {

                if (triggers[t].spawnLvl == 0)
                {
                    triggers[t].spawnLvl = gameControl.dungeon.spawnLvl;
                }

                if (triggers[t].questLinked != null && triggers[t].questLinked.Length > 0)
                {
                    bool isCompleted = false;
                    bool isCurrent = false;
                    foreach (QuestClass q in questControl.questList[(int)eQuestList.closed])
                    {
                        if (q.questID == triggers[t].questLinked)
                        {
                            isCompleted = true;
                        }
                    }
                    if (!isCompleted)
                    {
                        foreach (QuestClass q in questControl.questList[(int)eQuestList.open])
                        {
                            if (q.questID == triggers[t].questLinked)
                            {
                                isCurrent = true;
                            }
                        }
                    }
                    if (!isCurrent)
                    {
                        foreach (string s in questControl.questIDList)
                        {
                            if (s == triggers[t].questLinked)
                            {
                                isCompleted = true;
                            }
                        }
                    }

                    if (isCompleted)
                    {
                        triggerControl.SwitchTriggerComponent(eTriggerFunction.activatedState, triggers[t]);
                    }
                    else if (!isCurrent)
                    {
                        triggerControl.SwitchTriggerComponent(eTriggerFunction.inactive, triggers[t]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds tileMap by casting a vertical line through the centre of each tile of every non-null
    /// sector, from height 10 down to -5. The first hit on the tile mask sets the type: the
    /// FloorCol layer gives empty, WallCol a wall, ObstacleCol an obstacle, and no hit gives none.
    /// Empty tiles then look for a trigger collider, or else for a no-spawn collider; tiles with
    /// neither count as spawnable for their sector. A separate cast sets each tile's minimap
    /// marker.
    /// </summary>
    public void CreateTiles()
    {
        LayerMask maskTileCol = (1 << 8) | (1 << 9) | (1 << 14);
        LayerMask maskTriggerCol = 1 << 16;
        LayerMask maskNoEnemySpawn = 1 << 19;
        LayerMask maskMinimap = 1 << 21;

        RaycastHit hitinfo = new RaycastHit();
        Vector3 castPos = new Vector3();
        castPos.y = 10f;
        Vector3 goal = new Vector3();
        goal.y = 15f;
        // Allocated fresh, so any earlier map is dropped; cells of null sectors keep a default
        // TileClass.
        tileMap = new TileClass[mapRange.x, mapRange.y];
        for (int x = 0; x < mapRange.x; x++)
        {
            for (int y = 0; y < mapRange.y; y++)
            {
                // initialize array
                tileMap[x, y] = new TileClass();
            }
        }

        for (int x = 0; x < mapRange.x; x++)
        {
            for (int y = 0; y < mapRange.y; y++)
            {
                // Sector index from tile coordinates. Example: x 130 and y 70 with mapRange.x 192
                // give 2 + 1 * 3 = 5.
                int sectorIndex = (x / 64) + (y / 64) * (mapRange.x / 64);
                if (Sector[sectorIndex] != null)
                {
                    tileMap[x, y].sector = sectorIndex;
                    // Tile centres sit 0.25 past each 0.5-unit step, matching Tile2Pos.
                    castPos.x = (x * 0.5f) + 0.25f;
                    castPos.z = (y * 0.5f) + 0.25f;
                    if (Physics.Linecast(castPos, (castPos - goal), out hitinfo, maskTileCol))
                    {
                        if (hitinfo.transform.gameObject.layer == LayerMask.NameToLayer("FloorCol"))
                        {
                            tileMap[x, y].type = eTileType.empty;
                            if (Physics.Linecast(castPos, (castPos - goal), out hitinfo, maskTriggerCol))
                            {
                                // The tile is recorded both on the TriggerClass and on any
                                // LogicObject that references the same TriggerClass, and
                                // LoadDungeon later restores it from there. EditPlaceholder
                                // therefore has to create the logic objects before this runs.
                                tileMap[x, y].trigger = hitinfo.transform.GetComponentInParent<TriggerClass>();
                                DebugVisTiles(new Vector2Int(x, y), eDebugTile.trigger);
                                tileMap[x, y].trigger.tiles.Add(new Vector2Int(x, y));
                                for (int i = 0; i < Sector[tileMap[x, y].sector].goLogicList.Count; i++)
                                {
                                    if (Sector[tileMap[x, y].sector].goLogicList[i].trigger == tileMap[x, y].trigger)
                                    {
                                        Sector[tileMap[x, y].sector].goLogicList[i].triggerTiles.Add(new Vector2Int(x, y));
                                    }
                                }
                            }
                            else
                            {
                                // A no-spawn collider keeps an empty floor tile walkable for
                                // TileIsEmpty but keeps it out of spawnTiles.
                                if (Physics.Linecast(castPos, (castPos - goal), out hitinfo, maskNoEnemySpawn))
                                {
                                    // empty tile where no enemy can be spawned
                                }
                                else
                                {
                                    if (Sector[tileMap[x, y].sector] == null)
                                    {
                                        Debug.Log("Sector: " + tileMap[x, y].sector + " x:" + x + ", y:" + y);
                                    }
                                    Sector[tileMap[x, y].sector].emptyTiles += 1;
                                    Sector[tileMap[x, y].sector].spawnTiles.Add(new Vector2Int(x, y));
                                }
                            }
                        }
                        else
                        {
                            if (hitinfo.transform.gameObject.layer == LayerMask.NameToLayer("WallCol"))
                            {
                                tileMap[x, y].type = eTileType.wall;
                                DebugVisTiles(new Vector2Int(x, y), eDebugTile.wall);
                            }
                            else if (hitinfo.transform.gameObject.layer == LayerMask.NameToLayer("ObstacleCol"))
                            {
                                tileMap[x, y].type = eTileType.obstacle;
                                DebugVisTiles(new Vector2Int(x, y), eDebugTile.obstacle);
                            }
                        }

                    }
                    else
                    {
                        tileMap[x, y].type = eTileType.none;
                        DebugVisTiles(new Vector2Int(x, y), eDebugTile.none);
                    }

                    // Minimap markers: the sector function gives entry, exit or hub-exit marks,
                    // and a trigger under the hit then overrides them with hellgate, checkpoint,
                    // shrine or quest marks.
                    if (Physics.Linecast(castPos, (castPos - goal), out hitinfo, maskMinimap))
                    {
                        switch (Sector[tileMap[x, y].sector].sectorFunction)
                        {
                            case eSectorFunction.start: tileMap[x, y].minimapType = eMinimapType.entry; break;
                            case eSectorFunction.goal: tileMap[x, y].minimapType = eMinimapType.exit; break;
                            case eSectorFunction.exitToHub: tileMap[x, y].minimapType = eMinimapType.exitHub; break;
                        }
                        if (hitinfo.transform.GetComponentInParent<TriggerClass>() != null)
                        {
                            switch (hitinfo.transform.GetComponentInParent<TriggerClass>().type)
                            {
                                case eTriggerType.hellgate: tileMap[x, y].minimapType = eMinimapType.hellgate; break;
                                case eTriggerType.checkpoint: tileMap[x, y].minimapType = eMinimapType.checkpoint; break;
                                case eTriggerType.shrine: tileMap[x, y].minimapType = eMinimapType.shrine; break;
                                case eTriggerType.trigger: tileMap[x, y].minimapType = eMinimapType.quest; break;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs only with gameControl.debugTiles set. It drops a 0.5-unit cube, or a 3-unit-tall one
    /// for walls, at the tile centre at floor height, uses the debugMat entry for the tile kind and
    /// parents it to the sector's VIS.
    /// </summary>
    private void DebugVisTiles(Vector2Int pos, eDebugTile type)
    {
        if (Sector[tileMap[pos.x, pos.y].sector] != null && gameControl.debugTiles)
        {
            GameObject newStuff = GameObject.CreatePrimitive(PrimitiveType.Cube);
            newStuff.GetComponent<Renderer>().material = debugMat[(int)type];
            newStuff.name = type.ToString();
            if (type == eDebugTile.wall)
            {
                newStuff.transform.localScale = new Vector3(0.5f, 3, 0.5f);
            }
            else
            {
                newStuff.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            newStuff.transform.position = Tile2Pos(pos, true);
            newStuff.transform.parent = Sector[tileMap[pos.x, pos.y].sector].VIS.transform;
        }
    }

    /// <summary>
    /// Sets up the hub as one 64 x 64-tile sector at the origin with index 0. Its PVS holds only
    /// itself, so UpdateSectorOcclusion between hub tiles never deactivates it. The hub prefab
    /// comes from the dungeon's pathToHub and is placed under VIS, and the G and H values are all
    /// set to 1.
    /// </summary>
    public void CreateSectorHub()
    {
        sectorRange = new Vector2Int(1, 1);
        Sector = new SectorTile[1];
        Sector[0] = new SectorTile();
        Sector[0].enemy = new List<Enemy_Control>();
        Sector[0].enemySpawn = new List<EnemySpawn>();

        Sector[0].type = eSectorTileType.deadEnd;
        Sector[0].G = 1;
        Sector[0].maxG = 1;
        Sector[0].H = 1;
        Sector[0].maxH = 1;

        // only point to self
        Sector[0].PVS = new List<int>();
        Sector[0].PVS.Add(0);

        GameObject newRootGO = new GameObject("HUB");
        newRootGO.transform.position = new Vector3(0, 0, 0);
        Sector[0].ROOT = newRootGO;

        GameObject newVIS = new GameObject("VIS");
        newVIS.transform.position = new Vector3(0, 0, 0);
        newVIS.transform.parent = newRootGO.transform;
        Sector[0].VIS = newVIS;

        GameObject newLogic = new GameObject("LOGIC");
        newLogic.transform.position = new Vector3(0, 0, 0);
        newLogic.transform.parent = newRootGO.transform;
        Sector[0].LOGIC = newLogic;

        // load & create Sector
        GameObject newSector = (GameObject)Instantiate(Resources.Load(gameControl.dungeon.pathToHub));
        newSector.transform.position = new Vector3(0, 0, 0);
        newSector.transform.parent = newVIS.transform;


        Sector[0].spawnTiles = new List<Vector2Int>();
        Sector[0].emptyTiles = 0;

        Sector[0].sectorName = newRootGO.name;
        Sector[0].sectorPath = gameControl.dungeon.pathToHub;
        Sector[0].sectorPosition = newSector.transform.position;
        Sector[0].sectorRotation = newSector.transform.rotation;

        Sector[0].goLogicList = new List<LogicObject>();
        Sector[0].goEnemyList = new List<EnemyObject>();
        Sector[0].goVisPrefabList = new List<VisObject>();

        mapRange = new Vector2Int(64, 64);
        sectorCount = 1;
    }

    /// <summary>
    /// Plans a tile path from world point a to b with a bounded search. Each round closes the head
    /// of openList as ordered by NodeClass.CompareNodeF. It then tries a straight-line jump toward
    /// the goal and adds the four neighbours with step cost 1 and the straight distance to the
    /// goal. It stops after maxDepth rounds, when the open list empties, or when the goal is
    /// reached. It returns null when nothing was reached, otherwise the simplified tiles after the
    /// start up to the goal or to the nearest closed node.
    /// </summary>
    public List<Vector2Int> MakePath(Vector3 a, Vector3 b, int maxDepth)
    {
        depth = 0;
        Vector2Int posStart = Pos2Tile(a);
        Vector2Int posEnd = Pos2Tile(b);

        NodeClass start = new NodeClass();
        start.pos = posStart;
        start.posPar = posStart;

        // The shared lists are cleared, so nodes from an earlier call never carry over.
        closedList.Clear();
        openList.Clear();
        openList.Add(start);
        while (depth < maxDepth && openList.Count > 0)
        {
            depth++;
            sortNodeF(openList);
            start = new NodeClass();
            start = openList[0];

            // remove top of the list
            NodeClass minF = openList[0];
            openList.RemoveAt(0);
            // mark as visited
            closedList.Add(minF);

            // Line-of-sight jump: if the straight line reaches the goal, the goal node closes the
            // search at once with the current node as its parent. Otherwise the farthest clear
            // tile, if not yet closed, becomes the node whose neighbours are expanded, and the
            // jump counts as an extra round.
            helpTile = checkTileLoS(minF.pos, posEnd);
            if (helpTile != minF.pos)
            {
                NodeClass helpNode = new NodeClass();
                helpNode.pos = helpTile;
                if (helpNode.pos == posEnd)
                {
                    helpNode.posPar = minF.pos;
                    closedList.Add(helpNode);
                    break;
                }
                else if (findNodeInList(closedList, helpNode.pos) < 0)
                {
                    helpNode.pos = helpTile;
                    helpNode.posPar = minF.pos;
                    helpNode.G = minF.G + Vector2Int.Distance(helpTile, minF.pos);
                    helpNode.H = Vector2Int.Distance(helpNode.pos, posEnd);
                    helpNode.F = helpNode.G + helpNode.H;
                    closedList.Add(helpNode);
                    minF = helpNode;
                    depth++;
                }
            }

            // Add neighbours to open
            foreach (Vector2Int pos in checkDir)
            {
                // get next valid node
                neighbourNode = new NodeClass();
                neighbourNode.pos = new Vector2Int(minF.pos.x + pos.x, minF.pos.y + pos.y);
                // Reaching the goal as a neighbour, whatever entity stands on it, ends the search
                // one tile short: posEnd becomes the current tile, so the path stops next to b.
                // Only the line-of-sight jump puts b itself into the path.
                if (TileIsEmpty(neighbourNode.pos))
                {
                    if (neighbourNode.pos == posEnd && tileMap[neighbourNode.pos.x, neighbourNode.pos.y].entity != eTileEntity.enemy)
                    {
                        posEnd = minF.pos;
                        openList.Clear();
                        break;
                    }
                    else if (neighbourNode.pos == posEnd && tileMap[neighbourNode.pos.x, neighbourNode.pos.y].entity != eTileEntity.player)
                    {
                        posEnd = minF.pos;
                        openList.Clear();
                        break;
                    }
                    else
                    {
                        // continue if closeList contains this neighbour
                        if (findNodeInList(closedList, neighbourNode.pos) < 0)
                        {
                            // New or improved nodes get the parent's cost + 1 and the
                            // straight-line distance to the end; an open node is only updated when
                            // the new F is lower.
                            neighbourNode.posPar = minF.pos;
                            neighbourNode.G = minF.G + 1;
                            neighbourNode.H = Vector2Int.Distance(neighbourNode.pos, posEnd);
                            neighbourNode.F = neighbourNode.G + neighbourNode.H;
                            int result = findNodeInList(openList, neighbourNode.pos);
                            if (result >= 0)
                            {
                                if (openList[result].F > neighbourNode.F)
                                {
                                    openList[result].posPar = neighbourNode.posPar;
                                    openList[result].G = neighbourNode.G;
                                    openList[result].H = neighbourNode.H;
                                    openList[result].F = neighbourNode.F;
                                }
                            }
                            else
                            {
                                openList.Add(neighbourNode);
                            }
                            if (neighbourNode.pos == posEnd)
                            {
                                closedList.Add(neighbourNode);
                                openList.Clear();
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Fewer than two closed nodes means only the start was examined, so there is no path.
        if (closedList.Count < 2)
        {
            return null;
        }

        // walk list to create path
        pointer = findNodeInList(closedList, posEnd);
        // If the end was never closed, the closed node that comes first after sorting is used only
        // when it is nearer the end than the start is; otherwise the result is null.
        if (pointer < 0)
        {
            // choose closest alternative
            sortNodeF(closedList);
            if (Vector2Int.Distance(closedList[0].pos, posEnd) < Vector2Int.Distance(posStart, posEnd))
            {
                pointer = 0;
            }
            else
            {
                return null;
            }
        }
        path2 = new List<Vector2Int>();
        // Walks parents back until it reaches a node whose parent is the start, so the start tile
        // itself is left out of the result; nodes are matched by position through findNodeInList.
        while (pointer >= 0)
        {
            path2.Add(closedList[pointer].pos);
            if (closedList[pointer].posPar == posStart)
                break;
            else
                pointer = findNodeInList(closedList, closedList[pointer].posPar);
        }

        // revert
        path2.Reverse();
        // simplify the path

        for (int i = 0; i < path2.Count; i++)
        {
            // While the tile two ahead is in clear line of sight, the tile between is dropped.
            // Example: [(5,5), (6,5), (7,5), (7,6)] with a clear row loses (6,5), and then (5,5)
            // is checked against (7,6).
            while (i < path2.Count - 2)
            {
                if (checkTileLoS(path2[i], path2[i + 2]) == path2[i + 2])
                {
                    path2.RemoveAt(i + 1);
                }
                else
                {
                    break;
                }
            }
        }

        return path2;
    }

    /// <summary>
    /// World to tile at 0.5 units per tile, truncated toward zero; y is ignored. Example: (3.7, y,
    /// 1.2) gives (7, 2).
    /// </summary>
    public static Vector2Int Pos2Tile(Vector3 pos)
    {
        return new Vector2Int((int)(pos.x / 0.5f), (int)(pos.z / 0.5f));
    }

    /// <summary>
    /// World to flat sector index at 32 units (64 tiles) per sector. Example: x 70 and z 40 with
    /// sectorRange.x 3 give 2 + 1 * 3 = 5, the same index CreateTiles derives for tile (140, 80).
    /// </summary>
    public int Pos2Sector(Vector3 pos)
    {
        return (int)(pos.x / 32) + ((int)(pos.z / 32) * sectorRange.x);
    }

    /// <summary>
    /// Tile centre in world space; for example, (7, 2) gives (3.75, 0, 1.25). With checkHeight, y
    /// comes from GetHeight, otherwise it stays 0.
    /// </summary>
    public static Vector3 Tile2Pos(Vector2Int pos, bool checkHeight = false)
    {
        Vector3 vec = new Vector3(pos.x * 0.5f + 0.25f, 0, pos.y * 0.5f + 0.25f);
        if (checkHeight)
        {
            vec.y = GetHeight(vec);
        }
        return vec;
    }

    /// <summary>
    /// Returns a copy of pos with y moved to the floor found within 10 units above or below it, or
    /// with y unchanged when no floor is found.
    /// </summary>
    public static Vector3 UpdatePosHeight(Vector3 pos)
    {
        pos.y = GetHeight(pos);
        return pos;
    }

    /// <summary>
    /// Casts from 10 units above pos to 10 below against maskFloorCol and returns the first hit's
    /// height; with no floor in that band it returns pos.y unchanged.
    /// </summary>
    public static float GetHeight(Vector3 pos)
    {
        if (Physics.Linecast(pos + colGoal, pos - colGoal, out colHit, maskFloorCol))
        {
            return colHit.point.y;
        }
        else
        {
            return pos.y;
        }
    }

    /// <summary>
    /// Same probe as GetHeight, but returns -100 when nothing is hit, so callers can tell a missing
    /// floor from a real height.
    /// </summary>
    public static float GetHeightCheck(Vector3 pos)
    {
        if (Physics.Linecast(pos + colGoal, pos - colGoal, out colHit, maskFloorCol))
        {
            return colHit.point.y;
        }
        else
        {
            return -100f;
        }
    }

    /// <summary>
    /// Linear search by tile position that returns the first matching index or -1; MakePath uses it
    /// for membership tests and for walking parents back.
    /// </summary>
    private int findNodeInList(List<NodeClass> nodeList, Vector2Int pos)
    {
        if (nodeList.Count > 0)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].pos == pos)
                {
                    return i;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Steps from start toward goal one tile per unit of the larger axis difference, truncating
    /// coordinates. It returns the last empty tile before the first non-empty one, or goal if the
    /// whole line is empty. Example: start (0,0) and goal (4,2) visit (1,0), (2,1), (3,1) and
    /// (4,2), and a wall at (3,1) returns (2,1). A block on the first step returns start, which
    /// MakePath reads as no jump, and start equal to goal returns goal.
    /// </summary>
    public Vector2Int checkTileLoS(Vector2Int start, Vector2Int goal)
    {
        float distance = Mathf.Max(Mathf.Abs(goal.x - start.x), Mathf.Abs(goal.y - start.y));
        float dirX = (goal.x - start.x) / distance;
        float dirY = (goal.y - start.y) / distance;

        for (int i = 1; i <= distance; i++)
        {
            if (tileMap[(int)(start.x + (dirX * i)), (int)(start.y + (dirY * i))].type == eTileType.empty)
            {
                continue;
            }
            else
            {
                return new Vector2Int((int)(start.x + (dirX * (i - 1))), (int)(start.y + (dirY * (i - 1))));
            }
        }
        return goal;
    }

    /// <summary>
    /// Walks up to distance steps in the direction from start toward goal, possibly past goal, and
    /// returns the last tile that passes TileIsValidSpawn, or start if the first step already
    /// fails. With distance below 1 no step is taken and goal is returned. Example: start (0,0),
    /// goal (2,0) and distance 4 check (1,0) through (4,0).
    /// </summary>
    public Vector2Int checkLinearTileDistance(Vector2Int start, Vector2Int goal, int distance)
    {
        float distGoal = Mathf.Max(Mathf.Abs(goal.x - start.x), Mathf.Abs(goal.y - start.y));
        float dirX = (goal.x - start.x) / distGoal;
        float dirY = (goal.y - start.y) / distGoal;

        Vector2Int pos = goal;
        Vector2Int lastPos = start;
        for (int i = 1; i <= distance; i++)
        {
            pos = new Vector2Int((int)(start.x + (dirX * i)), (int)(start.y + (dirY * i)));
            if (!TileIsValidSpawn(pos))
            {
                return lastPos;
            }
            lastPos = pos;
        }
        return pos;
    }

    /// <summary>
    /// Switches the visible sector set when moving from oldSector to newSector. Sectors in the new
    /// PVS but not in the old one are activated. Sectors in the old PVS but not in the new one are
    /// deactivated, and their enemies are dropped from the active enemy list. Example: old {5, 4,
    /// 6} and new {6, 5, 7} activate 7 and deactivate 4, leaving 5 and 6 as they are. The same
    /// sector passed twice changes nothing.
    /// </summary>
    public void UpdateSectorOcclusion(int newSector, int oldSector)
    {
        // set new rooms
        for (int i = 0; i < Sector[newSector].PVS.Count; i++)
        {
            bool newSectorNoUpdate = false;
            for (int o = 0; o < Sector[oldSector].PVS.Count; o++)
            {
                if (Sector[newSector].PVS[i] == Sector[oldSector].PVS[o])
                {
                    newSectorNoUpdate = true;
                }
            }
            if (newSectorNoUpdate == false)
            {
                Sector[Sector[newSector].PVS[i]].ROOT.SetActive(true);
            }
        }
        // remove old rooms and removed enemies from list
        for (int o = 0; o < Sector[oldSector].PVS.Count; o++)
        {
            bool oldSectorNoUpdate = false;
            for (int n = 0; n < Sector[newSector].PVS.Count; n++)
            {
                if (Sector[oldSector].PVS[o] == Sector[newSector].PVS[n])
                {
                    oldSectorNoUpdate = true;
                }
            }
            if (oldSectorNoUpdate == false)
            {
                Sector[Sector[oldSector].PVS[o]].ROOT.SetActive(false);

                // remove enemies in this part of the abandoned sector
                foreach (Enemy_Control enemyCtrl in Sector[Sector[oldSector].PVS[o]].enemy)
                {
                    spawnControl.RemoveFromEnemyList(eEnemyList.active, enemyCtrl);
                }
            }
        }
    }

    #region Check Tile Occupy
    /// <summary>
    /// Inside the map excluding the outer ring of tiles: with mapRange 128, only 1 to 126 pass on
    /// each axis, so a step of one tile from a passing tile stays inside the array.
    /// </summary>
    public bool TileOnGrid(Vector2Int pos)
    {
        if(pos.x > 0 && pos.x < mapRange.x -1 && pos.y > 0 && pos.y < mapRange.y - 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for off-grid tiles, walls and tiles with no hit; obstacles and empty floor give false.
    /// </summary>
    public bool TileOutOrWallBlocked(Vector2Int pos)
    {
        if(!TileOnGrid(pos))
        {
            return true;
        }
        if (tileMap[pos.x, pos.y].type == eTileType.wall || tileMap[pos.x, pos.y].type == eTileType.none)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walkable test used by MakePath: on the grid and of type empty, whatever entity stands there.
    /// </summary>
    public bool TileIsEmpty(Vector2Int pos)
    {
        if(!TileOnGrid(pos))
        {
            return false;
        }
        if (tileMap[pos.x, pos.y].type == eTileType.empty)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only empty tiles can report an entity, and the entity has to match exactly.
    /// </summary>
    public bool TileHasEntity(Vector2Int pos, eTileEntity entity)
    {
        if(!TileOnGrid(pos))
        {
            return false;
        }
        if ((tileMap[pos.x, pos.y].type == eTileType.empty) && tileMap[pos.x, pos.y].entity == entity)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the tile's trigger while it is not yet activated, and null otherwise or for off-grid
    /// tiles.
    /// </summary>
    public TriggerClass TileHasUntouchedTrigger(Vector2Int pos)
    {
        if(!TileOnGrid(pos))
        {
            return null;
        }
        TriggerClass trigger = tileMap[pos.x, pos.y].trigger;
        if (trigger != null && !trigger.activated)
        {
            return trigger;
        }
        return null;
    }

    /// <summary>
    /// True only when a different enemy stands on the tile; the asking enemy's own tile and tiles
    /// without enemies give false.
    /// </summary>
    public bool TileIsNotThisEnemy(Vector2Int pos, Enemy_Control checkEnemy)
    {
        if(!TileOnGrid(pos))
        {
            return false;
        }
        if (tileMap[pos.x, pos.y].entity == eTileEntity.enemy && tileMap[pos.x, pos.y].enemy != checkEnemy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Free floor: empty type with no entity on it.
    /// </summary>
    public bool TileIsValidSpawn(Vector2Int pos)
    {
        if(!TileOnGrid(pos))
        {
            return false;
        }
        if (tileMap[pos.x, pos.y].type == eTileType.empty && tileMap[pos.x, pos.y].entity == eTileEntity.none)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hover spawns accept empty tiles without an enemy, and any obstacle tile whatever stands on
    /// it.
    /// </summary>
    public bool TileIsValidHoverSpawn(Vector2Int pos)
    {
        if(!TileOnGrid(pos))
        {
            return false;
        }
        if ((tileMap[pos.x, pos.y].entity != eTileEntity.enemy && tileMap[pos.x, pos.y].type == eTileType.empty) || tileMap[pos.x, pos.y].type == eTileType.obstacle)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tries up to range * range random tiles around centerPos and returns the first valid spawn.
    /// Offsets are floats truncated toward zero, so range 3 gives -2 to 2 except at the exact ends
    /// of the range. If every try fails, the last candidate is returned as it is, so callers have
    /// to check it with TileIsValidSpawn. Range 0 makes no try and returns (0, 0).
    /// </summary>
    public Vector2Int GetEmptyTile(Vector2Int centerPos, float range)
    {
        Vector2Int spawnPos = new Vector2Int();
        for (int i = 0; i < (range * range); i++)
        {
            spawnPos = new Vector2Int(centerPos.x + (int)UnityEngine.Random.Range(-range, range), centerPos.y + (int)UnityEngine.Random.Range(-range, range));
            if (TileIsValidSpawn(spawnPos))
            {
                break;
            }
        }
        return spawnPos;
    }

    /// <summary>
    /// Sorts in place with NodeClass.CompareNodeF, and MakePath takes index 0 as the next node
    /// after this.
    /// </summary>
    public void sortNodeF(List<NodeClass> nodeList)
    {
        nodeList.Sort(NodeClass.CompareNodeF);
    }
    #endregion
}
