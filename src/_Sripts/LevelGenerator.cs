/*
 * Builds a random level from one of a dungeon's blueprints and returns the grid of sector tiles.
 * CreateLevelMap runs four steps in a fixed order, and each step reads what the one before it
 * wrote. CreateMapConstants picks the grid size and one cell for each role. BuildMap grows a
 * spanning tree of corridors outward from the goal and adds a few extra loops. UpdateSectors turns
 * each cell's openings into a tile shape, rotation and role, and BuildLevel loads and places a
 * sector prefab for every open cell. All steps share the generator's fields, so a new call
 * overwrites everything the previous build left in them.
 */
using System.Collections.Generic;
using UnityEngine;


public class LevelGenerator : MonoBehaviour
{
    [Header("Blueprint")]
    float linearChance;
    /// <summary>
    /// Probability that an eligible extra connection is opened into a loop.
    /// </summary>
    float connChance;
    /// <summary>
    /// Fraction of maxConnG that a connection's summed G must reach to become a loop; for example,
    /// 0.5 with maxConnG 20 requires a sum of at least 10.
    /// </summary>
    float connDistance;
    /// <summary>
    /// Cell chosen for each role; (-1, -1) marks a role the blueprint leaves empty, and no grid
    /// cell can match it.
    /// </summary>
    private Vector2Int startPos;
    private Vector2Int goalPos;
    private Vector2Int special1Pos;
    private Vector2Int special2Pos;
    private Vector2Int special3Pos;
    private Vector2Int special4Pos;
    private Vector2Int entity1Pos;
    private Vector2Int entity2Pos;
    private Vector2Int entity3Pos;
    private Vector2Int entity4Pos;
    private Vector2Int exitToHubPos;
    /// <summary>
    /// Grid width in x and depth in y; the y component maps to the world z axis.
    /// </summary>
    private Vector2Int mapSize;
    /// <summary>
    /// Cells discovered by the most recent expansion; they stay separate for one step so the walk
    /// can continue straight on from that cell.
    /// </summary>
    private List<SectorNode> neighbourNodes;
    /// <summary>
    /// Frontier of discovered cells not yet expanded; a rediscovered cell is removed before it is
    /// re-added, so each cell is held at most once.
    /// </summary>
    private List<SectorNode> openNodes;
    /// <summary>
    /// Expanded cells in expansion order; their fromPos links form the corridor tree rooted at the
    /// goal.
    /// </summary>
    private List<SectorNode> closedNodes;
    /// <summary>
    /// Pairs of adjacent expanded cells that no tree link joins; these are the candidates for
    /// loops.
    /// </summary>
    private List<NodeConnection> connNodes;
    
    
    
    /// <summary>
    /// Up, right, down, left in grid terms; UpdateSectors reads these vectors back from connPos to
    /// work out tile shape and rotation.
    /// </summary>
    private Vector2Int[] checkDir = { new Vector2Int(0, 1), new Vector2Int(1, 0),new Vector2Int(0, -1), new Vector2Int(-1, 0) };
    private SectorTile[,] LevelMap;
    private LevelBlueprint blueprint;
    private LevelClass dungeon;
    /// <summary>
    /// Largest step count from the goal reached by any cell; it is copied into every placed tile
    /// along with maxH.
    /// </summary>
    public int maxG;
    /// <summary>
    /// Largest Manhattan distance from any discovered neighbour to the start cell.
    /// </summary>
    private int maxH;
    /// <summary>
    /// Largest summed G over the loop candidates that survive filtering; connDistance is measured
    /// against it.
    /// </summary>
    private int maxConnG;

