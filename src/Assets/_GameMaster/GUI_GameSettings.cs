/*
 * Runs the in-game options screen, which has Audio, Game and Video tabs drawn with Unity's
 * immediate-mode GUI. It also saves and loads the stash and the arcade run. Initialize copies the
 * stored settings from Game_Control.gameSettings into local fields, creates five demo audio
 * sources, and then calls InitGUI to lay out every rectangle. While guiActive is true, Update
 * turns mouse drags into slider values, and OnGUI draws the controls and applies checkbox clicks.
 * Edits stay local until SaveGameSettings copies them back and writes them to disk, which happens
 * on cancel and on exit. The persistence methods turn items to and from StoryData.ItemSave
 * records, with two-slot items stored once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Initialize must run before guiActive is set, because Update and OnGUI index arrays and
/// rectangles that only Initialize and InitGUI create; a later change of screen size needs another
/// InitGUI call to rebuild the layout.
/// </summary>
public class GUI_GameSettings : MonoBehaviour
{
	//TEXTURES
	public Texture2D texBtInfo;
	public Texture2D texBtInfoStrong;
	public Texture2D texInfo;
	/// <summary>
	/// Set by a click on the top-left corner box; while it is true, Update ignores every other
	/// input until the left button is released, and OnGUI hides the cancel button.
	/// </summary>
	bool infoActive=false;
	public GUISkin guiSkinIblis;
	public Texture2D texLoadingScreen;
	public Texture2D texLoadingText;
	public Texture2D texWindow;
	public Texture2D texButtonExit;
	public Texture2D texButtonDiscard;
	/// <summary>
	/// Built by InitGUI as a box two cells wide, centred on the bottom row of the eight-row grid;
	/// it is shared by both exit branches in OnGUI.
	/// </summary>
	Rect rectButtonExit;
	public Texture2D texButtonCancel;
	Rect rectButtonCancel;
	public Texture2D texBlack;

	//Menu
	public Texture2D texMarker;
	/// <summary>
	/// One marker rectangle per tab; the active tab draws the marker texture, and the others place
	/// an invisible button over the same area.
	/// </summary>
	Rect[] rectMenuMarker;
	public float posMenuMarkerHeight;
	Rect[] rectMenuText;
	public float posMenuTextHeight;
	public float fontSizeMenuText;
	public Color colorMenuText;
	public Color colorMenuTextSelected;

	[Header("AUDIO")]
	//Audio
	public Texture2D texBarFrame;
	public Texture2D texBarBg;
	Rect[] rectAudioBar;
	/// <summary>
	/// Inspector value in box units; InitGUI reads only its yMin and adds the row index, so the
	/// five mixer rows stack one box apart.
	/// </summary>
	public Rect posAudioBar;
	public Color colorBarFrame;
	public Color colorBarBg;
	public Texture2D texBarEnergy;
	Rect[] rectAudioBarEnergy;
	public Rect posAudioBarEnergy;
	public Color colorBarEnergyOn;
	public Color colorBarEnergyOff;
	public Texture2D texButtonSlide;
	public Texture2D texButtonSlideGlow;
	Rect[] rectAudioButtonSlide;
	public Rect posAudioButtonSlide;
	public Texture2D texButtonMuteOn;
	public Texture2D texButtonMuteOff;
	/// <summary>
	/// One texture per mixer. It holds texButtonMuteOn while the matching audioMute entry is true
	/// and texButtonMuteOff otherwise, and every place that flips audioMute also swaps this
	/// texture.
	/// </summary>
	Texture2D[] texButtonMute;
	Rect[] rectButtonMute;
	public Rect posButtonMute;
	Rect[] rectAudioText;
	public Rect posAudioText;
	public float fontSizeAudioText;
	public Color colorAudioText;

	[Header("GAME")]
	//Game
	public Texture2D texCheckBoxOn;
	public Texture2D texCheckBoxOff;
	/// <summary>
	/// Each checkbox texture mirrors one bool below and is reassigned at every toggle and in
	/// Initialize; a bool changed without its texture would show the wrong state until the next
	/// Initialize.
	/// </summary>
	Texture2D texMinimapCheckbox;
	Texture2D texAutoFightCheckbox;
	Texture2D texAutoHealCheckbox;
	Texture2D texAutoOpen1Checkbox;
	Texture2D texAutoOpen2Checkbox;
	Texture2D texShowDamageCheckbox;
	Texture2D texShowTargetOutlineCheckbox;
	Texture2D texAutoStatCheckbox;
	Texture2D texTutorialCheckbox;
	Texture2D texParticlesCheckbox;
	Texture2D texShowFogMeshCheckbox;
	Texture2D texLightQualityHighCheckBox;
	Texture2D texRenderShadowsCheckBox;
	Texture2D texShowLootCheckBox;
	Texture2D texShowFPSCheckbox;

	public Rect posMinimapText;
	Rect rectMinimapText;
	Rect rectMinimapCheckbox;
	public Rect posMinimapCheckbox;
	Rect rectMinimapBar;
	public Rect posMinimapBar;
	Rect rectMinimapEnergy;
	public Rect posMinimapEnergy;
	Rect rectMinimapHeader;
	public Rect posMinimapHeader;

	[Header("Autofight")]
	public Rect posAutofightText;
	Rect rectAutofightText;
	Rect rectAutofightCheckbox;
	public Rect posAutofightCheckbox;
	Rect rectAutofightBar;
	public Rect posAutofightBar;
	Rect rectAutofightEnergy;
	public Rect posAutofightEnergy;
	Rect rectAutofightHeader;
	public Rect posAutofightHeader;

	[Header("Autoheal")]
	public Rect posAutohealText;
	Rect rectAutohealText;
	Rect rectAutohealCheckbox;
	public Rect posAutohealCheckbox;
	Rect rectAutohealBar;
	public Rect posAutohealBar;
	Rect rectAutohealEnergy;
	public Rect posAutohealEnergy;
	Rect rectAutohealHeader;
	public Rect posAutohealHeader;

	[Header("AutoOpen")]
	public Rect posAutoOpenText;
	Rect rectAutoOpenText;
	Rect rectAutoOpen1Text;
	public Rect posAutoOpen1Text;
	Rect rectAutoOpen1Checkbox;
	public Rect posAutoOpen1Checkbox;
	Rect rectAutoOpen2Text;
	public Rect posAutoOpen2Text;
	Rect rectAutoOpen2Checkbox;
	public Rect posAutoOpen2Checkbox;

	[Header("Show")]
	public Rect posShowText;
	Rect rectShowText;
	Rect rectShowDamageText;
	public Rect posShowDamageText;
	Rect rectShowDamageCheckbox;
	public Rect posShowDamageCheckbox;
	Rect rectShowTargetOutlineText;
	public Rect posShowTargetOutlineText;
	Rect rectShowTargetOutlineCheckbox;
	public Rect posShowTargetOutlineCheckbox;

	[Header("Misc")]
	Rect rectAutoStatText;
	public Rect posAutoStatText;
	Rect rectAutoStatCheckbox;
	public Rect posAutoStatCheckbox;
	Rect rectTutorialText;
	public Rect posTutorialText;
	Rect rectTutorialCheckbox;
	public Rect posTutorialCheckbox;
	/// <summary>
	/// Side of one layout cell in pixels, equal to an eighth of the screen height. Every rectangle,
	/// font size and hit area scales from it.
	/// </summary>
	float boxSide;

	[Header("Video")]
	//Video
	public Rect posGraphicsQualityText;
	Rect rectGraphicsQualityText;
	/// <summary>
	/// Names for the five quality steps, indexed by graphicsQuality (0 to 4). This array and both
	/// posGraphicsQualityName arrays need at least five entries, because InitGUI and OnGUI read
	/// indices 0 to 4.
	/// </summary>
	public string[] graphicsQualityName;
	public Rect[] posGraphicsQualityName;
	Rect[] rectGraphicsQualityName;
	public Rect[] posGraphicsQualityNameSelected;
	Rect[] rectGraphicsQualityNameSelected;
	public Rect posChangeWarning;
	Rect rectChangeWarning;
	Rect rectGraphicsQualityBar;
	public Rect posGraphicsQualityBar;
	Rect rectGraphicsQualityEnergy;
	public Rect posGraphicsQualityEnergy;

	public Rect posShowFPSText;
	Rect rectShowFPSText;
	public Rect posShowFPSCheckbox;
	Rect rectShowFPSCheckbox;
	Rect rectFPS;

	Rect rectParticlesText;
	public Rect posParticlesText;
	Rect rectParticlesCheckbox;
	public Rect posParticlesCheckbox;

	Rect rectFogText;
	public Rect posFogText;
	Rect rectFogCheckbox;
	public Rect posFogCheckbox;

	Rect rectShadowsText;
	public Rect posShadowsText;
	Rect rectShadowsCheckbox;
	public Rect posShadowsCheckbox;

	Rect rectLightQualityHighText;
	public Rect posLightQualityHighText;
	Rect rectLightQualityHighCheckbox;
	public Rect posLightQualityHighCheckbox;

	Rect rectShowLootText;
	public Rect posShowLootText;
	Rect rectShowLootCheckbox;
	public Rect posShowLootCheckbox;

	[Header("Variables")]
	//Game
	public int mouseDownGame=0; // 0=free, 1=minimap, 2=autofight, 3=autoheal
	public bool showMinimap;
	public float minimapValue;
	public bool autofight;
	public float autofightValue;
	public bool autoheal;
	public float autohealValue;
	public bool autoOpenChests;
	public bool autoOpenShrines;
	public bool showDamageNumbers;
	public bool showTargetVisualisation;
	public bool adjustStatsForItems;
	public bool showHints;
	/// <summary>
	/// Slider step from 0 to 4, kept in range by the clamp and snap formula in Update.
	/// </summary>
	public int graphicsQuality;
	/// <summary>
	/// When it differs from graphicsQuality, the Video tab shows the flashing restart warning.
	/// </summary>
	public int oldGraphicsQuality;
	public bool showWeatherParticles;
	public bool showFogMesh;
	public bool showFps;
	public bool showFloorLoot;
	public bool renderShadows;
	public bool lightQualityHigh;

	//Control
	public bool guiActive = false;
	/// <summary>
	/// Chooses which tab Update handles for drags and which one OnGUI draws. Initialize sets it to
	/// Game.
	/// </summary>
	public eOptionsMenu activeMenu;
	/// <summary>
	/// Divisor used when drawing the audio fill bars. It is set to 1 so that stored volumes in the
	/// range 0 to 1 map straight to the fill.
	/// </summary>
	float audioVolumeMax;
	/// <summary>
	/// Per-mixer volume from 0 to 1, indexed by the numeric value of eAudioMixerType. It is written
	/// by SetAudioVolume and copied to gameSettings by SaveGameSettings.
	/// </summary>
	public float[] audioVolume;
	/// <summary>
	/// Volume held while a mixer is muted. The mute button stores the current volume here and
	/// restores it on unmute, and the muted bar and knob are drawn from it.
	/// </summary>
	public float[] audioVolumeSave;
	public bool[] audioMute;
	Game_Control gameControl;
	GUI_shop shopControl;
	GUI_Inventory inventoryControl;
	item_control itemControl;
	GUI_Skilltree skillControl;
	GUI_stash stashControl;
	Quest_Manager questControl;
	/// <summary>
	/// Five demo AudioSources added to this GameObject, one per mixer group. SetAudioVolume starts
	/// them and StopAudioDemo stops them.
	/// </summary>
	private AudioSource[] thisAudio;
	public AudioClip[] testClip;
	/// <summary>
	/// Exposed mixer parameter names, indexed like thisAudio and audioVolume, so their order must
	/// follow the numeric order of eAudioMixerType.
	/// </summary>
	string[] mixerName;
	/// <summary>
	/// Once EndGame sets it, OnGUI draws only the loading screen and no controls.
	/// </summary>
	bool exitGame = false;
	/// <summary>
	/// While true, Update does nothing but clear it on the next left-button release, which keeps a
	/// click that opened the screen from also acting on a control.
	/// </summary>
	public bool waitMouseUp=false;
	Color colorBGVideo = new Color(1f,1f,1f,0.4f); //daylight

	//mouse
	bool mouseDown = false;
	Vector2 mousePos;
	/// <summary>
	/// Mixer row being dragged; it is chosen on mouse-down and used by every drag frame until
	/// release.
	/// </summary>
	eAudioMixerType mouseOnAudio;

	//demo
	bool demoIsPlaying = false;
	float demoDuration;
	float demoStart;

	//debug
	Vector2 oldMousePos;
	/// <summary>
	/// Shared by two uses. On the Game tab it holds the mouse x divided into 50-pixel steps, and on
	/// the Video tab it holds the last quality step; in both cases a change plays the scroll tick.
	/// </summary>
	float oldValue;

	/// <summary>
	/// Copies every stored setting from gameControl.gameSettings into local fields and matching
	/// checkbox textures, creates and routes the demo audio sources, pushes the stored volumes to
	/// the mixers, and then builds the layout. It needs Game_Control and the other controllers to
	/// be findable through InstanceFinder, and needs at least five entries in testClip and in the
	/// per-mixer arrays of gameSettings.
	/// </summary>
	public void Initialize()
	{
		// Five slots, one per graphics quality step; InitGUI fills them.
		rectGraphicsQualityName = new Rect[5];
		rectGraphicsQualityNameSelected = new Rect[5];
		activeMenu = eOptionsMenu.Game;
		gameControl = InstanceFinder.Find<Game_Control>();
		shopControl = InstanceFinder.Find<GUI_shop>();
		inventoryControl = InstanceFinder.Find<GUI_Inventory>();
		itemControl = InstanceFinder.Find<item_control>();
		skillControl = InstanceFinder.Find<GUI_Skilltree>();
		stashControl = InstanceFinder.Find<GUI_stash>();
		questControl = InstanceFinder.Find<Quest_Manager>();
		audioVolumeMax = 1f;

		//setup Audio


		audioVolume = new float[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		audioVolumeSave = new float[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		audioMute = new bool[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		thisAudio = new AudioSource[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		texButtonMute = new Texture2D[System.Enum.GetNames(typeof(eAudioMixerType)).Length];


		// Each mixer gets its own AudioSource on this GameObject, playing testClip[tI] as a sample
		// of that channel.
		for (int tI=0; tI<5; tI++)
		{
			thisAudio[tI] = gameObject.AddComponent<AudioSource>();
			thisAudio[tI].clip = testClip[tI];
		}

		// Routes every demo source through its mixer group, so a source's volume follows the
		// slider of that group and the master group.
		thisAudio[(int)eAudioMixerType.Master].outputAudioMixerGroup = gameControl.mixerMaster;
		thisAudio[(int)eAudioMixerType.Music].outputAudioMixerGroup = gameControl.mixerMusic;
		thisAudio[(int)eAudioMixerType.Ambient].outputAudioMixerGroup = gameControl.mixerAmbient;
		thisAudio[(int)eAudioMixerType.Interface].outputAudioMixerGroup = gameControl.mixerUI;
		thisAudio[(int)eAudioMixerType.Action].outputAudioMixerGroup = gameControl.mixerGame;

		mixerName = new string[]{"VolumeMaster", "VolumeMusic", "VolumeAmbient", "VolumeUI", "VolumeGame"};


		for (int i=0; i<5; i++)
		{
			audioVolume[i] = gameControl.gameSettings.audioVolume[i];
			audioVolumeSave[i] = gameControl.gameSettings.audioVolumeSave[i];
			audioMute[i] = gameControl.gameSettings.audioMute[i];

			// Maps the 0 to 1 volume onto the mixer's decibel scale by v*100-80. For example, 0
			// gives -80 dB, 0.8 gives 0 dB and 1 gives +20 dB.
			thisAudio[i].outputAudioMixerGroup.audioMixer.SetFloat(mixerName[i],  (audioVolume[i]*100f)-80f);

			if (audioMute[i])	//check if muted, show deactivated
			{
				texButtonMute[i] = texButtonMuteOn;
			}else
			{
				texButtonMute[i] = texButtonMuteOff;

			}
		}

		//Game
		minimapValue = gameControl.gameSettings.minimapValue;
		showMinimap = gameControl.gameSettings.showMinimap;
		if (showMinimap)
			texMinimapCheckbox = texCheckBoxOn;
		else
			texMinimapCheckbox = texCheckBoxOff;

		autofightValue = gameControl.gameSettings.autofightValue;
		autofight = gameControl.gameSettings.autofight;
		if (autofight)
			texAutoFightCheckbox = texCheckBoxOn;
		else
			texAutoFightCheckbox = texCheckBoxOff;

		autohealValue = gameControl.gameSettings.autohealValue;
		autoheal = gameControl.gameSettings.autoheal;
		if (autoheal)
			texAutoHealCheckbox = texCheckBoxOn;
		else
			texAutoHealCheckbox = texCheckBoxOff;

		autoOpenChests = gameControl.gameSettings.autoOpenChests;
		if (autoOpenChests)
			texAutoOpen1Checkbox = texCheckBoxOn;
		else
			texAutoOpen1Checkbox = texCheckBoxOff;
		autoOpenShrines = gameControl.gameSettings.autoOpenShrines;
		if (autoOpenShrines)
			texAutoOpen2Checkbox = texCheckBoxOn;
		else
			texAutoOpen2Checkbox = texCheckBoxOff;

		showDamageNumbers = gameControl.gameSettings.showDamageNumbers;
		if (showDamageNumbers)
			texShowDamageCheckbox = texCheckBoxOn;
		else
			texShowDamageCheckbox = texCheckBoxOff;
		showTargetVisualisation = gameControl.gameSettings.showTargetVisualisation;
		if (showTargetVisualisation)
			texShowTargetOutlineCheckbox = texCheckBoxOn;
		else
			texShowTargetOutlineCheckbox = texCheckBoxOff;

		adjustStatsForItems = gameControl.gameSettings.adjustStatsForItems;
		if (adjustStatsForItems)
			texAutoStatCheckbox = texCheckBoxOn;
		else
			texAutoStatCheckbox = texCheckBoxOff;

		showHints = gameControl.gameSettings.showHints;
		if (showHints)
			texTutorialCheckbox = texCheckBoxOn;
		else
			texTutorialCheckbox = texCheckBoxOff;

		// The quality step has no checkbox; its slider is drawn straight from this integer.
		graphicsQuality = gameControl.gameSettings.graphicsQuality;

		lightQualityHigh = gameControl.gameSettings.lightQualityHigh;
		if (lightQualityHigh)
			texLightQualityHighCheckBox = texCheckBoxOn;
		else
			texLightQualityHighCheckBox = texCheckBoxOff;

		renderShadows = gameControl.gameSettings.renderShadows;
		if (renderShadows)
			texRenderShadowsCheckBox = texCheckBoxOn;
		else
			texRenderShadowsCheckBox = texCheckBoxOff;

		showFogMesh = gameControl.gameSettings.showFogMesh;
		if (showFogMesh)
			texShowFogMeshCheckbox = texCheckBoxOn;
		else
			texShowFogMeshCheckbox = texCheckBoxOff;

		showWeatherParticles = gameControl.gameSettings.showWeatherParticles;
		if (showWeatherParticles)
			texParticlesCheckbox = texCheckBoxOn;
		else
			texParticlesCheckbox = texCheckBoxOff;

		showFloorLoot = gameControl.gameSettings.showFloorLoot;
		if (showFloorLoot)
			texShowLootCheckBox = texCheckBoxOn;
		else
			texShowLootCheckBox = texCheckBoxOff;

		showFps = gameControl.gameSettings.showFps;
		if (showFps)
			texShowFPSCheckbox = texCheckBoxOn;
		else
			texShowFPSCheckbox = texCheckBoxOff;

		// Runs last; the layout does not depend on the values loaded above, but it must exist
		// before the first OnGUI.
		InitGUI();
	}

	/// <summary>
	/// Turns Input.mousePosition, which counts from the bottom left, into GUI coordinates, which
	/// count from the top left, by flipping y against Screen.height.
	/// </summary>
	Vector2 mousePosGUI()
	{
		return new Vector2(Input.mousePosition.x, Screen.height-Input.mousePosition.y);
	}

	/// <summary>
	/// Handles all mouse interaction for the sliders and the info overlay. OnGUI handles the
	/// buttons and checkboxes. A press inside a slider's hit area sets mouseDown, and the following
	/// frames recompute the value from the mouse x until the left button is released.
	/// </summary>
	void Update() //GUI Interaction
	{
		if (guiActive)
		{
			// Swallows input until the button that opened the screen is released.
			if (waitMouseUp)
			{
				if (Input.GetMouseButtonUp(0))
					waitMouseUp = false;
			}
			else //everything else
			{
				if (infoActive) //if Info is open, all else is blocked
				{
					if (Input.GetMouseButtonUp(0))
						infoActive = false;
				}else
				{
					if (mouseDown)
					{
						mousePos = mousePosGUI();
						if (oldMousePos != mousePos) ////update only on change
						{
							oldMousePos = mousePos;
							switch (activeMenu)
							{
							case eOptionsMenu.Audio:
							{
								// Recomputes the volume of the mixer picked at mouse-down; the row
								// cannot change during a drag.
								SetAudioVolume(mouseOnAudio, mousePos.x);
								if (Input.GetMouseButtonUp(0))
									mouseDown = false;
							}break;
							case eOptionsMenu.Game:

								// Value = clamp01((mouseX - bar.xMin) / bar.width). For example,
								// with xMin 690 and width 675, a mouse at 1027.5 gives 0.5;
								// positions left or right of the bar clamp to 0 or 1.
								if (mouseDownGame==1)
								{
									minimapValue = Mathf.Clamp01((mousePos.x-rectMinimapEnergy.xMin)/rectMinimapEnergy.width);
								}else if (mouseDownGame==2)
								{
									autofightValue = Mathf.Clamp01((mousePos.x-rectAutofightEnergy.xMin)/rectAutofightEnergy.width);
								}else if (mouseDownGame==3)
								{
									autohealValue = Mathf.Clamp01((mousePos.x-rectAutohealEnergy.xMin)/rectAutohealEnergy.width);
								}

								// Ends the drag inside this case as well; the check after the
								// switch also ends it when the mouse has not moved.
								if (Input.GetMouseButtonUp(0))
									mouseDown = false;
								
								// Plays a scroll tick each time the pointer crosses a 50-pixel
								// column, whichever Game slider is being dragged.
								if (oldValue != (int)(mousePos.x/50f))
								{
									oldValue = (int)(mousePos.x/50f);
									gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
								}
								break;
							case eOptionsMenu.Video:
								// Snaps the bar fraction f to the nearest quarter with
								// (int)((f+0.125)*4). For example, f 0.1 gives 0.9 and step 0; f
								// 0.2 gives 1.3 and step 1; f 1 gives 4.5 and step 4. The step
								// therefore stays between 0 and 4.
								graphicsQuality = (int)((Mathf.Clamp01((mousePos.x-rectGraphicsQualityEnergy.xMin)/rectGraphicsQualityEnergy.width)+0.125f)*4f);
								// Compares the new step with oldValue, so the tick plays once per
								// step change rather than once per mouse move.
								if (oldValue != graphicsQuality)
								{
									oldValue = graphicsQuality;
									gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
								}
								

								break;
							}
						
						}

						//mouseup disable all desired controls alike

						if (Input.GetMouseButtonUp(0))
							mouseDown = false;

					} else if (Input.GetMouseButtonDown(0))
					{
						// On a press, the top-left info box wins over every tab; the corner is
						// tested whatever tab is active, though OnGUI draws the info button and
						// overlay only on the Game tab.
						mousePos = mousePosGUI();
						//register 
						//info
						if (new Rect(0, 0, boxSide, boxSide).Contains(mousePosGUI()))
							infoActive = true;
						else switch (activeMenu)
						{

						case eOptionsMenu.Audio:
						{
							// A first test against one area spanning all five rows (five boxes
							// tall, widened by half a box on each side) before the row is found
							// below. The widening keeps the knob, which is drawn centred on the
							// value, grabbable at 0 and at 1.
							if (new Rect(rectAudioBarEnergy[0].xMin-0.5f*boxSide, rectAudioBarEnergy[0].yMin, rectAudioBarEnergy[0].width +boxSide, 5*boxSide).Contains(mousePos))
							{
								for (int a=0; a<5; a++)
								{
									// Finds the row under the pointer. If no row matches,
									// mouseOnAudio keeps the mixer from the previous drag.
									if (new Rect(rectAudioBarEnergy[a].xMin-0.5f*boxSide, rectAudioBarEnergy[a].yMin, rectAudioBarEnergy[a].width +boxSide, boxSide).Contains(mousePos))
									{
										mouseOnAudio = (eAudioMixerType)a;
										break;
									}
								}
								mouseDown = true;
								if (audioMute[(int)mouseOnAudio]) //if Mute: unmute
								{
									audioMute[(int)mouseOnAudio] = false;
									texButtonMute[(int)mouseOnAudio] = texButtonMuteOff;
								}

								// Grabbing a muted bar unmutes it without restoring
								// audioVolumeSave; the new volume comes from the click position
								// right away.
								SetAudioVolume(mouseOnAudio, mousePos.x);		
							}
						}break;
						case eOptionsMenu.Game:
						{
							// Tested in the order minimap, autofight, autoheal; only the first
							// area hit starts a drag, and mouseDownGame records which slider it
							// was so the drag frames update the right value.
							if (new Rect(rectMinimapEnergy.xMin-0.5f*boxSide, rectMinimapEnergy.yMin, rectMinimapEnergy.width +boxSide, boxSide).Contains(mousePos))
							{		
								minimapValue = Mathf.Clamp01((mousePos.x-rectMinimapEnergy.xMin)/rectMinimapEnergy.width);
								mouseDown = true;
								mouseDownGame = 1;
								gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
							}else if (new Rect(rectAutofightEnergy.xMin-0.5f*boxSide, rectAutofightEnergy.yMin, rectAutofightEnergy.width +boxSide, boxSide).Contains(mousePos))
							{		
								autofightValue = Mathf.Clamp01((mousePos.x-rectAutofightEnergy.xMin)/rectAutofightEnergy.width);
								mouseDown = true;
								mouseDownGame = 2;
								gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
							}else if (new Rect(rectAutohealEnergy.xMin-0.5f*boxSide, rectAutohealEnergy.yMin, rectAutohealEnergy.width +boxSide, boxSide).Contains(mousePos))
							{		
								autohealValue = Mathf.Clamp01((mousePos.x-rectAutohealEnergy.xMin)/rectAutohealEnergy.width);
								mouseDown = true;
								mouseDownGame = 3;
								gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
							}

						}break;
						case eOptionsMenu.Video:
						{
								// The same half-box margin as the other sliders; the step uses the
								// same snap formula as the drag branch.
								if (new Rect(rectGraphicsQualityEnergy.xMin-0.5f*boxSide, rectGraphicsQualityEnergy.yMin, rectGraphicsQualityEnergy.width +boxSide, boxSide).Contains(mousePos))
								{		
									graphicsQuality = (int)((Mathf.Clamp01((mousePos.x-rectGraphicsQualityEnergy.xMin)/rectGraphicsQualityEnergy.width)+0.125f)*4f);
									mouseDown = true;
									gameControl.SfxPlay(eUIsoundType.listScroll, eUIspeakerType.ambient);
								}

						}break;

						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets a mixer's volume either from a screen x (the default) or, when posXisVolume is true,
	/// directly from a 0 to 1 value, as the mute button does. The volume is pushed to the mixer at
	/// once, and a volume above zero starts the demo clip so the player hears the change.
	/// </summary>
	void SetAudioVolume(eAudioMixerType mixer, float posX, bool posXisVolume=false)
	{
		if (posXisVolume)
		{
			audioVolume[(int)mixer] = posX;
		}else
		{
			// Row 0's bar is used for every mixer; InitGUI gives all five energy bars the same
			// xMin and width, so only the row's y differs.
			audioVolume[(int)mixer] = Mathf.Clamp01((posX-rectAudioBarEnergy[0].xMin)/rectAudioBarEnergy[0].width);
		}
		thisAudio[(int)mixer].outputAudioMixerGroup.audioMixer.SetFloat(mixerName[(int)mixer],  (audioVolume[(int)mixer]*100f)-80f);
		// A volume of zero starts nothing, and a playing demo clip keeps playing; only
		// StopAudioDemo stops the sources.
		if (audioVolume[(int)mixer]>0)
		{
			// Master has no clip of its own here: raising it starts the sources at indices 1 to 4,
			// so the overall level can be heard across all the channels it controls.
			if (mixer==eAudioMixerType.Master)
			{
				for (int i=1; i<5; i++)
				{
					if (!thisAudio[i].isPlaying)
						thisAudio[i].Play();
				}
			}else
			{
				if (!thisAudio[(int)mixer].isPlaying)
					thisAudio[(int)mixer].Play();
			}
		}
	}

	/// <summary>
	/// Stops all five demo sources; it is called when leaving the Audio tab, on cancel and in
	/// EndGame.
	/// </summary>
	void StopAudioDemo()
	{
		for (int a=0; a<5; a++)
		{
			thisAudio[a].Stop();
		}
	}

	/// <summary>
	/// Builds every screen rectangle from the Inspector positions, which are given in box units. x
	/// is measured from the screen's horizontal centre and y from the top, and both are multiplied
	/// by boxSide. It must run again whenever the screen size changes.
	/// </summary>
	void InitGUI()//RESIZE
	{
		// Integer division, since Screen.height is an int: at 1080 pixels, boxSide is 135, and the
		// screen is eight boxes tall.
		boxSide = Screen.height/8;
		//Fenster
		rectButtonExit = new Rect(Screen.width/2-boxSide, 7*boxSide, 2f*boxSide, boxSide);
		// One box in the top-right corner.
		rectButtonCancel = new Rect(Screen.width-boxSide, 0f, boxSide, boxSide);

		//Audio
		rectAudioBar = new Rect[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		rectAudioBarEnergy = new Rect[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		rectAudioButtonSlide = new Rect[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		rectButtonMute = new Rect[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		rectAudioText = new Rect[System.Enum.GetNames(typeof(eAudioMixerType)).Length];
		for (int i=0; i<5; i++)
		{
			// Each mixer row sits one box below the one before it, from the Inspector's yMin. The
			// bar is fixed at eight boxes wide, starting four boxes left of centre.
			rectAudioBar[i] = new Rect(Screen.width/2-4f*boxSide, (posAudioBar.yMin+i)*boxSide, 8f*boxSide, boxSide); 
			rectAudioBarEnergy[i] = new Rect(Screen.width/2 + posAudioBarEnergy.xMin*boxSide, (posAudioBarEnergy.yMin+i)*boxSide, posAudioBarEnergy.width*boxSide, boxSide);
			rectAudioButtonSlide[i] = new Rect(Screen.width/2 + posAudioButtonSlide.xMin*boxSide, (posAudioButtonSlide.yMin+i)*boxSide, boxSide, boxSide);
			rectButtonMute[i] = new Rect(Screen.width/2-4f*boxSide, (posButtonMute.yMin+i)*boxSide, boxSide, boxSide);
			// Zero size, so the label style draws the text from this point instead of inside a
			// box.
			rectAudioText[i] = new Rect(Screen.width/2+3f*boxSide, (posAudioText.yMin+i)*boxSide, 0f, 0f);
		}

		//Game
		rectMinimapText = new Rect(Screen.width/2 + posMinimapText.xMin*boxSide, posMinimapText.yMin*boxSide, posMinimapText.width*boxSide, posMinimapText.height*boxSide);
		rectMinimapCheckbox = new Rect(Screen.width/2 + posMinimapCheckbox.xMin*boxSide, posMinimapCheckbox.yMin*boxSide, posMinimapCheckbox.width*boxSide, posMinimapCheckbox.height*boxSide);
		rectMinimapBar = new Rect(Screen.width/2 + posMinimapBar.xMin*boxSide, posMinimapBar.yMin*boxSide, posMinimapBar.width*boxSide, posMinimapBar.height*boxSide);
		rectMinimapEnergy = new Rect(Screen.width/2 + posMinimapEnergy.xMin*boxSide, posMinimapEnergy.yMin*boxSide, posMinimapEnergy.width*boxSide, posMinimapEnergy.height*boxSide);
		rectMinimapHeader = new Rect(Screen.width/2 + posMinimapHeader.xMin*boxSide, posMinimapHeader.yMin*boxSide, posMinimapHeader.width*boxSide, posMinimapHeader.height*boxSide );

		rectAutofightText = new Rect(Screen.width/2 + posAutofightText.xMin*boxSide, posAutofightText.yMin*boxSide, posAutofightText.width*boxSide, posAutofightText.height*boxSide);
		rectAutofightCheckbox = new Rect(Screen.width/2 + posAutofightCheckbox.xMin*boxSide, posAutofightCheckbox.yMin*boxSide, posAutofightCheckbox.width*boxSide, posAutofightCheckbox.height*boxSide);
		rectAutofightBar = new Rect(Screen.width/2 + posAutofightBar.xMin*boxSide, posAutofightBar.yMin*boxSide, posAutofightBar.width*boxSide, posAutofightBar.height*boxSide);
		rectAutofightEnergy = new Rect(Screen.width/2 + posAutofightEnergy.xMin*boxSide, posAutofightEnergy.yMin*boxSide, posAutofightEnergy.width*boxSide, posAutofightEnergy.height*boxSide);
		rectAutofightHeader = new Rect(Screen.width/2 + posAutofightHeader.xMin*boxSide, posAutofightHeader.yMin*boxSide, posAutofightHeader.width*boxSide, posAutofightHeader.height*boxSide );

		rectAutohealText = new Rect(Screen.width/2 + posAutohealText.xMin*boxSide, posAutohealText.yMin*boxSide, posAutohealText.width*boxSide, posAutohealText.height*boxSide);
		rectAutohealCheckbox = new Rect(Screen.width/2 + posAutohealCheckbox.xMin*boxSide, posAutohealCheckbox.yMin*boxSide, posAutohealCheckbox.width*boxSide, posAutohealCheckbox.height*boxSide);
		rectAutohealBar = new Rect(Screen.width/2 + posAutohealBar.xMin*boxSide, posAutohealBar.yMin*boxSide, posAutohealBar.width*boxSide, posAutohealBar.height*boxSide);
		rectAutohealEnergy = new Rect(Screen.width/2 + posAutohealEnergy.xMin*boxSide, posAutohealEnergy.yMin*boxSide, posAutohealEnergy.width*boxSide, posAutohealEnergy.height*boxSide);
		rectAutohealHeader = new Rect(Screen.width/2 + posAutohealHeader.xMin*boxSide, posAutohealHeader.yMin*boxSide, posAutohealHeader.width*boxSide, posAutohealHeader.height*boxSide);

		rectAutoOpenText = new Rect(Screen.width/2 + posAutoOpenText.xMin*boxSide, posAutoOpenText.yMin*boxSide, posAutoOpenText.width*boxSide, posAutoOpenText.height*boxSide);
		rectAutoOpen1Text = new Rect(Screen.width/2 + posAutoOpen1Text.xMin*boxSide, posAutoOpen1Text.yMin*boxSide, posAutoOpen1Text.width*boxSide, posAutoOpen1Text.height*boxSide);
		rectAutoOpen1Checkbox = new Rect(Screen.width/2 + posAutoOpen1Checkbox.xMin*boxSide, posAutoOpen1Checkbox.yMin*boxSide, posAutoOpen1Checkbox.width*boxSide, posAutoOpen1Checkbox.height*boxSide);
		rectAutoOpen2Text = new Rect(Screen.width/2 + posAutoOpen2Text.xMin*boxSide, posAutoOpen2Text.yMin*boxSide, posAutoOpen2Text.width*boxSide, posAutoOpen2Text.height*boxSide);
		rectAutoOpen2Checkbox = new Rect(Screen.width/2 + posAutoOpen2Checkbox.xMin*boxSide, posAutoOpen2Checkbox.yMin*boxSide, posAutoOpen2Checkbox.width*boxSide, posAutoOpen2Checkbox.height*boxSide);

		rectShowText = new Rect(Screen.width/2 + posShowText.xMin*boxSide, posShowText.yMin*boxSide, posShowText.width*boxSide, posShowText.height*boxSide);
		rectShowDamageText = new Rect(Screen.width/2 + posShowDamageText.xMin*boxSide, posShowDamageText.yMin*boxSide, posShowDamageText.width*boxSide, posShowDamageText.height*boxSide );
		rectShowDamageCheckbox = new Rect(Screen.width/2 + posShowDamageCheckbox.xMin*boxSide, posShowDamageCheckbox.yMin*boxSide, posShowDamageCheckbox.width*boxSide, posShowDamageCheckbox.height*boxSide);
		rectShowTargetOutlineText = new Rect(Screen.width/2 + posShowTargetOutlineText.xMin*boxSide, posShowTargetOutlineText.yMin*boxSide, posShowTargetOutlineText.width*boxSide, posShowTargetOutlineText.height*boxSide );
		rectShowTargetOutlineCheckbox = new Rect(Screen.width/2 + posShowTargetOutlineCheckbox.xMin*boxSide, posShowTargetOutlineCheckbox.yMin*boxSide, posShowTargetOutlineCheckbox.width*boxSide, posShowTargetOutlineCheckbox.height*boxSide);

		rectAutoStatText = new Rect(Screen.width/2 + posAutoStatText.xMin*boxSide, posAutoStatText.yMin*boxSide, posAutoStatText.width*boxSide, posAutoStatText.height*boxSide);
		rectAutoStatCheckbox = new Rect(Screen.width/2 + posAutoStatCheckbox.xMin*boxSide, posAutoStatCheckbox.yMin*boxSide, posAutoStatCheckbox.width*boxSide, posAutoStatCheckbox.height*boxSide);
		rectTutorialText = new Rect(Screen.width/2 + posTutorialText.xMin*boxSide, posTutorialText.yMin*boxSide, posTutorialText.width*boxSide, posTutorialText.height*boxSide);
		rectTutorialCheckbox = new Rect(Screen.width/2 + posTutorialCheckbox.xMin*boxSide, posTutorialCheckbox.yMin*boxSide, posTutorialCheckbox.width*boxSide, posTutorialCheckbox.height*boxSide);

		//Video
		rectFPS = new Rect(0f, 7.6f*boxSide, 0f, 0f);
		rectShowFPSText = new Rect(Screen.width/2 + posShowFPSText.xMin*boxSide, posShowFPSText.yMin*boxSide, posShowFPSText.width*boxSide, posShowFPSText.height*boxSide);
		rectShowFPSCheckbox = new Rect(Screen.width/2 + posShowFPSCheckbox.xMin*boxSide, posShowFPSCheckbox.yMin*boxSide, posShowFPSCheckbox.width*boxSide, posShowFPSCheckbox.height*boxSide);

		rectChangeWarning = new Rect(Screen.width/2 + posChangeWarning.xMin*boxSide, posChangeWarning.yMin*boxSide, posChangeWarning.width*boxSide, posChangeWarning.height*boxSide);

		rectParticlesText = new Rect(Screen.width/2 + posParticlesText.xMin*boxSide, posParticlesText.yMin*boxSide, posParticlesText.width*boxSide, posParticlesText.height*boxSide);
		rectParticlesCheckbox = new Rect(Screen.width/2 + posParticlesCheckbox.xMin*boxSide, posParticlesCheckbox.yMin*boxSide, posParticlesCheckbox.width*boxSide, posParticlesCheckbox.height*boxSide);

		rectFogText = new Rect(Screen.width/2 + posFogText.xMin*boxSide, posFogText.yMin*boxSide, posFogText.width*boxSide, posFogText.height*boxSide);
		rectFogCheckbox = new Rect(Screen.width/2 + posFogCheckbox.xMin*boxSide, posFogCheckbox.yMin*boxSide, posFogCheckbox.width*boxSide, posFogCheckbox.height*boxSide);

		rectGraphicsQualityText = new Rect(Screen.width/2 + posGraphicsQualityText.xMin*boxSide, posGraphicsQualityText.yMin*boxSide, posGraphicsQualityText.width*boxSide, posGraphicsQualityText.height*boxSide);
		rectGraphicsQualityBar = new Rect(Screen.width/2 + posGraphicsQualityBar.xMin*boxSide, posGraphicsQualityBar.yMin*boxSide, posGraphicsQualityBar.width*boxSide, posGraphicsQualityBar.height*boxSide);
		rectGraphicsQualityEnergy = new Rect(Screen.width/2 + posGraphicsQualityEnergy.xMin*boxSide, posGraphicsQualityEnergy.yMin*boxSide, posGraphicsQualityEnergy.width*boxSide, posGraphicsQualityEnergy.height*boxSide);

		for (int i=0; i<5; i++)
		{
			// Position only, with zero size. Each quality step has a normal and a selected label
			// position, so the highlighted name can sit elsewhere.
			rectGraphicsQualityName[i] = new Rect(Screen.width/2 + posGraphicsQualityName[i].xMin*boxSide, posGraphicsQualityName[i].yMin*boxSide, 0f, 0f);
			rectGraphicsQualityNameSelected[i] = new Rect(Screen.width/2 + posGraphicsQualityNameSelected[i].xMin*boxSide, posGraphicsQualityNameSelected[i].yMin*boxSide, 0f, 0f);
		}

		rectShadowsText = new Rect(Screen.width/2 + posShadowsText.xMin*boxSide, posShadowsText.yMin*boxSide, posShadowsText.width*boxSide, posShadowsText.height*boxSide);
		rectShadowsCheckbox = new Rect(Screen.width/2 + posShadowsCheckbox.xMin*boxSide, posShadowsCheckbox.yMin*boxSide, posShadowsCheckbox.width*boxSide, posShadowsCheckbox.height*boxSide);

		// The text uses only the Inspector position, and the checkbox is always one box square,
		// ignoring the Inspector width and height.
		rectLightQualityHighText = new Rect(Screen.width/2 + posLightQualityHighText.xMin*boxSide, posLightQualityHighText.yMin*boxSide, 0f, 0f);
		rectLightQualityHighCheckbox = new Rect(Screen.width/2 + posLightQualityHighCheckbox.xMin*boxSide, posLightQualityHighCheckbox.yMin*boxSide, boxSide, boxSide);

		rectShowLootText = new Rect(Screen.width/2 + posShowLootText.xMin*boxSide, posShowLootText.yMin*boxSide, posShowLootText.width*boxSide, posShowLootText.height*boxSide);
		rectShowLootCheckbox = new Rect(Screen.width/2 + posShowLootCheckbox.xMin*boxSide, posShowLootCheckbox.yMin*boxSide, posShowLootCheckbox.width*boxSide, posShowLootCheckbox.height*boxSide);

		//Menu
		rectMenuMarker = new Rect[System.Enum.GetNames(typeof(eOptionsMenu)).Length];
		rectMenuText = new Rect[System.Enum.GetNames(typeof(eOptionsMenu)).Length];
		// The width between the one-box margins is split into three tabs. For example, at
		// 1920x1080, (1920-270)/3 = 550, so the tabs start at x 135, 685 and 1235.
		float rectWidth = (Screen.width-2*boxSide)/3f;
		for (int i=0; i<3; i++)
		{
			rectMenuMarker[i] = new Rect(boxSide+i*rectWidth, posMenuMarkerHeight*boxSide, rectWidth, boxSide);
			// The text anchor sits at the middle of each tab: 135 + 550 - 275 = 410 for the first
			// tab.
			rectMenuText[i] = new Rect(boxSide+(i+1)*rectWidth-rectWidth/2f, posMenuTextHeight*boxSide, 0f, 0f);
		}

	}

	/// <summary>
	/// Loads a scene asynchronously and yields one frame at a time until it finishes; it is started
	/// as a coroutine from EndGame.
	/// </summary>
	IEnumerator asyncLoad (string sceneName)
	{
		AsyncOperation ao = Application.LoadLevelAsync(sceneName);
		while(!ao.isDone)
		{
			yield return null;
		}
	}



	/// <summary>
	/// Leaves the current game. It records the game just played, saves the settings, silences the
	/// demo, switches OnGUI to the loading screen and starts loading the startGame scene.
	/// </summary>
	public void EndGame()
	{
		// Keeps OnGUI drawing, so the loading screen set by exitGame stays visible while the scene
		// loads.
		guiActive = true;
		gameControl.gameSettings.lastGamePlayed = gameControl.gameSettings.gameToPlay;
		gameControl.gameSettings.alreadyPlayed = true;
		SaveGameSettings();
		StopAudioDemo();
		exitGame = true;
		// The settings are saved before the load starts, so the next scene reads the updated
		// gameSettings.
		StartCoroutine(asyncLoad("startGame"));
		gameControl.SfxPause(eUIspeakerType.music, true);
	}


	/// <summary>
	/// Renders the player's face camera once into a 512x512 render texture with a 24-bit depth
	/// buffer, and saves it as a PNG named after the player with a _pinup suffix. The camera object
	/// is enabled only around the render.
	/// </summary>
	public void SavePlayerPinUp()
	{
		Player_Control playerControl = InstanceFinder.Find<Player_Control>();
		playerControl.faceCam.SetActive(true);
		Camera cam = playerControl.faceCam.GetComponentInChildren<Camera>();
		RenderTexture rTex = new RenderTexture(512, 512, 24);
		cam.targetTexture = rTex;
		cam.Render();
		FileIO.SaveTextureToPNG(rTex, gameControl.playerName+"_pinup");
		playerControl.faceCam.SetActive(false);
	}

	/// <summary>
	/// Draws the options screen each GUI event and reacts to button and checkbox clicks. The exit
	/// and cancel buttons and the tab strip are always shown; below them only the active tab is
	/// drawn. After EndGame, it draws the loading screen instead.
	/// </summary>
	void OnGUI() //Draw controls on screen
	{
		if (guiActive)
		{
			// Keeps the game music paused the whole time the Audio tab is open, so only the demo
			// clips are heard.
			if (activeMenu == eOptionsMenu.Audio)
			{
				if (gameControl.SfxIsPlaying(eUIspeakerType.music))
					gameControl.SfxPause(eUIspeakerType.music, true);
			}

			GUI.depth = 0;
			GUI.skin = guiSkinIblis;
			GUI.color = Color.white;
			// After EndGame, nothing else is drawn, so no control can be clicked while the scene
			// loads.
			if (exitGame)
			{
				GUI.DrawTexture(new Rect(0, 0 , Screen.width, Screen.height), texLoadingScreen, ScaleMode.StretchToFill, true);
				GUI.DrawTexture(new Rect(Screen.width/2-2*boxSide, 3f*boxSide, 4f*boxSide, 1f*boxSide), texLoadingText, ScaleMode.StretchToFill, true);
			}else
			{
				// The Video tab uses a light, partly transparent backdrop (colorBGVideo) so the
				// scene behind stays visible while graphics options change; other tabs darken the
				// screen to 75 percent black.
				if (activeMenu==eOptionsMenu.Video)
				{
					GUI.color = colorBGVideo;
					GUI.DrawTexture(new Rect(0, 0 , Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill, true);
				}else
				{
					GUI.color = new Color(0f,0f,0f,0.75f);
					GUI.DrawTexture(new Rect(0, 0 , Screen.width, Screen.height), texBlack, ScaleMode.StretchToFill, true);
				}

				GUI.color = Color.white;
				// The button font is a third of a box, so it scales with screen height.
				GUI.skin.button.fontSize = (int)(boxSide/3f);

				// Outside the hub, exit only logs and leaves. In the hub, the same button also
				// saves the pin-up image and the arcade run before leaving.
				if (gameControl.dungeon.type != eLevelType.hub)
				{
					if (GUI.Button(rectButtonExit, texButtonExit, "button"))
					{
						// Reports the dungeon type, difficulty, one-based stage, player level and
						// level cap to Unity Analytics before leaving.
						Analytics.CustomEvent ("exitGame", new Dictionary<string, object> {
							{ "dungeonType", gameControl.dungeon.type },
							{ "difficulty", gameControl.arcade.difficulty },
							{ "stage", gameControl.arcade.stageIndex+1 },
							{ "level", InstanceFinder.Find<Player_Control>().lvl },
							{ "levelCap", shopControl.shopInfo.levelCap},
						});
						EndGame();
					}
				}else
				{
					if	(GUI.Button(rectButtonExit, texButtonExit, "button"))
					{
						Analytics.CustomEvent ("exitGame", new Dictionary<string, object> {
							{ "dungeonType", gameControl.dungeon.type },
							{ "difficulty", gameControl.arcade.difficulty },
							{ "stage", gameControl.arcade.stageIndex+1 },
							{ "level", InstanceFinder.Find<Player_Control>().lvl },
							{ "levelCap", shopControl.shopInfo.levelCap},
						});

						// Both saves run before EndGame, because EndGame starts the scene load
						// that ends this session.
						SavePlayerPinUp();
						SaveArcadeGame(gameControl.playerName);
						EndGame();
					}

				}

				// Hidden while the info overlay is open, so the click that closes the overlay
				// cannot also close the options.
				if (!infoActive)
				{
					if (GUI.Button(rectButtonCancel, texButtonCancel, "button"))
					{
						SaveGameSettings();
						StopAudioDemo();
						if (!gameControl.SfxIsPlaying(eUIspeakerType.music))
							gameControl.SfxUnPause();
					
						gameControl.setGUI(eGuiMode.options, false);
					}
				}


				// The tab labels use custom style index 1; the index must stay in step with the
				// order of customStyles in guiSkinIblis.
				GUI.skin.customStyles[1].fontSize = (int)(boxSide*fontSizeMenuText);

				for (int i=0; i<System.Enum.GetNames(typeof(eOptionsMenu)).Length; i++)
				{

					if (i==(int)activeMenu)
						GUI.color = colorMenuTextSelected;
					else
						GUI.color = colorMenuText;

					GUI.Label(rectMenuText[i], ((eOptionsMenu)i).ToString(), "header_center");
					if (i==(int)activeMenu)
					{
						GUI.color = Color.white;
						GUI.DrawTexture(rectMenuMarker[i], texMarker);
					}else
					{
						// A fully transparent colour makes the inactive tab's button invisible
						// while it still takes clicks over the marker area.
						GUI.color = new Color(0f,0f,0f,0f);							
						if (GUI.Button(rectMenuMarker[i], texMarker, "button"))
						{
							gameControl.SfxPlay(eUIsoundType.bagChange, eUIspeakerType.ambient);
							activeMenu = (eOptionsMenu)i;
							// Entering Audio pauses the music for the demo. Any other tab stops
							// the demo and resumes the music only if it is not already playing.
							if (activeMenu==eOptionsMenu.Audio)
							{
								gameControl.SfxPause(eUIspeakerType.music, true);
							}else
							{
								StopAudioDemo();
								if (!gameControl.SfxIsPlaying(eUIspeakerType.music))
									gameControl.SfxUnPause();
							}
						}
					}


				}

				//MENU
				//Audio

				GUI.skin.customStyles[3].fontSize = (int)(boxSide*fontSizeAudioText);

				switch (activeMenu)
				{
				case eOptionsMenu.Audio:

					for (int i=0; i<System.Enum.GetNames(typeof(eAudioMixerType)).Length; i++)
					{
						GUI.color = Color.white;

						// Muting saves the current volume and sets the mixer to zero. Unmuting
						// restores the saved volume through the same call with posXisVolume set.
						if (GUI.Button(rectButtonMute[i], texButtonMute[i], "button"))
						{
							audioMute[i]= !audioMute[i];
							if (audioMute[i])
							{
								texButtonMute[i] = texButtonMuteOn;
								audioVolumeSave[i] = audioVolume[i];
								SetAudioVolume((eAudioMixerType)i, 0, true);
								gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
							}else
							{
								texButtonMute[i] = texButtonMuteOff;
								SetAudioVolume((eAudioMixerType)i, audioVolumeSave[i], true);
								gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
							}
						}
						GUI.color = colorBarBg;
						GUI.DrawTexture(rectAudioBar[i], texBarBg);

						// A muted row shows its saved volume in the off colour, so the player sees
						// the level that unmuting will restore.
						if (audioMute[i])
						{
							GUI.color = colorBarEnergyOff;
							// The fill is five boxes times the volume fraction, measured from the
							// energy bar's left edge.
							GUI.DrawTexture(new Rect(rectAudioBarEnergy[i].xMin, rectAudioBarEnergy[i].yMin, 5f*boxSide*(audioVolumeSave[i]/audioVolumeMax), rectAudioBarEnergy[i].height), texBarEnergy);
						}else
						{
							GUI.color = colorBarEnergyOn;
							GUI.DrawTexture(new Rect(rectAudioBarEnergy[i].xMin, rectAudioBarEnergy[i].yMin, 5f*boxSide*(audioVolume[i]/audioVolumeMax), rectAudioBarEnergy[i].height), texBarEnergy);
						}
						GUI.color = colorBarFrame;
						GUI.DrawTexture(rectAudioBar[i], texBarFrame);
						
						GUI.color = Color.white;



						// The knob is centred on the value by shifting it left half a box. A muted
						// row draws its glow grey, and an unmuted row draws it white.
						if (audioMute[i])
						{
							GUI.DrawTexture(new Rect(audioVolumeSave[i]*rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f*boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlide);
							GUI.color = Color.gray;
							GUI.DrawTexture(new Rect(audioVolumeSave[i]*rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f*boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlideGlow);

						}else
						{
							GUI.DrawTexture(new Rect(audioVolume[i]*rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f*boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlide);
							GUI.color = Color.white;
							GUI.DrawTexture(new Rect(audioVolume[i]*rectAudioBarEnergy[i].width + rectAudioBarEnergy[i].xMin - 0.5f*boxSide, rectAudioBarEnergy[i].yMin, boxSide, boxSide), texButtonSlideGlow);

						}

						GUI.color = colorAudioText;
						GUI.Label(rectAudioText[i], ((eAudioMixerType)i).ToString(), "normal_left");
					}
					break;
				case eOptionsMenu.Game:
					// The Game tab draws three slider rows, each with a checkbox, a fill bar and a
					// knob, followed by the auto-open, show and misc checkboxes. Slider values
					// come from Update; checkbox clicks are handled here.
					GUI.skin.customStyles[5].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					GUI.Label(rectMinimapText, "Minimap", "normal_right");
					GUI.color = Color.white;
					if (GUI.Button(rectMinimapCheckbox, texMinimapCheckbox, "button"))
					{
						showMinimap = !showMinimap;
						if (showMinimap)
						{
							texMinimapCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texMinimapCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					GUI.color = colorBarBg;
					GUI.DrawTexture(rectMinimapBar, texBarBg);
					GUI.color = colorBarEnergyOn;
					// The fill is five boxes times the slider value, the same scale as the audio
					// bars.
					GUI.DrawTexture(new Rect(rectMinimapEnergy.xMin, rectMinimapEnergy.yMin, 5f*boxSide*(minimapValue), rectMinimapEnergy.height), texBarEnergy);
					GUI.color = colorBarFrame;
					GUI.DrawTexture(rectMinimapBar, texBarFrame);

					GUI.color = Color.white;
					// The knob and its glow share one rectangle, centred on the value position.
					GUI.DrawTexture(new Rect(minimapValue*rectMinimapEnergy.width + rectMinimapEnergy.xMin - 0.5f*boxSide, rectMinimapEnergy.yMin, boxSide, boxSide), texButtonSlide);
					GUI.DrawTexture(new Rect(minimapValue*rectMinimapEnergy.width + rectMinimapEnergy.xMin - 0.5f*boxSide, rectMinimapEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);

					GUI.skin.customStyles[4].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					GUI.Label(rectMinimapHeader, "- ◄ Zoom ► +", "normal_center");


					GUI.skin.customStyles[5].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.Label(rectAutofightText, "Auto Fight", "normal_right");
					GUI.color = Color.white;
					if (GUI.Button(rectAutofightCheckbox, texAutoFightCheckbox, "button"))
					{
						autofight = !autofight;
						if (autofight)
						{
							texAutoFightCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texAutoFightCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					GUI.color = colorBarBg;
					GUI.DrawTexture(rectAutofightBar, texBarBg);
					GUI.color = colorBarEnergyOn;
					GUI.DrawTexture(new Rect(rectAutofightEnergy.xMin, rectAutofightEnergy.yMin, 5f*boxSide*(autofightValue), rectAutofightEnergy.height), texBarEnergy);
					GUI.color = colorBarFrame;
					GUI.DrawTexture(rectAutofightBar, texBarFrame);

					GUI.color = Color.white;
					GUI.DrawTexture(new Rect(autofightValue*rectAutofightEnergy.width + rectAutofightEnergy.xMin - 0.5f*boxSide, rectAutofightEnergy.yMin, boxSide, boxSide), texButtonSlide);
					GUI.DrawTexture(new Rect(autofightValue*rectAutofightEnergy.width + rectAutofightEnergy.xMin - 0.5f*boxSide, rectAutofightEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);

					GUI.skin.customStyles[4].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					GUI.Label(rectAutofightHeader, "ranged ◄ style ► melee", "normal_center");

					GUI.skin.customStyles[5].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					GUI.Label(rectAutohealText, "Auto Heal", "normal_right");
					GUI.color = Color.white;
					if (GUI.Button(rectAutohealCheckbox, texAutoHealCheckbox, "button"))
					{
						autoheal= !autoheal;
						if (autoheal)
						{
							texAutoHealCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texAutoHealCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					GUI.color = colorBarBg;
					GUI.DrawTexture(rectAutohealBar, texBarBg);
					GUI.color = colorBarEnergyOn;
					GUI.DrawTexture(new Rect(rectAutohealEnergy.xMin, rectAutohealEnergy.yMin, 5f*boxSide*(autohealValue), rectAutohealEnergy.height), texBarEnergy);
					GUI.color = colorBarFrame;
					GUI.DrawTexture(rectAutohealBar, texBarFrame);

					GUI.color = Color.white;
					GUI.DrawTexture(new Rect(autohealValue*rectAutohealEnergy.width + rectAutohealEnergy.xMin - 0.5f*boxSide, rectAutohealEnergy.yMin, boxSide, boxSide), texButtonSlide);
					GUI.DrawTexture(new Rect(autohealValue*rectAutohealEnergy.width + rectAutohealEnergy.xMin - 0.5f*boxSide, rectAutohealEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);

					GUI.skin.customStyles[4].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					// Shows the slider as a whole-number percentage: 0.35 reads "below 35% Life".
					GUI.Label(rectAutohealHeader, string.Format("below {0:0}% Life", autohealValue*100f), "normal_center");

					GUI.skin.customStyles[3].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					GUI.Label(rectAutoOpenText, "Auto Open", "normal_left");
					GUI.Label(rectAutoOpen1Text, "Chests", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectAutoOpen1Checkbox, texAutoOpen1Checkbox, "button"))
					{
						autoOpenChests = !autoOpenChests;
						if (autoOpenChests)
						{
							texAutoOpen1Checkbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texAutoOpen1Checkbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					GUI.color = colorAudioText;
					GUI.Label(rectAutoOpen2Text, "Shrines", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectAutoOpen2Checkbox, texAutoOpen2Checkbox, "button"))
					{
						autoOpenShrines = !autoOpenShrines;
						if (autoOpenShrines)
						{
							texAutoOpen2Checkbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texAutoOpen2Checkbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}

					GUI.color = colorAudioText;
					GUI.Label(rectShowText, "Show", "normal_left");
					GUI.Label(rectShowDamageText, "Damage", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectShowDamageCheckbox, texShowDamageCheckbox, "button"))
					{
						showDamageNumbers = !showDamageNumbers;
						if (showDamageNumbers)
						{
							texShowDamageCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texShowDamageCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					GUI.color = colorAudioText;
					GUI.Label(rectShowTargetOutlineText, "Target Outline", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectShowTargetOutlineCheckbox, texShowTargetOutlineCheckbox, "button"))
					{
						showTargetVisualisation = !showTargetVisualisation;
						if (showTargetVisualisation)
						{
							texShowTargetOutlineCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texShowTargetOutlineCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					//itemStats
					GUI.color = colorAudioText;
					GUI.Label(rectAutoStatText, "Autofit Stats for Item", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectAutoStatCheckbox, texAutoStatCheckbox, "button"))
					{
						adjustStatsForItems = !adjustStatsForItems;
						if (adjustStatsForItems)
						{
							texAutoStatCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texAutoStatCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					GUI.color = colorAudioText;
					GUI.Label(rectTutorialText, "Show Hints", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectTutorialCheckbox, texTutorialCheckbox, "button"))
					{
						showHints = !showHints;
						if (showHints)
						{
							texTutorialCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texTutorialCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
							// Turning hints off also clears hintsLockScreenTouch on Game_Control.
							gameControl.hintsLockScreenTouch = false;
						}
					}
					// Reads the saved gameSettings.showHints, not the local toggle, so the info
					// button's look changes only after SaveGameSettings runs.
					if (!gameControl.gameSettings.showHints)
					{
						GUI.color = Color.white;
						GUI.DrawTexture(new Rect(0, 0 , boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
					}else
					{
						// The brightness pulses between 1/3 and 1, since sin(5t)+2 ranges from 1
						// to 3.
						float alpha = (Mathf.Sin (Time.time * 5) + 2f) / 3;
						GUI.color = new Color(alpha, alpha, alpha, 1f);
						GUI.DrawTexture(new Rect(0, 0 , boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
					}
					GUI.color = Color.white;
					if (infoActive)
					{
						// The overlay is sixteen boxes wide, centred, and spans the full height.
						// Update closes it on the next mouse release.
						GUI.DrawTexture(new Rect(Screen.width/2-8*boxSide, 0, 16*boxSide, Screen.height), texInfo, ScaleMode.StretchToFill, true);
					}
					break;
				case eOptionsMenu.Video:
					GUI.color = Color.white;
					// The frame-rate text uses custom style 5 at 0.24 of a box and shows
					// Game_Control.lastFpsCount rounded to a whole number.
					GUI.skin.customStyles[5].fontSize = (int)(boxSide*.24f);
					GUI.Label(rectFPS, string.Format("Frames/Second: {0:0}", gameControl.lastFpsCount), "normal_left");
					GUI.skin.customStyles[7].fontSize = (int)(boxSide*.30f);
					// The flashing warning appears whenever the slider differs from
					// oldGraphicsQuality; the quality step itself is only stored by
					// SaveGameSettings.
					if (oldGraphicsQuality != graphicsQuality)
					{
						// The cyan text fades between transparent and opaque, since (sin(3t)+1)/2
						// ranges from 0 to 1.
						GUI.color =  new Color(0f,1f,1f,(Mathf.Sin(Time.time*3f)+1f)/2f);
						GUI.Label(rectChangeWarning, "Restart Game to apply Quality Changes", "bold_center");
					}
					GUI.color = colorAudioText;
					GUI.Label(rectGraphicsQualityText, "Graphics Quality", "normal_left");

					GUI.color = colorBarBg;
					GUI.DrawTexture(rectGraphicsQualityBar, texBarBg);
					GUI.color = colorBarEnergyOn;
					// The step is drawn as a fraction of four: step 2 fills 2.5 boxes and puts the
					// knob at the bar's middle.
					GUI.DrawTexture(new Rect(rectGraphicsQualityEnergy.xMin, rectGraphicsQualityEnergy.yMin, 5f*boxSide*(graphicsQuality/4f), rectGraphicsQualityEnergy.height), texBarEnergy);
					GUI.color = colorBarFrame;
					GUI.DrawTexture(rectGraphicsQualityBar, texBarFrame);
					GUI.color = Color.white;
					GUI.DrawTexture(new Rect((graphicsQuality/4f)*rectGraphicsQualityEnergy.width + rectGraphicsQualityEnergy.xMin - 0.5f*boxSide, rectGraphicsQualityEnergy.yMin, boxSide, boxSide), texButtonSlide);
					GUI.DrawTexture(new Rect((graphicsQuality/4f)*rectGraphicsQualityEnergy.width + rectGraphicsQualityEnergy.xMin - 0.5f*boxSide, rectGraphicsQualityEnergy.yMin, boxSide, boxSide), texButtonSlideGlow);

					// The label for the current step is drawn larger and in cyan from its selected
					// position; the others use the normal style and position.
					for (int tI=0; tI<5; tI++)
					{
						if (tI==graphicsQuality)
						{
							GUI.skin.customStyles[7].fontSize = (int)(boxSide*fontSizeAudioText*1.2f);
							GUI.color = Color.cyan;
							GUI.Label(rectGraphicsQualityNameSelected[tI], graphicsQualityName[tI], "bold_center");
						}else
						{
							GUI.skin.customStyles[4].fontSize = (int)(boxSide*fontSizeAudioText);
							GUI.color = colorAudioText;
							GUI.Label(rectGraphicsQualityName[tI], graphicsQualityName[tI], "normal_center");
						}
					}

					GUI.skin.customStyles[4].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					GUI.Label(rectShadowsText, "Shadows", "normal_left");
					GUI.color = Color.white;
					// Shadows can be toggled only while high-quality lighting is on; otherwise a
					// click on the same checkbox plays the malfunction sound and changes nothing.
					if (lightQualityHigh && GUI.Button(rectShadowsCheckbox, texRenderShadowsCheckBox, "button"))
					{
						renderShadows = !renderShadows;
						gameControl.SetShadowQuality(renderShadows);
						if (renderShadows)
						{
							texRenderShadowsCheckBox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texRenderShadowsCheckBox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}else if (GUI.Button(rectShadowsCheckbox, texRenderShadowsCheckBox, "button"))
					{
						gameControl.SfxPlay(eUIsoundType.malfunction, eUIspeakerType.ambient);
					}
					GUI.skin.customStyles[4].fontSize = (int)(boxSide*fontSizeAudioText);
					GUI.color = colorAudioText;
					GUI.Label(rectLightQualityHighText, "HighQuality Lighting", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectLightQualityHighCheckbox, texLightQualityHighCheckBox, "button"))
					{
						lightQualityHigh = !lightQualityHigh;
						// Unlike the quality step, this and the shadow, loot, particle and fog
						// toggles are applied to Game_Control at once, not only on save.
						gameControl.SetLightQualityHigh(lightQualityHigh);
						if (lightQualityHigh)
						{
							texLightQualityHighCheckBox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texLightQualityHighCheckBox = texCheckBoxOff;
							// Turning high-quality lighting off also forces shadows off and
							// applies that, keeping the shadow setting within what lighting
							// allows.
							renderShadows = false;
							texRenderShadowsCheckBox = texCheckBoxOff;
							gameControl.SetShadowQuality(renderShadows);
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}
					GUI.color = colorAudioText;
					GUI.Label(rectShowLootText, "show Loot on Floor", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectShowLootCheckbox, texShowLootCheckBox, "button"))
					{
						showFloorLoot = !showFloorLoot;
						// Applied at once through Game_Control, and also kept locally for saving.
						gameControl.ShowFloorLoot(showFloorLoot);
						if (showFloorLoot)
						{
							texShowLootCheckBox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texShowLootCheckBox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}

					GUI.color = colorAudioText;
					GUI.Label(rectParticlesText, "Weather Effects", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectParticlesCheckbox, texParticlesCheckbox, "button"))
					{
						showWeatherParticles = !showWeatherParticles;
						// The second argument is passed as false on every toggle here, and the fog
						// toggle below does the same.
						gameControl.EnableParticles(showWeatherParticles, false);
						if (showWeatherParticles)
						{
							texParticlesCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texParticlesCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}

					GUI.color = colorAudioText;
					GUI.Label(rectFogText, "Fog", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectFogCheckbox, texShowFogMeshCheckbox, "button"))
					{
						showFogMesh = !showFogMesh;
						gameControl.EnableFogMesh(showFogMesh, false);
						if (showFogMesh)
						{
							texShowFogMeshCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texShowFogMeshCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}

					GUI.color = colorAudioText;
					GUI.Label(rectShowFPSText, "show FPS in Game", "normal_left");
					GUI.color = Color.white;
					if (GUI.Button(rectShowFPSCheckbox, texShowFPSCheckbox, "button"))
					{
						// Only stored; this screen's own frame-rate text on the Video tab is drawn
						// whatever this flag says.
						showFps = !showFps;
						if (showFps)
						{
							texShowFPSCheckbox = texCheckBoxOn;
							gameControl.SfxPlay(eUIsoundType.checkBoxEnable, eUIspeakerType.ambient);
						}else
						{
							texShowFPSCheckbox = texCheckBoxOff;
							gameControl.SfxPlay(eUIsoundType.checkBoxDisable, eUIspeakerType.ambient);
						}
					}

					break;

				}



			}
		}//ifGUIActive
	}

	/// <summary>
	/// Copies every local setting back into gameControl.gameSettings, including all five mixer
	/// volumes, saved volumes and mute flags, tells Game_Control to apply them, and then writes
	/// them to disk.
	/// </summary>
	void SaveGameSettings()
	{
		for (int i=0; i<5; i++)
		{
			gameControl.gameSettings.audioVolume[i] = audioVolume[i];
			gameControl.gameSettings.audioVolumeSave[i] = audioVolumeSave[i];
			gameControl.gameSettings.audioMute[i] = audioMute[i];
		}
		//Game
		gameControl.gameSettings.showMinimap = showMinimap;
		gameControl.gameSettings.minimapValue = minimapValue;
		gameControl.gameSettings.autofight = autofight;
		gameControl.gameSettings.autofightValue = autofightValue;
		gameControl.gameSettings.autoheal = autoheal;
		gameControl.gameSettings.autohealValue = autohealValue;
		gameControl.gameSettings.autoOpenChests = autoOpenChests;
		gameControl.gameSettings.autoOpenShrines = autoOpenShrines;
		gameControl.gameSettings.showDamageNumbers = showDamageNumbers;
		gameControl.gameSettings.showTargetVisualisation = showTargetVisualisation;
		gameControl.gameSettings.adjustStatsForItems = adjustStatsForItems;
		gameControl.gameSettings.showHints = showHints;
		gameControl.gameSettings.showWeatherParticles = showWeatherParticles;
		gameControl.gameSettings.showFogMesh = showFogMesh;
		gameControl.gameSettings.graphicsQuality = graphicsQuality;
		gameControl.gameSettings.showFps = showFps;
		gameControl.gameSettings.renderShadows = renderShadows;
		gameControl.gameSettings.lightQualityHigh = lightQualityHigh;
		gameControl.gameSettings.showFloorLoot = showFloorLoot;

		// Runs after every field is copied, so Game_Control is given the complete new set before
		// the file is written.
		gameControl.UpdateGameSettings();
		FileIO.SaveGameSettings(gameControl.gameSettings);
	}

	/// <summary>
	/// Saves each stash page as a list of item records with their slot indices, together with the
	/// open quests and their counters, the closed quests and the quest ID list.
	/// </summary>
	public void SaveStash()
	{
		StoryData saveData = new StoryData();
		saveData.inventoryItem = new List<List<StoryData.ItemSave>>();
		for (int tI=0; tI < stashControl.bag.Count; tI++)
		{
			saveData.inventoryItem.Add(new List<StoryData.ItemSave>());
			for (int iItem=0; iItem<stashControl.bag[tI].Length; iItem++)
			{
				if (stashControl.bag[tI][iItem]!=null)
				{
					if (stashControl.bag[tI][iItem].invBig) 
					{
						// A large item fills slot i and the slot five below (i+5), holding the
						// same reference. Only slots under 25 can be a top half on a 30-slot page,
						// so i+5 stays inside the array.
						if (iItem < 25)
						{
							// Only the top half is saved, found as the slot whose i+5 neighbour is
							// the same object; the bottom half fails this test and is skipped, so
							// each large item is written once.
							if (stashControl.bag[tI][iItem+5] == stashControl.bag[tI][iItem])
								saveData.inventoryItem[tI].Add(CreateDataFromItem(stashControl.bag[tI][iItem], iItem));
						}
					}//if inventory big
					else
						saveData.inventoryItem[tI].Add(CreateDataFromItem(stashControl.bag[tI][iItem], iItem));
				}//if itemNotEmpty

			}
		}
		saveData.questListOpen = new List<string>();
		saveData.questActionCounter = new List<int>();
		// Open quest IDs and counters go into two parallel lists with the same index, which
		// LoadQuests receives together.
		foreach (QuestClass quest in questControl.questList[(int)eQuestList.open])
		{
			saveData.questListOpen.Add(quest.questID);
			saveData.questActionCounter.Add(quest.counter);
		}
		saveData.questListClosed = new List<string>();
		foreach (QuestClass quest in questControl.questList[(int)eQuestList.closed])
			saveData.questListClosed.Add(quest.questID);
		saveData.questIds = questControl.questIDList;
		FileIO.SaveStash(saveData);
	}

	/// <summary>
	/// Rebuilds the stash pages and quest lists from the saved file. It returns true on success; if
	/// the file cannot be loaded, it deletes the stash file and returns false, leaving the current
	/// stash as it was.
	/// </summary>
	public bool LoadStash()
	{
		StoryData loadedData = FileIO.LoadStash ();
		if (loadedData != null)
		{
			stashControl.bag.Clear();
			for (int tI=0; tI < loadedData.inventoryItem.Count; tI++)
			{
				// Each page is rebuilt as 30 empty slots, the size that the 25-slot limit in
				// SaveStash assumes.
				stashControl.bag.Add(new ItemClass[30]);
				for (int iItem=0; iItem<loadedData.inventoryItem[tI].Count; iItem++)
				{
					ItemClass newItem = CreateItemFromData(loadedData.inventoryItem[tI][iItem]);
					stashControl.bag[tI][loadedData.inventoryItem[tI][iItem].itemIndex] = newItem;
					if (newItem.invBig)
					{
						// A large item is placed back in both of its slots as the same reference,
						// matching how SaveStash recognised it.
						stashControl.bag[tI][loadedData.inventoryItem[tI][iItem].itemIndex+5] = newItem;
					}

				}
			}
			questControl.LoadQuests(loadedData.questListOpen, loadedData.questListClosed, loadedData.questIds, loadedData.questActionCounter);
			return true;
		} else
		{
			// The stash file is removed when it cannot be read, so the next save starts a new one.
			FileIO.DeleteStash();
		}
		return false;
	}

	/// <summary>
	/// Writes the whole arcade run to the file for this player name: level and stats, gold,
	/// equipped items with their body slot, inventory pages, skill levels and points per tier, the
	/// five equipped skill slots and the score counters.
	/// </summary>
	public void SaveArcadeGame(string name)
	{
		Player_Control playerControl = InstanceFinder.Find<Player_Control>();
		ArcadeData saveData = new ArcadeData();
		saveData.player_name = name;

		saveData.player_lvl = playerControl.lvl;
		saveData.player_exp = playerControl.exp;
		saveData.player_statPointsAvaliable = playerControl.statPoints.avaliable;
		saveData.player_str = playerControl.statPoints.str;
		saveData.player_dex = playerControl.statPoints.dex;
		saveData.player_vit = playerControl.statPoints.vit;
		saveData.player_skillPointsAvaliable = playerControl.skillPointsAvaliable;
		saveData.player_skillPointsUsed = playerControl.skillPointsUsed;
		saveData.gold = inventoryControl.gold;
		saveData.bodyItem = new List<StoryData.ItemSave>();
		// Only filled body slots are saved, each with its slot index, so LoadArcadeGame can put it
		// back in the same place.
		for (int i=0; i < inventoryControl.body.Length; i++)
		{
			if (inventoryControl.body[i] != null)
			{
				saveData.bodyItem.Add(CreateDataFromItem(inventoryControl.body[i], i));
			}
		}
		saveData.inventoryItem = new List<List<StoryData.ItemSave>>();
		for (int tI=0; tI < inventoryControl.bag.Count; tI++)
		{
			saveData.inventoryItem.Add(new List<StoryData.ItemSave>());
			for (int iItem=0; iItem<inventoryControl.bag[tI].Length; iItem++)
			{
				if (inventoryControl.bag[tI][iItem]!=null)
				{
					if (inventoryControl.bag[tI][iItem].invBig) 
					{
						// Inventory pages have 15 slots, so a large item's top half can only be in
						// slots 0 to 9; the same single-save rule as the stash applies.
						if (iItem < 10)
						{
							if (inventoryControl.bag[tI][iItem+5] == inventoryControl.bag[tI][iItem])
								saveData.inventoryItem[tI].Add(CreateDataFromItem(inventoryControl.bag[tI][iItem], iItem));
						}
					}//if inventory big
					else
						saveData.inventoryItem[tI].Add(CreateDataFromItem(inventoryControl.bag[tI][iItem], iItem));
				}//if itemNotEmpty
					
			}
		}
		// skillLevel and skillPoints are parallel per-tier lists, and each skill's position in its
		// tier list is its identity on load.
		saveData.skillLevel = new List<int>[skillControl.skills.Length];
		saveData.skillPoints = new List<int>[skillControl.skills.Length];
		saveData.tierLvl = new int[skillControl.tier.Length];
		for (int tI=0; tI<saveData.skillLevel.Length; tI++)
		{
			saveData.tierLvl[tI] = skillControl.tier[tI].lvl;
			saveData.skillLevel[tI] = new List<int>();
			saveData.skillPoints[tI] = new List<int>();
			for (int i=0; i<skillControl.skills[tI].Count; i++)
			{
				saveData.skillLevel[tI].Add(skillControl.skills[tI][i].lvl);
				saveData.skillPoints[tI].Add(skillControl.skills[tI][i].skillPoints);
			}
		}
		// Exactly five equipped skill slots are copied; LoadArcadeGame reads the same five back.
		saveData.skillsEquip = new Vector2Int[5];
		for (int i=0; i<5; i++)
			saveData.skillsEquip[i] = skillControl.skillsEquip[i];
		//save Scorecounting
		saveData.difficulty = gameControl.arcade.difficulty;
		// The score counters are copied one to one from gameControl.arcade, and LoadArcadeGame
		// restores them in the same way.
		saveData.stageIndex = gameControl.arcade.stageIndex;
		saveData.score = gameControl.arcade.score;
		saveData.playTime = gameControl.arcade.playTime;
		saveData.damTotalMelee = gameControl.arcade.damTotalMelee;
		saveData.damTotalRanged = gameControl.arcade.damTotalRanged;
		saveData.deflowered = gameControl.arcade.deflowered;
		saveData.sgOpen = gameControl.arcade.sgOpen;
		saveData.replayed = gameControl.arcade.replayed;
		FileIO.SaveArcadeGame(saveData);
	}


	/// <summary>
	/// Restores an arcade run by name. It unequips the current items, re-equips the saved ones,
	/// refills life and potion, rebuilds the inventory and the skills, and restores the score
	/// state, clamping the stage to maxStage. It returns false without changing anything when no
	/// data loads.
	/// </summary>
	public bool LoadArcadeGame(string arcadeName)
	{
		Player_Control playerControl = InstanceFinder.Find<Player_Control>();
		ArcadeData loadData = FileIO.LoadArcadeGame (arcadeName);
		if (loadData != null)
		{
			//Set Player values
			playerControl.lvl = loadData.player_lvl;
			playerControl.exp = loadData.player_exp;
			playerControl.statPoints.avaliable = loadData.player_statPointsAvaliable;
			playerControl.statPoints.str = loadData.player_str;
			playerControl.statPoints.dex = loadData.player_dex;
			playerControl.statPoints.vit = loadData.player_vit;
			playerControl.skillPointsAvaliable = loadData.player_skillPointsAvaliable;
			playerControl.skillPointsUsed = loadData.player_skillPointsUsed;
			inventoryControl.gold = loadData.gold;
			// Equipped items are removed through the player first, so their effects are taken off
			// before the body array is replaced.
			for (int i=0; i < inventoryControl.body.Length; i++)
			{
				if (inventoryControl.body[i] != null)
				{
					playerControl.RemoveItem(inventoryControl.body[i], false);
				}
			}
			playerControl.UpdateStats ();
			// The body is rebuilt as 12 empty slots, and saved items are placed by their stored
			// slot index.
			inventoryControl.body = new ItemClass[12];
			foreach(StoryData.ItemSave item in loadData.bodyItem)
			{
				ItemClass newItem = CreateItemFromData(item);
				inventoryControl.body[item.itemIndex] = newItem;
				// Adding through the player lets each restored item apply to the player, mirroring
				// the removal above.
				playerControl.AddItem (newItem, false);
			}
			// Potion and life are refilled to their maximums and their bars updated, rather than
			// restored from the file.
			playerControl.potion.life = playerControl.potion.lifeMax;
			playerControl.updatePotionBar ();
			playerControl.UpdateXPBar ();
			playerControl.life = playerControl.lifeMax;
			playerControl.UpdateLifeBar ();

			inventoryControl.bag.Clear();
			for (int tI=0; tI < loadData.inventoryItem.Count; tI++)
			{
				// Each inventory page is rebuilt as 15 slots, matching the limit used by
				// SaveArcadeGame.
				inventoryControl.bag.Add(new ItemClass[15]);
				for (int iItem=0; iItem<loadData.inventoryItem[tI].Count; iItem++)
				{
					ItemClass newItem = CreateItemFromData(loadData.inventoryItem[tI][iItem]);
					inventoryControl.bag[tI][loadData.inventoryItem[tI][iItem].itemIndex] = newItem;
					if (newItem.invBig) //copy 
					{
						inventoryControl.bag [tI] [loadData.inventoryItem [tI] [iItem].itemIndex+5] = newItem;						
					}
						
				}
			}
			// The skill tree's remote is pointed at this player before the passive effects are
			// reset and reapplied.
			skillControl.remote.playerControl = playerControl;
			// ResetPassiveSkillEffects runs while the old levels are still in place, and
			// SetPassiveSkillEffects only after the new ones are written; any new skill field must
			// be restored between these two calls.
			skillControl.ResetPassiveSkillEffects(new SkillClass(), true);
			for (int tI=0; tI<loadData.skillLevel.Length; tI++)
			{
				skillControl.tier [tI].lvl = loadData.tierLvl [tI];
				for (int i=0; i<skillControl.skills[tI].Count; i++)
				{
					skillControl.skills [tI] [i].lvl = loadData.skillLevel [tI] [i];
					skillControl.skills[tI][i].skillPoints = loadData.skillPoints [tI] [i];
				}
			}
			skillControl.SetPassiveSkillEffects(new SkillClass(), true);
			for (int i=0; i<5; i++)
			{
				skillControl.skillsEquip [i] = loadData.skillsEquip [i];
			}
			skillControl.UpdateSkillButtonControl();
			playerControl.UpdateStats ();
			gameControl.arcade.difficulty = loadData.difficulty;
			gameControl.arcade.stageIndex = loadData.stageIndex;
			//check boundaries
			if (gameControl.arcade.stageIndex > gameControl.arcade.maxStage)
				gameControl.arcade.stageIndex = gameControl.arcade.maxStage;
			gameControl.arcade.score = loadData.score;
			gameControl.arcade.playTime = loadData.playTime;
			gameControl.arcade.damTotalMelee = loadData.damTotalMelee;
			gameControl.arcade.damTotalRanged = loadData.damTotalRanged;
			gameControl.arcade.deflowered = loadData.deflowered;
			gameControl.arcade.sgOpen = loadData.sgOpen;
			gameControl.arcade.replayed = loadData.replayed;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds a live item from a saved record. Plain fields are copied, and each asset path is
	/// loaded through Resources.Load, with a null or empty path giving a null reference. Audio
	/// clips and cost are then recomputed by item_control. Both calls return the item to use, so
	/// the reassignment must stay.
	/// </summary>
	ItemClass CreateItemFromData(StoryData.ItemSave item)
	{
		ItemClass newItem = new ItemClass ();
		newItem.nameID = item.nameID;
		newItem.strPrefix = item.strPrefix;
		newItem.strSuffix = item.strSuffix;
		//path
		newItem.modelBodyPath = item.modelBodyPath;
		// Only paths are saved, never asset references, so every model, icon, sound and set asset
		// is reloaded from Resources here.
		if (string.IsNullOrEmpty(newItem.modelBodyPath)) {
			newItem.modelBody = null;
		}
		else {
			newItem.modelBody = Resources.Load <GameObject>(newItem.modelBodyPath);
		}
		newItem.modelDropPath = item.modelDropPath;
		if (string.IsNullOrEmpty(newItem.modelDropPath)) {
			newItem.modelDrop = null;
		}
		else {
			newItem.modelDrop = Resources.Load <GameObject>(newItem.modelDropPath);
		}
		newItem.iconTexturePath = item.iconTexturePath;
		if (string.IsNullOrEmpty(newItem.iconTexturePath)) {
			newItem.icon = null;
		}
		else {
			newItem.icon = Resources.Load <Texture2D>(newItem.iconTexturePath);
		}
		newItem.dropSoundPath = item.dropSoundPath;
		if (string.IsNullOrEmpty(newItem.dropSoundPath)) {
			newItem.sfxDrop = null;
		}
		else {
			newItem.sfxDrop = Resources.Load <AudioClip>(newItem.dropSoundPath);
		}

		newItem.setDataPath = item.setDataPath;
		if (string.IsNullOrEmpty(newItem.setDataPath)) {
			newItem.setData = null;
		}
		else {
			newItem.setData = Resources.Load <SetItemClass>(newItem.setDataPath);
		}
		newItem.setItemID = item.setItemId;
		newItem.iconSize = item.iconSize;
		newItem.invBig = item.invBig;
		newItem.identified = item.identified;
		newItem.maxDurability = item.maxDurability;
		newItem.durability = item.durability;
		newItem.qLvl = item.qLvl;
		newItem.type = item.type;
		newItem.quality = item.quality;
		newItem.reqStrength = item.reqStrength;
		newItem.reqDexterity = item.reqDexterity;
		newItem.reqVitality = item.reqVitality;
		newItem.reqLevel = item.reqLevel;

		newItem.wType = item.wType;
		newItem.twoHand = item.twoHand;
		newItem.attSpeed = item.attSpeed;
		newItem.strDamBonus = item.strDamBonus;
		newItem.dexDamBonus = item.dexDamBonus;

		newItem.defense = item.defense;
		newItem.damMin = item.damMin;
		// Some record fields have other names on ItemClass (damFire, damIce and damPoison here,
		// potionSips below); CreateDataFromItem maps them back the same way.
		newItem.fireDamage = item.damFire;
		newItem.iceDamage = item.damIce;
		newItem.damMax = item.damMax;
		newItem.poisonDamage = item.damPoison;
		newItem.blockChance = item.blockChance;
		newItem.blockRate = item.blockRate;
		newItem.attackRange = item.attackRange;

		newItem.potionLifeMax = item.potionLifeMax;
		newItem.potionLife = item.potionLife;
		newItem.potionLifeReg = item.potionLifeReg;
		newItem.potionPullSize = item.potionSips;
		//affix
		newItem.component = item.component;
		//property
		newItem.property = item.property;

		// Cost and clips are computed again rather than saved; the record has no fields for them.
		newItem = itemControl.AddAudioClips(newItem);
		newItem = itemControl.CalculateItemCost (newItem);
		return newItem;

	}

	/// <summary>
	/// The inverse of CreateItemFromData: copies an item's saved fields and asset paths into a
	/// record, without the loaded assets.
	/// </summary>
	static StoryData.ItemSave CreateDataFromItem (ItemClass item, int i)
	{
		StoryData.ItemSave newData = new StoryData.ItemSave();
		// The slot index the caller passes in is stored, so the loaders can put the item back in
		// the same bag, stash or body position.
		newData.itemIndex = i;
		newData.nameID =item.nameID;
		newData.strPrefix = item.strPrefix;
		newData.strSuffix = item.strSuffix;
		newData.modelBodyPath = item.modelBodyPath;
		newData.modelDropPath = item.modelDropPath;
		newData.iconTexturePath = item.iconTexturePath;
		newData.dropSoundPath = item.dropSoundPath;
		newData.iconSize= item.iconSize;
		newData.invBig = item.invBig;
		newData.identified = item.identified;
		newData.maxDurability = item.maxDurability;
		newData.durability = item.durability;

		newData.qLvl = item.qLvl;
		newData.type = item.type;
		newData.quality = item.quality;
		newData.reqStrength = item.reqStrength;
		newData.reqDexterity = item.reqDexterity;
		newData.reqVitality = item.reqVitality;
		newData.reqLevel = item.reqLevel;
		newData.wType = item.wType;
		newData.twoHand = item.twoHand;

		newData.attSpeed = item.attSpeed;
		newData.strDamBonus = item.strDamBonus;
		newData.dexDamBonus = item.dexDamBonus;
		newData.defense = item.defense;
		newData.damMin = item.damMin;
		newData.damFire = item.fireDamage;
		newData.damIce = item.iceDamage;
		newData.damMax = item.damMax;
		newData.damPoison = item.poisonDamage;
		newData.blockChance = item.blockChance;
		newData.blockRate = item.blockRate;
		newData.attackRange = item.attackRange;

		newData.potionLifeMax = item.potionLifeMax;
		newData.potionLife = item.potionLife;
		newData.potionLifeReg = item.potionLifeReg;
		newData.potionSips = item.potionPullSize;

		newData.component = item.component;
		newData.property = item.property;
		newData.setDataPath = item.setDataPath;
		newData.setItemId = item.setItemID;
		return newData;
	}



}
