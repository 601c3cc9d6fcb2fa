/*
 * Central per-scene controller. In Start it loads the settings and any saved arcade run, creates
 * one AudioSource per UI speaker type, finds the other controllers, initializes them into the
 * remote cache and starts the first level load. Loading is a staged state machine: InitLoadDungeon
 * arms it, and Update advances it one stage (or one enemy sector) per frame through
 * ManageLevelLoadingEvent, whose progress value OnGUI draws as a loading bar. OnGUI draws the
 * immediate-mode HUD: score, tutorial hints, floating damage numbers, and a fading message box
 * whose buttons trigger stage changes, revives and saves. Update also runs the skill-boost meter,
 * the music crossfades, timed particle effects and random ambient sounds, while setGUI tracks open
 * windows so the HUD info overlay reacts only while none is open.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;

/// <summary>
/// Ties the level, audio, HUD and window state of a run together and hands the spawned player to
/// every other controller once it exists.
/// </summary>
public class Game_Control : MonoBehaviour
{
    /// <summary>
    /// Cache of the other scene controllers, filled once in Start through InstanceFinder so later
    /// code never searches the scene again; every field but playerControl is set there.
    /// </summary>
    private struct RemoteScript
    {
        /// <summary>
        /// Stays null until the spawn_player loading stage spawns the hero, which is why CleanLevel
        /// and InitLoadDungeon test it before use; code that runs only after the first load assumes
        /// it is set.
        /// </summary>
        public Player_Control playerControl;
        public floorLoot lootControl;
        public trade_control tradeControl;
        public GUI_Inventory inventoryControl;
        public playerStats statControl;
        public GUI_Skilltree skillControl;
        public Dungeon_Control dungeonControl;
        public Spawn_Control spawnControl;
        public Quest_Manager questControl;
        public GUI_GameSettings gameSettingsControl;
        public item_control itemControl;
        public Input_Control inputControl;
        public missileControl missileControl;
        public Grenade_Control grenadeControl;
        public Skillbutton_Control skillButtonControl;
        public CameraMovement cameraControl;
        public GUI_stash stashControl;
        public GUI_merchant merchantControl;
        public TileEffect_Control tileEffectControl;
        public GUI_DungeonReward rewardControl;
        public item_info itemInfoControl;
        public MinimapControl minimapControl;
        public Trigger_Manager triggerControl;
        public GUI_crafting craftingControl;
        public GUI_target targetInfoControl;
        public GUI_shop shopControl;
    }
    /// <summary>
    /// Single instance of the cache; being a struct field it is written in place through remote.x
    /// assignments, never copied out and back.
    /// </summary>
    private RemoteScript remote;


    /// <summary>
    /// True while the mouse button is held after pressing the top-right info box; while set, Update
    /// returns early and OnGUI draws the three info panels over the screen.
    /// </summary>
    private bool infoActive;

    #region variables
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texInfoLeft;
    public Texture2D texInfoCenter;
    public Texture2D texInfoRight;
    public Texture2D texBlack;
    public Material[] debugMat;
    /// <summary>
    /// Hint entries indexed by number; OnGUI chains some of them (2, 0, 1, 6, 8) and
    /// InitTutorialHint starts one, so the array order must match those indices.
    /// </summary>
    public Tutorial[] tutorial;
    public Arcade_Mode arcade;
    /// <summary>
    /// Arcade save read in Start when a session is continued; setup_player later reads its
    /// player_name to restore the hero once he has been spawned.
    /// </summary>
    private ArcadeData savedArcadeGame;
    [Header("GUI")]
    public Texture2D texLoadingBarBG, texLoadingBarFill, texLoadingBarFrame, black;
    /// <summary>
    /// Pixel rects derived in InitGUI from boxSide; the pos* rects below are the inspector values
    /// in boxSide units that these are computed from.
    /// </summary>
    private Rect rectLoadingBar, rectLoadingBarFill;
    public GUISkin guiSkinIblis;
    /// <summary>
    /// Layout unit in pixels, one eighth of the screen height, set in InitGUI; nearly every rect
    /// and font size in OnGUI is a multiple of it.
    /// </summary>
    float boxSide;
    private Rect rectFPS, rectFPSbg;
    private Rect rectArcadeScore;
    /// <summary>
    /// Position in boxSide units with xMin counted leftward from the right screen edge, so larger
    /// xMin moves the score further left.
    /// </summary>
    public Rect posArcadeScore;
    private Rect rectArcadeText;
    public Rect posArcadeText;
    private Rect rectDungeonClearedText;
    public Rect posDungeonClearedText;
    public float fontSizeArcadeScore, fontSizeArcadeText;
    public Color colorArcadeScore, colorArcadeText;
    private Rect rectMinimapName;
    public Rect posMinimapName;
    public float fontSizeMinimap;
    public Color colorMinimapName;
    public Texture2D loadingScreen;
    public Texture2D texCheatLine;
    public Texture2D texCheatHelp;
    /// <summary>
    /// While true, OnGUI draws only the full-screen loading image and bar; InitLoadDungeon sets it
    /// and the init_sound stage clears it.
    /// </summary>
    private bool showLoadingScreen;
    /// <summary>
    /// Fraction 0..1 of the bar fill width, copied each frame from LevelLoadingEvent.progress at
    /// the start of ManageLevelLoadingEvent.
    /// </summary>
    private float loadingBarScale;
    /// <summary>
    /// Set in Start only for Windows, Android and iPhone players; on other platforms the inspector
    /// value stands, and when true init_sound raises ambient light by half.
    /// </summary>
    public bool isTouchScreen;

    [Header("Cheat")]
    public bool debugTiles;
    /// <summary>
    /// Raised at the start of every level load and on death or stage finish, and cleared again in
    /// the finishing stage once the level is playable.
    /// </summary>
    public bool allEnemiesSleep;
    public bool sleepCheat;
    public string command;
    private string lastCommand;
    public Rect rectTargetable = new Rect(-0.3f, -0.3f, 1.6f, 1.6f);
    public Rect rectOnScreen = new Rect(0.1f, 0.1f, 0.8f, 0.8f);
    private string cheatHelpText;
    public bool guiCheatActive;
    private bool showDamageRatio;
    public bool showEnemyList;


    [Header("GameObjects")]
    public GameObject gameCam, minimap, leftHUD, rightHUD, controlsHUD, lootHUD, statsHUD, skillHUD, questHUD, portalHUD, HUD;
    public Shader shaderBlit;
    public Light ambientLight, torchLight;
    /// <summary>
    /// Cached scene search results, refreshed only when EnableFogMesh is called with clear set;
    /// until the first such call the array is unassigned.
    /// </summary>
    private Fog_Control[] sectorFog;
    public Color ambientColorDark, ambientColorLight;
    /// <summary>
    /// Same caching rule as sectorFog, refreshed by EnableParticles with clear set.
    /// </summary>
    private Particle_Control[] sectorParticle;
    public BasePlayerStats basePlayerStats;
    public SkillBoost skillBoost;
    /// <summary>
    /// Shared state of the level-loading state machine: current stage, progress, target level,
    /// spawn type and the ready flag that gates input and HUD drawing.
    /// </summary>
    public LoadLevelClass LevelLoadingEvent;

    /// <summary>
    /// Level currently being played; replaced by LevelLoadingEvent.levelToLoad in the init_dungeon
    /// stage, so during the early loading stages it still refers to the previous level.
    /// </summary>
    public LevelClass dungeon;
  
    /// <summary>
    /// Runtime levels built from every LevelEditor asset in InitializeLevels; the arcade index
    /// tables per difficulty point into this array.
    /// </summary>
    private LevelClass[] gameLevel;


    [Header("Level-Control")]
    public string playerName;
    /// <summary>
    /// Crossfade requests between the music and musicEvent speakers, consumed in Update;
    /// startEventMusic wins when both are set.
    /// </summary>
    private bool stopEventMusic, startEventMusic;
    /// <summary>
    /// Volume change per second for the crossfade; at 0.5 a full swap from 0 to 1 takes about two
    /// seconds.
    /// </summary>
    public float musicFadeSpeed;
    /// <summary>
    /// Live particle effects, each removed and destroyed by ManageParticleFX when its time runs out
    /// or its system stops, or all at once by CleanParticleFX.
    /// </summary>
    private List<strParticleFX> activeParticleFX;
    public strParticleFX[] particleFX;
    private Camera gameCamera;


    [Header("GUI-System")]
    public GUIInfo[] guiInfo;


    [Header("Click timings")]
    public float mouseDownDurationForInfo;
    public float mouseDownDurationForCompare;



    [Header("Audio Mixer")]
    public AudioMixerGroup mixerMaster;
    public AudioMixerGroup mixerUI;
    public AudioMixerGroup mixerMusic;
    public AudioMixerGroup mixerAmbient;
    public AudioMixerGroup mixerGame;

    /// <summary>
    /// One AudioSource per eUIspeakerType, indexed by the enum value cast to int, so the enum must
    /// stay numbered from zero without gaps.
    /// </summary>
    private structSoundPlayer[] soundPlayer;

    [Header("Audio Clips/SoundType")]
    public strSoundClip[] soundClip;
    [Header("Audio Dungeon-Events")]
    public AudioClip[] sfxDungeonEvent; //0...killCount , 1...Player Died, 2...Door Open/Close, 3...Loot appears, 4...Portal enter

    //Ambient Loop
    private AudioSource ambientLoopSpeaker;
    /// <summary>
    /// Plays the randomly timed one-shot ambient clips, while ambientLoopSpeaker carries the
    /// looping ambience of the level.
    /// </summary>
    private AudioSource ambientSpeaker;
    /// <summary>
    /// Clip pool of the current level, set in init_sound; empty means no random ambient sounds are
    /// scheduled.
    /// </summary>
    private List<AudioClip> ambientClips;
    private float ambientLastTime; //time last sfx played
    private float ambientRandomDelay; //the next sfx delay
    private float ambientDelay; //after the laster played sfx, wait for this time

    [Header("Aura Materials")]
    public Material[] auraType;

    [Header("Damage Visualisation")]
    public float editFontSizeDamage;
   
    public GameObject goSkillButton, goStatsButton;
   
    public GameSettings gameSettings;

    private float fpsLastTime; //time, last FPS was checked
    private int fpsCount; //Actual shown frame count/per realtimeSinceStartup
    public int lastFpsCount; //Frame count/per realtimeSinceStartup

    /// <summary>
    /// While a hint is showing this is true; other code can read it to ignore screen touches, and
    /// hint confirmation or HideInterfaces clears it.
    /// </summary>
    public bool hintsLockScreenTouch;
    /// <summary>
    /// True from InitTutorialHint until a hint is confirmed; while set, random hints do not start
    /// themselves.
    /// </summary>
    private bool hintsActive;

    public Texture2D texOkButton;
    public Texture2D texCancelButton;
    public Texture2D texTutorialBG;

    [Header("Message-System")]
    public MessageClass message;

    /// <summary>
    /// Floating damage numbers added by InitDamageMessage and aged and drawn in OnGUI; each lives
    /// about one second.
    /// </summary>
    private List<strDamageMessage> damageList;
  

    #endregion

    #region Application Level
    /// <summary>
    /// Runs when the application loses focus or is suspended (state true); settings are always
    /// written, but game and stash only while the hub is loaded, since outside it saving is tied to
    /// the stage flow.
    /// </summary>
    private void OnApplicationPause(bool state)
    {
        if (state)
        {
            FileIO.SaveGameSettings(gameSettings);
            if (dungeon.type == eLevelType.hub)
            {
                SaveGame();
                SaveStash();
            }
        }
    }


    /// <summary>
    /// Converts the mouse position to GUI space, whose origin is the top left corner: with a 1080
    /// pixel high screen, mouse y 1000 becomes GUI y 80.
    /// </summary>
    public Vector2 mousePosGUI()
    {
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    // Use this for initialization
    void Start()
    {
        // Runs once before the first Update; order matters because InitLoadDungeon near the end
        // needs the speakers, the remote cache and the levels built above it.
        gameCamera = gameCam.GetComponent<Camera>();
        damageList = new List<strDamageMessage>();

        if (Application.platform == RuntimePlatform.WindowsPlayer){isTouchScreen = false;}
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){isTouchScreen = true;}

        // The HUD halves are shifted by an offset that is zero when width/height equals 1.777777
        // and grows for narrower screens: at 1024x768 the ratio is 1.3333, giving (0.4444 * 0.75)
        // = 0.3333, so the left HUD moves right and the right HUD left by that amount.
        Vector2 dim = new Vector2(Screen.width, Screen.height);
        float ratio = dim.x / dim.y;
        float xOffset = (1.777777f - ratio) * 0.75f;

        leftHUD.transform.localPosition = new Vector3(xOffset, 0f, 0f);
        rightHUD.transform.localPosition = new Vector3(-xOffset, 0f, 0f);

        // Settings are loaded first because the arcade branch below, the shop and the level choice
        // all read them; the last-played time is stamped in memory here.
        gameSettings = FileIO.LoadGameSettings();
        gameSettings.lastTimePlayed = DateTime.Now;

        //init game, get arcade data
        if (gameSettings.continueArcadeSession)
        {
            savedArcadeGame = FileIO.LoadArcadeGame(gameSettings.gameToPlay);
            playerName = savedArcadeGame.player_name;
            arcade.difficulty = savedArcadeGame.difficulty;
            arcade.stageIndex = savedArcadeGame.stageIndex;
            if (arcade.stageIndex > arcade.maxStage)
            {
                arcade.stageIndex = arcade.maxStage;
            }
            arcade.score = savedArcadeGame.score;
            arcade.playTime = savedArcadeGame.playTime;
            arcade.damTotalMelee = savedArcadeGame.damTotalMelee;
            arcade.damTotalRanged = savedArcadeGame.damTotalRanged;
            arcade.deflowered = savedArcadeGame.deflowered;
            arcade.sgOpen = savedArcadeGame.sgOpen;
        }
        else
        {
            // A new session uses the chosen game name as player name and the difficulty picked in
            // the settings; everything else keeps the arcade defaults.
            playerName = gameSettings.gameToPlay;
            arcade.difficulty = gameSettings.difficultyToPlay;
        }

        goSkillButton.SetActive(false);
        goStatsButton.SetActive(false);

        // Panel positions in HUD local units; the quest and portal panels are parked at x = 10,
        // well outside the other panels.
        lootHUD.transform.localPosition = new Vector3(0.18f, 0f, 0f);
        statsHUD.transform.localPosition = new Vector3(0.44f, 0f, 0f);
        skillHUD.transform.localPosition = new Vector3(0.7f, 0f, 0f);
        questHUD.transform.localPosition = new Vector3(10f, 0f, 0f);
        portalHUD.transform.localPosition = new Vector3(10f, 0f, 0f);

        // Fetches the meter material so ManageSkillBoost can move its _vOffset; isActive has four
        // slots, matching the four stages ManageSkillBoost loops over.
        skillBoost.matEnergy = skillBoost.goEnergy.transform.GetComponent<Renderer>().material;
        skillBoost.matEnergy.SetFloat("_vOffset", 0f);
        skillBoost.isActive = new bool[4];
        for (int i = 0; i < skillBoost.goGlow.Length; i++)
        {
            skillBoost.goGlow[i].SetActive(false);
        }

        // A fresh loader that is not yet ready, so Update and OnGUI ignore play input and HUD
        // drawing until the finishing stage sets the flag.
        LevelLoadingEvent = new LoadLevelClass();
        LevelLoadingEvent.dungeonIsReadyToPlay = false;
        

        // Must run before anything reads boxSide or the layout rects.
        InitGUI();

        activeParticleFX = new List<strParticleFX>();

        // Creates one 2D AudioSource per speaker type on this object; types missing from the
        // switch keep the AudioSource defaults for routing and looping.
        soundPlayer = new structSoundPlayer[Enum.GetNames(typeof(eUIspeakerType)).Length];
        for (int i = 0; i < Enum.GetNames(typeof(eUIspeakerType)).Length; i++)
        {
            soundPlayer[i].speakerType = (eUIspeakerType)i;
            soundPlayer[i].speaker = gameObject.AddComponent<AudioSource>();
            soundPlayer[i].speaker.spatialBlend = 0f;
            soundPlayer[i].speaker.playOnAwake = false;
            switch (soundPlayer[i].speakerType)
            {
                // Music speakers loop and the fade code in Update swaps their volumes; event music
                // goes through the ambient mixer, normal music through the music mixer.
                case eUIspeakerType.musicEvent:
                    soundPlayer[i].speaker.outputAudioMixerGroup = mixerAmbient;
                    soundPlayer[i].speaker.loop = true;
                    break;
                case eUIspeakerType.music:
                    soundPlayer[i].speaker.outputAudioMixerGroup = mixerMusic;
                    soundPlayer[i].speaker.loop = true;
                    break;
                case eUIspeakerType.ambient:
                    soundPlayer[i].speaker.outputAudioMixerGroup = mixerAmbient;
                    soundPlayer[i].speaker.loop = false;
                    break;
                case eUIspeakerType.window:
                case eUIspeakerType.select:
                case eUIspeakerType.item:
                case eUIspeakerType.effect:
                case eUIspeakerType.speak:
                case eUIspeakerType.buff:
                case eUIspeakerType.unique:
                case eUIspeakerType.skillBoost:
                    soundPlayer[i].speaker.outputAudioMixerGroup = mixerUI;
                    break;
            }
        }

        ambientLoopSpeaker = gameObject.AddComponent<AudioSource>();
        ambientLoopSpeaker.outputAudioMixerGroup = mixerAmbient;
        ambientLoopSpeaker.loop = true;
        ambientLoopSpeaker.spatialBlend = 0f;
        ambientLoopSpeaker.playOnAwake = false;

        ambientSpeaker = gameObject.AddComponent<AudioSource>();
        ambientSpeaker.outputAudioMixerGroup = mixerAmbient;
        ambientSpeaker.loop = false;
        ambientSpeaker.spatialBlend = 0f;
        ambientSpeaker.playOnAwake = false;

        ambientClips = new List<AudioClip>();
     
        mouseDownDurationForInfo = 0.1f;
        mouseDownDurationForCompare = 0.3f;

        // The inspector array is replaced by one entry per eGuiMode with only none switched on,
        // meaning no window is open.
        guiInfo = new GUIInfo[Enum.GetNames(typeof(eGuiMode)).Length];
        for (int i = 0; i < Enum.GetNames(typeof(eGuiMode)).Length; i++)
        {
            guiInfo[i].mode = (eGuiMode)i;
        }
        guiInfo[(int)eGuiMode.none].on = true;

        // Each controller is found once; every later remote.x call relies on these being present
        // in the scene.
        remote.shopControl = InstanceFinder.Find<GUI_shop>();
        remote.lootControl = InstanceFinder.Find<floorLoot>();
        remote.tradeControl = InstanceFinder.Find<trade_control>();
        remote.statControl = InstanceFinder.Find<playerStats>();
        remote.inventoryControl = InstanceFinder.Find<GUI_Inventory>();
        remote.skillControl = InstanceFinder.Find<GUI_Skilltree>();
        remote.dungeonControl = InstanceFinder.Find<Dungeon_Control>();
        remote.spawnControl = InstanceFinder.Find<Spawn_Control>();
        remote.questControl = InstanceFinder.Find<Quest_Manager>();
        remote.gameSettingsControl = InstanceFinder.Find<GUI_GameSettings>();
        remote.itemControl = InstanceFinder.Find<item_control>();
        remote.inputControl = InstanceFinder.Find<Input_Control>();
        remote.missileControl = InstanceFinder.Find<missileControl>();
        remote.grenadeControl = InstanceFinder.Find<Grenade_Control>();
        remote.skillButtonControl = InstanceFinder.Find<Skillbutton_Control>();
        remote.cameraControl = InstanceFinder.Find<CameraMovement>();
        remote.stashControl = InstanceFinder.Find<GUI_stash>();
        remote.merchantControl = InstanceFinder.Find<GUI_merchant>();
        remote.craftingControl = InstanceFinder.Find<GUI_crafting>();
        remote.tileEffectControl = InstanceFinder.Find<TileEffect_Control>();
        remote.rewardControl = InstanceFinder.Find<GUI_DungeonReward>();
        remote.itemInfoControl = InstanceFinder.Find<item_info>();
        remote.minimapControl = InstanceFinder.Find<MinimapControl>();
        remote.triggerControl = InstanceFinder.Find<Trigger_Manager>();
        remote.targetInfoControl = InstanceFinder.Find<GUI_target>();


        // The shop gets the loaded settings; the other controllers listed here must be ready
        // before the level machinery runs.
        remote.shopControl.Initialize(gameSettings);
        remote.dungeonControl.Initialize();
        remote.minimapControl.Initialize();
        remote.missileControl.Initialize();
        remote.grenadeControl.Initialize();
        remote.tileEffectControl.Initialize();
        remote.spawnControl.Initialize();
        remote.questControl.Initialize();
        remote.rewardControl.Initialize();
        
        // Levels must exist before InitLoadDungeon indexes gameLevel; a new run or a run that
        // never reached the hub starts in the standard dungeon, a continued run that did starts in
        // the hub.
        InitializeLevels();
        if (!gameSettings.continueArcadeSession || !savedArcadeGame.deflowered)
        {
            InitLoadDungeon(eLevelType.standard);
        }
        else
        {
            InitLoadDungeon(eLevelType.hub);
        }
        
        // These run after InitLoadDungeon but before any loading stage, because InitLoadDungeon
        // only arms the state machine and the stages start in the first Update after Start.
        remote.inputControl.Initialize();

      
        remote.lootControl.Initialize();
        remote.tradeControl.Initialize();
        remote.craftingControl.Initialize();

        remote.statControl.Initialize();

        remote.inventoryControl.Initialize();

        remote.skillControl.Initialize();

        remote.stashControl.Initialize();

        remote.merchantControl.Initialize();

        remote.itemControl.Initialize();

        remote.gameSettingsControl.Initialize();
    }

    // Update is called once per frame
    void Update()
    {
        // The info overlay works only during play with no window or shop open: a press on the
        // top-right box (boxSide square) starts it, and releasing the button ends it.
        if (guiInfo[(int)eGuiMode.none].on && LevelLoadingEvent.dungeonIsReadyToPlay && !remote.shopControl.guiActive)
        {
            if (!infoActive)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Rect rectInfoBut = new Rect(Screen.width - boxSide, 0f, boxSide, boxSide);
                    if (rectInfoBut.Contains(mousePosGUI()))
                    {
                        infoActive = true;
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonUp(0))
                {
                    infoActive = false;
                }
                // While the overlay is held, the rest of Update is skipped, so FPS, skill boost,
                // loading, particles, music fades and ambient sounds pause for that time.
                return;
            }
        }

        // Frames are counted and turned into a rate about every 0.2 s of real time: 12 frames in
        // 0.2 s gives 12 * (1 / 0.2) = 60, truncated to int.
        if (gameSettings.showFps || guiInfo[(int)eGuiMode.options].on)
        {
            fpsCount++;
            if (Time.realtimeSinceStartup - fpsLastTime >= 0.2f)
            {
                lastFpsCount = (int)(fpsCount * (1f / (Time.realtimeSinceStartup - fpsLastTime)));
                fpsLastTime = Time.realtimeSinceStartup;
                fpsCount = 0;
            }
        }

        // The meter is managed only while it holds a positive value; at zero nothing drains or
        // changes.
        if (skillBoost.value > 0)
        {
            ManageSkillBoost();
        }

        if (LevelLoadingEvent.inProgress)
        {
            ManageLevelLoadingEvent();
        }

        if (activeParticleFX.Count > 0)
        {
            ManageParticleFX();
        }

        // Crossfade towards event music: each frame music loses and event music gains
        // musicFadeSpeed * deltaTime until music is at or below 0 and event at or above 1, then
        // both are snapped to exact values and the request ends.
        if (startEventMusic )
        {
            if (soundPlayer[(int)eUIspeakerType.music].speaker.volume > 0) { soundPlayer[(int)eUIspeakerType.music].speaker.volume -= musicFadeSpeed * Time.deltaTime; }
            if (soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume < 1) { soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume += musicFadeSpeed * Time.deltaTime; }
            if (soundPlayer[(int)eUIspeakerType.music].speaker.volume <= 0 && soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume >= 1)
            {
                startEventMusic = false;
                soundPlayer[(int)eUIspeakerType.music].speaker.volume = 0;
                soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume = 1;
            }
        }
        else if (stopEventMusic)
        {
            if (soundPlayer[(int)eUIspeakerType.music].speaker.volume < 1) { soundPlayer[(int)eUIspeakerType.music].speaker.volume += musicFadeSpeed * Time.deltaTime; }
            if (soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume > 0) { soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume -= musicFadeSpeed * Time.deltaTime; }
            if (soundPlayer[(int)eUIspeakerType.music].speaker.volume >= 1 && soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume <= 0)
            {
                stopEventMusic = false;
                soundPlayer[(int)eUIspeakerType.music].speaker.volume = 1;
                soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume = 0;
            }
        }

        // Random ambient one-shots only play in a ready level; after each clip the next gap is
        // drawn from 75 to 125 percent of ambientDelay, so a delay of 20 gives 15 to 25 seconds.
        if (LevelLoadingEvent.dungeonIsReadyToPlay)
        {
            if (ambientClips.Count > 0)
            {
                if (Time.time - ambientLastTime > ambientRandomDelay)
                {
                    ambientRandomDelay = UnityEngine.Random.Range(ambientDelay * 0.75f, ambientDelay * 1.25f);
                    ambientLastTime = Time.time;
                    // The int overload of Random.Range excludes its upper bound, so the index
                    // always stays inside the clip list.
                    ambientSpeaker.clip = ambientClips[UnityEngine.Random.Range(0, ambientClips.Count)];
                    ambientSpeaker.Play();
                }
            }
        }
    }

    /// <summary>
    /// Immediate-mode GUI, called several times per frame for layout, input and repaint events;
    /// drawing that has no button is limited to repaint events, while button code must run in every
    /// event to register clicks.
    /// </summary>
    private void OnGUI()
    {
        GUI.skin = guiSkinIblis;

        GUI.depth = 0;

        GUI.color = Color.gray;
        // Font sizes are set on skin styles by index while labels choose a style by name, so the
        // indexed style must be the one that name selects for the size to apply.
        GUI.skin.customStyles[5].fontSize = (int)(0.2f * boxSide);
        GUI.Label(new Rect(Screen.width - 0.04f * boxSide, Screen.height - 0.24f * boxSide, 0, 0), "early access " + Application.version, "normal_right");

        // During loading only the loading image and bar are drawn; the fill rect keeps its height
        // and scales its width: with boxSide 135 the fill is 945 px wide and at progress 0.45 it
        // draws 425 px.
        if (showLoadingScreen)
        {
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), loadingScreen, ScaleMode.StretchToFill);

            GUI.color = Color.white;
            GUI.DrawTexture(rectLoadingBar, texLoadingBarBG, ScaleMode.StretchToFill, true);
            GUI.DrawTexture(new Rect(rectLoadingBarFill.xMin, rectLoadingBarFill.yMin, rectLoadingBarFill.width * loadingBarScale, rectLoadingBarFill.height), texLoadingBarFill, ScaleMode.StretchToFill, true);
            GUI.DrawTexture(rectLoadingBar, texLoadingBarFrame, ScaleMode.StretchToFill, true);
        }        
        else if (LevelLoadingEvent.dungeonIsReadyToPlay && guiInfo[(int)eGuiMode.none].on && !remote.shopControl.guiActive)
        {
            if (Event.current.type == EventType.repaint)
            {
                GUI.color = colorArcadeText;
                GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontSizeArcadeText);
                GUI.Label(rectArcadeText, "Score", "bold_left");

                if (dungeon.stats.cleared)
                {
                    // Alpha pulses as (sin(3t) + 2) / 3, between 1/3 and 1, so the cleared text
                    // blinks without ever vanishing.
                    GUI.color = new Color(1f, 1f, 0f, (Mathf.Sin(Time.time * 3) + 2f) / 3f);
                    GUI.Label(rectDungeonClearedText, dungeon.stats.clearedText, "bold_left");
                }

                GUI.color = colorArcadeScore;
                GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontSizeArcadeScore);
                // The custom format inserts group separators of the current culture, for example
                // 1234567 as 1,234,567.
                GUI.Label(rectArcadeScore, string.Format("{0:##,#}", arcade.score), "bold_left");

                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeMinimap);
                GUI.color = colorMinimapName;
                GUI.Label(rectMinimapName, dungeon.nameID + " (" + arcade.difficulty.ToString() + ")", "bold_center");

                if (gameSettings.showFps)
                {
                    GUI.color = Color.white;
                    GUI.DrawTexture(rectFPSbg, black, ScaleMode.StretchToFill);
                    GUI.skin.customStyles[5].fontSize = (int)(boxSide * 0.24f);
                    GUI.Label(rectFPS, string.Format("{0:0}", lastFpsCount), "normal_right");
                }
            }

            //tutorial hints
            if (gameSettings.showHints && dungeon.type != eLevelType.hub)
            {
                for (int i = 0; i < tutorial.Length; i++)
                {
                    if (!tutorial[i].done)
                    {
                        if (tutorial[i].started)
                        {
                            if ((Time.time - tutorial[i].timeStarted) > tutorial[i].delay)
                            {
                                tutorial[i].started = false;
                                tutorial[i].active = true;
                                hintsLockScreenTouch = true;
                            }
                        }
                        else
                        {
                            if (tutorial[i].active)
                            {
                                GUI.color = Color.white;
                                GUI.DrawTexture(tutorial[i].rectTextBox, texTutorialBG);
                                GUI.skin.customStyles[6].fontSize = (int)(boxSide * 0.26f);
                                GUI.Label(tutorial[i].rectText, tutorial[i].text, "bold_left");

                                float colComp = (Mathf.Sin(Time.time * 6) + 2f) / 3f;
                                GUI.color = new Color(colComp, colComp, colComp, 1f);
                                GUI.DrawTexture(tutorial[i].rectTexture, tutorial[i].texture, ScaleMode.StretchToFill);

                                // Confirming a hint marks it done, unlocks touch and may start the
                                // next hint in the fixed chain 2 to 0 to 1 to 6 to 8;
                                // InitTutorialHint ignores hints already triggered.
                                if (GUI.Button(tutorial[i].rectOK, texOkButton, "button"))
                                {
                                    tutorial[i].done = true;
                                    tutorial[i].active = false;
                                    hintsLockScreenTouch = false;
                                    hintsActive = false;

                                    switch (i)
                                    {
                                        case 2:
                                            InitTutorialHint(0);
                                            break;
                                        case 0:
                                            InitTutorialHint(1);
                                            break;
                                        case 1:
                                            InitTutorialHint(6);
                                            break;
                                        case 6:
                                            InitTutorialHint(8);
                                            break;
                                    }
                                }

                                GUI.color = Color.white;
                            }
                            else
                            {
                                // Hints flagged random start by themselves when no other hint is
                                // running, on the first GUI event that reaches them.
                                if (!hintsActive && tutorial[i].random)
                                {
                                    InitTutorialHint(i);
                                }
                            }
                        }
                    }
                }
            }
            
            // Damage numbers and debug overlays are drawn only in repaint events, so each number
            // ages once per repainted frame.
            if (dungeon.type != eLevelType.hub && Event.current.type == EventType.repaint)
            {
                if (damageList.Count > 0)
                {
                    // Walks the list backwards so RemoveAt does not shift entries still to be
                    // visited; a number is dropped once its progress passes 1, about one second
                    // after creation.
                    for (int i = (damageList.Count - 1); i >= 0; i--)
                    {
                        if (damageList[i].progress > 1)
                        {
                            damageList.RemoveAt(i);
                        }
                        else
                        {
                            // List elements are struct copies, so the aged copy is written back at
                            // the end; alpha falls as 1 - progress, size grows by (1 + progress)
                            // and the label rises by progress * boxSide / 2.
                            strDamageMessage tmp = damageList[i];
                            tmp.progress += Time.deltaTime;

                            GUI.color = damageList[i].color * new Color(1f, 1f, 1f, 1 - tmp.progress);
                            GUI.skin.customStyles[7].fontSize = (int)(boxSide * editFontSizeDamage * (1 + tmp.progress) * damageList[i].scale);
                            GUI.Label(new Rect(damageList[i].pos.x, damageList[i].pos.y - tmp.progress * boxSide /2f, 0, 0), damageList[i].damage, "bold_center");
                            damageList[i] = tmp;
                        }
                    }
                    GUI.color = Color.white;
                }

                // Debug view of the enemy lists: counts of active and in-fight enemies, and for
                // each targetable one its distance rounded down, dead, or null when the entry is
                // empty.
                if (showEnemyList)
                {
                    GUI.skin.customStyles[3].fontSize = (int)(boxSide * 0.24f);
                    GUI.color = Color.cyan;
                    GUI.Label(new Rect(0f, 3f * boxSide, 0, 0), "isActive: " + remote.spawnControl.enemies[(int)eEnemyList.active].Count, "normal_left");

                    GUI.skin.customStyles[3].fontSize = (int)(boxSide * 0.24f);
                    GUI.color = Color.white;
                    int numEnemies = (remote.spawnControl.enemies[(int)eEnemyList.targetable].Count);
                    string textEnemies = "<color=#2EFE2E>targetable</color>(" + numEnemies.ToString() + ")";
                    foreach (Enemy_Control e in remote.spawnControl.enemies[(int)eEnemyList.targetable])
                    {
                        textEnemies += ", ";
                        if (e == null)
                        {
                            textEnemies += "<b><color=#FF00FF>null</color></b>";
                        }
                        else
                        {
                            if (e.AI.isAlive)
                            {
                                textEnemies += "<b><color=#2EFE2E>" + ((int)e.distanceToPlayer).ToString() + "</color></b>";
                            }
                            else
                            {
                                textEnemies += "<color=#FF0000>dead</color>";
                            }
                        }

                    }
                    GUI.Label(new Rect(0f, 3.3f * boxSide, 0, 0), textEnemies, "normal_left");

                    GUI.skin.customStyles[3].fontSize = (int)(boxSide * 0.24f);
                    GUI.color = Color.yellow;
                    GUI.Label(new Rect(0f, 3.6f * boxSide, 0, 0), "in fight: " + remote.spawnControl.enemies[(int)eEnemyList.inFight].Count, "normal_left");
                }

                // Debug view of a play-rate figure built from the dungeon stats; every term has +1
                // so no divisor is zero.
                if (showDamageRatio)
                {
                    GUI.color = new Color(1f, 1f, 1f);
                    GUI.skin.customStyles[6].fontSize = (int)(boxSide * 0.26f);

                    // The ranged ratio runs from 0.5 to just under 1: with 30 melee and 9 ranged
                    // attacks, attTotal is 40 and the ratio 0.5 + 9 / 40 / 2 = 0.6125.
                    float attTotal = dungeon.stats.attackMelee + dungeon.stats.attackRanged + 1;
                    float rangedRatio = 0.5f + dungeon.stats.attackRanged / attTotal / 2;
                    GUI.Label(new Rect(3.5f * boxSide, 1 * boxSide, 0, 0), string.Format("attacks(ranged): {0:0} ({1:0.00})", attTotal, rangedRatio), "bold_left");

                    // Kills are weighted 1, 3, 10 and 20 by quality, starting at 1: 10 normal and
                    // 2 champion kills give 1 + 10 + 6 = 17.
                    int killC = 1;
                    killC += dungeon.stats.killedEnemies[(int)eEnemyQualityType.normal];
                    killC += dungeon.stats.killedEnemies[(int)eEnemyQualityType.champion] * 3;
                    killC += dungeon.stats.killedEnemies[(int)eEnemyQualityType.super] * 10;
                    killC += dungeon.stats.killedEnemies[(int)eEnemyQualityType.god] * 20;
                    GUI.Label(new Rect(3.5f * boxSide, 1.4f * boxSide, 0, 0), string.Format("kills: {0:0}", killC), "bold_left");

                    // With 5 melee hits, 2 ranged hits and 1 tile hit against the numbers above:
                    // (0.6125 * 8 + 1) / 17 + 1 = 1.347.
                    float gotHit = (rangedRatio * (dungeon.stats.gotHitMelee + dungeon.stats.gotHitRanged + 1) + dungeon.stats.gotHitTileEffect) / (float)killC + 1;
                    GUI.Label(new Rect(3.5f * boxSide, 1.8f * boxSide, 0, 0), string.Format("gotHit: {0:0.00} melee: {1:0}, ranged: {2:0}, tile: {3:0}", gotHit, dungeon.stats.gotHitMelee, dungeon.stats.gotHitRanged, dungeon.stats.gotHitTileEffect), "bold_left");

                    // Continuing the example: 17 / 40 / 1.347 = 0.316, then clamped to the 0.1 to
                    // 2 range.
                    float ratio = Mathf.Clamp((float)killC / attTotal / gotHit, 0.1f, 2f);
                    GUI.Label(new Rect(3.5f * boxSide, 2.2f * boxSide, 0, 0), string.Format("ratio: {0:0.00}", ratio), "bold_left");

                }
            }

            //messages
            if (message.showGUI)
            {
                if (Event.current.type == EventType.repaint)
                {
                    message.deltaTime = Time.time - message.startTime;
                    switch (message.state)
                    {
                        case eMessageState.fadeIn:
                            if (message.deltaTime > message.fadeInDuration)
                            {
                                message.startTime = Time.time;
                                message.state = eMessageState.stay;
                                message.alphaCol = new Color(1f, 1f, 1f, 1f);
                            }
                            else
                            {
                                message.alphaCol = new Color(1f, 1f, 1f, message.deltaTime / message.fadeInDuration);
                            }
                            break;
                        case eMessageState.stay:
                            // Without stayTimer the box stays until one of its buttons starts the
                            // fade-out or closes it.
                            if (message.stayTimer)
                            {
                                if (message.deltaTime > message.stayDuration)
                                {
                                    message.startTime = Time.time;
                                    message.state = eMessageState.fadeOut;
                                }
                            }
                            break;
                        case eMessageState.fadeOut:
                            if (message.deltaTime > message.fadeOutDuration)
                            {
                                message.showGUI = false;
                            }
                            else
                            {
                                message.alphaCol = new Color(1f, 1f, 1f, 1 - message.deltaTime / message.fadeOutDuration);
                            }
                            break;
                    }
                }
                // Plain and level-up messages draw only on repaint; the other types also hold
                // buttons and must be drawn in every event.
                switch (message.type)
                {
                    case eMessageType.center:
                        if (Event.current.type == EventType.repaint)
                        {
                            GUI.color = Color.white * message.alphaCol;
                            GUI.DrawTexture(message.rectTexture, message.texMsgStandard, ScaleMode.StretchToFill, true);
                            GUI.color = message.colorInfo * message.alphaCol;
                            GUI.skin.customStyles[1].fontSize = (int)(boxSide * message.fontSizeText);
                            GUI.Label(message.rectText, message.text, "header_center");
                        }
                        break;
                    case eMessageType.lvlUp:
                        if (Event.current.type == EventType.repaint)
                        {
                            GUI.color = Color.white * message.alphaCol;
                            GUI.DrawTexture(message.rectTexture, message.texLvlUpBG, ScaleMode.StretchToFill, true);
                            GUI.DrawTexture(message.rectTexture, message.texLvlUpText, ScaleMode.StretchToFill, true);
                            GUI.DrawTexture(message.rectTexture, message.texLvlUpRank, ScaleMode.StretchToFill, true);
                            GUI.color = message.colorHeader * message.alphaCol;
                            GUI.skin.customStyles[1].fontSize = (int)(boxSide * message.fontSizeRank);
                            GUI.Label(message.rectText, string.Format("{0:0}", remote.playerControl.lvl.ToString()), "header_center");
                        }
                        break;

                    // Death box: its button appears once the fade-in has ended; on the first stage
                    // it ends the game, on later stages it revives the hero.
                    case eMessageType.revive:
                        GUI.color = Color.white * message.alphaCol;
                        GUI.DrawTexture(message.rectTexture, message.texDead, ScaleMode.StretchToFill, true);

                        if(message.state == eMessageState.stay)
                        {
                            GUI.color = Color.white;
                            if (arcade.stageIndex == 0)
                            {
                                if (GUI.Button(message.rectButtonCenter, message.texBtContinue, "button"))
                                {
                                    message.showGUI = false;
                                    message.requestActive = false;
                                    remote.gameSettingsControl.EndGame();
                                }
                            }
                            else
                            {
                                if (GUI.Button(message.rectButtonCenter, message.texBtRevive, "button"))
                                {
                                    message.showGUI = false;
                                    message.requestActive = false;

                                    // Reports the death with stage counted from 1, the level type,
                                    // hero level and the shop's level cap to Unity Analytics.
                                    Analytics.CustomEvent("playerDied",
                                        new Dictionary<string, object>
                                        { { "difficulty", arcade.difficulty },
                                        { "stage", arcade.stageIndex + 1 },
                                        { "dungeonType", dungeon.type },
                                        { "level", remote.playerControl.lvl },
                                        { "levelCap", remote.shopControl.shopInfo.levelCap }
                                    });

                                    // A death in a standard dungeon freezes the level and opens
                                    // the shop from death with the kill count divided by 250, so
                                    // 125 kills pass 0.5; ReviveAtCheckpoint continues once that
                                    // shop closes.
                                    if (dungeon.type == eLevelType.standard)
                                    {
                                        allEnemiesSleep = true;
                                        remote.spawnControl.SetEnemiesSleep();
                                        ambientLoopSpeaker.Stop();
                                        remote.tileEffectControl.CleanUp();
                                        remote.playerControl.DoT.Clear();
                                        remote.playerControl.AI.sleep = true;

                                        SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[(int)eDungeonEventSound.heroDeath]);

                                        LevelLoadingEvent.dungeonIsReadyToPlay = false;

                                        remote.targetInfoControl.InitEnemyInfo(null);

                                        int killCount = 0;
                                        foreach (int i in dungeon.stats.killedEnemies)
                                        {
                                            killCount += i;
                                        }

                                        remote.shopControl.InitShop(eShopFrom.death, ((float)killCount / 250f), 0); 
                                    }
                                    else if (dungeon.type == eLevelType.hell)
                                    {
                                        remote.gameSettingsControl.SaveArcadeGame(playerName);

                                        LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerHellgate;
                                        LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
                                        SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[(int)eDungeonEventSound.heroDeath]);
                                        InitLoadDungeon(eLevelType.hub);
                                    }
                                    else
                                    {
                                        Debug.Log("Player died in Hub");
                                    }
                                }
                            }
                        }
                        break;
                    case eMessageType.enterStage:
                        GUI.color = Color.white * message.alphaCol;
                        GUI.DrawTexture(message.rectTexture, message.texMsgStandard, ScaleMode.StretchToFill, true);

                        GUI.color = message.colorText * message.alphaCol;
                        GUI.skin.customStyles[4].fontSize = (int)(boxSide * message.fontSizeText);
                        GUI.Label(message.rectText, message.text, "normal_center");

                        GUI.color = message.colorHeader * message.alphaCol;
                        GUI.skin.customStyles[1].fontSize = (int)(boxSide * message.fontSizeHeader);
                        GUI.Label(message.rectHeader, message.header, "header_center");

                        // Continuing to the next stage saves the run and portrait, then raises
                        // stageIndex before InitLoadDungeon, so UpdateDungeonTier builds the next
                        // tier, the one the header named; loading starts at clean_dungeon and
                        // skips saving the current dungeon.
                        if (message.state == eMessageState.stay)
                        {
                            GUI.color = Color.white;
                            if (GUI.Button(message.rectButtonLeft, message.texBtContinue, "button"))
                            {
                                message.showGUI = false;
                                message.requestActive = false;

                                remote.gameSettingsControl.SaveArcadeGame(playerName);
                                remote.gameSettingsControl.SavePlayerPinUp();

                                arcade.stageIndex++;

                                LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
                                LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
                                SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[(int)eDungeonEventSound.door]);
                                InitLoadDungeon(eLevelType.standard);
                            }
                            // Cancel fades the box out instead of hiding it at once; showGUI
                            // clears when fadeOut ends, while requestActive is cleared
                            // immediately.
                            if (GUI.Button(message.rectButtonRight, message.texBtCancel, "button"))
                            {
                                message.startTime = Time.time;
                                message.state = eMessageState.fadeOut;

                                message.requestActive = false;
                            }
                        }
                        break;
                    case eMessageType.finishStage:
                        //messageCenter for finish dungeon
                        GUI.color = Color.white * message.alphaCol;
                        GUI.DrawTexture(message.rectTexture, message.texMsgStandard, ScaleMode.StretchToFill, true);

                        GUI.color = message.colorText * message.alphaCol;
                        GUI.skin.customStyles[4].fontSize = (int)(boxSide * message.fontSizeText);
                        GUI.Label(message.rectText, message.text, "normal_center");

                        GUI.color = message.colorHeader * message.alphaCol;
                        GUI.skin.customStyles[1].fontSize = (int)(boxSide * message.fontSizeHeader);
                        GUI.Label(message.rectHeader, message.header, "header_center");

                        if (message.state == eMessageState.stay)
                        {
                            GUI.color = Color.white;
                            // Finishing freezes the level like a death, records the play time only
                            // if the dungeon was not already cleared, and hands over to the reward
                            // controller's tier-up instead of loading a level here.
                            if (GUI.Button(message.rectButtonLeft, message.texBtContinue, "button"))
                            {
                                message.showGUI = false;
                                message.requestActive = false;

                                allEnemiesSleep = true;
                                remote.spawnControl.SetEnemiesSleep();
                                ambientLoopSpeaker.Stop();

                                if (!dungeon.stats.cleared)
                                {
                                    dungeon.stats.playtime = Time.time - dungeon.stats.startTime;
                                }
                                remote.tileEffectControl.CleanUp();
                                remote.playerControl.DoT.Clear();
                                remote.playerControl.AI.sleep = true;

                                SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[(int)eDungeonEventSound.heroDeath]);

                                LevelLoadingEvent.dungeonIsReadyToPlay = false;

                                remote.targetInfoControl.InitEnemyInfo(null);

                                remote.rewardControl.InitTierup();
                            }
                            if (GUI.Button(message.rectButtonRight, message.texBtCancel, "button"))
                            {
                                message.requestActive = false;

                                message.startTime = Time.time;
                                message.state = eMessageState.fadeOut;
                            }
                        }
                        break;
                    case eMessageType.gotoHell:
                        GUI.color = Color.white * message.alphaCol;
                        GUI.DrawTexture(message.rectTexture, message.texMsgStandard, ScaleMode.StretchToFill, true);
                        GUI.color = message.colorText * message.alphaCol;
                        GUI.skin.customStyles[4].fontSize = (int)(boxSide * message.fontSizeText);
                        GUI.Label(message.rectText, message.text, "normal_center");
                        GUI.color = message.colorHeader * message.alphaCol;
                        GUI.skin.customStyles[1].fontSize = (int)(boxSide * message.fontSizeHeader);
                        GUI.Label(message.rectHeader, message.header, "header_center");
                        if (message.state == eMessageState.stay)
                        {
                            GUI.color = Color.white;
                            // Entering the hell level saves the run and loads it through
                            // save_dungeon, spawning the hero at the level entry.
                            if (GUI.Button(message.rectButtonLeft, message.texBtContinue, "button"))
                            {
                                message.showGUI = false;
                                message.requestActive = false;

                                remote.gameSettingsControl.SaveArcadeGame(playerName);
                                remote.gameSettingsControl.SavePlayerPinUp();

                                LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerEntry;
                                LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
                                SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[(int)eDungeonEventSound.door]);
                                InitLoadDungeon(eLevelType.hell);
                            }
                            if (GUI.Button(message.rectButtonRight, message.texBtCancel, "button"))
                            {
                                message.requestActive = false;

                                message.startTime = Time.time;
                                message.state = eMessageState.fadeOut;
                            }
                        }
                        break;
                    case eMessageType.backToHub:
                        GUI.color = Color.white * message.alphaCol;
                        GUI.DrawTexture(message.rectTexture, message.texMsgStandard, ScaleMode.StretchToFill, true);
                        GUI.color = message.colorText * message.alphaCol;
                        GUI.skin.customStyles[4].fontSize = (int)(boxSide * message.fontSizeText);
                        GUI.Label(message.rectText, message.text, "normal_center");
                        GUI.color = message.colorHeader * message.alphaCol;
                        GUI.skin.customStyles[1].fontSize = (int)(boxSide * message.fontSizeHeader);
                        GUI.Label(message.rectHeader, message.header, "header_center");
                        if (message.state == eMessageState.stay)
                        {
                            GUI.color = Color.white;
                            // Leaving the hell level saves the run and loads the hub through
                            // save_dungeon, spawning the hero at the hellgate.
                            if (GUI.Button(message.rectButtonLeft, message.texBtContinue, "button"))
                            {
                                message.showGUI = false;
                                message.requestActive = false;

                                remote.gameSettingsControl.SaveArcadeGame(playerName);
                                remote.gameSettingsControl.SavePlayerPinUp();

                                LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerHellgate;
                                LevelLoadingEvent.stage = eLoadLevelStage.save_dungeon;
                                SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[(int)eDungeonEventSound.door]);
                                InitLoadDungeon(eLevelType.hub);
                            }
                            if (GUI.Button(message.rectButtonRight, message.texBtCancel, "button"))
                            {
                                message.requestActive = false;

                                message.startTime = Time.time;
                                message.state = eMessageState.fadeOut;
                            }
                        }
                        break;
                }
            }

            // The info box in the top right corner uses the stronger texture and pulses between
            // 1/3 and full brightness while hints are enabled.
            if (!gameSettings.showHints)
            {
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0f, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
                
            }
            else
            {
                float colBlink = (Mathf.Sin(Time.time * 5f) + 2f) / 3f;
                GUI.color = new Color(colBlink, colBlink, colBlink, 1f);
                GUI.DrawTexture(new Rect(Screen.width - boxSide, 0f, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
            }

            GUI.color = Color.white;
            // While the info box is held, a 70 percent black band 16 boxSides wide covers the
            // middle and three 4 boxSide wide info panels are drawn at left, centre and right.
            if (infoActive)
            {
                GUI.color = new Color(1f, 1f, 1f, 0.7f);
                GUI.DrawTexture(new Rect(Screen.width / 2 - 8f * boxSide, 0f, 16f * boxSide, Screen.height), texBlack, ScaleMode.StretchToFill);
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(0f, 0f, 4f * boxSide, Screen.height), texInfoLeft, ScaleMode.StretchToFill);
                GUI.DrawTexture(new Rect(Screen.width / 2 - 2f * boxSide, 0f, 4f * boxSide, Screen.height), texInfoCenter, ScaleMode.StretchToFill);
                GUI.DrawTexture(new Rect(Screen.width - 4f * boxSide, 0f, 4f * boxSide, Screen.height), texInfoRight, ScaleMode.StretchToFill);
            }
        }
    }
    #endregion

    #region Init
    /// <summary>
    /// Converts the inspector layouts in boxSide units into pixel rects once at start; a resolution
    /// change afterwards is not followed.
    /// </summary>
    private void InitGUI()
    {
        // Screen.height / 8 is integer division before the float store: 1080 gives 135, but 1050
        // gives 131 rather than 131.25.
        boxSide = Screen.height / 8;

        rectLoadingBar = new Rect(Screen.width / 2 - 5f * boxSide, 6.5f * boxSide, boxSide * 10f, boxSide * 0.5f);
        rectLoadingBarFill = new Rect(Screen.width / 2 - 3.5f * boxSide, 6.6f * boxSide, boxSide * 7f, boxSide * 0.28f);
        rectMinimapName = new Rect(posMinimapName.xMin * boxSide, posMinimapName.yMin * boxSide, posMinimapName.width * boxSide, posMinimapName.height * boxSide);
        // Score and label rects have zero size and are anchored at Screen.width minus xMin
        // boxSides, so their position is counted from the right edge.
        rectArcadeScore = new Rect(Screen.width - posArcadeScore.xMin * boxSide, posArcadeScore.yMin * boxSide, 0f, 0f);
        rectArcadeText = new Rect(Screen.width - posArcadeText.xMin * boxSide, posArcadeText.yMin * boxSide, 0f, 0f);
        rectDungeonClearedText = new Rect(Screen.width - posDungeonClearedText.xMin * boxSide, posDungeonClearedText.yMin * boxSide, 0f, 0f);

        rectFPS = new Rect(Screen.width, 0f, 0f, 0f);
        rectFPSbg = new Rect(Screen.width - 0.5f * boxSide, 0f, 0.5f * boxSide, 0.3f * boxSide);

        // Each hint is anchored by its orientation: 0 at the left edge, 1 at half the screen
        // width, 2 at the right edge; with width 1920, boxSide 135 and orientation 1, a texture
        // xMin of -2 lands at 960 - 270 = 690 px.
        for (int i = 0; i < tutorial.Length; i++)
        {
            float off = 0f;
            if (tutorial[i].orientation == 1)
            {
                off = Screen.width / 2;
            }
            else if (tutorial[i].orientation == 2)
            {
                off = Screen.width;
            }

            tutorial[i].rectTexture = new Rect(off + tutorial[i].posTexture.xMin * boxSide, tutorial[i].posTexture.yMin * boxSide, tutorial[i].posTexture.width * boxSide, tutorial[i].posTexture.height * boxSide);
            tutorial[i].rectText = new Rect(off + tutorial[i].posText.xMin * boxSide, tutorial[i].posText.yMin * boxSide, tutorial[i].posText.width * boxSide, tutorial[i].posText.height * boxSide);
            // The OK button sits one boxSide left of the text and slightly above it, and the text
            // box starts at that same corner and spans four boxSides.
            tutorial[i].rectOK = new Rect(off + tutorial[i].posText.xMin * boxSide - boxSide, tutorial[i].posText.yMin * boxSide - 0.14f * boxSide, boxSide, boxSide);
            tutorial[i].rectCancel = new Rect(off + tutorial[i].posText.xMin * boxSide + 2f*boxSide, tutorial[i].posText.yMin * boxSide - 0.14f * boxSide, boxSide, boxSide);
            tutorial[i].rectTextBox = new Rect(off + tutorial[i].posText.xMin * boxSide - boxSide, tutorial[i].posText.yMin * boxSide - 0.14f * boxSide, boxSide*4, boxSide);
        }
    }

    /// <summary>
    /// Sets up the message box for a type: fills layout rects and texts, then restarts the fade
    /// state machine; newDuration only matters for types that set stayTimer.
    /// </summary>
    public void InitOnScreenMessage(eMessageType newMessageType, List<string> newMessageTxt = null, eMessagePos msgPos = eMessagePos.up, float newDuration = 2.0f)
    {
        message.type = newMessageType;
        message.pos = msgPos;
        List<string> txt = newMessageTxt;

        // A single entry holding line breaks is split into one entry per line, changing the
        // caller's list: "A\nB\nC" appends A and B while shrinking the first entry to C, then
        // appends C and removes the first, leaving [A, B, C]; a break at index 0 is not split.
        if (txt != null)
        {
            if (txt.Count == 1)
            {
                if (txt[0].IndexOf("\n") > 0)
                {
                    do
                    {
                        txt.Add(txt[0].Substring(0, txt[0].IndexOf("\n")));
                        txt[0] = txt[0].Substring(txt[0].IndexOf("\n") + 1);
                    } while (txt[0].IndexOf("\n") > 0);
                    txt.Add(txt[0]);
                    txt.RemoveAt(0);
                }
            }
        }



        switch (message.type)
        {
            // Plain message whose vertical centre is 2, 3 or 5.5 boxSides down for up, center and
            // down; it needs a non-empty text list since the first entry becomes the text.
            case eMessageType.center:
                message.stayTimer = true;

                float yOff = 2 * boxSide;
                if (message.pos == eMessagePos.center)
                {
                    yOff = 3 * boxSide;
                }
                else if (message.pos == eMessagePos.down)
                {
                    yOff = 5.5f * boxSide;
                }

                // Box height uses integer division of the line count: 1 line gives 1 boxSide, 3
                // lines give 1 + 1 = 2 boxSides, 4 lines give 3.
                float height = (1 + (txt.Count / 2)) * boxSide;

                message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, yOff - height / 2f, 8f * boxSide, height);
                message.rectText = new Rect(Screen.width / 2, yOff - height / 3f, 0f, 0f);
                // The lines are joined back with line breaks into one text after the height was
                // computed from their count.
                message.text = txt[0];
                txt.RemoveAt(0);
                if (txt.Count > 0)
                {
                    foreach (string line in txt)
                    {
                        message.text += ("\n" + line);
                    }
                }
                break;
            case eMessageType.lvlUp:
                message.stayTimer = true;
                message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.14f * boxSide, 8f * boxSide, 4f * boxSide);
                message.rectText = new Rect(Screen.width / 2, 4.48f * boxSide, 0f, 0f);
                break;

            // The death box has no timer and sets requestActive, so it stays until its button is
            // pressed.
            case eMessageType.revive:
                message.stayTimer = false;
                message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 2.28f * boxSide, 8f * boxSide, 3.8f * boxSide);
                message.rectButtonCenter = new Rect(Screen.width / 2 - 1f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);
                message.requestActive = true;
                break;

            case eMessageType.enterStage:
                message.stayTimer = false;
                message.text = "Enter";
                // The header names the tier one above the current stage of the dungeon level for
                // this difficulty, so that tier list needs an entry at stageIndex + 1.
                message.header = gameLevel[arcade.dungeonIndexOnDifficulty[(int)arcade.difficulty]].tier.tierList[arcade.stageIndex + 1].nameID + " ?";
                message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
                message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
                message.rectHeader = new Rect(Screen.width / 2, 4.0f * boxSide, 0f, 0f);
                message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);
                message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);

                message.requestActive = true;
                break;
            case eMessageType.finishStage:
                message.stayTimer = false;
                message.text = "Dont forget your Loot! Finish";
                message.header = dungeon.nameID + " ?";

                message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
                message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
                message.rectHeader = new Rect(Screen.width / 2, 4.0f * boxSide, 0f, 0f);
                message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);
                message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);

                message.requestActive = true;
                break;
            case eMessageType.gotoHell:
                message.stayTimer = false;
                message.text = "Enter";
                message.header = "Dark Pit ?";

                message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
                message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
                message.rectHeader = new Rect(Screen.width / 2, 4.0f * boxSide, 0f, 0f);
                message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);
                message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);

                message.requestActive = true;
                break;

            case eMessageType.backToHub:
                message.stayTimer = false;
                message.text = "Leave";
                message.header = "Dark Pit ?";

                message.rectTexture = new Rect(Screen.width / 2 - 4f * boxSide, 3.5f * boxSide, 8f * boxSide, 1.35f * boxSide);
                message.rectText = new Rect(Screen.width / 2, 3.66f * boxSide, 0f, 0f);
                message.rectHeader = new Rect(Screen.width / 2, 4.0f * boxSide, 0f, 0f);
                message.rectButtonLeft = new Rect(Screen.width / 2 - 2.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);
                message.rectButtonRight = new Rect(Screen.width / 2 + 0.5f * boxSide, 5.36f * boxSide, 2f * boxSide, 1f * boxSide);

                message.requestActive = true;
                break;
        }


        // Every type restarts the fade from its start, even when a previous message is still
        // showing.
        message.stayDuration = newDuration;
        message.showGUI = true;
        message.state = eMessageState.fadeIn;
        message.startTime = Time.time;
    }

    /// <summary>
    /// Pushes the settings into the minimap and the hero's AI; needs a spawned hero, so it is
    /// called after loading or from the settings window.
    /// </summary>
    public void UpdateGameSettings()
    {
        // The scale falls linearly with the slider: value 0 gives 500, 0.5 gives 300 and 1 gives
        // 100.
        remote.minimapControl.minimapScale = 500f - gameSettings.minimapValue * 400f;
        remote.minimapControl.EnableRenderer(gameSettings.showMinimap);
        if (gameSettings.showMinimap)
        {
            Vector3 playerPos = remote.playerControl.transform.position;
            // The minimap takes world x and z doubled, the same mapping used in the finishing
            // stage.
            remote.minimapControl.UpdateMinimap(new Vector2(playerPos.x * 2f, playerPos.z * 2f), true);
        }

        remote.playerControl.AI.autoFightModeOn = gameSettings.autofight;
        remote.playerControl.AI.autofightStyle = gameSettings.autofightValue;
        remote.playerControl.AI.autoHealActive = gameSettings.autoheal;
        remote.playerControl.AI.autoHealPercent = gameSettings.autohealValue;
        remote.playerControl.AI.autoOpenChests = gameSettings.autoOpenChests;
        remote.playerControl.AI.autoOpenShrines = gameSettings.autoOpenShrines;
    }

    /// <summary>
    /// Copies the tier of the current stage into the shared dungeon and hub LevelClass of the
    /// current difficulty, so the same two objects describe a different stage each time; the hell
    /// level is not touched here.
    /// </summary>
    private void UpdateDungeonTier()
    {
        LevelClass dungeonLevel = gameLevel[arcade.dungeonIndexOnDifficulty[(int)arcade.difficulty]];
        // Both tier lists need an entry at stageIndex, which Start keeps at or below maxStage for
        // continued runs.
        TierClass dungeonTier = dungeonLevel.tier.tierList[arcade.stageIndex];
        LevelClass hubLevel = gameLevel[arcade.hubIndexOnDifficulty[(int)arcade.difficulty]];
        TierClass hubTier = hubLevel.tier.tierList[arcade.stageIndex];

        //names and layout
        dungeonLevel.nameID = dungeonTier.nameID;
        hubLevel.nameID = hubTier.nameID;
        dungeonLevel.sectorDir = dungeonTier.sectorDir;
        dungeonLevel.setType = dungeonTier.setType;
        dungeonLevel.spawnLvl = dungeonTier.lvl;
        hubLevel.pathToHub = hubTier.pathToHub;
        dungeonLevel.loadingScreen = dungeonTier.loadingScreen;
        hubLevel.loadingScreen = hubTier.loadingScreen;
        // ToArray gives the level its own arrays, and the entities are rebuilt by ImportEntities,
        // so runtime changes to them do not reach the tier asset.
        dungeonLevel.blueprints = dungeonTier.blueprint.ToArray();
        dungeonLevel.entities = ImportEntities(dungeonTier.entities);

        //enemies
        dungeonLevel.maxEnemyCount = dungeonTier.maxEnemyCount;
        dungeonLevel.enemyGroup = dungeonTier.enemyGroup.ToArray();
        dungeonLevel.championChance = dungeonTier.championChance;
        dungeonLevel.championMax = dungeonTier.championMax;
        dungeonLevel.championMaxSector = dungeonTier.championMaxSector;
        dungeonLevel.rareChance = dungeonTier.rareChance;
        dungeonLevel.rareMax = dungeonTier.rareMax;
        dungeonLevel.rareMaxSector = dungeonTier.rareMaxSector;

        //chests, hellgates and shrines
        dungeonLevel.maxChestCount = dungeonTier.maxChestCount;
        dungeonLevel.maxBreakableCount = dungeonTier.maxBreakableCount;
        dungeonLevel.treasureChance = dungeonTier.treasureChance;
        dungeonLevel.hellgateChance = dungeonTier.hellgateChance;
        hubLevel.hellgateChance = hubTier.hellgateChance;
        dungeonLevel.shrineChance = dungeonTier.shrineChance;
        // The shrine list object is kept and refilled, so other code holding this list sees the
        // new content.
        dungeonLevel.shrineList.Clear();
        foreach (LevelEditor.strShrine shrine in dungeonTier.shrineList)
        {
            dungeonLevel.shrineList.Add(shrine);
        }

        //rewards and messages
        dungeonLevel.experienceScale = dungeonTier.experienceScale;
        dungeonLevel.gold = dungeonTier.gold;
        dungeonLevel.startMessage = dungeonTier.startMessage;
        dungeonLevel.endMessage = dungeonTier.endMessage;

        //sound
        dungeonLevel.sfxOnLoaded = dungeonTier.sfxOnLoaded;
        dungeonLevel.sfxAmbientMusic = dungeonTier.sfxAmbientMusic;
        hubLevel.sfxOnLoaded = hubTier.sfxOnLoaded;
        hubLevel.sfxAmbientMusic = hubTier.sfxAmbientMusic;
        dungeonLevel.ambientLoop = dungeonTier.ambientLoop;
        hubLevel.ambientLoop = hubTier.ambientLoop;
        dungeonLevel.ambientClips = dungeonTier.ambientClips;
        hubLevel.ambientClips = hubTier.ambientClips;
        dungeonLevel.ambientDelay = dungeonTier.ambientDelay;
        hubLevel.ambientDelay = hubTier.ambientDelay;

        //light
        dungeonLevel.ambientLightIntensity = dungeonTier.ambientLightIntensity;
        hubLevel.ambientLightIntensity = hubTier.ambientLightIntensity;
        dungeonLevel.torchLightIntensity = dungeonTier.torchLightIntensity;
        hubLevel.torchLightIntensity = hubTier.torchLightIntensity;
        dungeonLevel.torchLightRange = dungeonTier.torchLightRange;
        hubLevel.torchLightRange = hubTier.torchLightRange;
        dungeonLevel.torchLightHeight = dungeonTier.torchLightHeight;
        hubLevel.torchLightHeight = hubTier.torchLightHeight;
    }

    /// <summary>
    /// Builds new runtime entity records from editor entries, copying position and descriptive
    /// fields while the enemy and trigger references start empty; an empty input gives an empty
    /// list.
    /// </summary>
    private List<LevelClass.strEntities> ImportEntities(List<LevelEditor.strEntities> entityList)
    {
        List<LevelClass.strEntities> imported = new List<LevelClass.strEntities>();
        if (entityList.Count > 0)
        {
            for (int i = 0; i < entityList.Count; i++)
            {
                var source = entityList[i].entity;

                LevelClass.strEntities newEntity = new LevelClass.strEntities();
                newEntity.pos = entityList[i].pos;
                newEntity.entity = new EntityClass();
                newEntity.entity.uniqueID = source.uniqueID;
                newEntity.entity.nameID = source.nameID;
                newEntity.entity.type = source.type;
                newEntity.entity.monClass = source.monClass;
                newEntity.entity.enemy = null;
                newEntity.entity.triggerPrefab = source.triggerPrefab;
                newEntity.entity.trigger = null;
                newEntity.entity.spawnLvl = source.lvl;
                newEntity.entity.triggerUniqueID = source.triggerUniqueID;
                newEntity.entity.triggerUniquePrefab = source.triggerUniquePrefab;
                newEntity.entity.questLinked = source.questLinked;
                imported.Add(newEntity);
            }
        }
        return imported;
    }

    /// <summary>
    /// Builds one LevelClass per LevelEditor asset under Resources/Game/ArcadeLevels; the array
    /// index becomes dungeonIndex, so the arcade index tables depend on the order LoadAll returns.
    /// </summary>
    private void InitializeLevels()
    {
        List<LevelEditor> editors = new List<LevelEditor>();
        editors.AddRange(Resources.LoadAll<LevelEditor>("Game/ArcadeLevels"));

        gameLevel = new LevelClass[editors.Count];
        for (int i = 0; i < editors.Count; i++)
        {
            LevelEditor editor = editors[i];
            LevelClass level = new LevelClass();
            gameLevel[i] = level;

            level.sectorDir = editor.sectorDir;
            level.setType = editor.setType;
            level.loadingScreen = editor.loadingScreen;
            level.nameID = editor.dungeonName;
            level.spawnLvl = editor.spawnLvl;
            level.type = editor.type;
            level.pathToHub = editor.pathToHub;
            level.pathToLevelAsset = editor.pathToThisLevelAsset;
            // Tier data is referenced here, while the per-stage values are copied in later by
            // UpdateDungeonTier.
            level.tierIndex = 0;
            if (editor.tier != null)
            {
                level.tier = editor.tier;
            }

            level.stats = new DungeonStatistics();
            // Kill and total counters get one slot per enemy quality, which ResetDungeonStats and
            // the damage-ratio view index by eEnemyQualityType.
            level.stats.killedEnemies = new int[Enum.GetNames(typeof(eEnemyQualityType)).Length];
            level.stats.totalEnemies = new int[Enum.GetNames(typeof(eEnemyQualityType)).Length];
            level.dungeonIndex = i;
            level.blueprints = editor.blueprints;
            level.hasCheckpoint = editor.hasCheckpoint;

            level.quest = editor.quest.ToArray();
            level.entities = new List<LevelClass.strEntities>();
            if (editor.entities.Count > 0)
            {
                level.entities = ImportEntities(editor.entities);
            }

            //enemies
            level.maxEnemyCount = editor.maxEnemyCount;
            level.enemyGroup = editor.enemyGroup.ToArray();
            level.championChance = editor.championChance;
            level.championMax = editor.championMax;
            level.championMaxSector = editor.championMaxSector;
            level.rareChance = editor.rareChance;
            level.rareMax = editor.rareMax;
            level.rareMaxSector = editor.rareMaxSector;

            //chests, hellgates and shrines
            level.maxBreakableCount = editor.maxBreakableCount;
            level.maxChestCount = editor.maxChestCount;
            level.randomChest = editor.randomChest.ToArray();
            level.treasureChance = editor.treasureChance;
            level.treasure = editor.treasure;
            level.hellgateChance = editor.hellgateChance;
            // A new empty LevelClass is stored first because the target level may not be built
            // yet; the second pass below replaces it.
            if (editor.hellgateLevel != null)
            {
                level.hellgateLevel = new LevelClass();
            }
            level.shrineChance = editor.shrineChance;
            level.shrineList = new List<LevelEditor.strShrine>();
            foreach (LevelEditor.strShrine shrine in editor.shrineList)
            {
                level.shrineList.Add(shrine);
            }

            //rewards and messages
            level.experienceScale = editor.experienceScale;
            level.gold = editor.gold;
            level.startMessage = editor.startMessage;
            level.endMessage = editor.endMessage;

            //sound
            level.sfxOnLoaded = editor.sfxOnLoaded;
            level.sfxAmbientMusic = editor.sfxAmbientMusic;
            level.ambientLoop = editor.ambientLoop;
            level.ambientClips = editor.ambientClips;
            level.ambientDelay = editor.ambientDelay;

            //light
            level.ambientLightIntensity = editor.ambientLightIntensity;
            level.torchLightIntensity = editor.torchLightIntensity;
            level.torchLightRange = editor.torchLightRange;
            level.torchLightHeight = editor.torchLightHeight;

            // The editor keeps a link to its runtime level so that the second pass can resolve
            // hellgate targets editor by editor.
            editor.thisLevelClass = level;
        }

        //link the hellgate levels, once all levels exist
        for (int i = 0; i < editors.Count; i++)
        {
            if (gameLevel[i].type != eLevelType.hell && editors[i].hellgateLevel != null)
            {
                gameLevel[i].hellgateLevel = editors[i].hellgateLevel.thisLevelClass;
            }
        }
    }

    #endregion

    #region Graphics/Shader
    /// <summary>
    /// Shows or hides the first renderer found in each floor item's body; with no floor list
    /// nothing happens.
    /// </summary>
    public void ShowFloorLoot(bool on)
    {
        if (remote.lootControl.floorItems != null)
        {
            foreach (LootClass l in remote.lootControl.floorItems)
            {
                l.body.GetComponentInChildren<Renderer>().enabled = on;
            }
        }
    }

    /// <summary>
    /// With clear set the scene is searched again, including inactive objects, which setup_PVS does
    /// after building new sectors; without it the cached list from the last search is reused.
    /// </summary>
    public void EnableParticles(bool on, bool clear = false)
    {
        if (clear)
            sectorParticle = UnityEngine.Object.FindObjectsOfType<Particle_Control>(true);

        foreach (Particle_Control p in sectorParticle)
        {
            p.EnableParticle(on);
        }
    }

    public void EnableFogMesh(bool on, bool clear = false)
    {
        if (clear)
            sectorFog = UnityEngine.Object.FindObjectsOfType<Fog_Control>(true);

        foreach (Fog_Control f in sectorFog)
        {
            f.EnableFog(on);
        }

        // Turning fog on restores the level's ambient intensity and dark colour; turning it off
        // multiplies the current intensity by 1.5, so two calls in a row with false give 0.8, then
        // 1.2, then 1.8.
        if (on)
        {
            ambientLight.intensity = dungeon.ambientLightIntensity;
            ambientLight.color = ambientColorDark;
        }
        else
        {
            ambientLight.intensity *= 1.5f;
            ambientLight.color = ambientColorLight;
        }
    }

    /// <summary>
    /// Torch shadows follow the quality level: 0 and 1 none, 2 hard, 3 and 4 soft; any other level
    /// leaves the shadow setting unchanged.
    /// </summary>
    public void SetShadowQuality(bool on)
    {
        if (on)
        {
            switch (QualitySettings.GetQualityLevel())
            {
                case 0: torchLight.shadows = LightShadows.None; break;
                case 1: torchLight.shadows = LightShadows.None; break;
                case 2: torchLight.shadows = LightShadows.Hard; break;
                case 3: torchLight.shadows = LightShadows.Soft; break;
                case 4: torchLight.shadows = LightShadows.Soft; break;
            }
        }
        else
        {
            torchLight.shadows = LightShadows.None;
        }
    }

    /// <summary>
    /// Forces per-pixel or per-vertex lighting on both scene lights.
    /// </summary>
    public void SetLightQualityHigh(bool on)
    {
        if (on)
        {
            torchLight.renderMode = LightRenderMode.ForcePixel;
            ambientLight.renderMode = LightRenderMode.ForcePixel;
        }
        else
        {
            torchLight.renderMode = LightRenderMode.ForceVertex;
            ambientLight.renderMode = LightRenderMode.ForceVertex;
        }
    }
    #endregion

    #region Sound
    /// <summary>
    /// Starts the crossfade back from event music to normal music in Update and cancels a fade-in
    /// still running.
    /// </summary>
    public void initStopEventMusic()
    {
        stopEventMusic = true;
        startEventMusic = false;
    }

    /// <summary>
    /// Prepares an AudioSource owned by another object: fully 3D by default with linear rolloff
    /// between 5 and 15 units, routed to the mixer group for its category; only Music also sets
    /// looping.
    /// </summary>
    public void SetupAudioSource(AudioSource newAudioSource, eAudioMixerType mixer, bool mode3D = true)
    {
        newAudioSource.playOnAwake = false;
        newAudioSource.rolloffMode = AudioRolloffMode.Linear;
        newAudioSource.minDistance = 5f;
        newAudioSource.maxDistance = 15f;
        newAudioSource.spatialBlend = mode3D ? 1f : 0f;

        switch (mixer)
        {
            case eAudioMixerType.Action:
                newAudioSource.outputAudioMixerGroup = mixerGame;
                break;
            case eAudioMixerType.Ambient:
                newAudioSource.outputAudioMixerGroup = mixerAmbient;
                break;
            case eAudioMixerType.Interface:
                newAudioSource.outputAudioMixerGroup = mixerUI;
                break;
            case eAudioMixerType.Music:
                newAudioSource.outputAudioMixerGroup = mixerMusic;
                newAudioSource.loop = true;
                break;
        }
    }

    /// <summary>
    /// Two modes: for a named sound type a random clip of its soundClip entry plays on that entry's
    /// speaker; for user the given clip plays on the given speaker; a user call without clip
    /// replays what speaker 0 holds.
    /// </summary>
    public void SfxPlay(eUIsoundType soundType, eUIspeakerType speaker = eUIspeakerType.ambient, AudioClip clip = null)
    {
        int speakerIndex = 0;
        if (soundType != eUIsoundType.user)
        {
            // Event music first: if normal music is at full volume the event speaker is muted; the
            // loading sound switches straight to event music, while any other event sound starts
            // the crossfade in Update.
            if (soundClip[(int)soundType].speakerType == eUIspeakerType.musicEvent)
            {
                if (soundPlayer[(int)eUIspeakerType.music].speaker.volume == 1f)
                {
                    soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume = 0;
                    soundPlayer[(int)eUIspeakerType.music].speaker.volume = 1f;
                }
                if (soundType == eUIsoundType.eventMusicLoading)
                {
                    soundPlayer[(int)eUIspeakerType.musicEvent].speaker.volume = 1f;
                    soundPlayer[(int)eUIspeakerType.music].speaker.volume = 0f;
                }
                else
                {
                    startEventMusic = true;
                    stopEventMusic = false;
                }
            }
            speakerIndex = (int)soundClip[(int)soundType].speakerType;
            soundPlayer[speakerIndex].speaker.clip = soundClip[(int)soundType].clip[UnityEngine.Random.Range(0, soundClip[(int)soundType].clip.Length)];
        }
        else if (clip != null)
        {
            speakerIndex = (int)speaker;
            soundPlayer[speakerIndex].speaker.clip = clip;            
        }
        soundPlayer[speakerIndex].speaker.Play();
    }

    /// <summary>
    /// Pauses one speaker, or every speaker when all is set; SfxUnPause below resumes only the
    /// music speaker.
    /// </summary>
    public void SfxPause(eUIspeakerType speaker = eUIspeakerType.ambient, bool all = false)
    {
        if (all)
        {
            for (int i = 0; i < Enum.GetNames(typeof(eUIspeakerType)).Length; i++)
            {
                soundPlayer[i].speaker.Pause();
            }
        }
        else
        {
            soundPlayer[(int)speaker].speaker.Pause();
        }
    }

    public void SfxUnPause()
    {
        soundPlayer[(int)eUIspeakerType.music].speaker.UnPause();
    }

    public bool SfxIsPlaying(eUIspeakerType speaker = eUIspeakerType.music)
    {
        return soundPlayer[(int)speaker].speaker.isPlaying;
    }
    #endregion

    #region Scene Management
    /// <summary>
    /// Removes the runtime objects of the current level: enemies, missiles, grenades, tile effects,
    /// the bait and running particle effects.
    /// </summary>
    private void CleanUpTempObjects()
    {
        remote.spawnControl.CleanUp();
        remote.missileControl.CleanUp();
        remote.grenadeControl.CleanUp();
        remote.tileEffectControl.CleanUp();
        remote.dungeonControl.removeBait();
        CleanParticleFX();
    }

    /// <summary>
    /// The hero is detached first because destroying a sector root also destroys its children;
    /// empty sector slots are skipped.
    /// </summary>
    private void CleanLevel()
    {
        if (remote.playerControl != null)
        {
            remote.playerControl.transform.parent = null;
            remote.playerControl.AI.sleep = true;
        }

        remote.lootControl.Reset();

        for (int i = 0; i < remote.dungeonControl.Sector.Length; i++)
        {
            if (remote.dungeonControl.Sector[i] != null)
            {
                Destroy(remote.dungeonControl.Sector[i].ROOT);
            }
        }
    }

    /// <summary>
    /// Starter equipment for a new run: a bow, a mace and a potion of low quality, each sold for 1,
    /// placed in the body slots and added to the hero; then the potion is refilled and stats
    /// recomputed.
    /// </summary>
    private void SetUpDefaultPlayer()
    {
        ItemClass item = new ItemClass();

        item = remote.itemControl.GetItem(eItemType.ranged, eItemQuality.lowQ, 1, eWeaponType.bow, true, 0, false);
        item.priceSell = 1;
        remote.inventoryControl.body[(int)eInvBodyItem.ranged] = item;
        remote.playerControl.AddItem(item, true);

        item = remote.itemControl.GetItem(eItemType.melee, eItemQuality.lowQ, 1, eWeaponType.mace, false, 0, false);
        item.priceSell = 1;
        remote.inventoryControl.body[(int)eInvBodyItem.melee] = item;
        remote.playerControl.AddItem(item, true);

        item = remote.itemControl.GetItem(eItemType.potion, eItemQuality.lowQ, 1, eWeaponType.all, false, 0, false);
        item.priceSell = 1;
        remote.inventoryControl.body[(int)eInvBodyItem.potion] = item;
        remote.playerControl.AddItem(item, true);

        remote.playerControl.potion.life = remote.playerControl.potion.lifeMax;
        remote.playerControl.updatePotionBar();
        remote.playerControl.UpdateStats();

        // Fills skill slots 4 and 3 and refreshes the skill buttons to match.
        remote.skillControl.skillsEquip[4] = new Vector2Int(0, 5);
        remote.skillControl.skillsEquip[3] = new Vector2Int(1, 3);
        remote.skillControl.UpdateSkillButtonControl();
    }
    #endregion

    /// <summary>
    /// Spawns a particle prefab at pos under the VIS object of the sector containing pos and plays
    /// its sound on the effect speaker; duration 0 means the effect lasts until its particle system
    /// stops.
    /// </summary>
    public void StartParticleFX(Vector3 pos, eParticleFX pType, float duration = 0f)
    {
        strParticleFX tmp = new strParticleFX();
        tmp.go = Instantiate(particleFX[(int)pType].go);
        tmp.go.transform.position = pos;
        // Pos2Sector must map pos to an existing sector, or the parent lookup fails.
        tmp.go.transform.parent = remote.dungeonControl.Sector[remote.dungeonControl.Pos2Sector(pos)].VIS.transform;
        tmp.particleSystem = tmp.go.transform.GetComponentInChildren<ParticleSystem>();
        tmp.startTime = Time.time;
        tmp.duration = duration;
        tmp.sfx = particleFX[(int)pType].sfx;
        activeParticleFX.Add(tmp);
        SfxPlay(eUIsoundType.user, eUIspeakerType.effect, tmp.sfx);
    }

    /// <summary>
    /// Walks the list backwards so removal keeps later indices valid; timed effects end when their
    /// duration has passed, untimed ones when their particle system has stopped.
    /// </summary>
    private void ManageParticleFX()
    {
        for (int i = activeParticleFX.Count - 1; i >= 0; i--)
        {
            strParticleFX fx = activeParticleFX[i];
            bool finished;
            if (fx.duration > 0f)
            {
                //timed effect
                finished = Time.time - fx.startTime > fx.duration;
            }
            else
            {
                //effect ends with its particle system
                finished = fx.particleSystem.isStopped;
            }

            if (finished)
            {
                Destroy(fx.go);
                activeParticleFX.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Destroys every live effect at once during level cleanup.
    /// </summary>
    private void CleanParticleFX()
    {
        foreach (strParticleFX p in activeParticleFX)
        {
            Destroy(p.go);
        }
        activeParticleFX.Clear();
    }

    [Serializable]
    public struct strParticleFX
    {
        /// <summary>
        /// Runtime record of one effect; in the inspector array only go and sfx are read, the rest
        /// is filled when the effect starts.
        /// </summary>
        public AudioClip sfx;
        public GameObject go;
        public ParticleSystem particleSystem;
        public float duration;
        public float startTime;
    }

    /// <summary>
    /// Arms a level load: freezes enemies, the hero and sounds, starts the loading music, hides the
    /// HUD and picks the target level; callers set LevelLoadingEvent.stage and spawnTypeToLoad
    /// beforehand, and the stages then run from Update.
    /// </summary>
    public void InitLoadDungeon(eLevelType type)
    {
        allEnemiesSleep = true;

        remote.spawnControl.SetEnemiesSleep();
        ambientLoopSpeaker.Stop();
        remote.tileEffectControl.CleanUp();
        if (remote.playerControl != null)
        {
            remote.playerControl.DoT.Clear();
            remote.playerControl.AI.sleep = true;
        }
        SfxPlay(eUIsoundType.eventMusicLoading);

        LevelLoadingEvent.dungeonIsReadyToPlay = false;
        LevelLoadingEvent.inProgress = true;
        LevelLoadingEvent.newGameStart = false;
        // A progress just above zero starts the bar almost empty until the first stage sets its
        // own value.
        LevelLoadingEvent.progress = 0.001f;

        ShowHUD(false);

        // Runs before the switch so the chosen level already carries the tier of the current
        // stageIndex.
        UpdateDungeonTier();
        switch (type)
        {
            case eLevelType.hub:
                LevelLoadingEvent.levelToLoad = gameLevel[arcade.hubIndexOnDifficulty[(int)arcade.difficulty]];
                break;
            case eLevelType.standard:
                LevelLoadingEvent.levelToLoad = gameLevel[arcade.dungeonIndexOnDifficulty[(int)arcade.difficulty]];
                break;
            case eLevelType.hell:
                LevelLoadingEvent.levelToLoad = gameLevel[arcade.hellIndexOnDifficulty[(int)arcade.difficulty]];
                // On Inferno the hell level spawns at the hero's own level, which needs a spawned
                // hero.
                if (arcade.difficulty == eGameDifficulty.Inferno)
                {
                    LevelLoadingEvent.levelToLoad.spawnLvl = remote.playerControl.lvl;
                }
                break;
        }
        loadingScreen = LevelLoadingEvent.levelToLoad.loadingScreen;
        showLoadingScreen = true;
    }

    // After a death in a dungeon, once the shop that follows it (GUI_shop from eShopFrom.death) closes: the hero rises at the
    // dungeon's checkpoint, in the dungeon as it was (the loading goes on from spawning the player; setup_player revives him).
    public void ReviveAtCheckpoint()
    {
        LevelLoadingEvent.spawnTypeToLoad = eSpawnType.playerCheckpoint;
        LevelLoadingEvent.newGameStart = false;
        // Loading then runs on from spawn_player as usual: setup_camera, for non-hub levels
        // create_enemies, then setup_PVS and the later stages.
        LevelLoadingEvent.stage = eLoadLevelStage.spawn_player;
        LevelLoadingEvent.progress = 0.44f;
        LevelLoadingEvent.inProgress = true;
    }

    /// <summary>
    /// Clears the statistics of the current dungeon in place; the counter arrays keep their length.
    /// </summary>
    public void ResetDungeonStats(bool onlyKills = false)
    {
        dungeon.stats.playtime = 0f;
        for (int i = 0; i < dungeon.stats.killedEnemies.Length; i++)
        {
            dungeon.stats.killedEnemies[i] = 0;
            dungeon.stats.totalEnemies[i] = 0;
        }
        dungeon.stats.openedChests = 0;
        dungeon.stats.totalChests = 0;
        dungeon.stats.lootedGold = 0;
        dungeon.stats.totalGold = 0;
        dungeon.stats.usedShrines = 0;
        dungeon.stats.totalShrines = 0;

        dungeon.stats.damageOutMelee = 0f;
        dungeon.stats.damageOutRanged = 0f;
        dungeon.stats.gotDamage = 0f;
        dungeon.stats.attackMelee = 0;
        dungeon.stats.attackRanged = 0;
        dungeon.stats.averagePlayTime = 0;

        dungeon.stats.gotHitMelee = 0;
        dungeon.stats.gotHitRanged = 0;
        dungeon.stats.gotHitTileEffect = 0;
    }

    /// <summary>
    /// Adds the push for the killed enemy's quality and restarts drain from zero, capping the meter
    /// at 1: 0.9 plus a push of 0.25 gives 1.
    /// </summary>
    public void PushSkillBoost(eEnemyQualityType enemyType)
    {
        skillBoost.value += skillBoost.killPush[(int)enemyType];
        skillBoost.drain = 0f;
        if (skillBoost.value > 1)
        {
            skillBoost.value = 1;
        }
    }

    /// <summary>
    /// Turns one boost stage on or off: its glow and flag follow, its attack speed and crit chance
    /// are added to or subtracted from the hero's totals, and drain restarts with the stage's drain
    /// factor.
    /// </summary>
    private void AdjustSkillBoost(int stage, bool add = true)
    {
        skillBoost.isActive[stage] = add;
        skillBoost.goGlow[stage].SetActive(add);
        int newASp = skillBoost.attackSpeed[stage];
        int newCrCh = skillBoost.critChance[stage];
        skillBoost.drain = 0f;
        // drainMod takes the factor of the stage adjusted last in a frame, so with several stages
        // changing at once the last one wins.
        skillBoost.drainMod = skillBoost.drainBase * skillBoost.drainModStage[stage];

        if(!add) //deactivate
        {
            newASp *= -1;
            newCrCh *= -1;
            if (stage > 0)
            {
                skillBoost.goGlow[stage-1].SetActive(true);
            }
        }
        else //activate
        {
            InitTutorialHint(4);

            skillBoost.particle.Play();
            SfxPlay(eUIsoundType.user, eUIspeakerType.skillBoost, skillBoost.clip[stage]);
            if (stage > 0)
            {
                skillBoost.goGlow[stage - 1].SetActive(false);
            }
        }

        remote.playerControl.setComp(remote.playerControl.component, eCompType.aSpeedTotal, (int)remote.playerControl.getComp(remote.playerControl.component, eCompType.aSpeedTotal) + newASp);
        remote.playerControl.setComp(remote.playerControl.component, eCompType.critChTotal, (int)remote.playerControl.getComp(remote.playerControl.component,eCompType.critChTotal) + newCrCh);
        remote.playerControl.UpdateStats();
    }

    /// <summary>
    /// Each frame stages whose trigger lies below the meter are switched on from highest to lowest,
    /// and stages whose trigger lies above it switched off from lowest up; with triggers 0.2, 0.4,
    /// 0.6, 0.8 and a meter of 0.65, stages 2, 1 and 0 come on in that order.
    /// </summary>
    private void ManageSkillBoost()
    {
        for (int i = 3; i >= 0; i--)
        {
            if (skillBoost.value > skillBoost.triggerValue[i])
            {
                if (!skillBoost.isActive[i])
                {
                    skillBoost.stayDelay = 5f;
                    AdjustSkillBoost(i);
                }
            }
        }
        for (int i = 0; i < 4; i++)
        {
            if (skillBoost.value < skillBoost.triggerValue[i])
            {
                if (skillBoost.isActive[i])
                {
                    AdjustSkillBoost(i, false);
                }
            }
        }

        // Drain grows by drainMod per second up to drainMax, but the meter only falls once
        // stayDelay, reset to 5 s at each activation, has run out; it then loses drain * deltaTime
        // per frame and stops at 0.
        skillBoost.drain += skillBoost.drainMod * Time.deltaTime;
        if (skillBoost.drain > skillBoost.drainMax)
        {
            skillBoost.drain = skillBoost.drainMax;
        }
        if (skillBoost.stayDelay < 0)
        {
            skillBoost.value -= skillBoost.drain * Time.deltaTime;
            if (skillBoost.value < 0)
            {
                skillBoost.value = 0f;
                skillBoost.drain = 0;
            }
        }
        skillBoost.stayDelay -= Time.deltaTime;

        // The meter texture offset is half the meter value, from 0 to 0.5.
        skillBoost.matEnergy.SetFloat("_vOffset", skillBoost.value / 2f);
    }

    public void SaveGame()
    {
        remote.gameSettingsControl.SaveArcadeGame(playerName);
    }
    public void SaveStash()
    {
        remote.gameSettingsControl.SaveStash();
    }

    /// <summary>
    /// Activates only the sectors listed in the PVS of the hero's current sector and deactivates
    /// all others, removing their enemies from the active list; needs a spawned hero.
    /// </summary>
    private void SetupPVS()
    {
        for (int i = 0; i < remote.dungeonControl.Sector.Length; i++)
        {
            if (remote.dungeonControl.Sector[i] != null)
            {
                bool match = false;
                foreach (int pvs in remote.dungeonControl.Sector[remote.playerControl.movement.sectorNow].PVS)
                {
                    if (i == pvs)
                    {
                        match = true;
                        break;
                    }
                }

                if (match)
                {
                    remote.dungeonControl.Sector[i].ROOT.SetActive(true);
                }
                else
                {
                    remote.dungeonControl.Sector[i].ROOT.SetActive(false);

                    foreach (Enemy_Control e in remote.dungeonControl.Sector[i].enemy)
                    {
                        remote.spawnControl.RemoveFromEnemyList(eEnemyList.active, e);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens or closes one window mode: opening hides the touch controls and clears none; closing
    /// restores none, the controls and a wait for mouse release only when every listed window is
    /// closed.
    /// </summary>
    public void setGUI(eGuiMode mode, bool state)
    {
        guiInfo[(int)mode].on = state;
        if (state)
        {
            controlsHUD.SetActive(false);
            SfxPlay(eUIsoundType.windowOpen);
            guiInfo[(int)eGuiMode.none].on = false;
        }
        else
        {
            SfxPlay(eUIsoundType.windowClose);
            if (!guiInfo[(int)eGuiMode.inventory].on
                && !guiInfo[(int)eGuiMode.trade].on
                && !guiInfo[(int)eGuiMode.skills].on
                && !guiInfo[(int)eGuiMode.cheat].on
                && !guiInfo[(int)eGuiMode.questLog].on
                && !guiInfo[(int)eGuiMode.options].on
                && !guiInfo[(int)eGuiMode.stash].on
                && !guiInfo[(int)eGuiMode.merchant].on
                && !guiInfo[(int)eGuiMode.crafting].on
                && !guiInfo[(int)eGuiMode.stats].on)
            {
                guiInfo[(int)eGuiMode.none].on = true;
                remote.inputControl.waitMouseUp = true;
                controlsHUD.SetActive(true);
            }
        }

        // A button still held when the window toggles is passed on as waitMouseUp, so the window
        // waits for its release before reacting to clicks.
        bool mouseHeldDown = false;
        if (Input.GetMouseButton(0))
        {
            mouseHeldDown = true;
        }

        switch (mode)
        {              
            case eGuiMode.inventory:
                remote.inventoryControl.guiActive = state;
                remote.inventoryControl.waitMouseUp = mouseHeldDown;
                remote.inventoryControl.bagNumber = 0;

                break;
            case eGuiMode.trade:
                remote.tradeControl.guiActive = state;
                remote.tradeControl.waitMouseUp = mouseHeldDown;

                break;
            // Skills and options hide the HUD while open; the skill tree also gets the current
            // hero looked up again.
            case eGuiMode.skills:
                if (state)
                {
                    remote.targetInfoControl.InitEnemyInfo(null);
                    remote.skillControl.remote.playerControl = InstanceFinder.Find<Player_Control>();
                }
                ShowHUD(!state);

                remote.skillControl.guiActive = state;
                remote.skillControl.waitMouseUp = mouseHeldDown;
                
                break;
            case eGuiMode.stats:
                remote.statControl.guiActive = state;
                break;
            case eGuiMode.questLog:
                remote.questControl.guiActive = state;
                break;
            case eGuiMode.options:
                if (state)
                {
                    remote.gameSettingsControl.oldGraphicsQuality = gameSettings.graphicsQuality;
                    remote.targetInfoControl.InitEnemyInfo(null);
                }
                ShowHUD(!state);

                remote.gameSettingsControl.guiActive = state;
                remote.gameSettingsControl.waitMouseUp = mouseHeldDown;

                break;
            case eGuiMode.stash:
                remote.stashControl.guiActive = state;
                remote.stashControl.bagNumber = 0;
                remote.stashControl.waitMouseUp = mouseHeldDown;

                break;
            case eGuiMode.merchant:
                remote.merchantControl.guiActive = state;
                remote.merchantControl.bagNumber = 0;
                remote.merchantControl.waitMouseUp = mouseHeldDown;

                break;
            case eGuiMode.crafting:
                remote.craftingControl.guiActive = state;
                remote.craftingControl.waitMouseUp = mouseHeldDown;
                break;
        }
    }

    /// <summary>
    /// Closes the windows one by one through setGUI, so each close also plays the close sound, then
    /// hides item info.
    /// </summary>
    private void CloseGUIInterfaces()
    {
        setGUI(eGuiMode.inventory, false);
        setGUI(eGuiMode.trade, false);
        setGUI(eGuiMode.skills, false);
        setGUI(eGuiMode.questLog, false);
        setGUI(eGuiMode.options, false);
        setGUI(eGuiMode.stats, false);
        setGUI(eGuiMode.merchant, false);
        setGUI(eGuiMode.cheat, false);
        setGUI(eGuiMode.stash, false);
        remote.itemInfoControl.toggleInfo(false);
    }

    #region Subordinates
    [Serializable]
    public struct strSoundClip
    {
        /// <summary>
        /// Entries of soundClip; its speakerType decides which speaker SfxPlay uses.
        /// </summary>
        public eUIsoundType soundType;
        public eUIspeakerType speakerType;
        public AudioClip[] clip;
    }

    struct structSoundPlayer
    {
        public eUIspeakerType speakerType;
        public AudioSource speaker;
    }

    [Serializable]
    public struct GUIInfo
    {
        public eGuiMode mode;
        public bool on;
    }

    /// <summary>
    /// Queues a floating number at the screen position of pos; nothing is queued when damage
    /// numbers are turned off.
    /// </summary>
    public void InitDamageMessage(Vector3 pos, DamageClass damage, bool crit = false, bool missed = false, bool blocked = false)
    {
        if (gameSettings.showDamageNumbers)
        {
            strDamageMessage damageMsg = new strDamageMessage();
            damageMsg.pos = gameCamera.WorldToScreenPoint(pos);
            // The screen point is flipped into GUI space, then jittered by -0.2 to 0 boxSides in x
            // and -1.2 to 0.8 in y so that hits in one place do not stack.
            damageMsg.pos.y = Screen.height - damageMsg.pos.y;
            damageMsg.pos.x += UnityEngine.Random.Range(-0.2f, 0f) * boxSide;
            damageMsg.pos.y += UnityEngine.Random.Range(-1.2f, 0.8f) * boxSide;

            // The text checks missed before blocked, while the colour further down checks crit
            // first.
            if (missed)
            {
                damageMsg.damage = "miss";
            }
            else if (blocked)
            {
                damageMsg.damage = "block";
            }
            else
            {
                damageMsg.damage = ((int)damage.scale).ToString();
            }
            damageMsg.progress = 0f;
            // The text is centred by shifting left half its width at one boxSide per character:
            // "128" with boxSide 135 is 405 px wide and moves 202.5 px left.
            damageMsg.width = damageMsg.damage.Length * boxSide;
            damageMsg.pos.x -= damageMsg.width / 2f;
            damageMsg.scale = 1f;

            // Crits, misses and blocks are drawn 1.4 times larger in fixed colours; normal hits
            // are coloured by damage type.
            if (crit || missed || blocked)
            {
                damageMsg.scale = 1.4f;
                if (crit)
                {
                    damageMsg.color = new Color(1f, 0.5f, 0f, 1f);
                }
                else if (missed)
                {
                    damageMsg.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                }
                else if (blocked)
                {
                    damageMsg.color = new Color(1f, 0f, 0f, 1f);
                }
            }
            else
            {
                switch (damage.type)
                {
                    case eDamageType.physic:
                        damageMsg.color = new Color(1f, 1f, 0f, 1f); break;
                    case eDamageType.fire:
                        damageMsg.color = new Color(1f, 0.68f, 0f, 1f); break;
                    case eDamageType.poison:
                        damageMsg.color = new Color(0.15f, 1f, 0.23f, 1f); break;
                    case eDamageType.ice:
                        damageMsg.color = Color.cyan; break;
                }
            }
            damageList.Add(damageMsg);
        }
    }

    struct strDamageMessage
    {
        public Vector2 pos;
        public string damage;
        public float progress;
        public float width;
        public Color color;
        public float scale;
    }

    /// <summary>
    /// Applies the torch height, range and intensity and the ambient intensity of the current
    /// dungeon to the scene lights.
    /// </summary>
    private void AdjustDynamicLight()
    {
        //additional dynamic light
        torchLight.transform.localPosition = new Vector3(torchLight.transform.localPosition.x, dungeon.torchLightHeight, torchLight.transform.localPosition.z);
        torchLight.range = dungeon.torchLightRange;
        torchLight.intensity = dungeon.torchLightIntensity;

        ambientLight.intensity = dungeon.ambientLightIntensity;
    }

    /// <summary>
    /// Called from Update while loading; each call handles the current stage, sets the next one and
    /// raises progress for the bar.
    /// </summary>
    private void ManageLevelLoadingEvent()
    {
        loadingBarScale = LevelLoadingEvent.progress;
        switch (LevelLoadingEvent.stage)
        {
            // The dungeon is saved only when a hero exists, the run is on its last stage and the
            // target is not a standard dungeon; the unbraced if governs only the save call.
            case eLoadLevelStage.save_dungeon:
                if (remote.playerControl != null)
                {
                    if((arcade.stageIndex == arcade.maxStage) && LevelLoadingEvent.levelToLoad.type != eLevelType.standard)
                    remote.dungeonControl.SaveDungeon();
                }               
                LevelLoadingEvent.stage = eLoadLevelStage.clean_dungeon;
                LevelLoadingEvent.progress = 0.1f;
                break;

            // Temporary objects go first, then the hero is detached and the sectors destroyed.
            case eLoadLevelStage.clean_dungeon:
                CleanUpTempObjects();
                CleanLevel();
                LevelLoadingEvent.stage = eLoadLevelStage.init_dungeon;
                LevelLoadingEvent.progress = 0.12f;
                break;


            // The target becomes the current dungeon here; a saved copy is looked up only on the
            // last stage, by identity of the LevelClass object, and a later match in the list
            // replaces an earlier one.
            case eLoadLevelStage.init_dungeon:
                dungeon = LevelLoadingEvent.levelToLoad;

                int mySaveIndex = -1;
                if (remote.dungeonControl.dungeonSaveList.Count > 0 && (arcade.stageIndex == arcade.maxStage))
                {
                    for (int i = 0; i < remote.dungeonControl.dungeonSaveList.Count; i++)
                    {
                        if (ReferenceEquals(remote.dungeonControl.dungeonSaveList[i].dungeon, dungeon))
                        {
                            mySaveIndex = i;
                        }
                    }
                }

                // Without a save the level is built from scratch starting with create_sectors;
                // with one it is restored by load_dungeon, which skips all building stages.
                if (mySaveIndex < 0)
                {
                    dungeon.stats.loaded = false;
                    LevelLoadingEvent.stage = eLoadLevelStage.create_sectors;
                }
                else
                {
                    dungeon.stats.loaded = true;
                    LevelLoadingEvent.savedDungeon = remote.dungeonControl.dungeonSaveList[mySaveIndex];
                    LevelLoadingEvent.stage = eLoadLevelStage.load_dungeon;
                }
                LevelLoadingEvent.progress = 0.13f;

                break;

            case eLoadLevelStage.load_dungeon:
                remote.dungeonControl.LoadDungeon(LevelLoadingEvent.savedDungeon);
                LevelLoadingEvent.stage = eLoadLevelStage.spawn_player;
                LevelLoadingEvent.progress = 0.40f;
                break;

            case eLoadLevelStage.create_sectors:
                if (dungeon.type == eLevelType.hub)
                {
                    remote.dungeonControl.CreateSectorHub();
                }
                else
                {
                    remote.dungeonControl.CreateSectors();
                }
                LevelLoadingEvent.stage = eLoadLevelStage.create_placeholder;
                LevelLoadingEvent.progress = 0.25f;
                break;

            case eLoadLevelStage.create_placeholder:
                remote.dungeonControl.EditPlaceholder();
                LevelLoadingEvent.stage = eLoadLevelStage.create_triggerActions;
                LevelLoadingEvent.progress = 0.30f;
                break;

            case eLoadLevelStage.create_triggerActions:
                remote.dungeonControl.CreateTriggerActions();
                LevelLoadingEvent.stage = eLoadLevelStage.create_nodes;
                LevelLoadingEvent.progress = 0.32f;
                break;


            // The hub has no enemy spawns, so it goes straight from tiles to the minimap.
            case eLoadLevelStage.create_nodes:
                remote.dungeonControl.CreateTiles();

                if (dungeon.type == eLevelType.hub)
                {
                    LevelLoadingEvent.stage = eLoadLevelStage.create_minimap;
                }
                else
                {
                    LevelLoadingEvent.stage = eLoadLevelStage.create_spawns;
                }
                LevelLoadingEvent.progress = 0.35f;
                break;

            case eLoadLevelStage.create_spawns:
                remote.dungeonControl.CreateEnemySpawnNormal();
                if (dungeon.type != eLevelType.hub)
                {
                    LevelLoadingEvent.stage = eLoadLevelStage.create_minimap;
                }
                else
                {
                    LevelLoadingEvent.stage = eLoadLevelStage.spawn_player;
                    LevelLoadingEvent.progress = 0.44f;
                }
                LevelLoadingEvent.progress = 0.39f;
                break;

            case eLoadLevelStage.create_minimap:
                remote.minimapControl.CreateMinimap(remote.dungeonControl.mapRange, remote.dungeonControl.tileMap);
                LevelLoadingEvent.stage = eLoadLevelStage.spawn_player;
                LevelLoadingEvent.progress = 0.44f;
                break;


            // The first load creates the hero and marks a new game start, since only then is
            // playerControl null; later loads move the existing hero to the spawn type.
            case eLoadLevelStage.spawn_player:
                if (remote.playerControl == null)
                {
                    LevelLoadingEvent.newGameStart = true;
                    remote.playerControl = remote.spawnControl.SpawnPlayer(1, LevelLoadingEvent.spawnTypeToLoad);
                }
                else
                {
                    remote.spawnControl.RespawnPlayer(LevelLoadingEvent.spawnTypeToLoad);
                }
                // Every controller that works on the hero gets the reference here, since none of
                // them has it before the first spawn.
                remote.skillButtonControl.playerControl = remote.playerControl;
                remote.cameraControl.playerControl = remote.playerControl;
                remote.missileControl.playerControl = remote.playerControl;
                remote.tileEffectControl.playerControl = remote.playerControl;
                remote.inputControl.playerControl = remote.playerControl;
                remote.inventoryControl.playerControl = remote.playerControl;
                remote.craftingControl.playerControl = remote.playerControl;
                remote.statControl.playerControl = remote.playerControl;
                remote.itemInfoControl.playerControl = remote.playerControl;
                remote.merchantControl.playerControl = remote.playerControl;
                remote.stashControl.playerControl = remote.playerControl;
                remote.tradeControl.playerControl = remote.playerControl;
                LevelLoadingEvent.stage = eLoadLevelStage.setup_camera;
                LevelLoadingEvent.progress = 0.45f;

                break;

            // Non-hub levels spawn enemies sector by sector in later frames; the hub skips to PVS
            // setup.
            case eLoadLevelStage.setup_camera:
                if (dungeon.type != eLevelType.hub)
                {
                    LevelLoadingEvent.stage = eLoadLevelStage.create_enemies;
                    LevelLoadingEvent.progress = 0.46f;
                    LevelLoadingEvent.sectorIndex = 0;
                    LevelLoadingEvent.enemyIndex = 0;
                    LevelLoadingEvent.enemyCount = remote.dungeonControl.enemyCount;
                }
                else
                {
                    LevelLoadingEvent.stage = eLoadLevelStage.setup_PVS;
                    LevelLoadingEvent.progress = 0.86f;
                    LevelLoadingEvent.enemyIndex = 0;
                }
                    
                break;

            // One sector per frame, with empty slots skipped; progress runs from 0.46 towards
            // 0.86, so sector 10 of 20 gives 0.46 + 0.4 * 0.5 = 0.66.
            case eLoadLevelStage.create_enemies:
                if (LevelLoadingEvent.sectorIndex == remote.dungeonControl.Sector.Length)
                {
                    LevelLoadingEvent.stage = eLoadLevelStage.setup_PVS;
                    LevelLoadingEvent.progress = 0.86f;
                    LevelLoadingEvent.enemyIndex = 0;
                }
                else
                {
                    if (remote.dungeonControl.Sector[LevelLoadingEvent.sectorIndex] != null)
                    {
                        remote.spawnControl.SpawnEnemySector(LevelLoadingEvent.sectorIndex);
                        LevelLoadingEvent.progress = 0.46f + 0.4f * ((float)LevelLoadingEvent.sectorIndex / (float)remote.dungeonControl.Sector.Length);
                    }

                    LevelLoadingEvent.sectorIndex++;
                }
                break;

            // Fog and particles are searched again because the new sectors brought new instances,
            // then PVS decides which sectors stay active.
            case eLoadLevelStage.setup_PVS:
                EnableFogMesh(gameSettings.showFogMesh, true);
                EnableParticles(gameSettings.showWeatherParticles, true);
                SetupPVS();
                LevelLoadingEvent.stage = eLoadLevelStage.setup_player;
                LevelLoadingEvent.progress = 0.9f;
                break;

            case eLoadLevelStage.setup_player:
                // A new game start either restores the saved hero of a continued run that has
                // reached the hub before, at full life, or gives default gear and starting gold;
                // the stash is loaded, or saved once to create it.
                if (LevelLoadingEvent.newGameStart)
                {
                    if (gameSettings.continueArcadeSession && arcade.deflowered)
                    {
                        remote.gameSettingsControl.LoadArcadeGame(savedArcadeGame.player_name);
                        remote.playerControl.life = remote.playerControl.lifeMax;
                    }
                    else
                    {
                        SetUpDefaultPlayer();
                        remote.inventoryControl.gold = arcade.startGold;

                    }

                    if(!remote.gameSettingsControl.LoadStash())
                    {
                        remote.gameSettingsControl.SaveStash();
                    }
                }
                // In the hub the hero holsters his gear with a red lifebar; elsewhere an auto or
                // unset attack mode becomes melee, ranged or fist, in that order of preference, by
                // the weapons equipped.
                if (dungeon.type == eLevelType.hub)
                {
                    remote.playerControl.animator.SetFloat("attackMode", 5f);
                    remote.playerControl.HolsterAllEquip();
                    remote.playerControl.lifebarColor = new Color(1f, 0f, 0f, 1f);
                }
                else
                {
                    if (remote.playerControl.AI.attackMode == eAttackMode.auto || remote.playerControl.AI.attackMode == eAttackMode.none)
                    {
                        if (remote.playerControl.attEquip[(int)eAttackMode.melee].weapon)
                        {
                            remote.playerControl.AI.attackMode = eAttackMode.melee;
                        }
                        else if (remote.playerControl.attEquip[(int)eAttackMode.ranged].weapon)
                        {
                            remote.playerControl.AI.attackMode = eAttackMode.ranged;
                        }
                        else
                        {
                            remote.playerControl.AI.attackMode = eAttackMode.fist;
                        }
                    }
                    remote.playerControl.SetAnimStats();
                }
                remote.playerControl.animator.SetFloat("walkSpeed", remote.playerControl.movement.speed / 4f);
                remote.playerControl.animator.SetFloat("idleWalkFactor", 0f);
                // A hero who died is revived here at full life with the respawn effect, and the
                // time is kept so finishing waits for the animation.
                if (remote.playerControl.AI.spawnAfterDeath)
                {
                    remote.playerControl.life = remote.playerControl.lifeMax;
                    remote.playerControl.AI.dead = false;
                    remote.playerControl.AI.spawnAfterDeath = false;
                    remote.playerControl.animator.SetTrigger("respawn");
                    StartParticleFX(remote.playerControl.transform.position, eParticleFX.respawn);
                    LevelLoadingEvent.respawnStartTime = Time.time;
                }
                LevelLoadingEvent.stage = eLoadLevelStage.update_quests;
                LevelLoadingEvent.progress = 0.94f;
                break;

            // Quests of the level are created and level-linked quests updated before NPCs are
            // initialized.
            case eLoadLevelStage.update_quests:
                foreach (QuestEditor quest in dungeon.quest)
                {
                    remote.questControl.CreateQuest(quest);
                }
                remote.questControl.UpdateDungeonLinkedQuests(dungeon);
                LevelLoadingEvent.stage = eLoadLevelStage.init_NPCs;
                break;

            case eLoadLevelStage.init_NPCs:
                NPC[] NPCs = FindObjectsOfType<NPC>();
                foreach(NPC n in NPCs)
                {
                    n.Initialize();
                }
                LevelLoadingEvent.stage = eLoadLevelStage.init_sound;
                LevelLoadingEvent.progress = 0.99f;
                break;

            // Ends the loading music started in InitLoadDungeon, starts the level's ambient loop
            // and random clips, and on touch screens raises ambient light by half.
            case eLoadLevelStage.init_sound:
                initStopEventMusic();

                //this is an ambient Loop
                if(dungeon.ambientLoop != null)
                {
                    ambientLoopSpeaker.clip = dungeon.ambientLoop;
                    ambientLoopSpeaker.Play();
                }

                //random ambient sfx
                ambientClips = dungeon.ambientClips;
                ambientDelay = dungeon.ambientDelay;
                ambientLastTime = Time.time;

                if (isTouchScreen)
                {
                    ambientLight.intensity = dungeon.ambientLightIntensity * 1.5f;
                }
                if (LevelLoadingEvent.levelToLoad.sfxAmbientMusic != null)
                {
                   SfxPlay(eUIsoundType.user, eUIspeakerType.music, LevelLoadingEvent.levelToLoad.sfxAmbientMusic);
                }
                // Unused assets are released, and placeholders still in the scene are logged and
                // destroyed immediately.
                Resources.UnloadUnusedAssets();
                Placeholder[] placeholders = FindObjectsOfType<Placeholder>();
                if (placeholders.Length > 0)
                {
                    Debug.Log("there are still " + placeholders.Length + " Placeholders left in the Level:");
                    for (int i = 0; i < placeholders.Length; i++)
                    {
                        Debug.Log("destroyed :" + placeholders[i].name);
                        DestroyImmediate(placeholders[i].gameObject);
                    }
                }

                // The camera is moved onto the hero before the loading screen is removed, then the
                // lights are set from the level and settings.
                InstanceFinder.Find<CameraMovement>().transform.position = remote.playerControl.transform.position;
                showLoadingScreen = false;
                AdjustDynamicLight();
                SetShadowQuality(gameSettings.renderShadows);
                SetLightQualityHigh(gameSettings.lightQualityHigh);



                LevelLoadingEvent.stage = eLoadLevelStage.finishing;
                break;

            case eLoadLevelStage.finishing:
                // Waits 1.5 s after a revive; when no revive happened this load, respawnStartTime
                // holds an older value and the wait is normally already over.
                if (Time.time - LevelLoadingEvent.respawnStartTime > 1.5f) //wait for lvlUp animation
                {
                    LevelLoadingEvent.inProgress = false;
                    LevelLoadingEvent.dungeonIsReadyToPlay = true;
                    dungeon.stats.cleared = false;
                    // Timing of the run and the portal sound apply only to standard dungeons.
                    if (dungeon.type == eLevelType.standard)
                    {
                        dungeon.stats.startTime = Time.time;
                        arcade.timeStart = Time.time;
                        arcade.timeDurationDungeon = dungeon.stats.averagePlayTime;
                        SfxPlay(eUIsoundType.user, eUIspeakerType.select, sfxDungeonEvent[(int)eDungeonEventSound.portal]);
                    }
                    ShowHUD(true);

                    // Once per new game: settings are applied to the hero, cooldowns reset, unique
                    // and set items gathered and the first hint of the chain started.
                    if (LevelLoadingEvent.newGameStart)
                    {
                        UpdateGameSettings();
                        remote.skillButtonControl.ResetCooldowns(-1);
                        remote.itemControl.GetAllUniqueItems();
                        remote.itemControl.GetAllSetItems();

                        InitTutorialHint(2);
                    }
                    allEnemiesSleep = false;

                    List<string> txt = new List<string>();
                    // Dungeons show their start message for 4 s; the hub shows a stage message and
                    // saves the run.
                    if (dungeon.type == eLevelType.standard || dungeon.type == eLevelType.hell)
                    {
                        remote.minimapControl.UpdateMinimap(new Vector2(remote.playerControl.transform.position.x * 2f, remote.playerControl.transform.position.z * 2f), true);
                        remote.minimapControl.EnableRenderer(gameSettings.showMinimap);
                        txt.Add(dungeon.startMessage);
                        InitOnScreenMessage(eMessageType.center, txt, eMessagePos.down, 4f);
                    }
                    else if (dungeon.type == eLevelType.hub)
                    {
                        remote.minimapControl.EnableRenderer(false);
                        // On the last stage the hub opens the switch as the save recorded and
                        // raises the difficulty limit by one step, only when the limit still
                        // equals the difficulty just finished.
                        if (arcade.stageIndex == arcade.maxStage)
                        {
                            InstanceFinder.Find<SwitchObjects>().EnableSwitch(arcade.sgOpen, false);

                            txt.Add("You mastered all Stages on " + arcade.difficulty.ToString());

                            if (arcade.difficulty == eGameDifficulty.Atrium && gameSettings.difficultyLimit == eGameDifficulty.Atrium)
                            {
                                gameSettings.difficultyLimit = eGameDifficulty.Purgatory;
                                txt.Add("Now you can play on Difficulty Purgatory");

                            }
                            else if (arcade.difficulty == eGameDifficulty.Purgatory && gameSettings.difficultyLimit == eGameDifficulty.Purgatory)
                            {
                                gameSettings.difficultyLimit = eGameDifficulty.Inferno;
                                txt.Add("Now you can play on Difficulty Inferno");
                            }
                            else
                            {
                                txt.Add("Try to make a better Score");
                            }
                            txt.Add("by starting a new Game from Main Menu");

                            InitOnScreenMessage(eMessageType.center, txt, eMessagePos.down, 8f);
                        }
                        else
                        {
                            txt.Add("Prepare for next Stage");
                            txt.Add("You can sell or buy Items");
                            txt.Add("and repair your Equipment");
                            InitOnScreenMessage(eMessageType.center, txt, eMessagePos.down, 3f);
                        }
                        // Reaching the hub marks the run so that it is continued from the hub next
                        // time; game, stash, settings and portrait are saved, with
                        // continueArcadeSession cleared in the saved settings.
                        arcade.deflowered = true;
                        SaveGame();
                        SaveStash();
                        gameSettings.continueArcadeSession = false;
                        FileIO.SaveGameSettings(gameSettings);
                        remote.gameSettingsControl.SavePlayerPinUp();
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Starts a hint only when hints are shown and it was never triggered before, and stops any
    /// other hint that is still waiting or showing by marking it done.
    /// </summary>
    public void InitTutorialHint(int index)
    {
        if (gameSettings.showHints && !tutorial[index].triggered)
        {
            hintsActive = true;
            tutorial[index].triggered = true;
            tutorial[index].timeStarted = Time.time;
            tutorial[index].started = true;

            for (int i = 0; i < tutorial.Length; i++)
            {
                if (i != index && tutorial[i].triggered)
                {
                    if (tutorial[i].started || tutorial[i].active)
                    {
                        tutorial[i].started = false;
                        tutorial[i].active = false;
                        tutorial[i].done = true;
                    }
                }
            }
        }
    }




    /// <summary>
    /// The HUD is moved 10 units up instead of being deactivated, so its objects keep running while
    /// hidden.
    /// </summary>
    public void ShowHUD(bool isVisible)
    {
        if (isVisible)
        {
            HUD.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        else if (!isVisible)
        {
            HUD.transform.localPosition = new Vector3(0f, 10f, 0f);
        }
    }

    /// <summary>
    /// Hides the HUD, closes every window, turns hints off, unlocks touch and clears the target
    /// info.
    /// </summary>
    public void HideInterfaces()
    {
        Debug.Log("Hide Interfaces");
        ShowHUD(false);
        CloseGUIInterfaces();
        gameSettings.showHints = false;
        hintsLockScreenTouch = false;
        InstanceFinder.Find<GUI_target>().InitEnemyInfo(null);
    }
    #endregion
}