    /// <summary>
    /// Resets the maxima first because they are only ever raised; without this, a second call would
    /// keep the previous level's values. Returns the same array that LevelMap holds.
    /// </summary>
    public SectorTile[,] CreateLevelMap(LevelClass newLevel)
    {
        dungeon = newLevel;
        maxG = maxH = maxConnG = 0;

        // The int overload of Range excludes its upper bound, so the result is always a valid
        // blueprint index.
        int randBlueprint = UnityEngine.Random.Range(0, dungeon.blueprints.Length);

        blueprint = dungeon.blueprints[randBlueprint];

        CreateMapConstants();

        BuildMap();

        UpdateSectors();

        BuildLevel();

        return LevelMap;
    }

    /// <summary>
    /// Instantiates one prefab per open tile, positions and rotates it to match the tile, and wraps
    /// it in a named frame with VIS and LOGIC children; blocked and empty cells get no objects.
    /// </summary>
    private void BuildLevel()
    {


        for (int x = 0; x < mapSize.x; x++)
        {
            for (int z = 0; z < mapSize.y; z++)
            {
                if (LevelMap[x, z].type != eSectorTileType.blocked && LevelMap[x, z].type != eSectorTileType.empty)
                {
                    LevelMap[x, z].maxG = this.maxG;
                    LevelMap[x, z].maxH = this.maxH;

                    // Variations are looked up first by the tile's role, then by its type minus 2.
                    List<SectorDirInfo.VariationClass> variations = this.dungeon.sectorDir.functions[(int)LevelMap[x, z].sectorFunction].types[(int)LevelMap[x, z].type -2].variations;

                    // A role with no variations for this shape borrows them: exitToHub uses the
                    // start set, and every other role uses the standard set.
                    if (variations == null || variations.Count == 0)
                    {
                        if (LevelMap[x,z].sectorFunction == eSectorFunction.exitToHub)
                        {
                            variations = dungeon.sectorDir.functions[(int)eSectorFunction.start].types[(int)LevelMap[x, z].type - 2].variations;
                        }
                        else
                        {
                            variations = dungeon.sectorDir.functions[(int)eSectorFunction.standard].types[(int)LevelMap[x, z].type - 2].variations;
                        }
                    }

                    int randSection = UnityEngine.Random.Range(0, variations.Count);

                    string path = variations[randSection].sectorPath;

                    GameObject mySector = (GameObject)Instantiate(Resources.Load(path));

                    LevelMap[x, z].sectorPath = path;

                    // Each cell is 32 world units square and the prefab sits at its centre, so
                    // cell x = 2 lands at 2*32+16 = 80; grid y becomes world z.
                    mySector.transform.position = new Vector3(x * 32 + 16, 0, z * 32 + 16);
                    // rotation is the number of clockwise quarter turns about the vertical axis
                    // chosen by UpdateSectors; for example, 3 gives 270 degrees.
                    mySector.transform.rotation = Quaternion.Euler(0, LevelMap[x, z].rotation * 90, 0);

                    LevelMap[x, z].sectorRotation = mySector.transform.rotation;
                    LevelMap[x, z].sectorPosition = mySector.transform.position;

                    // Only direct children are visited; deeper descendants keep their UVs.
                    foreach (Transform child in mySector.transform)
                    {

                        if (child.tag == "turnUV")
                        {
                            // In Unity, reading mesh gives this child its own mesh instance and uv
                            // returns a copy, so the array is edited and then assigned back, and
                            // only this placed sector changes.
                            Vector2[] uvs = child.GetComponent<MeshFilter>().mesh.uv;
                            for(int uv = 0; uv < uvs.Length; uv++)
                            {
                                // Counter-rotates each UV by the tile's turn around the UV point
                                // (2, 2): shift so that (2, 2) is the origin, rotate by
                                // -rotation*90 degrees about the z axis, then shift back.
                                uvs[uv] = (Vector2)(Quaternion.AngleAxis(LevelMap[x, z].rotation * -90, Vector3.forward) * (Vector3)(uvs[uv] - new Vector2(2, 2)));
                                uvs[uv] += new Vector2(2, 2);
                            }

                            child.GetComponent<MeshFilter>().mesh.uv = uvs;


                           
                        }


                    }
                    



                    // Row-major index: with mapSize.x 5, cell (2, 3) is 2 + 3*5 = 17 and the frame
                    // is named sector(17); the format pads the number to at least two digits.
                    int sectorNumber = (x + z * mapSize.x);

                    GameObject sectorFrame = new GameObject(string.Format("sector({0:00})", sectorNumber));
                    LevelMap[x, z].sectorName = sectorFrame.name;
                    sectorFrame.transform.position = new Vector3(x * 32 + 16, 0, z * 32 + 16);
                    LevelMap[x, z].ROOT = sectorFrame;

                    // The format string has no placeholder, so the object is named just VIS; LOGIC
                    // below works the same way.
                    GameObject VIS = new GameObject(string.Format("VIS", sectorNumber));
                    VIS.transform.position = new Vector3(x * 32 + 16, 0, z * 32 + 16);
                    LevelMap[x, z].VIS = VIS;
                    VIS.transform.parent = sectorFrame.transform;

                    // The hierarchy ends up as frame > VIS > prefab and frame > LOGIC, all at the
                    // cell centre.
                    mySector.transform.parent = VIS.transform;


                    GameObject LOGIC = new GameObject(string.Format("LOGIC", sectorNumber));
                    LOGIC.transform.position = new Vector3(x * 32 + 16, 0, z * 32 + 16);
                    LevelMap[x, z].LOGIC = LOGIC;
                    LOGIC.transform.parent = sectorFrame.transform;
                }

            }
        }



    }

