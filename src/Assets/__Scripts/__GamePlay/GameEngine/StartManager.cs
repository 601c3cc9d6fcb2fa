/*
 * Runs the start menu. On entry it loads or creates the saved settings, reads every saved arcade
 * game and builds a portrait texture for each one. It then either plays an intro camera flight
 * (when no persistent IAP object exists yet) or goes straight to the save list. Update handles
 * timed actions driven by raw mouse input: opening the info panel, hold-to-delete, and the short
 * delay before loading the game scene. OnGUI draws the intro log, the early-access statement, the
 * save table, the new-game name field and the difficulty dialog. Both share state through boolean
 * mode flags, selectionIndexArcade and selectedArcadeGame, and starting or continuing a game saves
 * the choice in gameSettings before the "game" scene is loaded asynchronously.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Menu controller for the start scene. Almost every size and position is a multiple of boxSide,
/// which is one eighth of the screen height, so the inspector values in the pos* and fontsize*
/// fields are in those units rather than pixels.
/// </summary>
public class startManager : MonoBehaviour {

    /// <summary>
    /// Read only for the level cap check: the shop info line shows "maxed out" once the shop's
    /// levelCap reaches maxCap + startCap.
    /// </summary>
    public BasePlayerStats basePlayerStats;

    public AudioClip buttonClick;
    public AudioClip startGame;
    public AudioClip deleteGame;

    /// <summary>
    /// Index 0, 1 or 2 chosen in the difficulty dialog and cast to eGameDifficulty when a new game
    /// is created; it keeps its value between openings of the dialog.
    /// </summary>
    private int selectedDifficulty;
    /// <summary>
    /// Used in place of a player's pinup when no PNG is found for that save; in that case the
    /// warrior portrait is always the base.
    /// </summary>
    public Texture2D defaultPinup;

    public GameObject alreadyStarted;
    public GameObject prefabIAP;
    public GameObject prefabShop;
    public GameObject goLoading;
    public GameObject goLoadingScreen;
    public GameObject goScreen;
    public GameObject goGPGSManager;

    public Texture2D texBtSkipIntro;
    public Texture2D texBtStart;
    public Texture2D texBtStartNew;
    public Texture2D texBtStartNewOff;
    public Texture2D texBtCancel;
    public Texture2D texBtDeleteOff;
    public Texture2D texBtDeleteOn;

    public Texture2D texGameLogo;
    public Texture2D[] texIconDifficulty;
    public Texture2D[] texBtDifficulty_ON;
    public Texture2D[] texBtDifficulty_OFF;

    public Texture2D texInputBg;
    public Texture2D texBlack;
    public Texture2D texDifficultyBG;

    public Texture2D texMuteAudio;
    public Texture2D texUnMuteAudio;
    public Texture2D texBtShop;
    public Texture2D texInfo;
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;

    public Texture2D texMessage;
    public Texture2D texBtAgree;
    
    [Header("Arcade GameTable")]
    public Texture2D texSelectionHighlight;
    public Texture2D texSelectionDelFrame;
    public Texture2D texSelectionDelBG;
    public Texture2D texSelectionDelNRG;
    /// <summary>
    /// Texture currently drawn for the delete button; Update swaps it between texBtDeleteOff and
    /// texBtDeleteOn as hold-to-delete starts and ends.
    /// </summary>
    private Texture2D texArcadeDelButton;

    /// <summary>
    /// Row layout of the save table in boxSide units: row i has its top at (posHighScoreHeight +
    /// posHighScoreLineHeight * i) * boxSide, and each other pos* value is the x of one column.
    /// </summary>
    public float posHighScoreHeight;
    public float posHighScoreLineHeight;
    public float posHighScoreDifficulty;
    public float posHighScoreName;
    public float posHighScoreLvlTxt;
    public float posHighScoreLvl;
    public float posHighScoreStageTxt;
    public float posHighScoreStage;
    public float posHighScoreScore;

    public float fontsizeHighscoreText;
    public float fontsizeHighscoreInfo;
    public float fontsizeHighscoreNumber;
    public float fontsizeDifficulty;
    public float fontsizeDifficultySelected;
    public float fontsizeDifficultyText;

    public Color colorDifficulty;
    public Color colorDifficultySelected;
    public Color colorDifficultyText;
    public Color colorHighlight;
    public Color colorDelFrame;
    public Color colorDelBG;
    public Color colorDelNRG;
    public Color colorFinished;

    [Header("Arcade Portrait")]
    public Texture2D texArcadePortraitWarrior;
    public Texture2D texArcadePortraitHunter;
    public Texture2D texArcadePortraitMask;
    private Texture2D texArcadePortraitBG;
    /// <summary>
    /// Each private rect* here is its pos* counterpart turned into pixels by InitGUI, with x
    /// measured back from the right screen edge.
    /// </summary>
    private Rect rectArcadePortraitBG;
    public Rect posArcadePortraitBG;
    private Rect rectArcadePortraitName;
    public Rect posArcadePortraitName;
    private Rect rectArcadePortraitLvl;
    public Rect posArcadePortraitLvl;
    private Rect rectArcadePortraitText;
    public Rect posArcadePortraitText;
    private Rect rectArcadePortraitContinue;
    public Rect posArcadePortraitContinue;
    private Rect rectArcadePortraitDelete;
    public Rect posArcadePortraitDelete;

    public float fontsizePortraitText;
    public float fontsizePortraitLvl;
    public float fontsizePortraitInfo;

    [Header("Arcade NewGame")]
    public Rect posArcadeNewGameInfo;
    public Rect posArcadeNewGameEnter;
    public Rect posArcadeNewGameButton;

    private Rect rectArcadeNewGameInfo;
    private Rect rectArcadeNewGameEnter;
    private Rect rectArcadeNewGameButton;

    /// <summary>
    /// Message window layout in boxSide units; InitGUI centres the window horizontally and places
    /// the text blocks relative to the screen centre.
    /// </summary>
    public Rect posMessageWindow;
    public float heightMessageHeader;
    public Vector2 posMessageText;
    public Vector2 posUpdateText;
    public Vector2 posUpcomingText;
    public float heightMessageButton;
    public float heightAcceptCounter;

    public float fontSizeHeaderText;
    public float fontSizeStandardText;
    public Color colorStandardText;

    private Rect rectMessageWindow;
    private Rect rectMessageHeader;
    private Rect rectMessageText;
    private Rect rectMessageUpdate;
    private Rect rectMessageUpcoming;
    private Rect rectMessageButton;
    private Rect rectAcceptCounter;

    /// <summary>
    /// Hold-to-delete state: set on mouse down over the delete button, and the selected save is
    /// removed once arcadeDeleteDuration seconds pass without the button being released.
    /// </summary>
    private bool arcadeDeleteMode;
    private float arcadeDeleteStartTime;
    private float arcadeDeleteDuration;    
    /// <summary>
    /// Base unit for the whole layout, set once in Start from Screen.height / 8. Both operands are
    /// integers, so the division truncates before the value becomes a float: a 1080 pixel screen
    /// gives 135, a 1000 pixel screen 125, and a 1083 pixel screen still 135.
    /// </summary>
    private float boxSide;

    /// <summary>
    /// Mode flags read by both Update and OnGUI. startGameMode is the short wait before the scene
    /// load. guiIntro, guiStatement and guiArcadeMode pick the screen. guiCheckArcadeStart shows
    /// the difficulty dialog on top of the save table and blocks the table's other controls.
    /// </summary>
    private bool startGameMode;
    private bool guiIntro;
    private bool guiArcadeMode;
    private bool guiStatement;
    private bool guiCheckArcadeStart;
    /// <summary>
    /// Only pauses or resumes the music source; interface clicks still play while muted.
    /// </summary>
    private bool audioMuted;

    public GameSettings gameSettings;

    public GUISkin guiSkinIblis;

    private bool textModeArcade;
    /// <summary>
    /// Text of the new-game name field, also reused as the name of the save to load. The
    /// placeholder "newName" counts as no entry, so the new-game button stays disabled while it is
    /// shown.
    /// </summary>
    private string selectedArcadeGame;
    /// <summary>
    /// Index into both arcadeGames and arcadePinUp; it is reset to 0 after a deletion.
    /// </summary>
    private int selectionIndexArcade;
    /// <summary>
    /// Time of the play or start click; Update waits until more than 0.1 s has passed from it
    /// before loading the game scene.
    /// </summary>
    private float timestamp;

    /// <summary>
    /// Saves sorted by ArcadeData.CompareScore. arcadePinUp holds the composed portrait for the
    /// save at the same index, so both lists are added to and removed from together.
    /// </summary>
    private List<ArcadeData> arcadeGames;
    public List<Texture2D> arcadePinUp;

    private AudioSource thisAudioMusic;
    private AudioSource thisAudioInterface;
    public AudioClip musicClip;
    public AudioClip clipMenuLoop;

    public AudioMixerGroup mixerMaster;
    public AudioMixerGroup mixerUI;
    public AudioMixerGroup mixerMusic;
    
    /// <summary>
    /// Both are found at runtime: the camera pilot in Start, the shop only in SkipIntro, so
    /// shopControl is null during the intro.
    /// </summary>
    private CameraPilot camPilotControl;
    private GUI_shop shopControl;

    public bool shopOpen;
    /// <summary>
    /// True when the scene was entered without an existing IAP object. It decides whether SkipIntro
    /// shows the statement first, and it is sent with the analytics events.
    /// </summary>
    private bool firstSession;    
    private bool infoActive;

    /// <summary>
    /// Persists the settings when the application is sent to the background (state true); nothing
    /// is saved on resume.
    /// </summary>
    private void OnApplicationPause(bool state)
    {
        if(state) {
            FileIO.SaveGameSettings(gameSettings);
        }
    }
    /// <summary>
    /// Changes the quality level only when it differs from the current one; passing true also
    /// applies the expensive changes such as anti-aliasing.
    /// </summary>
    private void AdjustQualitySettings(int quality) {
        string[] names = QualitySettings.names;
        if(QualitySettings.GetQualityLevel() != quality) {
            QualitySettings.SetQualityLevel(quality, true);
            Debug.Log("Set QualityLevel to " + names[gameSettings.graphicsQuality]);
        }
    }
	/// <summary>
	/// Order matters here. messagePrompter must exist before the shop and IAP coroutines call
	/// AddMessagePrompt, and LoadGameSettings creates the two audio sources that the rest of Start
	/// and SkipIntro play on.
	/// </summary>
	void Start () {
        messagePrompter = new List<string>();
        LoadGameSettings();
        AdjustQualitySettings(gameSettings.graphicsQuality);

        texArcadeDelButton = texBtDeleteOff;
        goLoadingScreen.SetActive(false);
        goLoading.SetActive(false);
        arcadeDeleteDuration = 2.0f;        
        boxSide = Screen.height / 8;
        // Needs boxSide, so it must come after the line above.
        InitGUI();

        arcadeGames = new List<ArcadeData>();
        // The loaded saves are copied into a new list owned by this class, which Update later
        // shrinks on delete.
        arcadeGames.AddRange(FileIO.LoadAllArcadeGames());

        if(arcadeGames.Count > 0) {
            sortArcadeGames(arcadeGames);
            
            // arcadePinUp is only rebuilt when at least one save exists.
            arcadePinUp = new List<Texture2D>();

            // The mask's red channel is the blend weight for each pixel, and exact magenta in the
            // pinup marks pixels to skip.
            Color[] pixelsMask = texArcadePortraitMask.GetPixels();
            Color pixelOff = new Color(1.0f, 0.0f, 1.0f, 1.0f);

            // Each portrait starts from the warrior pixels. They are replaced by the hunter pixels
            // only if the player's own pinup loaded and the save has dealt more ranged than melee
            // damage in total.
            foreach (ArcadeData game in arcadeGames) {

                Color[] sourcePixels = texArcadePortraitWarrior.GetPixels();
                
                // The file name is built from the save's player name inside the persistent data
                // folder.
                Texture2D pinUp = FileIO.LoadTextureFromPNG(Application.persistentDataPath+"/"+game.player_name+"_pinup.png");
                if(pinUp == null) {
                    pinUp = defaultPinup;
                } else {
                    if(game.damTotalRanged > game.damTotalMelee) {
                        sourcePixels = texArcadePortraitHunter.GetPixels();
                    }
                }
                Color[] pinUpPixels = pinUp.GetPixels();
                // SetPixels on a 512 x 512 texture expects 262144 colours, and the loop indexes
                // the mask and the portrait with the pinup's pixel index, so all source textures
                // must be 512 x 512.
                Texture2D arcadePinUpSelected = new Texture2D(512, 512, TextureFormat.RGBAHalf, false);

                // Blend per pixel: pinup * mask.r + portrait * (1 - mask.r). With mask.r 0.25, a
                // pinup pixel contributes 25 % and the portrait 75 %; with mask.r 0 the portrait
                // pixel is kept unchanged. Pixels that are exactly magenta (1, 0, 1, 1) in the
                // pinup keep the portrait colour whatever the mask says.
                for (int i = 0; i < pinUpPixels.Length; ++i) {
                    if ((pinUpPixels[i]) != pixelOff) {
                        sourcePixels[i] = pinUpPixels[i] * pixelsMask[i].r + sourcePixels[i] * (1.0f - pixelsMask[i].r);
                    }
                }
                
                arcadePinUpSelected.SetPixels(sourcePixels);
                // Apply uploads the changed pixels to the GPU; without it the drawn texture would
                // not show the blend.
                arcadePinUpSelected.Apply();

                arcadePinUp.Add(arcadePinUpSelected);  

                // difficultyLimit is raised to the highest difficulty of any save, which unlocks
                // the matching buttons in the difficulty dialog; it is never lowered here.
                if(gameSettings.difficultyLimit < game.difficulty) {
                    gameSettings.difficultyLimit = game.difficulty;
                }
            }

            // Preselects the last played save by name; if that name is not found or none is
            // stored, the index stays at its default of 0.
            if(!string.IsNullOrEmpty(gameSettings.lastGamePlayed)) {
                for (int i = 0; i < arcadeGames.Count; i++) {
                    if (arcadeGames[i].player_name == gameSettings.lastGamePlayed) {
                        selectionIndexArcade = i;
                        break;
                    }
                }
            }        
        }

        camPilotControl = InstanceFinder.Find<CameraPilot>();

        // InitiateIAP creates the IAP object with DontDestroyOnLoad and names it "IAP", so finding
        // it means the menu was reached again from the game scene and the intro is skipped.
        // Otherwise the persistent objects are created, the intro flight starts, and
        // camflightStartTime gates the skip button.
        if(GameObject.Find("IAP")) {
            firstSession = false;
            SkipIntro();
        } else {
            ChartboostSDK.Chartboost.CreateWithAppId("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
            StartCoroutine(InstantiateSHOP());
            StartCoroutine(InstantiateIAP());
            guiIntro = true;
            camPilotControl.StartFlight();
            firstSession = true;
            thisAudioMusic.Play();
            camflightStartTime = Time.time;
        }
    }
    
    /// <summary>
    /// Creates the persistent shop 0.3 s after start. SkipIntro depends on it being present, which
    /// holds for the skip button because that button only appears 3 s into the flight.
    /// </summary>
    IEnumerator InstantiateSHOP() {
        yield return new WaitForSeconds(.3f);
        GameObject shop = (GameObject)Instantiate(prefabShop);
        shop.name = "SHOP";
        DontDestroyOnLoad(shop.gameObject);
        AddMessagePrompt("shop instantiated\n");
    }
    
    /// <summary>
    /// Named "IAP" so that Start can detect it on the next visit to this scene.
    /// </summary>
    IEnumerator InstantiateIAP() {
        yield return new WaitForSeconds(1.0f);   //wait one second so the shop can initialize itself first
        GameObject iap = (GameObject)Instantiate(prefabIAP);
        iap.name = "IAP";
        DontDestroyOnLoad(iap.gameObject);
        AddMessagePrompt("iap instantiated\n");
    }

    /// <summary>
    /// Same pattern as the other two coroutines, for the object given in goGPGSManager, 1.5 s after
    /// it starts.
    /// </summary>
    IEnumerator InstantiateGPG() {
        yield return new WaitForSeconds(1.5f);
        GameObject gpg = (GameObject)Instantiate(goGPGSManager);
        gpg.name = "GPG";
        DontDestroyOnLoad(gpg.gameObject);
        AddMessagePrompt("gpg instantiated\n");
    }

    /// <summary>
    /// Loads the stored settings or, when none are returned, builds defaults and saves them at once
    /// so the next start finds a file. Afterwards it always creates the music and interface audio
    /// sources.
    /// </summary>
    private void LoadGameSettings() {
        gameSettings = FileIO.LoadGameSettings();

        if(gameSettings == null) {
            gameSettings = new GameSettings();
            gameSettings.lastGamePlayed = string.Empty;
            gameSettings.audioVolume = new float[5];        //0:master, 1:music, 2:ambient 3:ui 4:fx (eAudioMixerType)
            gameSettings.audioVolumeSave = new float[5];
            gameSettings.audioMute = new bool[5];
            //set the volume to about 2/3
            gameSettings.audioVolume[0] = 0.67f;            //master
            gameSettings.audioVolumeSave[0] = 0.0f;
            gameSettings.audioMute[0] = false;

            gameSettings.audioVolume[1] = 0.8f;             //music
            gameSettings.audioVolumeSave[1] = 0.0f;
            gameSettings.audioMute[1] = false;

            gameSettings.audioVolume[2] = 0.58f;            //ambient
            gameSettings.audioVolumeSave[2] = 0.0f;
            gameSettings.audioMute[2] = false;

            gameSettings.audioVolume[3] = 0.72f;            //ui
            gameSettings.audioVolumeSave[3] = 0.0f;
            gameSettings.audioMute[3] = false;

            gameSettings.audioVolume[4] = 0.61f;            //fx
            gameSettings.audioVolumeSave[4] = 0.0f;
            gameSettings.audioMute[4] = false;

            gameSettings.showMinimap = true;
            gameSettings.minimapValue = 0.75f;
            gameSettings.autofight = true;
            // Both automatic thresholds come out as 0.5.
            gameSettings.autofightValue = 500.0f / 1000.0f;
            gameSettings.autoheal = false;
            gameSettings.autohealValue = 500.0f / 1000.0f;
            gameSettings.autoOpenChests = false;
            gameSettings.autoOpenShrines = false;
            gameSettings.showDamageNumbers = true;
            gameSettings.showTargetVisualisation = true;
            gameSettings.showHints = true;
            gameSettings.adjustStatsForItems = false;
            gameSettings.showHints = true;
            gameSettings.graphicsQuality = 3;
            gameSettings.showFogMesh = true;
            gameSettings.showWeatherParticles = true;
            gameSettings.showFps = false;
            gameSettings.renderShadows = true;
            gameSettings.lightQualityHigh = true;
            gameSettings.showFloorLoot = true;
            // One purchase flag per eProductID name, so the array grows with the enum.
            gameSettings.pidPurchased = new bool[System.Enum.GetNames(typeof(eProductID)).Length];
            gameSettings.spEarned = new GUI_shop.SpEarned();
            gameSettings.spEarned.vid1 = new List<int>();
            gameSettings.spEarned.vid2 = new List<int>();
            gameSettings.spEarned.game = new List<int>();
            gameSettings.spEarned.spOffset = 0;

            // Four ad timestamps set 600 or 900 seconds in the past, so each already counts as 10
            // or 15 minutes old when the settings are created.
            gameSettings.showAdLastTime = new System.DateTime[4];
            gameSettings.showAdLastTime[0] = System.DateTime.Now.AddSeconds(-600);
            gameSettings.showAdLastTime[1] = System.DateTime.Now.AddSeconds(-900);
            gameSettings.showAdLastTime[2] = System.DateTime.Now.AddSeconds(-600);
            gameSettings.showAdLastTime[3] = System.DateTime.Now.AddSeconds(-900);

            gameSettings.lastTimePlayed = System.DateTime.Now;

            FileIO.SaveGameSettings(gameSettings);
        }
        // The mixer levels set below are fixed dB values: master 0, music -10, UI -10. The
        // audioVolume values in gameSettings are not read here.
        thisAudioMusic = gameObject.AddComponent<AudioSource>();
        thisAudioMusic.loop = true;
        thisAudioMusic.clip = musicClip;
        thisAudioMusic.outputAudioMixerGroup = mixerMusic;        

        mixerMaster.audioMixer.SetFloat("VolumeMaster", 0.0f);
        thisAudioMusic.outputAudioMixerGroup.audioMixer.SetFloat("VolumeMusic", -10.0f);
     
        thisAudioInterface = gameObject.AddComponent<AudioSource>();
        thisAudioInterface.outputAudioMixerGroup = mixerUI;
        thisAudioInterface.outputAudioMixerGroup.audioMixer.SetFloat("VolumeUI", -10.0f);      
    }

    /// <summary>
    /// Loads the scene with the legacy Application.LoadLevelAsync and spins the loading icon at 200
    /// degrees per second each frame until the operation reports done.
    /// </summary>
    IEnumerator asyncLoad(string sceneName) {

        AsyncOperation ao = Application.LoadLevelAsync(sceneName);

        while(!ao.isDone) {
            goLoading.transform.Rotate(new Vector3(0, 0, 1), 200 * Time.deltaTime);
            yield return null;
        }
    }

    // Update is called once per frame
	void Update () {

        // While the shop is open it takes all input, and this menu does nothing.
        if(shopControl != null && shopControl.isActive) { return; }

        //POPUP WINDOW ACTIVE
        if(infoActive) {
            // Any mouse release closes the info panel, and no other input is handled in that
            // frame.
            if(Input.GetMouseButtonUp(0)) {
                infoActive = false;
            }
            return;
        }

        // After a play or start click, waits just over 0.1 s. It then hides the menu, shows the
        // loading screen, stores the chosen save name in gameToPlay and saves the settings before
        // the scene load begins.
        if(startGameMode) {
            if(Time.time - timestamp > 0.1f) {
                startGameMode = false;
                guiArcadeMode = false;
                goLoadingScreen.SetActive(true);
                goLoading.SetActive(true);
                gameSettings.gameToPlay = selectedArcadeGame;
                FileIO.SaveGameSettings(gameSettings);
                StartCoroutine(asyncLoad("game"));
            }
        } else {
            if(arcadeDeleteMode) {
                // Held for the full duration (2 s): the save file and both list entries at
                // selectionIndexArcade are removed together, and the selection jumps back to the
                // first row.
                if(Time.time - arcadeDeleteStartTime > arcadeDeleteDuration) {                
                    texArcadeDelButton = texBtDeleteOff;
                    arcadeDeleteMode = false;
                    FileIO.DeleteArcadeGame(arcadeGames[selectionIndexArcade].player_name);
                    arcadeGames.RemoveAt(selectionIndexArcade);
                    arcadePinUp.RemoveAt(selectionIndexArcade);
                    selectionIndexArcade = 0;
                    thisAudioInterface.clip = deleteGame;
                    thisAudioInterface.Play();
                } else {
                    // Releasing the mouse before the time is up cancels the deletion.
                    if(Input.GetMouseButtonUp(0)) {
                        texArcadeDelButton = texBtDeleteOff;
                        arcadeDeleteMode = false;
                    }
                }
            } else {
                // New clicks are taken only while the difficulty dialog is closed. Delete needs at
                // least one save. The info rect is the top-right square of one boxSide, the same
                // place where OnGUI draws the info button.
                if(!guiCheckArcadeStart && Input.GetMouseButtonDown(0)) {
                    if(guiArcadeMode && arcadeGames.Count > 0) {
                        if(rectArcadePortraitDelete.Contains(mousePosGUI())) {
                            arcadeDeleteMode = true;
                            arcadeDeleteStartTime = Time.time;
                            texArcadeDelButton = texBtDeleteOn;
                            thisAudioInterface.clip = buttonClick;
                            thisAudioInterface.Play();
                        }
                    }
                    if(guiArcadeMode) {
                        Rect rectInfo = new Rect(Screen.width - boxSide, 0.0f, boxSide, boxSide);
                        if(rectInfo.Contains(mousePosGUI())) {
                            infoActive = true;
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// Input.mousePosition has its origin at the bottom left and GUI at the top left, so y is
    /// flipped: on a 1080 pixel screen a mouse y of 1000 becomes 80.
    /// </summary>
    public Vector2 mousePosGUI() {
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    /// <summary>
    /// Ends the intro. It clears the log, finds and initialises the shop, switches to the menu
    /// loop, and shows the statement on a first session or the save table otherwise. The name field
    /// starts at the "newName" placeholder.
    /// </summary>
    public void SkipIntro() {
        messagePrompter.Clear();
        guiIntro = false;
        selectedArcadeGame = "newName";
        camPilotControl.StopFlight();
        shopControl = InstanceFinder.Find<GUI_shop>();
        shopControl.Initialize(gameSettings);
        thisAudioMusic.clip = clipMenuLoop;
        thisAudioMusic.Play();
        if(firstSession) {
            guiStatement = true;
            agreeStartTime = Time.time;
        } else {
            guiArcadeMode = true;
        }
    }

    /// <summary>
    /// Lines of the intro log shown at the bottom left. AddMessagePrompt appends a line and
    /// restarts the 5 s timer that OnGUI uses to drop the oldest line.
    /// </summary>
    List<string> messagePrompter;

    private float messagePrompterLastStartTime;
    private float agreeStartTime;
    private float camflightStartTime;
    
    public void AddMessagePrompt(string newText) {
        messagePrompter.Add(newText);
        messagePrompterLastStartTime = Time.time;
    }

    /// <summary>
    /// Draws whichever screens the flags enable, in order: intro log, statement, mute button, save
    /// table, and last the difficulty dialog so that it lies on top. Immediate-mode buttons report
    /// clicks inside the draw call, so a press acts in the same call.
    /// </summary>
    void OnGUI() {

        if(shopControl != null && shopControl.isActive) { return; }

        GUI.skin = guiSkinIblis;
        GUI.depth = 2;

        if(guiIntro) {
            if(messagePrompter.Count > 0) {
                GUI.color = Color.gray;
                // Font sizes are set on the shared skin's custom styles just before each use,
                // because the same style is resized elsewhere in this method.
                GUI.skin.customStyles[6].fontSize = (int)(0.26f*boxSide);
                for (int i = 0;i<messagePrompter.Count;i++) {
                    GUI.Label(new Rect(0, Screen.height - messagePrompter.Count * 0.3f * boxSide + i * 0.3f * boxSide, 0, 0), "> " + messagePrompter[i], "bold_left");
                }
                // The timer is not restarted on removal. Once 5 s pass without a new message, the
                // oldest line is dropped on every OnGUI call until the list is empty.
                if(Time.time - messagePrompterLastStartTime > 5.0f) {
                    messagePrompter.RemoveAt(0);
                }
            }

            // The skip button is offered only to players who have played before, and only after 3
            // s of camera flight.
            if(gameSettings.alreadyPlayed) {
                if(Time.time - camflightStartTime > 3.0f) {
                    GUI.color = Color.white;
                    if(GUI.Button(new Rect(Screen.width / 2 - boxSide, 7 * boxSide, 2 * boxSide, boxSide), texBtSkipIntro, "button")) {
                        SkipIntro();
                        thisAudioInterface.clip = buttonClick;
                        thisAudioInterface.Play();
                    }
                }
            }
        }

        if(guiStatement) {

            GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.8f);
            // Dims everything behind the statement with an 80 % opaque black overlay.
            GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill);

            GUI.color = Color.white;
            GUI.DrawTexture(rectMessageWindow, texMessage, ScaleMode.StretchToFill);
            
            GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeHeaderText);
            GUI.color = colorStandardText;
            GUI.Label(rectMessageHeader, "<color=#33ccff>Early Access Information</color> (" + Application.version + ")", "bold_center");

            GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontSizeStandardText);

            GUI.Label(rectMessageText, "This game is not complete and may change further. If you are not excited to use this game\n" +
                                        "in its current state, then you should wait to see if it progresses further in development.\n" +
                                        "\n" +
                                        "<b><color=#33ccff>1. Following data is stored only on your local device and get lost when uninstalling the game:</color></b>\n" +
                                        "    • Saved games/characters including playerdata like skills, stats and all collected items\n" +
                                        "    • Soulpoints earned by playing & watching video-ads and their resulting levelcap-bonus\n"+
                                        "<b><color=#33ccff>2. All purchased InApp-Products are save and will be restored on new game-installations</color></b>\n" +
                                        "    • "+"for example: if you purchased "+"<b>'INFERNO LevelCap 45'</b>"+" and reinstall the game,\n" +
                                        "       your levelcap will be restored to 45 and you lost only your saved game/character-data.", "normal_left");

            GUI.Label(rectMessageUpdate,    "<b><color=#33ccff>new in this Version:</color></b>\n"+
                                            "    • +5 epic item-sets\n"+
                                            "    • +2 new shrines\n"+
                                            "    • rebalanced shrine-frequency", "normal_left");

            GUI.Label(rectMessageUpcoming,  "<b><color=#33ccff>next updates:</color></b>\n"+
                                            "    • integrate GooglePlayGames for\n"+
                                            "        cloudbased savegames\n" +
                                            "    • new enemy 'harpie'\n"+
                                            "    • balance & new Crusader-Skills\n" +
                                            "    • more unique & set items", "normal_left");
            // The agree button appears only 3 s after the statement opened. Until then a row of
            // dots grows by four per second, for example 6 dots after 1.5 s.
            if(Time.time - agreeStartTime > 3.0f) {
                GUI.color = Color.white;
                if(GUI.Button(rectMessageButton, texBtAgree, "button")) {
                    thisAudioInterface.clip = buttonClick;
                    thisAudioInterface.Play();
                    guiArcadeMode = true;
                    guiStatement = false;
                }

            } else {
                GUI.color = Color.gray;
                GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontSizeStandardText);
                string readingIndicator = new string('•', (int)((Time.time-agreeStartTime)*4));
                GUI.Label(rectAcceptCounter, readingIndicator, "normal_center");
            }   
        } 
        
        // The mute button sits in the top-left square of one boxSide on every screen.
        if(audioMuted) {
            GUI.color = Color.white;
            if(GUI.Button(new Rect(0, 0, boxSide, boxSide), texUnMuteAudio, "button")) {
                thisAudioMusic.UnPause();
                thisAudioInterface.clip = buttonClick;
                thisAudioInterface.Play();
                audioMuted = false;
            }
        } else {
            GUI.color = Color.white;
            if(GUI.Button(new Rect(0, 0, boxSide, boxSide), texMuteAudio, "button")) {
                thisAudioMusic.Pause();
                thisAudioInterface.clip = buttonClick;
                thisAudioInterface.Play();
                audioMuted = true;
            }
        }
        
        if(guiArcadeMode) {
            // Rects are recomputed on each call, so they follow changes to Screen.width; boxSide
            // itself keeps its Start value.
            InitGUI();
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(Screen.width / 2 - 3 * boxSide, 0.2f * boxSide, 6 * boxSide, 1.5f * boxSide), texGameLogo);

            GUI.skin.customStyles[6].fontSize = (int)(fontsizePortraitLvl * boxSide);

            // The shop button and soulpoint info are shown only to players who have played before
            // and are not VIP.
            if(gameSettings.alreadyPlayed && !shopControl.IsVip()) {

                GUI.color = Color.white;
                if(GUI.Button(new Rect(boxSide, 0f, 2 * boxSide, boxSide), texBtShop, "button")) {
                    thisAudioInterface.clip = buttonClick;
                    thisAudioInterface.Play();
                    shopControl.InitShop(eShopFrom.startMenue, 0.0f, 0);
                }

                if(shopControl != null && shopControl.GetSoulpoints(false) > 0) {
                    GUI.color = colorFinished;
                    GUI.Label(new Rect(1.1f*boxSide, 1.0f*boxSide, 0, 0), string.Format("LevelCap: {0:0}", shopControl.shopInfo.levelCap), "bold_left");
                    GUI.Label(new Rect(1.1f*boxSide, 1.3f*boxSide, 0, 0), string.Format("Soulpoints: {0:0}", shopControl.shopInfo.soulpoints), "bold_left");

                    // Shows "maxed out" once the shop's cap reaches the base stats' startCap plus
                    // maxCap.
                    if(shopControl.shopInfo.levelCap >= basePlayerStats.maxCap + basePlayerStats.startCap) {
                        GUI.Label(new Rect(1.1f*boxSide, 1.6f*boxSide, 0, 0), "maxed out", "bold_left");
                    }
                }
            }

            if(shopControl.IsVip()) {
                GUI.color = colorFinished;
                GUI.Label(new Rect(1.1f * boxSide, 0.3f * boxSide, 0, 0), "VIP Member", "bold_left");
            }

            GUI.color = Color.gray;
            GUI.skin.customStyles[7].fontSize = (int)(0.22f * boxSide);
            GUI.Label(new Rect(Screen.width/2, 1.74f*boxSide, 0, 0), "early access "+Application.version, "bold_center");

            GUI.skin.customStyles[0].fontSize = (int)(fontsizeHighscoreText * boxSide);
            GUI.skin.customStyles[3].fontSize = (int)(fontsizeHighscoreInfo * boxSide);
            GUI.skin.customStyles[8].fontSize = (int)(fontsizeHighscoreNumber * boxSide);
            // Always ten rows. Empty rows show "no SaveGames" in the first row and dashes below
            // it.
            for (int i = 0; i < 10; i++) {
                if(arcadeGames.Count > i) {
                    string playerName = arcadeGames[i].player_name;
                    // Hides the "~T~" marker for display: three characters are cut from the first
                    // tilde, so "Ab~T~cd" shows as "Abcd".
                    if(playerName.Contains("~T~")) {
                        playerName = playerName.Substring(0, playerName.IndexOf("~")) + playerName.Substring(playerName.IndexOf("~") + 3);
                    }
                    if(i == selectionIndexArcade && !arcadeDeleteMode) {
                        GUI.color = colorHighlight;
                        GUI.DrawTexture(new Rect(0.1f*boxSide, (posHighScoreHeight*boxSide + posHighScoreLineHeight * i * boxSide)*1.01f, Screen.width * 0.55f, 0.5f*boxSide), texSelectionHighlight, ScaleMode.StretchToFill);
                    }

                    GUI.color = Color.white;
                    // The difficulty value indexes texIconDifficulty directly, so the array needs
                    // one entry per difficulty.
                    GUI.DrawTexture(new Rect(posHighScoreDifficulty * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, .5f*boxSide, .5f*boxSide), texIconDifficulty[(int)arcadeGames[i].difficulty], ScaleMode.StretchToFill);
                    GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), playerName, "header_left");

                    GUI.color = Color.grey;
                    GUI.Label(new Rect(posHighScoreLvlTxt * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), "lvl", "normal_left");
                    
                    GUI.color = Color.white;
                    GUI.Label(new Rect(posHighScoreLvl * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), string.Format("{0}",arcadeGames[i].player_lvl), "bold_right");

                    // stageIndex is zero-based: 0 is shown as stage 1, and 11 or more is shown as
                    // Finished.
                    if(arcadeGames[i].stageIndex < 11) {
                        GUI.color = Color.grey;
                        GUI.Label(new Rect(posHighScoreStageTxt * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), "stage", "normal_left");
                        GUI.color = Color.white;
                        GUI.Label(new Rect(posHighScoreStage * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), string.Format("{0}", arcadeGames[i].stageIndex +1), "bold_right");
                    } else {
                        GUI.color = colorFinished;
                        GUI.Label(new Rect(posHighScoreStageTxt * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), "Finished", "normal_left");
                    }

                    GUI.color = Color.white;
                    // Custom format with a group separator: 12345 shows as 12,345, and a score of
                    // 0 gives an empty string.
                    GUI.Label(new Rect(posHighScoreScore * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), string.Format("{0:##,#}",arcadeGames[i].score), "bold_right");
                    if(!arcadeDeleteMode) {
                        // An invisible button over the row selects it. Rows cannot be selected
                        // while a delete is running or the dialog is open.
                        if(!guiCheckArcadeStart && GUI.Button(new Rect(0f, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, Screen.width * 0.52f, posHighScoreLineHeight * boxSide), string.Empty, "button")) {
                            selectionIndexArcade = i;
                            thisAudioInterface.clip = buttonClick;
                            thisAudioInterface.Play();
                        }
                    } else {
                        if(i == selectionIndexArcade) {
                            GUI.color = colorDelBG;
                            GUI.DrawTexture(new Rect(0.1f*boxSide, (posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide) * 1.01f, Screen.width * 0.6f, posHighScoreLineHeight *boxSide*1.05f), texSelectionDelBG, ScaleMode.StretchToFill);
                            GUI.color = colorDelNRG;
                            // The progress bar width grows with the hold time: at 1 s of the 2 s
                            // duration it covers half of the frame, which is 0.6 of the screen
                            // width.
                            GUI.DrawTexture(new Rect(0.1f*boxSide, (posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide) * 1.01f, Screen.width * 0.6f * ((Time.time - arcadeDeleteStartTime) / arcadeDeleteDuration), posHighScoreLineHeight * boxSide*1.05f), texSelectionDelNRG, ScaleMode.StretchToFill);
                            GUI.color = colorDelFrame;
                            GUI.DrawTexture(new Rect(0.1f*boxSide, (posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide) * 1.01f, Screen.width * 0.6f, posHighScoreLineHeight * boxSide*1.05f), texSelectionDelFrame, ScaleMode.StretchToFill);
                            
                            GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontsizeHighscoreNumber);
                            GUI.color = Color.white;
                            GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), "Hold to delete <"+playerName+">", "header_left");
                        }
                    }
                } else {
                    GUI.color = Color.grey;
                    if(i == 0) {
                        GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), "no SaveGames", "header_left");
                    } else {
                        GUI.Label(new Rect(posHighScoreName * boxSide, posHighScoreHeight * boxSide + posHighScoreLineHeight * i * boxSide, 0, 0), "----------", "header_left");
                    }                    
                }
            }

            if(arcadeGames.Count > 0) {    
                GUI.color = Color.white;
                // The selected save's composed portrait is drawn on the right; arcadePinUp shares
                // indices with arcadeGames.
                if(arcadePinUp[selectionIndexArcade] != null) {
                    GUI.DrawTexture(rectArcadePortraitBG, arcadePinUp[selectionIndexArcade], ScaleMode.StretchToFill);
                }
                if(!guiCheckArcadeStart && !arcadeDeleteMode) {
                    // Alpha pulses between 0 and 1 as (sin(3t) + 1) / 2.
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, (Mathf.Sin(Time.time * 3) + 1.0f) / 2.0f);
                    GUI.skin.customStyles[7].fontSize = (int)(fontsizePortraitInfo * boxSide);
                    GUI.Label(rectArcadePortraitText, "PLAY", "bold_center");
                }
                GUI.color = Color.yellow;
                GUI.skin.customStyles[1].fontSize = (int)(fontsizePortraitText * boxSide);
                string playerName = arcadeGames[selectionIndexArcade].player_name;
                if(playerName.Contains("~T~")) {
                    playerName = playerName.Substring(0, playerName.IndexOf("~")) + playerName.Substring(playerName.IndexOf("~") + 3);
                }
                GUI.Label(rectArcadePortraitName, playerName, "header_center");
                GUI.color = Color.white;
                GUI.skin.customStyles[4].fontSize = (int)(fontsizePortraitLvl * boxSide);
                GUI.Label(rectArcadePortraitLvl, string.Format("LEVEL {0}",arcadeGames[selectionIndexArcade].player_lvl), "normal_center");

                GUI.DrawTexture(rectArcadePortraitDelete, texArcadeDelButton, ScaleMode.StretchToFill);
                
                // Continuing sets continueArcadeSession and the save name, then starts the timed
                // load in Update, and logs a continueGame analytics event with the save's stats.
                if(!guiCheckArcadeStart && !arcadeDeleteMode && GUI.Button(rectArcadePortraitContinue, string.Empty, "button")) {

                    gameSettings.continueArcadeSession = true;
                    selectedArcadeGame = arcadeGames[selectionIndexArcade].player_name;
                    startGameMode = true;
                    timestamp = Time.time;
                    thisAudioInterface.clip = startGame;
                    thisAudioInterface.Play();
                    string evt_name = "continueGame";
                    var parameters = new Dictionary<string, object>();
                    parameters.Add("difficulty", arcadeGames[selectionIndexArcade].difficulty);
                    parameters.Add("level", arcadeGames[selectionIndexArcade].player_lvl);
                    parameters.Add("stage", arcadeGames[selectionIndexArcade].stageIndex+1);
                    parameters.Add("savedGames", arcadeGames.Count);
                    parameters.Add("firstSession", firstSession);
                    UnityEngine.Analytics.Analytics.CustomEvent(evt_name, parameters);
                } 
            } 

            // New games are offered only while fewer than ten saves exist, matching the ten table
            // rows.
            if(arcadeGames.Count < 10) {
                //NEW GAME
                GUI.color = Color.gray;
                GUI.skin.customStyles[4].fontSize = (int)(fontsizePortraitLvl * boxSide);
                GUI.Label(rectArcadeNewGameInfo, "to start new game type", "normal_center");

                GUI.DrawTexture(rectArcadeNewGameEnter, texInputBg, ScaleMode.StretchToFill);
                GUI.skin.customStyles[1].fontSize = (int)(fontsizePortraitText * boxSide);
                if(!guiCheckArcadeStart) {
                    GUI.color = new Color(1, 1, 0, (Mathf.Sin(Time.time * 10) + 2) / 3);
                    GUI.SetNextControlName("arcadeInput");
                    // Name input is capped at 9 characters, and then everything except letters,
                    // digits and "~" is stripped.
                    selectedArcadeGame = GUI.TextField(rectArcadeNewGameEnter, selectedArcadeGame, 9, "header_center");
                    selectedArcadeGame = System.Text.RegularExpressions.Regex.Replace(selectedArcadeGame, @"[^a-zA-Z0-9~]", string.Empty);
                    // The two checks below only let a tilde be typed as the sequence "~T~". A
                    // character after "~" other than T is removed, so "ab~x" becomes "ab~". A
                    // character after "~T" other than "~" is also removed, so "ab~Tq" becomes
                    // "ab~T".
                    if(selectedArcadeGame.Contains("~") && (selectedArcadeGame.Length == selectedArcadeGame.IndexOf("~") + 2) && selectedArcadeGame.Substring(selectedArcadeGame.IndexOf("~"),2) != "~T") {
                        selectedArcadeGame = selectedArcadeGame.Substring(0, selectedArcadeGame.IndexOf("~") + 1);
                    }
                    if(selectedArcadeGame.Contains("~T") && (selectedArcadeGame.Length == selectedArcadeGame.IndexOf("~") + 3) && selectedArcadeGame.Substring(selectedArcadeGame.IndexOf("~"), 3) != "~T~") {
                        selectedArcadeGame = selectedArcadeGame.Substring(0, selectedArcadeGame.IndexOf("~T") + 2);
                    }
                } else {
                    GUI.color = new Color(1, 1, 0, 1);
                    GUI.Label(rectArcadeNewGameEnter, selectedArcadeGame, "header_center");
                }
                GUI.color = Color.white;
                // The start button is active only for a non-empty name that is not the
                // placeholder.
                if(!guiCheckArcadeStart && !string.IsNullOrEmpty(selectedArcadeGame) && selectedArcadeGame != "newName") {
                    if(GUI.Button(rectArcadeNewGameButton, texBtStartNew, "button")) {
                        //CHECK already available names

                        bool nameAccepted = true;
                        // A name is rejected if a save with exactly that name exists, or if it has
                        // a tilde without the full "~T~". Rejection resets the field to the
                        // placeholder and focuses it; acceptance opens the difficulty dialog.
                        foreach (ArcadeData game in arcadeGames) {
                            if(selectedArcadeGame == game.player_name) {
                                nameAccepted = false;
                            }
                        }
                        if(selectedArcadeGame.Contains("~") && !selectedArcadeGame.Contains("~T~")) {
                            nameAccepted = false;
                        }
                        if(!nameAccepted) {
                            GUI.FocusControl("arcadeInput");
                            selectedArcadeGame = "newName";
                        } else {
                            guiCheckArcadeStart = true;
                        }

                        thisAudioInterface.clip = buttonClick;
                        thisAudioInterface.Play();
                    }
                } else {
                    GUI.DrawTexture(rectArcadeNewGameButton, texBtStartNewOff);
                }  
            } else {
                GUI.color = Color.gray;
                GUI.skin.customStyles[4].fontSize = (int)(fontsizePortraitLvl * boxSide);
                GUI.Label(rectArcadeNewGameInfo, "no free slots avaliable\nto start a new Game\ndelete one slot first", "normal_center");
            }

            if(!gameSettings.showHints) {
                GUI.color = Color.white;
                // This info button is only an image; Update handles clicks on it through the same
                // top-right rect. With hints on, its brightness pulses between 1/3 and 1.
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
            } else {
                float alphaInfoStrong = (Mathf.Sin(Time.time * 5) + 2) / 3;
                GUI.color = new Color(alphaInfoStrong, alphaInfoStrong, alphaInfoStrong, 1f);
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
            }

            GUI.color = Color.white;

            if(infoActive) {
                GUI.color = Color.white;


                // The info panel is 16 boxSide wide, anchored to the right edge at full height;
                // Update closes it on the next mouse release.
                GUI.DrawTexture(new Rect(Screen.width - 16*boxSide, 0, 16*boxSide, Screen.height), texInfo, ScaleMode.StretchToFill, true);
                
            }
        }

        // Difficulty dialog. Atrium (0) is always selectable, Purgatory (1) needs difficultyLimit
        // above 0, and Inferno (2) needs it above 1. The selected level is drawn as a plain image
        // and the others as buttons, and each label's colour and font size are set in the branch
        // before it.
        if(guiCheckArcadeStart) {
            
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.8f);
            GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill);

            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(Screen.width/2-3.5f*boxSide, Screen.height/2 - 2f*boxSide, 8f*boxSide, 4f* boxSide), texDifficultyBG);

            if(selectedDifficulty == 0) {
                GUI.DrawTexture(new Rect(Screen.width/2 - 2.5f*boxSide, Screen.height/2 -1f*boxSide, boxSide, boxSide), texBtDifficulty_ON[0], ScaleMode.StretchToFill);
                GUI.color = colorDifficultySelected;
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficultySelected);
            } else {
                if(GUI.Button(new Rect(Screen.width/2 - 2.5f*boxSide, Screen.height/2 -1f*boxSide, boxSide, boxSide), texBtDifficulty_OFF[0], "button")) {
                    selectedDifficulty = 0;
                    thisAudioInterface.clip = buttonClick;
                    thisAudioInterface.Play();
                }
                GUI.color = colorDifficulty;
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficulty);
            }
            GUI.Label(new Rect(Screen.width/2 - 2.0f*boxSide, Screen.height/2 -1.5f*boxSide, 0, 0), "Atrium", "header_center");
            
            if((int)gameSettings.difficultyLimit > 0) {
                GUI.color = Color.white;
                if(selectedDifficulty == 1) {
                    GUI.DrawTexture(new Rect(Screen.width/2 - 0.5f*boxSide, Screen.height/2 -1f*boxSide, boxSide, boxSide), texBtDifficulty_ON[1], ScaleMode.StretchToFill);
                    GUI.color = colorDifficultySelected;
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficultySelected);
                } else {
                    if(GUI.Button(new Rect(Screen.width/2 - 0.5f*boxSide, Screen.height/2 -1f*boxSide, boxSide, boxSide), texBtDifficulty_OFF[1], "button")) {
                        selectedDifficulty = 1;
                        thisAudioInterface.clip = buttonClick;
                        thisAudioInterface.Play();
                    }
                    GUI.color = colorDifficulty;
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficulty);
                }
            } else {
                GUI.color = colorDifficulty;
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficulty);
            }
            GUI.Label(new Rect(Screen.width/2, Screen.height/2 -1.5f*boxSide, 0, 0), "Purgatory", "header_center");

            if((int)gameSettings.difficultyLimit > 1) {
                GUI.color = Color.white;
                if(selectedDifficulty == 2) {
                    GUI.DrawTexture(new Rect(Screen.width/2 + 1.5f*boxSide, Screen.height/2 - 1f*boxSide, boxSide, boxSide), texBtDifficulty_ON[2], ScaleMode.StretchToFill);
                    GUI.color = colorDifficultySelected;
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficultySelected);
                } else {
                    if(GUI.Button(new Rect(Screen.width/2 + 1.5f*boxSide, Screen.height/2 - 1f*boxSide, boxSide, boxSide), texBtDifficulty_OFF[2], "button")) {
                        selectedDifficulty = 2;
                        thisAudioInterface.clip = buttonClick;
                        thisAudioInterface.Play();
                    }
                    GUI.color = colorDifficulty;
                    GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficulty);
                }
            } else {
                GUI.color = colorDifficulty;
                GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeDifficulty);
            }
            GUI.Label(new Rect(Screen.width/2 + 2.0f*boxSide, Screen.height/2 -1.5f*boxSide, 0, 0), "Inferno", "header_center");

            GUI.skin.customStyles[4].fontSize = (int)(boxSide * fontsizeDifficultyText); 
            GUI.color = colorDifficultyText;
            GUI.Label(new Rect(Screen.width/2, Screen.height/2 +0.2f*boxSide, 0, 0), "Start new game ?", "bold_center");

            GUI.color = Color.white;
            if(GUI.Button(new Rect(Screen.width/2 - 2.5f*boxSide, Screen.height/2 + 1.0f*boxSide, 2 * boxSide, 1 * boxSide), texBtStart, "button")) {
                // Creates and saves a level 1 save under the typed name with the chosen
                // difficulty. It then starts the timed scene load with continueArcadeSession false
                // and logs a newGame analytics event.
                ArcadeData data = new ArcadeData();
                data.player_name = selectedArcadeGame;
                data.player_lvl = 1;
                data.difficulty = (eGameDifficulty)selectedDifficulty;
                FileIO.SaveArcadeGame(data);
                guiCheckArcadeStart = false;
                startGameMode = true;
                timestamp = Time.time;
                gameSettings.continueArcadeSession = false;
                gameSettings.difficultyToPlay = (eGameDifficulty)selectedDifficulty;
                thisAudioInterface.clip = startGame;
                thisAudioInterface.Play();
                string evt_name = "newGame";
                var parameters = new Dictionary<string, object>();
                parameters.Add("difficulty", data.difficulty);
                parameters.Add("savedGames", arcadeGames.Count);
                parameters.Add("firstSession", firstSession);
                UnityEngine.Analytics.Analytics.CustomEvent(evt_name, parameters);
            }
            // Cancel closes the dialog and keeps the typed name.
            if(GUI.Button(new Rect(Screen.width/2 + 0.5f*boxSide, Screen.height/2 + 1.0f*boxSide, 2 * boxSide, 1 * boxSide), texBtCancel, "button")) {
                guiCheckArcadeStart = false;
                thisAudioInterface.clip = deleteGame;
                thisAudioInterface.Play();
            }
        }
	}

    /// <summary>
    /// Turns the boxSide-based inspector rects into pixels. Portrait and new-game rects count x
    /// back from the right edge: with pos.xMin 5, boxSide 135 and a 1920 pixel screen, x is 1920 -
    /// 675 = 1245. Message rects are placed around the screen centre.
    /// </summary>
    private void InitGUI() {
        rectArcadePortraitBG = new Rect(Screen.width - posArcadePortraitBG.xMin*boxSide, posArcadePortraitBG.yMin * boxSide, posArcadePortraitBG.width*boxSide, posArcadePortraitBG.height * boxSide);
        rectArcadePortraitName = new Rect(Screen.width - posArcadePortraitName.xMin*boxSide, posArcadePortraitName.yMin * boxSide, posArcadePortraitName.width*boxSide, posArcadePortraitName.height * boxSide);
        rectArcadePortraitLvl = new Rect(Screen.width - posArcadePortraitLvl.xMin*boxSide, posArcadePortraitLvl.yMin * boxSide, posArcadePortraitLvl.width*boxSide, posArcadePortraitLvl.height * boxSide);
        rectArcadePortraitText = new Rect(Screen.width - posArcadePortraitText.xMin*boxSide, posArcadePortraitText.yMin * boxSide, posArcadePortraitText.width*boxSide, posArcadePortraitText.height * boxSide);
        rectArcadePortraitContinue = new Rect(Screen.width - posArcadePortraitContinue.xMin*boxSide, posArcadePortraitContinue.yMin * boxSide, posArcadePortraitContinue.width*boxSide, posArcadePortraitContinue.height * boxSide);
        rectArcadePortraitDelete = new Rect(Screen.width - posArcadePortraitDelete.xMin*boxSide, posArcadePortraitDelete.yMin * boxSide, posArcadePortraitDelete.width*boxSide, posArcadePortraitDelete.height * boxSide);

        rectArcadeNewGameInfo = new Rect(Screen.width - posArcadeNewGameInfo.xMin*boxSide, posArcadeNewGameInfo.yMin * boxSide, posArcadeNewGameInfo.width*boxSide, posArcadeNewGameInfo.height * boxSide);
        rectArcadeNewGameEnter = new Rect(Screen.width - posArcadeNewGameEnter.xMin*boxSide, posArcadeNewGameEnter.yMin * boxSide, posArcadeNewGameEnter.width*boxSide, posArcadeNewGameEnter.height * boxSide);
        rectArcadeNewGameButton = new Rect(Screen.width - posArcadeNewGameButton.xMin*boxSide, posArcadeNewGameButton.yMin * boxSide, posArcadeNewGameButton.width*boxSide, posArcadeNewGameButton.height * boxSide);

        rectMessageWindow = new Rect(Screen.width / 2 - posMessageWindow.width / 2 * boxSide, posMessageWindow.yMin * boxSide, posMessageWindow.width * boxSide, posMessageWindow.height * boxSide);
        rectMessageHeader = new Rect(Screen.width/2, heightMessageHeader * boxSide, 0, 0);
        rectMessageText = new Rect(Screen.width / 2 + posMessageText.x * boxSide, posMessageText.y * boxSide, 0, 0);
        rectMessageUpdate = new Rect(Screen.width / 2 + posUpdateText.x * boxSide, posUpdateText.y * boxSide, 0, 0);
        rectMessageUpcoming = new Rect(Screen.width / 2 + posUpcomingText.x * boxSide, posUpcomingText.y * boxSide, 0, 0);
        rectMessageButton = new Rect(Screen.width / 2 - boxSide, heightMessageButton * boxSide, 2 * boxSide, boxSide);
        rectAcceptCounter = new Rect(Screen.width / 2 - boxSide, heightAcceptCounter * boxSide, 2 * boxSide, boxSide);
    }

    /// <summary>
    /// Sorts the given list in place with ArcadeData.CompareScore. Start calls it before building
    /// the portraits, so the portraits are made in the sorted order.
    /// </summary>
    public void sortArcadeGames(List<ArcadeData> data) {
        Comparison<ArcadeData> comparison = new Comparison<ArcadeData>(ArcadeData.CompareScore);
        data.Sort(comparison);
    }
}
