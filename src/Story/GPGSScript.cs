/*
 * Sets up Google Play Games with saved games enabled, signs the local user in, and on success
 * opens the saved-game picker, reporting each step to the start manager's message prompt. The
 * static helpers turn settings, stash and arcade data into in-memory byte arrays with
 * BinaryFormatter, and read a render texture into PNG bytes.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPGSManager : MonoBehaviour                    //not currently used for cloud save.... instead using the built in android cloud save function
{
    void Start()
    {
        // The configuration must go to InitializeInstance before Activate, which makes Play Games
        // the Social provider so that Social.localUser below goes through it.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate((bool success) =>
        {
            InstanceFinder.Find<startManager>().AddMessagePrompt("Social.localUser.Authenticated: " + success + "\n");
            if (success)
                ShowSelectUI();
        });

        // Authenticate reports through its callback, so this line can be logged before the success
        // message.
        InstanceFinder.Find<startManager>().AddMessagePrompt("Social.localUser.Authenticate done\n");

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static void GPGSaveGamesettings(GameSettings gameSettings)
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream file = new MemoryStream();
        bf.Serialize(file, gameSettings);
        file.Close();

        // MemoryStream.ToArray still returns the buffer after Close, so the serialized bytes are
        // read here.
        byte[] savedData = file.ToArray();

    }

    public static void GPGSaveStash(StoryData gameData)
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream file = new MemoryStream();
        bf.Serialize(file, gameData);
        file.Close();

        byte[] savedData = file.ToArray();

    }

    public static void GPGSaveArcadeGame(ArcadeData gameData)
    {

        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream file = new MemoryStream();
        bf.Serialize(file, gameData);
        file.Close();

        byte[] savedData = file.ToArray();

    }

    public static void GPGSaveTextureToPNG(RenderTexture renderTexture, string name)
    {
        // ReadPixels copies from RenderTexture.active, so the source is made active and the
        // previous one is put back afterwards.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;
        Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height);
        tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        byte[] bytes = tex.EncodeToPNG();
        RenderTexture.active = previous;
    }


    void ShowSelectUI()
    {
        // The picker lists up to five saves, lets the player delete one but not create one, and
        // passes the choice to OnSavedGameSelected.
        uint maxNumToDisplay = 5;
        bool allowCreateNew = false;
        bool allowDelete = true;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ShowSelectSavedGameUI("Select saved game",
            maxNumToDisplay,
            allowCreateNew,
            allowDelete,
            OnSavedGameSelected);
    }

    public void OnSavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
    {
    }
}