    /// <summary>
    /// Copies the blueprint's size and chances, then picks one of the listed cells at random for
    /// each role; a missing start or goal list is logged, while the other roles fall back silently
    /// to (-1, -1).
    /// </summary>
    private void CreateMapConstants()
    {

        mapSize = new Vector2Int(blueprint.size.x, blueprint.size.y);

        linearChance = blueprint.linearChance;
        connChance = blueprint.connChance;
        connDistance = blueprint.connDistance;

        // Reused for every role; only its x and y are read.
        LevelBlueprint.Pos randPosition = new LevelBlueprint.Pos();

        if (blueprint.start != null && blueprint.start.Length > 0)
        {

            randPosition = blueprint.start[UnityEngine.Random.Range(0, blueprint.start.Length)];

            startPos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            UnityEngine.Debug.Log("No Start Position in Blueprint " + blueprint.name);
            startPos = new Vector2Int(-1, -1);
        }

        if (blueprint.goal != null && blueprint.goal.Length > 0)
        {

            randPosition = blueprint.goal[UnityEngine.Random.Range(0, blueprint.goal.Length)];

            goalPos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            UnityEngine.Debug.Log("No Goal Position in Blueprint " + blueprint.name);
            goalPos = new Vector2Int(-1, -1);
        }

        if (blueprint.special1 != null && blueprint.special1.Length > 0)
        {

            randPosition = blueprint.special1[UnityEngine.Random.Range(0, blueprint.special1.Length)];

            special1Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            special1Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.special2 != null && blueprint.special2.Length > 0)
        {

            randPosition = blueprint.special2[UnityEngine.Random.Range(0, blueprint.special2.Length)];

            special2Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            special2Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.special3 != null && blueprint.special3.Length > 0)
        {

            randPosition = blueprint.special3[UnityEngine.Random.Range(0, blueprint.special3.Length)];

            special3Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            special3Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.special4 != null && blueprint.special4.Length > 0)
        {

            randPosition = blueprint.special4[UnityEngine.Random.Range(0, blueprint.special4.Length)];

            special4Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            special4Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity1 != null && blueprint.entity1.Length > 0)
        {

            randPosition = blueprint.entity1[UnityEngine.Random.Range(0, blueprint.entity1.Length)];

            entity1Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            entity1Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity2 != null && blueprint.entity2.Length > 0)
        {

            randPosition = blueprint.entity2[UnityEngine.Random.Range(0, blueprint.entity2.Length)];

            entity2Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            entity2Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity3 != null && blueprint.entity3.Length > 0)
        {

            randPosition = blueprint.entity3[UnityEngine.Random.Range(0, blueprint.entity3.Length)];

            entity3Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            entity3Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.entity4 != null && blueprint.entity4.Length > 0)
        {

            randPosition = blueprint.entity4[UnityEngine.Random.Range(0, blueprint.entity4.Length)];

            entity4Pos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            entity4Pos = new Vector2Int(-1, -1);
        }

        if (blueprint.exitToHub != null && blueprint.exitToHub.Length > 0)
        {

            randPosition = blueprint.exitToHub[UnityEngine.Random.Range(0, blueprint.exitToHub.Length)];

            exitToHubPos = new Vector2Int(randPosition.x, randPosition.y);
        }
        else
        {
            exitToHubPos = new Vector2Int(-1, -1);
        }





    }

