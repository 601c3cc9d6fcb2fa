/*
 * Builds a colour-coded minimap texture with one pixel per tile, plus a smaller fog-of-war
 * texture, and puts both on this object's material. Initialize must run first, because the other
 * methods use the cached material and game controller. Each UpdateMinimap call zooms and pans both
 * textures around the player. With drawFog set, it also stamps FoWShape onto the fog through a
 * render texture and reads the result back, so revealed areas build up over time.
 * ResetTexFoW4newDungeon swaps in textures the caller has already built instead of building them
 * from tiles.
 */
using UnityEngine;
using System.Diagnostics;

public class MinimapControl : MonoBehaviour
{
    private RenderTexture rTexFoW;
    public Texture2D texFoW = null;
    public Texture2D FoWShape = null;
    public Material blitMat;
    private Material minimapMat;
    public Texture2D texMinimap;
    public Texture2D texMinimapHUB;
    public Texture2D texMinimapHUBArcade;
    /// <summary>
    /// Map pixels per fog texel. Fog size is mapRange divided by this with integer division, so a
    /// 200x160 map at 32 gives a 6x5 fog texture and the remainder is dropped.
    /// </summary>
    public int scaleFoW = 32;
    private Game_Control gameControl;
    private Vector2 tiling;
    private Vector2 offset;
    private Vector2 blitTiling;
    private Vector2 blitOffset;

    /// <summary>
    /// Number of map pixels shown across the minimap; UpdateMinimap divides it by the texture size
    /// to get the UV tiling.
    /// </summary>
    public float minimapScale = 300;

    public Color colorEntry = new Color(0.27f, 0.75f, 0.3f);
    public Color colorExit = new Color(0.26f, 0.78f, 0.19f);
    public Color colorExitHUB = new Color(0.26f, 0.78f, 0.19f);
    public Color colorWall = new Color(1f, 0.5f, 0f);
    public Color colorObstacle = new Color(0.5f, 0.25f, 0f);
    public Color colorEmpty = new Color(0.2f, 0.1f, 0f);
    public Color colorHellgate = new Color(0.97f, 0.17f, 0.13f);
    public Color colorCheckpoint = new Color(0.83f, 0.22f, 0.97f);
    public Color colorQuest = new Color(0.97f, 0.93f, 0.22f);
    public Color colorShrine = new Color(0.97f, 0.93f, 0.22f);

    //==============================================================================
    public void Initialize()
    {
        // Renderer.material gives this renderer its own material instance, so texture and offset
        // changes affect only this minimap.
        minimapMat = GetComponent<Renderer>().material;
        gameControl = InstanceFinder.Find<Game_Control>();
        FoWShape.wrapMode = TextureWrapMode.Repeat;
    }


    //==============================================================================
    public void EnableRenderer(bool enable)
    {
       // Only enabling is blocked in the hub; disabling always goes through.
       if (enable && gameControl.dungeon.type == eLevelType.hub)
        {
            // the hub will not displayin the minimap corner
            return;
        }

        GetComponent<Renderer>().enabled = enable;
    }

    //==============================================================================
    public void CreateMinimap(Vector2Int mapRange, TileClass[,] tileMap)
    {
        // The fog texture keeps the map's aspect but is scaleFoW times coarser, and UpdateMinimap
        // maps player positions onto it with the same divisor.
        texFoW = new Texture2D(mapRange.x / scaleFoW, mapRange.y / scaleFoW, TextureFormat.RGB24, false);
        rTexFoW = new RenderTexture(texFoW.width, texFoW.height, 0);

        // Starts the render texture black, matching the black fill given to texFoW below.
        Graphics.Blit(Texture2D.blackTexture, rTexFoW);

        Color32[] resetColorArray = new Color32[texFoW.width * texFoW.height];
        for (int i = 0; i < resetColorArray.Length; ++i)
        {
            resetColorArray[i] = Color.black;
        }
        // SetPixels32 needs exactly width*height entries, which is why the array is sized from the
        // texture itself.
        texFoW.SetPixels32(resetColorArray);
        
        minimapMat.SetTexture("_FoWTex", texFoW);

        // One pixel per tile, read as tileMap[x, y], so tileMap must be at least mapRange in both
        // dimensions.
        texMinimap = new Texture2D(mapRange.x, mapRange.y, TextureFormat.RGB24, false);
        minimapMat.mainTexture = texMinimap;
        
        Color32[] resetColorArrayBlack = new Color32[texMinimap.width * texMinimap.height];
        for (int i = 0; i < resetColorArrayBlack.Length; ++i)
        {
            resetColorArrayBlack[i] = Color.black;
        }
        texMinimap.SetPixels32(resetColorArrayBlack);
        
        #region Texture construction & FoW initialise

        for (int y = 0; y < texMinimap.height; ++y)
        {
            for (int x = 0; x < texMinimap.width; ++x)
            {
                // Edge pixels are skipped and stay black, so the outermost row and column of
                // tileMap are never read.
                if (x != 0 && x != texMinimap.width - 1 && y != 0 && y != texMinimap.height - 1)
                {
                    // A minimap marker takes priority over the tile type. Only unmarked tiles fall
                    // through to the wall, obstacle and empty colours, and any other tile type
                    // stays black.
                    switch (tileMap[x, y].minimapType)
                    {
                        case eMinimapType.entry:
                            texMinimap.SetPixel(x, y, colorEntry);
                            break;
                        case eMinimapType.exit:
                            texMinimap.SetPixel(x, y, colorExit);
                            break;
                        case eMinimapType.exitHub:
                            texMinimap.SetPixel(x, y, colorExitHUB);
                            break;
                        case eMinimapType.hellgate:
                            texMinimap.SetPixel(x, y, colorHellgate);
                            break;
                        case eMinimapType.checkpoint:
                            texMinimap.SetPixel(x, y, colorCheckpoint);
                            break;
                        case eMinimapType.quest:
                            texMinimap.SetPixel(x, y, colorQuest);
                            break;
                        case eMinimapType.shrine:
                            texMinimap.SetPixel(x, y, colorShrine);
                            break;
                        default:
                            switch (tileMap[x, y].type)
                            {
                                case eTileType.wall:
                                    texMinimap.SetPixel(x, y, colorWall);
                                    break;
                                case eTileType.obstacle:
                                    texMinimap.SetPixel(x, y, colorObstacle);
                                    break;
                                case eTileType.empty:
                                    texMinimap.SetPixel(x, y, colorEmpty);
                                    break;
                            }
                            break;
                    }
                }
            }
        }
        #endregion

        // Apply uploads the SetPixel changes to the GPU; without it the material would show the
        // black fill.
        texMinimap.wrapMode = TextureWrapMode.Repeat;
        texMinimap.Apply();
        rTexFoW.wrapMode = TextureWrapMode.Repeat;
        texFoW.wrapMode = TextureWrapMode.Repeat;
        texFoW.Apply();
    }

