using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// One arcade character, saved whole with BinaryFormatter. Renaming or retyping fields changes
/// whether existing .agd files can be read.
/// </summary>
[System.Serializable]
public class ArcadeData
{
    public string player_name;                      //player name... this must be unique as it is used in the file name
    public int player_lvl;                          //player level
    public float player_exp;                        //player experience
    public int player_statPointsAvaliable;          //player free stat points
    public int player_str;                          //player str
    public int player_dex;                          //player dex
    public int player_vit;                          //player vit
    public int player_skillPointsAvaliable;         //player free skill points
    public int player_skillPointsUsed;              //skill points used so far
    public List<StoryData.ItemSave> bodyItem;       //player body items...      see "public class StoryData" in BaseScripts.cs for slot order
    public List<List<StoryData.ItemSave>> inventoryItem;        //player an list of lists of inventory items... this allows for multiple pages
    public int gold;                                //player gold
    public List<int>[] skillLevel;                  //3 tiers of list of skill levels saved as ints
    public List<int>[] skillPoints;                 //3 tiers of skill points... skill points not used can be refunded using the respect tree UI
    public Vector2Int[] skillsEquip;                //3 tiers of skills equip indexes saved as ints where x = skill index and y = level... x is multiplied byy -1 for secondary skills, -99 if empty
    public int[] tierLvl;                           //3 tiers of maximum skill level

    public eGameDifficulty difficulty;      //game difficulty
    public int stageIndex;                  //level the player died on
    public int score;                       //the score of the arcade character.... this is used in the arcade hall of fame
    public float playTime;                  //total play time of the arcade character
    public float damTotalMelee;             //total melee damage that this character has delt
    public float damTotalRanged;            //total ranged damage that this character has delt
    public bool deflowered;                 //has the girl been altered physically.... for when spinach doesnt cut it
    public bool sgOpen;                     //has seraphine been found and talked to
    public bool replayed;                   //was the arcade session reset at least once

    public ArcadeData() { }                 //default constructor with no values

    /// <summary>
    /// Compares b to a, so sorting puts the highest score first. Scores 10, 40 and 25 sort as 40,
    /// 25, 10.
    /// </summary>
    public static int CompareScore(ArcadeData a, ArcadeData b)                   //comparison method for sorting the arcade hall of fame
    {
        return b.score.CompareTo(a.score);
    }
}

/// <summary>
/// Every file lives directly in Application.persistentDataPath. Each save keeps one previous copy
/// as .bak, and every load falls back to that copy.
/// </summary>
public static class FileIO                                  //file io methods....
{
    /// <summary>
    /// Returns null when the file is missing. The 2x2 size is only a placeholder, because LoadImage
    /// resizes the texture to the PNG's own size.
    /// </summary>
    public static Texture2D LoadTextureFromPNG(string filePath)
    {
        Texture2D thumbnail = null;

        if (File.Exists(filePath))
        {
            byte[] bytes = File.ReadAllBytes(filePath);
            thumbnail = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            thumbnail.LoadImage(bytes);

        }

        return thumbnail;
    }