    /// <summary>
    /// Grows corridors from the goal with a best-first search whose F is steps from the goal plus
    /// Manhattan distance to the start, so branches tend to reach toward the start. The search ends
    /// once every non-blocked cell reachable from the goal has been expanded. The tree is then
    /// written into connPos and some extra loops are opened.
    /// </summary>
    private void  BuildMap()
    {
        // init Leveltile array
        LevelMap = new SectorTile[mapSize.x, mapSize.y];
        for (int x = 0; x < mapSize.x; x++)
        {

            for (int y = 0; y < mapSize.y; y++)
            {
                // Every cell starts empty with its own connection list; UpdateSectors later gives
                // cells with no connections the blocked type.
                LevelMap[x, y] = new SectorTile { type = eSectorTileType.empty, connPos = new List<Vector2Int>() };

            }

        }

        // record the obstacle from the blueprint
        createObstacles();

        neighbourNodes = new List<SectorNode>();
        openNodes = new List<SectorNode>();
        closedNodes = new List<SectorNode>();

        connNodes = new List<NodeConnection>();

        // The root points to itself in both fromPos and toPos, so UpdateMap adds no links on its
        // behalf.
        openNodes.Add(new SectorNode { pos = goalPos, fromPos = goalPos, toPos = goalPos, H = GetDistance(startPos, goalPos), F = GetDistance(startPos, goalPos) });

        while (openNodes.Count > 0 || neighbourNodes.Count > 0)
        {
            // current node for the next step
            SectorNode nextNode = new SectorNode();

            // These hold F values, not indices; -1 marks an empty list because F is never
            // negative.
            int lowestNFindex = -1;
            int lowestNCindex = -1;


            if (neighbourNodes.Count > 0)
            {
                // Both lists are sorted with SectorNode.CompareNodeF and element 0 is taken as the
                // best; List.Sort is not stable, so ties may come out in any order.
                sortNodeF(neighbourNodes);

                lowestNFindex = neighbourNodes[0].F;

            }
            if (openNodes.Count > 0)
            {
                sortNodeF(openNodes);

                lowestNCindex = openNodes[0].F;
            }

            if (lowestNFindex > -1 && lowestNCindex > -1)
            {
                // Continue from the just-expanded cell when the linearChance roll succeeds or its
                // best neighbour has a strictly lower F; for example, with linearChance 0.3 and
                // both F at 7, the open cell wins 70% of the time.
                if (UnityEngine.Random.value < linearChance || (lowestNFindex < lowestNCindex))
                {
                    nextNode = CreateNode(neighbourNodes[0]);
                    // The parent's toPos is pointed at this child, marking it as the straight
                    // continuation that UpdateMap later links from the parent's side.
                    int n = findNodeInList(closedNodes, nextNode.fromPos);
                    closedNodes[n].toPos = nextNode.pos;
                    neighbourNodes.RemoveAt(0);

                }
                else
                {
                    // An open cell's parent keeps its toPos, so UpdateMap adds this link from the
                    // child's side.
                    nextNode = CreateNode(openNodes[0]);
                    openNodes.RemoveAt(0);
                }
            }
            else if (lowestNFindex > -1)
            {
                // take node from neighbour list
                nextNode = CreateNode(neighbourNodes[0]);
                int n = findNodeInList(closedNodes, nextNode.fromPos);
                closedNodes[n].toPos = nextNode.pos;
                neighbourNodes.RemoveAt(0);

            }
            else
            {
                nextNode = CreateNode(openNodes[0]);
                openNodes.RemoveAt(0);
            }



            // Unchosen neighbours join the frontier before the new cell's neighbours are gathered,
            // so neighbourNodes only ever holds the latest expansion.
            if (neighbourNodes.Count > 0)
            {

                openNodes.AddRange(neighbourNodes);
                neighbourNodes.Clear();


            }

            // Marks that the cell has no straight child yet; this changes if one of its neighbours
            // is taken next.
            nextNode.toPos = nextNode.pos;
            closedNodes.Add(nextNode);

            foreach (Vector2Int dir in checkDir)
            {

                SectorNode neighbour = new SectorNode();
                neighbour.pos = nextNode.pos + dir;

                if (neighbour.pos.x < 0 || neighbour.pos.x > (mapSize.x - 1) || neighbour.pos.y < 0 || neighbour.pos.y > (mapSize.y - 1))
                {
                    continue;
                }
                // if occupied by a blockade
                if (LevelMap[neighbour.pos.x, neighbour.pos.y].type == eSectorTileType.blocked)
                {
                    continue;
                }

                // if preceding node, ignore
                if (neighbour.pos == nextNode.fromPos)
                {
                    continue;
                }

                // if this node is in the closed list, remember the connection
                if (findNodeInList(closedNodes, neighbour.pos) >= 0)
                {
                    // Each extra adjacency is recorded once, by whichever of the two cells is
                    // expanded later; the parent was skipped above, so tree links never land here.
                    connNodes.Add(new NodeConnection() { a = nextNode.pos, b = neighbour.pos });
                    continue;
                }


                // continue for neighbour nodes to be evaluated
                neighbour.fromPos = nextNode.pos;
                // G is the step count from the goal along the tree; H is the Manhattan distance to
                // the start.
                neighbour.G = nextNode.G + 1;
                if (neighbour.G > maxG)
                {
                    maxG = neighbour.G;
                }
                neighbour.H = GetDistance(neighbour.pos, startPos);
                if (neighbour.H > maxH)
                {
                    maxH = neighbour.H;
                }
                neighbour.F = neighbour.G + neighbour.H;

                // A cell already waiting in the frontier is dropped and rediscovered here, so the
                // most recent expansion becomes its parent whatever its previous G was.
                int n = findNodeInList(openNodes, neighbour.pos);
                if (n >= 0)
                {
                    openNodes.RemoveAt(n);
                }

                neighbourNodes.Add(CreateNode(neighbour));
            }

            if (neighbourNodes.Count == 0)
            {
                nextNode.toPos = nextNode.pos;
            }



        }

        // Record the map in the position array
        foreach (SectorNode sNode in closedNodes)
        {
            // Links are written only after the search ends because UpdateMap looks up each parent
            // in closedNodes.
            UpdateMap(sNode);
        }


        // Keeps only loop candidates that touch a dead end (exactly one opening) and finds
        // maxConnG among them; i is stepped back after RemoveAt so the next entry is not skipped.
        for (int i = 0; i < connNodes.Count; i++)
        {
            if (LevelMap[connNodes[i].a.x, connNodes[i].a.y].connPos.Count != 1 && LevelMap[connNodes[i].b.x, connNodes[i].b.y].connPos.Count != 1)
            {
                connNodes.RemoveAt(i);
                i -= 1;

                continue;
            }

            if (LevelMap[connNodes[i].a.x, connNodes[i].a.y].G + LevelMap[connNodes[i].b.x, connNodes[i].b.y].G > maxConnG)
            {
                maxConnG = LevelMap[connNodes[i].a.x, connNodes[i].a.y].G + LevelMap[connNodes[i].b.x, connNodes[i].b.y].G;
            }


        }
        foreach (NodeConnection nConn in connNodes)
        {

            

            // The opening counts were all read in the filter above, before any loop is added here.
            // A candidate becomes a loop when the connChance roll succeeds and its summed G
            // reaches maxConnG * connDistance; both cells then get the opening.
            if (UnityEngine.Random.value < connChance)
            {

                if (LevelMap[nConn.a.x, nConn.a.y].G + LevelMap[nConn.b.x, nConn.b.y].G >= (maxConnG * connDistance))
                {
                    LevelMap[nConn.a.x, nConn.a.y].connPos.Add(nConn.b - nConn.a);
                    LevelMap[nConn.b.x, nConn.b.y].connPos.Add(nConn.a - nConn.b);
                }
                
            }

            
        }






    }