    //==============================================================================
    public void UpdateMinimap(Vector2 playerPos, bool drawFog = false)
    {
        // Tiling is the fraction of the map shown: with minimapScale 300 and a 600-pixel-wide
        // texture, tiling.x is 0.5. For a player at x=450, offset.x is 450/600 - 0.25 = 0.5, so
        // the view spans UV 0.5 to 1.0 and is centred on the player.
        tiling = new Vector2(minimapScale / minimapMat.mainTexture.width, minimapScale / minimapMat.mainTexture.height);
        offset = new Vector2(playerPos.x / minimapMat.mainTexture.width - 0.5f * tiling.x, playerPos.y / minimapMat.mainTexture.height - 0.5f * tiling.y);

        minimapMat.mainTextureScale = tiling;
        minimapMat.mainTextureOffset = offset;

        // The fog gets the same tiling and offset in UV space, so it lines up with the map even
        // though it has fewer texels.
        minimapMat.SetTextureScale("_FoWTex", tiling);
        minimapMat.SetTextureOffset("_FoWTex", offset);

        if (drawFog)
        {
            RenderTexture.active = rTexFoW;
            GL.PushMatrix();
            // Bottom is set to the height and top to 0, so y grows downward. That is why the
            // stamp's y below is flipped with rTexFoW.height minus the player's fog row.
            GL.LoadPixelMatrix(0, rTexFoW.width, rTexFoW.height, 0);
            // The existing fog is copied in first so earlier reveals persist, and then the shape
            // is drawn over it.
            Graphics.DrawTexture(new Rect(0, 0, rTexFoW.width, rTexFoW.height), texFoW, blitMat);
            // Centres the shape on the player's fog texel. Example: player (160, 64), scaleFoW 32,
            // fog 10x8, shape 4x4 gives a rect at (5-2, 8-2-2) = (3, 4).
            Graphics.DrawTexture(new Rect(playerPos.x / scaleFoW - FoWShape.width / 2, rTexFoW.height - playerPos.y / scaleFoW - FoWShape.height / 2, FoWShape.width, FoWShape.height), FoWShape, blitMat);
            GL.PopMatrix();
            // ReadPixels copies from the currently active render texture, so it has to run before
            // RenderTexture.active is cleared.
            texFoW.ReadPixels(new Rect(0, 0, rTexFoW.width, rTexFoW.height), 0, 0);
            texFoW.Apply();
            RenderTexture.active = null; // added to avoid errors 
        }
    }

    //==============================================================================
    public void ResetTexFoW4newDungeon(Vector2Int mapRange, Texture2D newMinimap, Texture2D newFoWTex)
    {
        // Only the render texture is created here. The minimap and fog textures come from the
        // caller and are not rebuilt from tiles, so they should match mapRange and scaleFoW.
        rTexFoW = new RenderTexture(mapRange.x / scaleFoW, mapRange.y / scaleFoW, 0);
        texMinimap = newMinimap;
        texFoW = newFoWTex;
        GetComponent<Renderer>().material.mainTexture = texMinimap;
        GetComponent<Renderer>().material.SetTexture("_FoWTex", texFoW);
    }

    //==============================================================================
    [Conditional("UNITY_EDITOR")]
    void SaveMinimap()
    {
        byte[] PNGbytes = texMinimap.EncodeToPNG();
        System.IO.File.WriteAllBytes(Application.dataPath + "/Resources/Game/Blueprints/examples/Blueprint.png", PNGbytes);
    }
}