    public static void SaveTextureToPNG(RenderTexture renderTexture, string name)
    {
        // ReadPixels reads from the active render texture, so the target is made active first and
        // the previous one is restored at the end.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;
        Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height);
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        byte[] bytes = tex.EncodeToPNG();
        // Saved as <persistentDataPath>/<name>.png. WriteAllBytes replaces any existing file with
        // that name.
        File.WriteAllBytes(Application.persistentDataPath + "/" + name + ".png", bytes);
        RenderTexture.active = previous;
    }

    public static void SaveGameSettings(GameSettings gameSettings)
    {
        // Moves the current file to .bak before writing the new one. The old .bak is deleted first
        // because File.Move throws if the destination exists. Only one backup generation is kept.
        if (File.Exists(Application.persistentDataPath + "/settings.igd"))
        {
            if (File.Exists(Application.persistentDataPath + "/settings.bak"))
                File.Delete(Application.persistentDataPath + "/settings.bak");
            File.Move(Application.persistentDataPath + "/settings.igd", Application.persistentDataPath + "/settings.bak");
        }
        BinaryFormatter bf = new BinaryFormatter();
        // If serializing fails part way, settings.igd is left unreadable and LoadGameSettings
        // falls back to settings.bak.
        FileStream file = File.Create(Application.persistentDataPath + "/settings.igd");
        bf.Serialize(file, gameSettings);
        file.Close();
    }

    /// <summary>
    /// Tries settings.igd first, then settings.bak if the main file is missing or will not
    /// deserialize. Returns null when neither yields data, so callers must handle null.
    /// </summary>
    public static GameSettings LoadGameSettings()
    {
        if (File.Exists(Application.persistentDataPath + "/settings.igd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + "/settings.igd", FileMode.Open))
            {
                try
                {
                    GameSettings data = (GameSettings)bf.Deserialize(file);
                    return data;
                }
                catch (Exception e)
                {
                    Debug.Log("I/O Error(settings.igd): " + e);
                    // The main file exists but could not be read, so the backup is the last
                    // source.
                    if (File.Exists(Application.persistentDataPath + "/settings.bak"))
                    {
                        bf = new BinaryFormatter();
                        using (FileStream backupFile = File.Open(Application.persistentDataPath + "/settings.bak", FileMode.Open))
                        {
                            try
                            {
                                GameSettings data = (GameSettings)bf.Deserialize(backupFile);
                                return data;
                            }
                            catch (Exception f)
                            {
                                Debug.Log("I/O Error(settings.bak): " + f);
                                return null;
                            }
                        }
                    }
                    Debug.Log("File not found(settings.bak)");
                    return null;
                }
            }
        }
        else if (File.Exists(Application.persistentDataPath + "/settings.bak"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + "/settings.bak", FileMode.Open))
            {
                try
                {
                    GameSettings data = (GameSettings)bf.Deserialize(file);
                    return data;
                }
                catch (Exception e)
                {
                    Debug.Log("I/O Error(settings.bak): " + e);
                    return null;
                }
            }
        }
        Debug.Log("File not found(settings)");
        return null;
    }

    /// <summary>
    /// Removes the backup first. Returns true only if the main settings file existed, so a lone
    /// backup is deleted but the result is still false.
    /// </summary>
    public static bool DeleteGameSettings()
    {
        if (File.Exists(Application.persistentDataPath + "/settings.bak"))
            File.Delete(Application.persistentDataPath + "/settings.bak");
        if (File.Exists(Application.persistentDataPath + "/settings.igd"))
        {
            File.Delete(Application.persistentDataPath + "/settings.igd");
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same rotation as SaveGameSettings, using Stash.igd and Stash.bak.
    /// </summary>
    public static void SaveStash(StoryData gameData)
    {
        if (File.Exists(Application.persistentDataPath + "/Stash.igd"))
        {
            if (File.Exists(Application.persistentDataPath + "/Stash.bak"))
                File.Delete(Application.persistentDataPath + "/Stash.bak");
            File.Move(Application.persistentDataPath + "/Stash.igd", Application.persistentDataPath + "/Stash.bak");
        }
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/Stash.igd");
        bf.Serialize(file, gameData);
        file.Close();
    }

    /// <summary>
    /// Same fallback order as LoadGameSettings. Returns null when neither Stash.igd nor Stash.bak
    /// deserializes.
    /// </summary>
    public static StoryData LoadStash()
    {
        if (File.Exists(Application.persistentDataPath + "/Stash.igd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + "/Stash.igd", FileMode.Open))
            {
                try
                {
                    StoryData data = (StoryData)bf.Deserialize(file);
                    return data;
                }
                catch (Exception e)
                {
                    Debug.Log("I/O Error(Stash.igd): " + e);
                    if (File.Exists(Application.persistentDataPath + "/Stash.bak"))
                    {
                        bf = new BinaryFormatter();
                        using (FileStream backupFile = File.Open(Application.persistentDataPath + "/Stash.bak", FileMode.Open))
                        {
                            try
                            {
                                StoryData data = (StoryData)bf.Deserialize(backupFile);
                                return data;
                            }
                            catch (Exception f)
                            {
                                Debug.Log("I/O Error(Stash.bak): " + f);
                                return null;
                            }
                        }
                    }
                    Debug.Log("File not found(Stash.bak)");
                    return null;
                }
            }

        }
        else if (File.Exists(Application.persistentDataPath + "/Stash.bak"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + "/Stash.bak", FileMode.Open))
            {
                try
                {
                    StoryData data = (StoryData)bf.Deserialize(file);
                    return data;
                }
                catch (Exception e)
                {
                    Debug.Log("I/O Error(Stash.bak): " + e);
                    return null;
                }
            }
        }
        Debug.Log("File not found(Stash)");
        return null;


    }

    /// <summary>
    /// The backup is always removed. The return value only reports whether Stash.igd existed.
    /// </summary>
    public static bool DeleteStash()
    {
        if (File.Exists(Application.persistentDataPath + "/Stash.bak"))
            File.Delete(Application.persistentDataPath + "/Stash.bak");
        if (File.Exists(Application.persistentDataPath + "/Stash.igd"))
        {
            File.Delete(Application.persistentDataPath + "/Stash.igd");
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The file name is player_name, so two characters with the same name share and overwrite one
    /// .agd/.bak pair.
    /// </summary>
    public static void SaveArcadeGame(ArcadeData gameData)
    {
        if (File.Exists(Application.persistentDataPath + "/" + gameData.player_name + ".agd"))
        {
            if (File.Exists(Application.persistentDataPath + "/" + gameData.player_name + ".bak"))
                File.Delete(Application.persistentDataPath + "/" + gameData.player_name + ".bak");
            File.Move(Application.persistentDataPath + "/" + gameData.player_name + ".agd", Application.persistentDataPath + "/" + gameData.player_name + ".bak");
        }
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/" + gameData.player_name + ".agd");
        bf.Serialize(file, gameData);
        file.Close();
    }

    /// <summary>
    /// name is the bare player name, without extension or path.
    /// </summary>
    public static ArcadeData LoadArcadeGame(string name)
    {
        if (File.Exists(Application.persistentDataPath + "/" + name + ".agd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + "/" + name + ".agd", FileMode.Open))
            {
                try
                {
                    ArcadeData data = (ArcadeData)bf.Deserialize(file);
                    return data;
                }
                catch (Exception e)
                {
                    Debug.Log("I/O Error(" + name + ".agd): " + e);
                    if (File.Exists(Application.persistentDataPath + "/" + name + ".bak"))
                    {
                        bf = new BinaryFormatter();
                        using (FileStream backupFile = File.Open(Application.persistentDataPath + "/" + name + ".bak", FileMode.Open))
                        {
                            try
                            {
                                ArcadeData data = (ArcadeData)bf.Deserialize(backupFile);
                                return data;
                            }
                            catch (Exception f)
                            {
                                Debug.Log("I/O Error(" + name + ".bak): " + f);
                                return null;
                            }
                        }
                    }
                    Debug.Log("File not found(" + name + ".bak)");
                    return null;

                }
            }

        }
        else if (File.Exists(Application.persistentDataPath + "/" + name + ".bak"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + "/" + name + ".bak", FileMode.Open))
            {
                try
                {
                    ArcadeData data = (ArcadeData)bf.Deserialize(file);
                    return data;
                }
                catch (Exception e)
                {
                    Debug.Log("I/O Error(" + name + ".bak): " + e);
                    return null;
                }
            }
        }
        Debug.Log("File not found(" + name + ")");
        return null;
    }

    /// <summary>
    /// Loads every .agd in the save folder. The array follows GetFiles order and is not sorted by
    /// score.
    /// </summary>
    public static ArcadeData[] LoadAllArcadeGames()
    {
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
        FileInfo[] info = dir.GetFiles("*.agd");
        List<ArcadeData> l = new List<ArcadeData>();
        for (int i = 0; i < info.Length; i++)
        {
            // Strips the extension to get the player name, so "Ann.agd" gives "Ann".
            string name = info[i].Name.Substring(0, info[i].Name.IndexOf(".agd"));
            ArcadeData data = LoadArcadeGame(name);
            // A save that cannot be read from either .agd or .bak is deleted together with its
            // pinup image, so it drops out of every later listing.
            if (data != null)
                l.Add(data);
            else
                DeleteArcadeGame(name);
        }

        return l.ToArray();

    }

    /// <summary>
    /// The pinup image is deleted only when the .agd existed. Returns false otherwise, even if a
    /// .bak was removed.
    /// </summary>
    public static bool DeleteArcadeGame(string name)
    {
        if (File.Exists(Application.persistentDataPath + "/" + name + ".bak"))
            File.Delete(Application.persistentDataPath + "/" + name + ".bak");
        if (File.Exists(Application.persistentDataPath + "/" + name + ".agd"))
        {
            File.Delete(Application.persistentDataPath + "/" + name + ".agd");

            if (File.Exists(Application.persistentDataPath + "/" + name + "_pinup.png"))
            {
                File.Delete(Application.persistentDataPath + "/" + name + "_pinup.png");
            }

            return true;
        }
        else
        {
            return false;
        }
    }


}

/// <summary>
/// Saved whole with BinaryFormatter to settings.igd. Field changes affect whether existing settings
/// files can still be read.
/// </summary>
[System.Serializable]
public class GameSettings                       //stores game settings
{
    public bool alreadyPlayed;                                      //has any game data been saved before
    public eGameDifficulty difficultyLimit;                         //difficulty limit
    public eGameDifficulty difficultyToPlay;                        //player selected difficulty
    public bool[] pidPurchased;                                     //store purchase != payout.... in some cases purchase is to unlock payout
    public GUI_shop.SpEarned spEarned;                              //starting points awarded at startup
    public bool continueArcadeSession;                              //is there a current arcade session running
    public Arcade_Mode arcadeSave;                                  //the actual arcade session save data
    public string lastGamePlayed;                                   //name of the game that was last played
    public string gameToPlay;                                       //the game that is about to be played
    public float[] audioVolume;                                     //audio volume levels
    public float[] audioVolumeSave;                                 //audio levels before muting
    public bool[] audioMute;                                        //is audio muted
    public bool showMinimap;                                        //display minimap
    public float minimapValue;                                      //zoom factor for minimap
    public bool autofight;                                          //enable autofight
    public float autofightValue;                                    //autofight power percentage
    public bool autoheal;                                           //enable autoheal
    public float autohealValue;                                     //autoheal amount
    public bool autoOpenChests;                                     //auto unlock chests
    public bool autoOpenShrines;                                    //auto unlock shrines
    public bool showDamageNumbers;                                  //enable damage numbers
    public bool showTargetVisualisation;                            //show combat targets
    public bool adjustStatsForItems;                                //let game adjust stats for total items in player possesion to level difficulty
    public int graphicsQuality;                                     //1-3  depending upon device.... can be overridden by other settings
    public bool showWeatherParticles;                               //enable weather particles
    public bool showFogMesh;                                        //enable fogmesh... this is the boarder that hides the floor for 3d effects
    public bool showFps;                                            //enable fps counter
    public bool showFloorLoot;                                      //shows lootbags on the floor... can overide auto pickup
    public bool renderShadows;                                      //shows shadows on non player objects
    public bool lightQualityHigh;                                   //full quality lighting or not
    public bool showHints;                                          //show hints
    public DateTime lastTimePlayed;                                 //last time.... this wont work if the device clock is changed
    public DateTime[] showAdLastTime;                               //show ad for .... unused

    public GameSettings() { }                                       //default constructor with no values

}