    /// <summary>
    /// Manhattan distance: (1, 2) to (4, 0) gives 3 + 2 = 5.
    /// </summary>
    private int GetDistance(Vector2Int pos1, Vector2Int pos2)
    {
        return Mathf.Abs(pos1.x - pos2.x) + Mathf.Abs(pos1.y - pos2.y);
    }

    /// <summary>
    /// Returns a fresh node that copies pos, fromPos, toPos, G and H and recomputes F as G + H, so
    /// the stored node is a separate object from the one passed in.
    /// </summary>
    private SectorNode CreateNode(SectorNode node)
    {
        return new SectorNode { pos = node.pos, fromPos = node.fromPos, toPos = node.toPos, G = node.G, H = node.H, F = node.G + node.H };
    }

    /// <summary>
    /// Writes G, H and the openings for one tree node, adding every tree link once on each side.
    /// The child always adds the direction to its parent. The parent's side is added here unless
    /// the parent's toPos is this child, in which case the parent adds it through its own toPos
    /// branch.
    /// </summary>
    private void UpdateMap(SectorNode node)
    {
        LevelMap[node.pos.x, node.pos.y].G = node.G;
        LevelMap[node.pos.x, node.pos.y].H = node.H;


        if (node.fromPos != node.pos)
        {
            LevelMap[node.pos.x, node.pos.y].connPos.Add(node.fromPos - node.pos);



            int n = findNodeInList(closedNodes, node.fromPos);
            if (closedNodes[n].toPos != node.pos)
            {
                LevelMap[node.fromPos.x, node.fromPos.y].connPos.Add(node.pos - node.fromPos);


            }
        }
        if (node.toPos != node.pos)
        {
            LevelMap[node.pos.x, node.pos.y].connPos.Add(node.toPos - node.pos);
        }
    }

