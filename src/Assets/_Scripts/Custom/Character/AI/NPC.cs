/*
 * Controls hub NPCs that wander between activity spots on the dungeon tile grid. Initialize must
 * run first: for traveller NPCs it caches the controllers, turns the pathnode markers into
 * activities and sets AI.ready, and until then Update does nothing. Update runs a state machine:
 * idle leads to a random activity, walk follows a tile path via move, activity holds an animation
 * for its duration before the next pick, and talkWithPlayer faces the player until they move away.
 * Movement marks and frees tiles in the shared tileMap and reparents the NPC whenever it crosses
 * into another sector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPC : MonoBehaviour                        //Entity-Script
{
    public string nameID;
    public eNPCFunction npcFunction;
    public MerchantEditor merchant;
    [Header("Remote Scripts")]
    public NPC.RemoteScript remote;
    [Header("Behaviour")]
    public NPC.AIComponent AI;
    [Header("Grid Movement")]
    public NPC.Movement movement;
    public RaycastHit colHit;
    [Header("Animator Control")]
    public Animator animator;
    [Header("PathNodes")]
    public GameObject[] pathnode;
    /// <summary>
    /// For traveller NPCs, Initialize rebuilds this array from pathnode, replacing any values set
    /// in the Inspector.
    /// </summary>
    public NPC.strActivity[] activity;
    public AudioClip[] sfxHello;
    public GameObject questMarker;
    public float walkSpeed;

    /// <summary>
    /// Offset for a linecast from 10 units above the NPC to 10 units below it, used by GetHeight.
    /// </summary>
    private Vector3 colGoal = new Vector3(0, 10, 0);
    /// <summary>
    /// Restricts the floor linecast to physics layer 8.
    /// </summary>
    private int colFloorMask = 1 << 8;

    //Behaviour Update ---------------------------
    void Update() {
        // Nothing runs until Initialize has set AI.ready, and crafters never run this state
        // machine.
        if(AI.ready == false || npcFunction == eNPCFunction.crafter) return;

        switch (AI.state) {                 //-> none, talkWithPlayer, idle, activity, walk
            case eNPCState.walk: {
                    // move returns false when the path is used up, when the NPC is boxed in, or
                    // when there is no path.
                    if (!move(walkSpeed)) {
                        // Both values are integer tiles, so a distance below 0.5 means the NPC
                        // stands exactly on the goal tile.
                        if (Vector2Int.Distance(movement.tile, movement.goal) < 0.5f) {
                            activity[AI.currentActivity].startTime = Time.time;
                            animator.SetTrigger(activity[AI.currentActivity].animTrigger);
                            AI.state = eNPCState.activity;
                        } else {
                            initActivity(GetNewActivity());
                        }
                    }
                    break;
                }
            case eNPCState.activity: {
                    // Once the activity's duration has passed since it started, a different
                    // activity is picked and walked to.
                    if (Time.time - activity[AI.currentActivity].startTime > activity[AI.currentActivity].duration) {
                        initActivity(GetNewActivity());
                    }
                    // Keeps turning toward the facing copied from the activity's pathnode.
                    LookAtAngle(activity[AI.currentActivity].rotation);
                    break;
                }
            case eNPCState.talkWithPlayer: {
                    // Talk ends once the player is more than 4 tiles away. For example, player at
                    // (10,10) and NPC at (13,13) gives about 4.24.
                    if (Vector2Int.Distance(remote.playerControl.movement.tile, movement.tile) > 4) {    //-> Stop Talk with Player Activity!
                        // Without any activities the NPC drops to idle instead of walking.
                        if (activity != null && activity.Length > 0) {
                            initActivity(GetNewActivity());
                        } else {
                            movement.path.Clear();
                            animator.SetTrigger("idle");
                            AI.state = eNPCState.idle;
                        }
                    }
                    LookAtPos(remote.playerControl.transform.position);
                    break;
                }
            case eNPCState.idle: {
                    // Idle only ends when there is an activity to go to. Initialize sets
                    // idleDuration to 6 seconds.
                    if(activity.Length > 0 && Time.time - AI.idleStart > AI.idleDuration) {    
                        initActivity(GetNewActivity());
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Returns -1 when there are no activities, and initActivity handles that case before indexing.
    /// Otherwise it draws indices with Random.Range, whose int maximum is exclusive, until one
    /// differs from currentActivity. With a single activity it returns 0 at once. Example: with
    /// three activities and current 1, the result is 0 or 2.
    /// </summary>
    private int GetNewActivity() {
        if(activity == null || activity.Length == 0) {
            return -1;
        }

        int newActivity = AI.currentActivity;
        do {
            newActivity = UnityEngine.Random.Range(0, activity.Length);
        } while (newActivity == AI.currentActivity && activity.Length > 1);

        return newActivity;
    }

    //Helping Algorithm ---------------------------
    public Vector2Int GetNextTile(Vector2Int pos, Vector2 dir) {
        return new Vector2Int((pos.x + (int)dir.x), (pos.y + (int)dir.y));
    }
    //Animation Functions ---------------------------
    public void footStep() {
    }
    //Grid Movement Functions ---------------------------
    private float GetHeight() {
        if (Physics.Linecast(transform.position + colGoal, transform.position - colGoal, out colHit, colFloorMask)) {
            return colHit.point.y;
        }
        return 0;
    }

    /// <summary>
    /// Advances one frame along movement.step toward path[0]. Returns true while moving. Returns
    /// false when there is no path, when the NPC is boxed in (the path is then cleared), or when
    /// the last node is reached.
    /// </summary>
    public bool move(float speed) {
        if (movement.path != null && movement.path.Count > 0) {
            Vector2 dir = movement.step;
            // Candidate position on the XZ plane. Its y is filled in from the floor height at the
            // end.
            Vector3 newPos = new Vector3(transform.position.x + dir.x * speed * Time.deltaTime, 0.0f, transform.position.z + dir.y * speed * Time.deltaTime);
            Vector2Int newTile = Dungeon_Control.Pos2Tile(newPos);
            //Avoid Diagonal Movement -> Slip to other Direction
            if (movement.tile != newTile) { //-> Check diagonal intersection
                // When blocked, it first tries sliding along X only, with dir.x snapped to +1 or
                // -1 (0 becomes -1). That moves at full speed rather than the diagonal share.
                if (!(remote.dungeonControl.TileIsEmpty(newTile))) {        //-> NO WAI WARIO!
                    if (dir.x > 0) {
                        dir.x = 1.0f;
                    } else {
                        dir.x = -1.0f;
                    }
                    newPos = new Vector3(transform.position.x + dir.x * speed * Time.deltaTime, 0.0f, transform.position.z);
                    newTile = Dungeon_Control.Pos2Tile(newPos);
                    // If the X slide is also blocked, it tries Z only, with dir.y snapped the same
                    // way.
                    if (movement.tile != newTile && !remote.dungeonControl.TileIsEmpty(newTile)) {     //-> NO WAI WARIO!
                        if (dir.y > 0) {
                            dir.y = 1.0f;
                        } else {
                            dir.y = -1.0f;
                        }
                        newPos = new Vector3(transform.position.x, 0.0f, transform.position.z + dir.y * speed * Time.deltaTime);
                        newTile = Dungeon_Control.Pos2Tile(newPos);
                        // When all three options are blocked, the path is dropped so Update picks
                        // a fresh activity and path.
                        if (movement.tile != newTile && !remote.dungeonControl.TileIsEmpty(newTile)) { //-> NO WAI WARIO!
                            movement.path.Clear();                                                    //-> Recalc after trapped in corner!
                            return false;
                        }
                    }
                }
            }
            // The old tile is freed before the new one is marked, and marking the new one also
            // handles sector changes.
            if (movement.tile != newTile) { //-> New Tile reached
                ClearTile(movement.tile);
                movement.tile = newTile;
                SetTile(movement.tile);
                //Path
                if (movement.tile == movement.path[0]) {    //-> Node reached
                    movement.path.RemoveAt(0);              //-> Remove last Node from list
                    // This returns before the position is applied. On the frame the final node's
                    // tile is entered, the transform stays put while movement.tile already holds
                    // the goal.
                    if (movement.path.Count == 0) {
                        return false;
                    }
                    movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
                }
            }
            // Height comes from Dungeon_Control.GetHeight, not from this class's GetHeight.
            newPos.y = Dungeon_Control.GetHeight(newPos);
            LookAtPos(newPos);
            transform.position = newPos;

            return true;
        }
        return false;
    }

    /// <summary>
    /// If checkTileLoS returns the target itself, no A* search runs and the path is just [target].
    /// Otherwise MakePath searches with AStarDepth, which is 50 after Initialize. A null or empty
    /// search result falls back to [checkTile], so the returned list always has at least one entry.
    /// </summary>
    public  List<Vector2Int> GetNewPath(Vector2Int target)
    {
        List<Vector2Int> path = new List<Vector2Int>();
        Vector2Int checkTile = remote.dungeonControl.checkTileLoS(movement.tile, target);
        if (checkTile != target) {
            path = remote.dungeonControl.MakePath(transform.position, Dungeon_Control.Tile2Pos(target), movement.AStarDepth);
        }

        if (path == null || path.Count < 1) {
            path = new List<Vector2Int>();
            path.Add(checkTile);
        }

        return path;
    }

    /// <summary>
    /// Frees the tile by resetting its entity marker. pos must lie inside tileMap.
    /// </summary>
    private void ClearTile(Vector2Int pos)
    {
        remote.dungeonControl.tileMap[pos.x, pos.y].entity = eTileEntity.none;
    }

    /// <summary>
    /// Marks the tile as taken by an NPC. When the tile lies in another sector, it reparents the
    /// NPC under that sector's LOGIC object and updates occlusion with the new and previous
    /// sectors. Always returns true.
    /// </summary>
    private bool SetTile(Vector2Int pos)
    {
        remote.dungeonControl.tileMap[pos.x, pos.y].entity = eTileEntity.npc;

        int newSector = remote.dungeonControl.tileMap[pos.x, pos.y].sector;
        if (movement.sectorNow != newSector) {
            movement.sectorLast = movement.sectorNow;
            movement.sectorNow = newSector;
            transform.parent = remote.dungeonControl.Sector[movement.sectorNow].LOGIC.transform;
            //Sector Occlusion:
            remote.dungeonControl.UpdateSectorOcclusion(movement.sectorNow, movement.sectorLast);
        }
        return true;
    }
   
    /// <summary>
    /// Ignores height so the NPC only turns about the vertical axis. Slerp with deltaTime*10 turns
    /// it part of the way each frame instead of snapping.
    /// </summary>
    public void LookAtPos(Vector3 target)
    {
        Vector3 direction = (new Vector3(target.x, 0.0f, target.z) - new Vector3(transform.position.x, 0.0f, transform.position.z)).normalized;
        // Create a rotation based on this new vector assuming that up is the global y axis.
        Quaternion lookRotation = Quaternion.LookRotation(direction);
        transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 10);
    }

    /// <summary>
    /// Uses the same smoothing as LookAtPos, toward a fixed rotation.
    /// </summary>
    public void LookAtAngle(Quaternion target)
    {
        transform.rotation = Quaternion.Slerp(transform.rotation, target, Time.deltaTime * 10);
    }

    /// <summary>
    /// Starts the walk to activity activIndex. With no activities it goes idle without reading
    /// activIndex, so the -1 from GetNewActivity is never used as an index.
    /// </summary>
    public void initActivity(int activIndex) {
        if (activity == null || activity.Length == 0) {
            movement.path.Clear();
            animator.SetTrigger("idle");
            AI.state = eNPCState.idle;
            return;
        }

        List<Vector2Int> newPath = GetNewPath(activity[activIndex].pos);
        // The else branch is reached only for an empty path, and it uses currentActivity and the
        // previous goal, not activIndex.
        if (newPath.Count > 0) {
            movement.path = newPath;
            movement.step = GetStep(transform.position, Dungeon_Control.Tile2Pos(movement.path[0]));
            AI.currentActivity = activIndex;
            animator.SetTrigger("walk");
            AI.state = eNPCState.walk;
            movement.goal = activity[activIndex].pos;
        } else {
            // A distance below 1 between integer tiles means the NPC is already on the old goal
            // tile, so the old activity restarts in place.
            if (Vector2Int.Distance(movement.tile, movement.goal) < 1.0f) {                 //-> Check Distance First!
                activity[AI.currentActivity].startTime = Time.time;
                animator.SetTrigger(activity[AI.currentActivity].animTrigger);
                AI.state = eNPCState.activity;
            } else {
                movement.path.Clear();
                animator.SetTrigger("idle");
                AI.state = eNPCState.idle;
            }
        }
    }

    /// <summary>
    /// Unit direction from a to b on the XZ plane: x maps to world x and y maps to world z, which
    /// is what move expects.
    /// </summary>
    public Vector2 GetStep(Vector3 a, Vector3 b) {
        Vector2 a2 = new Vector2(a.x, a.z);
        Vector2 b2 = new Vector2(b.x, b.z);
        return (b2 - a2).normalized;
    }

    /// <summary>
    /// Only traveller NPCs are set up here; for any other npcFunction AI.ready stays false. It
    /// needs the dungeon's tileMap and Sector array to exist already, because the starting sector
    /// is read from them.
    /// </summary>
    public void Initialize() {
        if (npcFunction == eNPCFunction.traveler) {       //Common Hub-Character
            remote.dungeonControl = InstanceFinder.Find<Dungeon_Control>();
            remote.playerControl = InstanceFinder.Find<Player_Control>();
            remote.gameControl = InstanceFinder.Find<Game_Control>();
            transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            animator = transform.GetComponent<Animator>();

            movement.path = new List<Vector2Int>();
            movement.AStarDepth = 50;
            // The starting tile comes from the spawn position and is not marked as occupied until
            // move enters a new tile.
            movement.tile = Dungeon_Control.Pos2Tile(transform.position);
            movement.sectorNow = remote.dungeonControl.tileMap[movement.tile.x, movement.tile.y].sector;
            movement.sectorLast = movement.sectorNow;
            // The NPC starts under its sector's LOGIC object, matching what SetTile does on each
            // later sector change.
            transform.parent = remote.dungeonControl.Sector[movement.sectorNow].LOGIC.transform;

            if (pathnode.Length > 0) {
                activity = new strActivity[pathnode.Length];
                for (int i = 0; i < pathnode.Length; i++) {
                    activity[i].pos = Dungeon_Control.Pos2Tile(pathnode[i].transform.position);
                    activity[i].rotation = pathnode[i].transform.rotation;
                    // The NPC_Activity time becomes the activity duration, and its anim becomes
                    // the animator trigger.
                    activity[i].duration = pathnode[i].GetComponent<NPC_Activity>().time;
                    activity[i].animTrigger = pathnode[i].GetComponent<NPC_Activity>().anim;
                    // Markers are moved under the starting sector and hidden, so they remain only
                    // as positions.
                    pathnode[i].transform.parent = remote.dungeonControl.Sector[movement.sectorNow].LOGIC.transform;
                    pathnode[i].GetComponent<Renderer>().enabled = false;
                }
            } else {
                activity = new strActivity[0];
            }

            // The NPC starts idle, and the first activity is chosen once the 6-second idle period
            // has passed.
            AI.state = eNPCState.idle;
            animator.SetTrigger("idle");
            AI.idleStart = Time.time;
            AI.idleDuration = 6;
            AI.talkDelay = 1.0f;
            // Set last, so Update only runs after every reference and field above is in place.
            AI.ready = true;
        }
    }
    //Custom Types -------------------------------
    [Serializable]
    public struct AIComponent {
        public eNPCState state;
        public bool ready;
        public float idleDuration;
        public float idleStart;
        /// <summary>
        /// Index into activity, through which startTime, duration and animTrigger are read.
        /// </summary>
        public int currentActivity;
        public float talkDelay;
    }

    [Serializable]
    public struct Movement {
        public List<Vector2Int> path;
        public Vector2Int goal;
        public Vector2 step;
        public Vector2Int tile;
        public bool check; //-> new Tile after walk-thru
        public int AStarDepth;
        /// <summary>
        /// SetTile compares against this to detect sector changes and passes sectorLast on to the
        /// occlusion update.
        /// </summary>
        public int sectorNow;
        public int sectorLast;
        public float speed;
    }

    [Serializable]
    public struct RemoteScript {
        public Player_Control playerControl;
        public playerStats stats;
        public Game_Control gameControl;
        public Dungeon_Control dungeonControl;
        public Spawn_Control spawnControl;
    }

    [Serializable]
    public struct strActivity {
        public Vector2Int pos;
        public Quaternion rotation;
        public float duration;
        public float startTime;
        public string animTrigger;
    }
}