    /// <summary>
    /// Derives each cell's shape from how many openings it has and its rotation from the sum of
    /// their direction vectors, then assigns its role by matching its position against the chosen
    /// cells.
    /// </summary>
    private void UpdateSectors()
    {
        int rot, conn;
        eSectorTileType type = eSectorTileType.empty;

        for (int x = 0; x < mapSize.x; x++)
        {
            for (int z = 0; z < mapSize.y; z++)
            {


                Vector2Int[] array = LevelMap[x, z].connPos.ToArray();

                conn = array.Length;

                Vector2Int sum;
                sum = new Vector2Int();
                for (int i = 0; i < conn; i++) { sum += array[i]; }

                // rot counts clockwise quarter turns from the shape's base orientation.
                rot = 0;
                // Dead end: the base opening faces up (0, 1); an opening to the right gives 1,
                // down gives 2 and left gives 3.
                if (conn == 1)
                {
                    type = eSectorTileType.deadEnd;
                    if (sum.x == 1) { rot = 1; }
                    else if (sum.y == -1) { rot = 2; }
                    else if (sum.x == -1) { rot = 3; }
                }
                else if (conn == 2)
                {
                    // Two openings whose x values sum to 0 must be opposite, so the tile is a
                    // straight piece: 0 when vertical, 1 when horizontal, plus a random extra half
                    // turn.
                    if (sum.x == 0) { type = eSectorTileType.two180; if (array[0].y == 0) { rot = 1; } if (UnityEngine.Random.value > 0.5f) { rot += 2; } }
                    else
                    {
                        // Corner: the base opens up and right (sum (1, 1)); right and down give 1,
                        // down and left give 2, left and up give 3.
                        type = eSectorTileType.two90;
                        if (sum.x == 1 && sum.y == -1) { rot = 1; }
                        else if (sum.x == -1 && sum.y == 1) { rot = 3; }
                        else if (sum.x == -1 && sum.y == -1) { rot = 2; }
                    }
                }
                else if (conn == 3)
                {
                    // Three openings sum to the negative of the missing one: the base lacks left
                    // (sum.x 1); missing up gives 1, missing right gives 2, missing down gives 3.
                    type = eSectorTileType.three;
                    if (sum.y == 1) { rot = 3; }
                    else if (sum.x == -1) { rot = 2; }
                    else if (sum.y == -1) { rot = 1; }
                }
                else if (conn == 4) { type = eSectorTileType.four; rot = UnityEngine.Random.Range(0, 4); }
                else if (conn == 0) { type = eSectorTileType.blocked; rot = 0; }

                LevelMap[x, z].type = type;
                LevelMap[x, z].rotation = rot;

                Vector2Int pos = new Vector2Int(x, z);

                // Roles are checked in this order, so if two roles picked the same cell the
                // earlier one wins; blocked cells still receive a role.
                if (pos == startPos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.start;
                }
                else if (pos == goalPos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.goal;
                }
                else if (pos == special1Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.special1;
                    
                }
                else if (pos == special2Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.special2;
                    
                }
                else if (pos == special3Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.special3;
                }
                else if (pos == special4Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.special4;
                }
                else if (pos == exitToHubPos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.exitToHub;
                }
                else if (pos == entity1Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.entity1;
                }
                else if (pos == entity2Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.entity2;
                }
                else if (pos == entity3Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.entity3;
                }
                else if (pos == entity4Pos)
                {
                    LevelMap[x, z].sectorFunction = eSectorFunction.entity4;
                }
                else {
                    LevelMap[x, z].sectorFunction = eSectorFunction.standard;
                }
            }
        }



        




    }

    /// <summary>
    /// Marks each blueprint obstacle cell as blocked before the search, so the search never enters
    /// it.
    /// </summary>
    private void createObstacles()
    {
        for (int i = 0; i < blueprint.obstacle.Length; i++)
        {
            LevelMap[blueprint.obstacle[i].x, blueprint.obstacle[i].y].type = eSectorTileType.blocked;

        }
    }

    public void sortNodeF(List<SectorNode> nodeList)
    {
        System.Comparison<SectorNode> customCompare = new System.Comparison<SectorNode>(SectorNode.CompareNodeF);
        nodeList.Sort(customCompare);
    }
    public void sortNodeH(List<SectorNode> nodeList)
    {
        System.Comparison<SectorNode> customCompare = new System.Comparison<SectorNode>(SectorNode.CompareNodeH);
        nodeList.Sort(customCompare);
    }

    /// <summary>
    /// Linear search that returns the index of the first node at pos, or -1.
    /// </summary>
    private int findNodeInList(List<SectorNode> nodeList, Vector2Int pos)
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
    /// Two neighbouring grid cells; a loop adds opposite openings from a to b and from b to a.
    /// </summary>
    [System.Serializable]
    public struct NodeConnection
    {
        public Vector2Int a;
        public Vector2Int b;
    }



}
