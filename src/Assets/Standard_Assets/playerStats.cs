/*
 * Draws the hero's stats panel with Unity's immediate-mode GUI and lets the player spend stat
 * points on strength, dexterity and vitality. Initialize looks up the game, player and shop
 * controllers, then lays out every rectangle once from inspector positions given in units of
 * boxSide, an eighth of the screen height. While guiActive is true, OnGUI reads those rectangles
 * and the player's live values on every GUI event. Update and OnGUI share infoActive and
 * lowLevelCap: Update opens and closes the info overlay from raw mouse input and OnGUI draws it,
 * while OnGUI alone raises lowLevelCap from a capped plus button and clears it from the level-cap
 * overlay's buttons. Spending a point writes straight into Player_Control and then asks it to
 * recompute its stats.
 */
using UnityEngine;

public class playerStats : MonoBehaviour
{
    public Texture2D texWallPaper;
    
    /// <summary>
    /// Plus-button images: texButtonPlusOn while points under the cap remain to spend,
    /// texButtonPlusCapOff once the level cap leaves none, in which case a click opens the
    /// level-cap overlay instead of spending a point.
    /// </summary>
    public Texture2D texButtonPlusOn;
    public Texture2D texButtonPlusCapOff;

    public GUISkin guiSkinIblis;

    /// <summary>
    /// Info button drawn in the top-left boxSide square: texBtInfo when hints are off,
    /// texBtInfoStrong with a pulsing tint when they are on; texInfo is the overlay drawn while
    /// infoActive is set.
    /// </summary>
    public Texture2D texBtInfo;
    public Texture2D texBtInfoStrong;
    public Texture2D texInfo;

    /// <summary>
    /// Background and the close and shop buttons of the level-cap overlay, which is drawn only
    /// while lowLevelCap is true.
    /// </summary>
    public Texture2D texNoLevelCapBG;
    public Texture2D texBtClose;
    public Texture2D texBtShop;

    /// <summary>
    /// Drawn at 85% opacity behind the level-cap overlay to dim the panel under it.
    /// </summary>
    public Texture2D texBlack;
    
    //locals
    bool infoActive = false;
    /// <summary>
    /// True while the level-cap overlay is open; it also hides the plus buttons and the strength,
    /// dexterity and vitality values. Clicking a capped plus button sets it, and the overlay's
    /// close or shop button clears it.
    /// </summary>
    public bool lowLevelCap=false;
    /// <summary>
    /// Layout unit in pixels, an eighth of the screen height; every pos field, font size and tab
    /// below is a multiple or fraction of it.
    /// </summary>
    float boxSide;
    /// <summary>
    /// Panel area, five boxSide wide and the full screen height, filled with the wallpaper.
    /// </summary>
    public Rect rectWindow;
    /// <summary>
    /// Pixel rectangles that InitGUI computes once from the matching pos fields; OnGUI only reads
    /// them.
    /// </summary>
    Rect rectButtonStrPlus;
    Rect rectButtonDexPlus;
    Rect rectButtonVitPlus;
    Rect rectName;
    Rect rectLevel;
    Rect rectStatPoints;
    Rect rectStr;
    Rect rectDex;
    Rect rectVit;
    Rect rectDamPerSecond;
    Rect rectAttPerSecond;
    Rect rectAttackrating;
    Rect rectLife;
    Rect rectLifeFull;
    Rect rectDefense;
    Rect rectBlocking;
    Rect rectResFire;
    Rect rectResPoison;
    Rect rectResIce;
    Rect rectCritChance;
    Rect rectStunChance;
    Rect rectKnockChance;
    Rect rectSplintChance;
    Rect rectIceDam;
    Rect rectPoisonDam;
    Rect rectFireDam;
    Rect rectWinLocked;
    Rect rectTextLocked;
    Rect rectButtonLocked;
    Rect rectButtonShop;
    Rect rectLevelLocked;
    Rect rectLevelCapLocked;

    //StatPointsLocked
    [Header("StatPoints locked")]
    public Rect posWinLock;
    public Rect posTextLock;
    /// <summary>
    /// The close and shop buttons take only their top-left corner from these; InitGUI fixes their
    /// size at two boxSide by one.
    /// </summary>
    public Rect posButtonLock;
    public Rect posButtonShop;
    /// <summary>
    /// Only a position is taken from these; InitGUI gives the level and level-cap labels rectangles
    /// of zero width and height.
    /// </summary>
    public Vector2 posLevelLocked;
    public Vector2 posLevelCapLocked;

    /// <summary>
    /// Font sizes here and below are fractions of boxSide, truncated to whole points; e.g. 0.25
    /// with a boxSide of 90 gives 22.
    /// </summary>
    public float fontSizeTextLock;
    public Color colorTextLock;
    public float fontSizeLevelCap;

    //dimensions
    [Header("Border")]
    public Rect posName;
    /// <summary>
    /// Like every pos field, this is given in multiples of boxSide and converted to pixels once by
    /// InitGUI; e.g. posLevel (3, 0.2, 1.8, 0.5) with a boxSide of 90 becomes (270, 18, 162, 45).
    /// </summary>
    public Rect posLevel;
    [Header("Stats")]
    public Rect posStatPoints;
    public Rect posButtonStrPlus;
    public Rect posButtonDexPlus;
    public Rect posButtonVitPlus;
    public Rect posStr;
    public Rect posDex;
    public Rect posVit;
    [Header("Def & Life")]
    public Rect posDefense;
    public Rect posBlocking;
    public Rect posLife;
    public Rect posLifeFull;
    public Rect posResFire;
    public Rect posResBleeding;
    public Rect posResPoison;
    [Header("Attack")]
    public Rect posDamPerSecond;
    public Rect posAttPerSecond;
    public Rect posAttackrating;
    public Rect posCritChance;
    public Rect posStunChance;
    public Rect posKnockChance;
    public Rect posSplintChance;
    public Rect posFireDam;
    public Rect posPoisonDam;
    public Rect posBleedChance;

    /// <summary>
    /// rangedTab is the horizontal offset, in boxSide units, of the ranged-weapon column from the
    /// melee value column; the ranged column shares the melee rows' y, width and height.
    /// </summary>
    [Header("Ranged")]
    public float rangedTab;

    //fonts
    [Header("Text")]
    public Vector2 textTab;
    /// <summary>
    /// Caption size for the attack rows' labels; textTab gives their x in boxSide units and their y
    /// offset, also in boxSide units, below the top of each value row.
    /// </summary>
    public float fontsizeText;
    public Color textColor;

    //fonts
    [Header("FontSize")]
    public float fontsizeName;
    public float fontsizeLevel;
    public float fontsizeStatpoints;
    public float fontsizeStats;
    public float fontsizeRes;
    public float fontsizeValues;

    /// <summary>
    /// Gates both Update and OnGUI; while false nothing is drawn and mouse input is ignored.
    /// </summary>
    public bool guiActive;

    //localReferences
    public Player_Control playerControl;
    /// <summary>
    /// Looked up by Initialize; OnGUI reads all three on every event, so Initialize has to run
    /// before guiActive is set.
    /// </summary>
    Game_Control gameControl;
    GUI_shop shopControl;

    /// <summary>
    /// Finds the three controllers and builds the layout; the rectangles are computed only here, so
    /// they follow the screen height at the time of this call.
    /// </summary>
    public void Initialize()
    {
        gameControl = InstanceFinder.Find<Game_Control>();
        playerControl = InstanceFinder.Find<Player_Control>();
        shopControl = InstanceFinder.Find<GUI_shop>();
        InitGUI();
    }

    /// <summary>
    /// Handles the info button from raw mouse input instead of a GUI.Button, so it runs once per
    /// frame rather than once per GUI event.
    /// </summary>
    void Update()
    {
        if (guiActive)
        {
            // While the overlay is open, any release of the left button closes it, and the early
            // return skips the open check. The overlay therefore lasts only as long as the press
            // that opened it is held.
            if (infoActive)
            {
                // if clicked
                if (Input.GetMouseButtonUp(0))
                {                    
                    infoActive = false;
                }

                return;
            }

            // if clicked
            if (Input.GetMouseButtonDown(0))
            {                
                // info is clicked
                Rect rect = new Rect(0,0,boxSide,boxSide);

                // The hit square is the top-left boxSide square in GUI coordinates, the same
                // square OnGUI draws the info icon into, which is why the mouse position is
                // flipped first.
                if (rect.Contains(MousePosGUI()))
                {
                    infoActive = true;
                }
            }
        }
    }
    /// <summary>
    /// Input.mousePosition counts y up from the bottom edge, while GUI rectangles count it down
    /// from the top; e.g. on a 720-pixel-high screen a mouse y of 700 becomes 20.
    /// </summary>
    Vector2 MousePosGUI()
    {
        return new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }


    /// <summary>
    /// Unity calls this once per GUI event, several times a frame, so the button clicks below fire
    /// in the event where they happen and every value is reread on each call.
    /// </summary>
    void OnGUI()
    {        
        if (guiActive)
        {
            GUI.skin = guiSkinIblis;

            // OnGUI scripts with a lower depth draw on top of those with a higher one, which sets
            // where this panel sits against the other GUI scripts.
            GUI.depth = 5;

            // Whenever gameControl reports the inventory mode as off, this asks it to switch the
            // mode on, so the inventory is requested for as long as this panel is drawn.
            if (gameControl.guiInfo[ (int)eGuiMode.inventory ].on == false)
            {
                gameControl.setGUI(eGuiMode.inventory, true);
            }

            //wallpaper
            GUI.DrawTexture(rectWindow, texWallPaper);

            //Hero Attributes
            //name
            GUI.skin.customStyles[1].fontSize = (int)(boxSide * fontsizeName);            
            GUI.color = new Color(0.96f, 0.88f, 0.79f);

            string name = gameControl.playerName;

            // Cuts three characters starting at the first tilde, e.g. "Hero~T~X" becomes "HeroX",
            // so the marker does not show in the header.
            if (name.Contains("~T~"))
            {
                name = name.Substring(0, name.IndexOf("~")) + name.Substring(name.IndexOf("~") + 3);
            }

            GUI.Label(rectName, name, "header_center");

            //level
            GUI.skin.customStyles[2].fontSize = (int)(boxSide * fontsizeLevel);

            string level = string.Format("<color=#94ff00>{0}</color>", playerControl.lvl);

            // Below 50 the cap is shown after the level, e.g. level 12 with a cap of 20 reads
            // "12/20"; at 50 or above only the level shows.
            if (shopControl.shopInfo.levelCap < 50)
            {
                level = string.Format("<color=#94ff00>{0}</color><color=#f06100>/{1}</color>", playerControl.lvl,shopControl.shopInfo.levelCap);
            }

            GUI.Label(rectLevel, level, "header_right");

            //STAT POINTS
            bool noStatPoints = false;
            //available
            var stats = playerControl.statPoints.avaliable;
            string availableFixed;
            
            // level cap????
            if (shopControl.shopInfo.levelCap > 0)
            {
                // Points the cap still allows: each level below the cap gives statPointPerLevel
                // points, minus those already spent. E.g. a cap of 10 at 5 per level, with str 20,
                // dex 10 and vit 10 spent, gives 45 - 40 = 5.
                int availableLevelCap = ((shopControl.shopInfo.levelCap - 1) * playerControl.init.statPointPerLevel) - playerControl.statPoints.dex - playerControl.statPoints.str - playerControl.statPoints.vit;
                // When the cap allows fewer points than are available, both numbers are shown,
                // e.g. "5 (8)", and stats is lowered so the plus buttons stop at the cap; the
                // stored available count is left unchanged.
                if (availableLevelCap < stats)
                {
                    // Zero or below means the cap is reached, which switches the plus buttons to
                    // the capped images; a negative value also leaves stats negative.
                    if (availableLevelCap <=0) noStatPoints = true;
                    availableFixed = string.Format("<color=#94ff00>{0}</color> <color=#f06100>({1})</color>", availableLevelCap, stats);
                    stats = availableLevelCap;
                }
                else
                {
                    availableFixed = string.Format("<color=#94ff00>{0}</color>", stats);
                }
            }
            else {
                availableFixed = string.Format("<color=#94ff00>{0}</color>", stats);
            }


            // Font sizes are written into the skin's shared custom styles, so each section sets
            // the size right before it draws; a section that skipped this would inherit whatever
            // size the previous section left.
            GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontsizeStatpoints);
            GUI.Label(rectStatPoints, availableFixed, "bold_left");


            //buttons
            if (!lowLevelCap)
            {
                // Normal buttons need points left under the cap; if none are left and the cap is
                // reached, the branch below draws capped buttons, and if none are left for any
                // other reason no plus buttons are drawn.
                if (stats > 0)
                {
                    GUI.color = Color.white;
                    // GUI.Button both draws the button and reports a click, and the else-if chain
                    // lets at most one point be spent per GUI event; in events without a click all
                    // three buttons are still drawn.
                    if (GUI.Button(rectButtonStrPlus, texButtonPlusOn, "button"))
                    {
                        gameControl.SfxPlay(eUIsoundType.skillUp, eUIspeakerType.ambient);
                        playerControl.statPoints.str = playerControl.statPoints.str + 1;
                        playerControl.statPoints.avaliable = playerControl.statPoints.avaliable - 1;
                        // Called after each change, so the values read by the labels further down
                        // come from the recomputed stats.
                        playerControl.UpdateStats();
                    }
                    else if (GUI.Button(rectButtonDexPlus, texButtonPlusOn, "button"))
                    {
                        gameControl.SfxPlay(eUIsoundType.skillUp, eUIspeakerType.ambient);
                        playerControl.statPoints.dex = playerControl.statPoints.dex + 1;
                        playerControl.statPoints.avaliable = playerControl.statPoints.avaliable - 1;
                        playerControl.UpdateStats();
                    }
                    else if (GUI.Button(rectButtonVitPlus, texButtonPlusOn, "button"))
                    {
                        gameControl.SfxPlay(eUIsoundType.skillUp, eUIspeakerType.ambient);
                        playerControl.statPoints.vit = playerControl.statPoints.vit + 1;
                        playerControl.statPoints.avaliable = playerControl.statPoints.avaliable - 1;
                        //full life => keep full life
                        if (playerControl.life == playerControl.lifeMax)
                        {
                            // If life was full before the point, it is set to whatever lifeMax
                            // UpdateStats leaves, so a full bar stays full; otherwise life keeps
                            // its value.
                            playerControl.UpdateStats();
                            playerControl.life = playerControl.lifeMax;
                        }
                        else
                        {
                            playerControl.UpdateStats();
                        }
                    }
                }
                else if (noStatPoints) {
                    if (GUI.color != Color.white) GUI.color = Color.white;

                    // A click on any capped button opens the level-cap overlay; when one returns
                    // true, the || skips the buttons after it in that event only.
                    if (GUI.Button(rectButtonStrPlus, texButtonPlusCapOff, "button")
                     || GUI.Button(rectButtonDexPlus, texButtonPlusCapOff, "button")
                     || GUI.Button(rectButtonVitPlus, texButtonPlusCapOff, "button"))
                    {
                        lowLevelCap = true;
                    }
                }
            



                //ATTRIBUTES
                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontsizeStats);
                // These three values sit inside the !lowLevelCap block, so they disappear while
                // the level-cap overlay is open.
                GUI.color = new Color(0.8f, 0.8f, 0.8f);

                //str
                GUI.Label(rectStr, string.Format("{0:0}", playerControl.str), "bold_center");

                //dex
                GUI.Label(rectDex, string.Format("{0:0}", playerControl.dex), "bold_center");

                //vit
                GUI.Label(rectVit, string.Format("{0:0}", playerControl.vit), "bold_center");
            }

            // VALUES
            // DEFENSE & LIFE
            GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontsizeRes);
            GUI.color = new Color(0.71f, 0.63f, 0.45f);
            //life
            GUI.Label(rectLife, string.Format("{0:0}", playerControl.life), "bold_center");

            GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontsizeRes);
            // Maximum life uses a darker shade of the tint used for current life.
            GUI.color = new Color(0.41f, 0.33f, 0.15f);
            //life max
            GUI.Label(rectLifeFull, string.Format("{0:0}", playerControl.lifeMax), "bold_center");

            GUI.color = new Color(0.71f, 0.63f, 0.45f);

            //deffense 
            GUI.Label(rectDefense, string.Format("{0:0}", playerControl.defense.rating), "bold_center");

            //block %
            if (playerControl.defense.blockChance == playerControl.init.blockChanceMax)
            {
                // A ✠ before the value marks a stat that exactly equals its maximum in
                // playerControl.init; the same pattern repeats for each capped stat below.
                GUI.Label(rectBlocking, string.Format("✠{0:0}%", playerControl.defense.blockChance), "bold_center");
            }
            else
            {
                GUI.Label(rectBlocking, string.Format("{0:0}%", playerControl.defense.blockChance), "bold_center");
            }

            GUI.color = new Color(0.39f, 0.56f, 0.62f);
            
            //res fire %
            if (playerControl.resistFire == playerControl.init.resistFireMax)
            {
                GUI.Label(rectResFire, string.Format("✠{0:0}%", playerControl.resistFire), "bold_center");
            }
            else
            {
                GUI.Label(rectResFire, string.Format("{0:0}%", playerControl.resistFire), "bold_center");
            }
            
            //res poison %
            if (playerControl.poisonCure == playerControl.init.resistPoisonMax)
            {
                // The poison row shows poisonCure and compares it with resistPoisonMax.
                GUI.Label(rectResPoison, string.Format("✠{0:0}%", playerControl.poisonCure), "bold_center");
            }
            else
            {
                GUI.Label(rectResPoison, string.Format("{0:0}%", playerControl.poisonCure), "bold_center");
            }

            //res ice %
            if (playerControl.resistIce == playerControl.init.resistIceMax)
            {
                GUI.Label(rectResIce, string.Format("✠{0:0}%", playerControl.resistIce), "bold_center");
            }
            else
            {
                GUI.Label(rectResIce, string.Format("{0:0}%", playerControl.resistIce), "bold_center");
            }

            // ATTACK
            GUI.skin.customStyles[3].fontSize = (int)(boxSide * fontsizeText);
            GUI.color = textColor;

            // Each caption sits at a fixed x of textTab.x boxSide and at its value row's top plus
            // textTab.y boxSide, so moving a row's pos field in the inspector also moves its
            // caption.
            GUI.Label(new Rect(textTab.x * boxSide, rectDamPerSecond.yMin + textTab.y * boxSide, 0, 0), "DAMAGE / sec.", "normal_left");
            
            GUI.Label(new Rect(textTab.x * boxSide , rectAttPerSecond.yMin + textTab.y * boxSide, 0, 0), "ATTACKS / sec.", "normal_left");
            
            GUI.Label(new Rect(textTab.x * boxSide , rectAttackrating.yMin + textTab.y * boxSide, 0, 0), "ATTACK Rating", "normal_left");
            
            GUI.Label(new Rect(textTab.x * boxSide , rectCritChance.yMin + textTab.y * boxSide, 0, 0), "CRITICAL Chance", "normal_left");
            
            GUI.Label(new Rect(textTab.x * boxSide , rectStunChance.yMin + textTab.y * boxSide, 0, 0), "STUN Chance", "normal_left");
            
            GUI.Label(new Rect(textTab.x * boxSide , rectKnockChance.yMin + textTab.y * boxSide, 0, 0), "KNOCKBACK Chance", "normal_left");
            
            GUI.Label(new Rect(textTab.x * boxSide , rectSplintChance.yMin + textTab.y * boxSide, 0, 0), "SPLINTER Chance", "normal_left");
            
            GUI.Label(new Rect(textTab.x * boxSide , rectFireDam.yMin + textTab.y * boxSide, 0, 0), "FIRE Damage", "normal_left");

            GUI.Label(new Rect(textTab.x * boxSide , rectPoisonDam.yMin + textTab.y * boxSide, 0, 0), "POISON Damage", "normal_left");

            GUI.Label(new Rect(textTab.x * boxSide , rectIceDam.yMin + textTab.y * boxSide, 0, 0), "ICE Damage", "normal_left");


            GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontsizeValues);
            GUI.color = Color.white;

            // Selects attack[1] when the melee slot holds a weapon and attack[0] otherwise; ranged
            // values are read from attack[(int)eAttackMode.ranged] instead.
            int isWeapon = 0;
            if (playerControl.attEquip[(int)eAttackMode.melee].weapon)
            {
                isWeapon = 1;
            }

            // speed is divided into the damage here and inverted for attacks per second, so it
            // acts as time per attack: damMin 10, damMax 20 and speed 0.5 show "20 - 40" damage
            // per second and "2.0" attacks per second.
            GUI.Label(rectDamPerSecond, string.Format("{0:0} - {1:0}", playerControl.attack[isWeapon].damMin / playerControl.attack[isWeapon].speed, playerControl.attack[isWeapon].damMax / playerControl.attack[isWeapon].speed), "bold_center");

            if (playerControl.attack[isWeapon].speed == playerControl.init.attackSpeedMeleeMax)
            {
                GUI.Label(rectAttPerSecond, string.Format("✠{0:0.0}", 1/playerControl.attack[isWeapon].speed), "bold_center");
            }
            else
            {
                GUI.Label(rectAttPerSecond, string.Format("{0:0.0}", 1/playerControl.attack[isWeapon].speed), "bold_center");
            }

            GUI.Label(rectAttackrating, string.Format("{0:0}", playerControl.attack[isWeapon].rating), "bold_center");
            
            if (playerControl.attack[isWeapon].chanceToCrit == playerControl.init.chanceToCritMeleeMax)
            {
                GUI.Label(rectCritChance, string.Format("✠{0:0}%", playerControl.attack[isWeapon].chanceToCrit), "bold_center");
            }
            else
            {
                GUI.Label(rectCritChance, string.Format("{0:0}%", playerControl.attack[isWeapon].chanceToCrit), "bold_center");
            }
            
            // Stun, knockback and splinter are compared with the same maxima for melee and ranged,
            // while speed and crit use separate melee and ranged maxima.
            if (playerControl.attack[isWeapon].stunChance == playerControl.init.stunChanceMax)
            {
                GUI.Label(rectStunChance, string.Format("✠{0:0}%", playerControl.attack[isWeapon].stunChance), "bold_center");
            }
            else
            {
                GUI.Label(rectStunChance, string.Format("{0:0}%", playerControl.attack[isWeapon].stunChance), "bold_center");
            }
            
            if (playerControl.attack[isWeapon].knockBack == playerControl.init.knockBackChanceMax)
            {
                GUI.Label(rectKnockChance, string.Format("✠{0:0}%", playerControl.attack[isWeapon].knockBack), "bold_center");
            }
            else
            {
                GUI.Label(rectKnockChance, string.Format("{0:0}%", playerControl.attack[isWeapon].knockBack), "bold_center");
            }
            
            if (playerControl.attack[isWeapon].splinterChance == playerControl.init.splinterChanceMax)
            {
                GUI.Label(rectSplintChance, string.Format("✠{0:0}%", playerControl.attack[isWeapon].splinterChance), "bold_center");
            }
            else
            {
                GUI.Label(rectSplintChance, string.Format("{0:0}%", playerControl.attack[isWeapon].splinterChance), "bold_center");
            }
            
            GUI.Label(rectFireDam, string.Format("{0:0}", playerControl.attack[isWeapon].damFire), "bold_center");
            GUI.Label(rectPoisonDam, string.Format("{0:0}", playerControl.attack[isWeapon].damPoison), "bold_center");
            GUI.Label(rectIceDam, string.Format("{0:0}", playerControl.attack[isWeapon].damIce), "bold_center");

            // With a ranged weapon equipped, a second column repeats the melee rows shifted right
            // by rangedTab boxSide; without one, only the damage row of that column shows "no
            // Weapon".
            if (playerControl.attEquip[(int)eAttackMode.ranged].weapon)
            {
                GUI.Label(new Rect(rectDamPerSecond.x + rangedTab * boxSide, rectDamPerSecond.y, rectDamPerSecond.width, rectDamPerSecond.height), string.Format("{0:0} - {1:0}", playerControl.attack[(int)eAttackMode.ranged].damMin/ playerControl.attack[(int)eAttackMode.ranged].speed, playerControl.attack[(int)eAttackMode.ranged].damMax / playerControl.attack[(int)eAttackMode.ranged].speed), "bold_center");

                if (playerControl.attack[(int)eAttackMode.ranged].speed == playerControl.init.attackSpeedRangedMax)
                {
                    GUI.Label(new Rect(rectAttPerSecond.x + rangedTab * boxSide, rectAttPerSecond.y, rectAttPerSecond.width, rectAttPerSecond.height), string.Format("✠{0:0.0}", 1 / playerControl.attack[(int)eAttackMode.ranged].speed), "bold_center");
                }
                else
                {
                    GUI.Label(new Rect(rectAttPerSecond.x + rangedTab * boxSide, rectAttPerSecond.y, rectAttPerSecond.width, rectAttPerSecond.height), string.Format("{0:0.0}", 1/playerControl.attack[(int)eAttackMode.ranged].speed), "bold_center");
                }
                
                GUI.Label(new Rect(rectAttackrating.x + rangedTab * boxSide, rectAttackrating.y, rectAttackrating.width, rectAttackrating.height), string.Format("{0:0}", playerControl.attack[(int)eAttackMode.ranged].rating), "bold_center");
                
                if (playerControl.attack[(int)eAttackMode.ranged].chanceToCrit == playerControl.init.chanceToCritRangedMax)
                {
                    GUI.Label(new Rect(rectCritChance.x + rangedTab * boxSide, rectCritChance.y, rectCritChance.width, rectCritChance.height), string.Format("✠{0:0}%", playerControl.attack[(int)eAttackMode.ranged].chanceToCrit), "bold_center");
                }
                else
                {
                    GUI.Label(new Rect(rectCritChance.x + rangedTab * boxSide, rectCritChance.y, rectCritChance.width, rectCritChance.height), string.Format("{0:0}%", playerControl.attack[(int)eAttackMode.ranged].chanceToCrit), "bold_center");
                }
                
                if (playerControl.attack[(int)eAttackMode.ranged].stunChance == playerControl.init.stunChanceMax)
                {
                    GUI.Label(new Rect(rectStunChance.x + rangedTab * boxSide, rectStunChance.y, rectStunChance.width, rectStunChance.height), string.Format("✠{0:0}%", playerControl.attack[(int)eAttackMode.ranged].stunChance), "bold_center");
                }
                else
                {
                    GUI.Label(new Rect(rectStunChance.x + rangedTab * boxSide, rectStunChance.y, rectStunChance.width, rectStunChance.height), string.Format("{0:0}%", playerControl.attack[(int)eAttackMode.ranged].stunChance), "bold_center");
                }
                
                if (playerControl.attack[(int)eAttackMode.ranged].knockBack == playerControl.init.knockBackChanceMax)
                {
                    GUI.Label(new Rect(rectKnockChance.x + rangedTab * boxSide, rectKnockChance.y, rectKnockChance.width, rectKnockChance.height), string.Format("✠{0:0}%", playerControl.attack[(int)eAttackMode.ranged].knockBack), "bold_center");
                }
                else
                {
                    GUI.Label(new Rect(rectKnockChance.x + rangedTab * boxSide, rectKnockChance.y, rectKnockChance.width, rectKnockChance.height), string.Format("{0:0}%", playerControl.attack[(int)eAttackMode.ranged].knockBack), "bold_center");
                }
                
                if (playerControl.attack[(int)eAttackMode.ranged].splinterChance == playerControl.init.splinterChanceMax)
                {
                    GUI.Label(new Rect(rectSplintChance.x + rangedTab * boxSide, rectSplintChance.y, rectSplintChance.width, rectSplintChance.height), string.Format("✠{0:0}%", playerControl.attack[(int)eAttackMode.ranged].splinterChance), "bold_center");
                }
                else
                {
                    GUI.Label(new Rect(rectSplintChance.x + rangedTab * boxSide, rectSplintChance.y, rectSplintChance.width, rectSplintChance.height), string.Format("{0:0}%", playerControl.attack[(int)eAttackMode.ranged].splinterChance), "bold_center");
                }
                
                GUI.Label(new Rect(rectFireDam.x + rangedTab * boxSide, rectFireDam.y, rectFireDam.width, rectFireDam.height), string.Format("{0:0}", playerControl.attack[(int)eAttackMode.ranged].damFire), "bold_center");
                
                GUI.Label(new Rect(rectPoisonDam.x + rangedTab * boxSide, rectPoisonDam.y, rectPoisonDam.width, rectPoisonDam.height), string.Format("{0:0}", playerControl.attack[(int)eAttackMode.ranged].damPoison), "bold_center");
                
                GUI.Label(new Rect(rectIceDam.x + rangedTab * boxSide, rectIceDam.y, rectIceDam.width, rectIceDam.height), string.Format("{0:0}", playerControl.attack[(int)eAttackMode.ranged].damIce), "bold_center");
                
            }
            else
            {                
                GUI.Label(new Rect(rectDamPerSecond.x + rangedTab * boxSide, rectDamPerSecond.y, rectDamPerSecond.width, rectDamPerSecond.height), string.Format("no Weapon"), "bold_center");
            }

            // GUI2
            if (lowLevelCap)
            {
                // Dims a strip as wide as the panel, from three boxSide down past the bottom edge,
                // which leaves the top three boxSide undimmed; the overlay is then drawn on top of
                // it.
                GUI.color = new Color(1, 1, 1, 0.85f);
                GUI.DrawTexture(new Rect(0, 3 * boxSide, 5 * boxSide, Screen.height), texBlack);
                GUI.color = Color.white;
                GUI.DrawTexture(rectWinLocked, texNoLevelCapBG);

                GUI.color = colorTextLock;

                //levelCap;
                GUI.skin.customStyles[6].fontSize = (int)(boxSide * fontSizeLevelCap);
                GUI.Label(rectLevelLocked, string.Format("<color=#94ff00>{0}</color> ← your Level", playerControl.lvl), "bold_left");

                GUI.skin.customStyles[8].fontSize = (int)(boxSide * fontSizeLevelCap);
                GUI.Label(rectLevelCapLocked, string.Format("LevelCap → <color=#f06100>{0}</color>", shopControl.shopInfo.levelCap), "bold_right");


                GUI.skin.customStyles[7].fontSize = (int)(boxSide * fontSizeTextLock);
                GUI.Label(rectTextLocked, "Level-cap reached\nIncrease it to spend all stat-points", "bold_center");

                GUI.color = Color.white;
                // Close only clears the flag; the capped buttons raise it again on their next
                // click.
                if (GUI.Button(rectButtonLocked, texBtClose, "button"))
                {                    
                    lowLevelCap = false;
                }
                // Going to the shop closes the overlay, switches off the inventory and stats modes
                // and opens the shop from the menu, then saves the game, but only when the current
                // dungeon is the hub.
                if (GUI.Button(rectButtonShop, texBtShop, "button"))
                {
                    lowLevelCap = false;
                    gameControl.setGUI(eGuiMode.inventory, false);
                    gameControl.setGUI(eGuiMode.stats, false);
                    shopControl.InitShop(eShopFrom.menue, 0, 0);
                    if (gameControl.dungeon.type == eLevelType.hub) {
                        gameControl.SaveGame();
                    }
                
                }
            }
            else
            {

                // The info icon is drawn only while the level-cap overlay is closed, although
                // Update still reacts to presses on its square.
                if (!gameControl.gameSettings.showHints)
                {
                    GUI.color = Color.white;
                    GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfo, ScaleMode.StretchToFill, true);
                }
                else
                {
                    // Sine runs from -1 to 1, so fader pulses between 1/3 and 1, about 0.8 times a
                    // second at 5 radians per second.
                    float fader = ((Mathf.Sin(Time.time * 5) + 2) / 3);
                    GUI.color = new Color(fader, fader, fader, 1);
                    GUI.DrawTexture(new Rect(0, 0, boxSide, boxSide), texBtInfoStrong, ScaleMode.StretchToFill, true);
                }


                GUI.color = Color.white;
                // The overlay is 8 boxSide wide, which matches the screen height rather than its
                // width.
                if (infoActive) GUI.DrawTexture(new Rect(0, 0, 8 * boxSide, Screen.height), texInfo, ScaleMode.StretchToFill, true);

            }
        }
    }

    /// <summary>
    /// Turns every pos field into a pixel rectangle by multiplying each component by boxSide; it
    /// runs only from Initialize.
    /// </summary>
    void InitGUI()
    {
        // Screen.height and 8 are both integers, so the division truncates before the float
        // assignment: a height of 900 gives 112, not 112.5, and 8 boxSide can fall short of the
        // screen height by up to 7 pixels.
        boxSide = Screen.height / 8;

        rectWindow = new Rect(0, 0, 5 * boxSide, Screen.height);
        //border
        rectName = new Rect(posName.x * boxSide, posName.y * boxSide, posName.width * boxSide, posName.height * boxSide);
        rectLevel = new Rect(posLevel.x * boxSide, posLevel.y * boxSide, posLevel.width * boxSide, posLevel.height * boxSide);
        //Stats
        rectStatPoints = new Rect(posStatPoints.x * boxSide, posStatPoints.y * boxSide, posStatPoints.width * boxSide, posStatPoints.height * boxSide);
        rectStr = new Rect(posStr.x * boxSide, posStr.y * boxSide, posStr.width * boxSide, posStr.height * boxSide);
        rectDex = new Rect(posDex.x * boxSide, posDex.y * boxSide, posDex.width * boxSide, posDex.height * boxSide);
        rectVit = new Rect(posVit.x * boxSide, posVit.y * boxSide, posVit.width * boxSide, posVit.height * boxSide);

        rectButtonStrPlus = new Rect(posButtonStrPlus.x * boxSide, posButtonStrPlus.y * boxSide, posButtonStrPlus.width * boxSide, posButtonStrPlus.height * boxSide);
        rectButtonDexPlus = new Rect(posButtonDexPlus.x * boxSide, posButtonDexPlus.y * boxSide, posButtonDexPlus.width * boxSide, posButtonDexPlus.height * boxSide);
        rectButtonVitPlus = new Rect(posButtonVitPlus.x * boxSide, posButtonVitPlus.y * boxSide, posButtonVitPlus.width * boxSide, posButtonVitPlus.height * boxSide);

        rectDamPerSecond = new Rect(posDamPerSecond.x * boxSide, posDamPerSecond.y * boxSide, posDamPerSecond.width * boxSide, posDamPerSecond.height * boxSide);
        rectAttPerSecond = new Rect(posAttPerSecond.x * boxSide, posAttPerSecond.y * boxSide, posAttPerSecond.width * boxSide, posAttPerSecond.height * boxSide);
        rectAttackrating = new Rect(posAttackrating.x * boxSide, posAttackrating.y * boxSide, posAttackrating.width * boxSide, posAttackrating.height * boxSide);

        rectLife = new Rect(posLife.x * boxSide, posLife.y * boxSide, posLife.width * boxSide, posLife.height * boxSide);
        rectLifeFull = new Rect(posLifeFull.x * boxSide, posLifeFull.y * boxSide, posLifeFull.width * boxSide, posLifeFull.height * boxSide);
        rectDefense = new Rect(posDefense.x * boxSide, posDefense.y * boxSide, posDefense.width * boxSide, posDefense.height * boxSide);
        rectBlocking = new Rect(posBlocking.x * boxSide, posBlocking.y * boxSide, posBlocking.width * boxSide, posBlocking.height * boxSide);
        rectResFire = new Rect(posResFire.x * boxSide, posResFire.y * boxSide, posResFire.width * boxSide, posResFire.height * boxSide);
        rectResPoison = new Rect(posResPoison.x * boxSide, posResPoison.y * boxSide, posResPoison.width * boxSide, posResPoison.height * boxSide);
        // The ice-resistance row is placed from posResBleeding here, and the ice-damage row below
        // is placed from posBleedChance.
        rectResIce = new Rect(posResBleeding.x * boxSide, posResBleeding.y * boxSide, posResBleeding.width * boxSide, posResBleeding.height * boxSide);

        rectCritChance = new Rect(posCritChance.x * boxSide, posCritChance.y * boxSide, posCritChance.width * boxSide, posCritChance.height * boxSide);
        rectStunChance = new Rect(posStunChance.x * boxSide, posStunChance.y * boxSide, posStunChance.width * boxSide, posStunChance.height * boxSide);
        rectKnockChance = new Rect(posKnockChance.x * boxSide, posKnockChance.y * boxSide, posKnockChance.width * boxSide, posKnockChance.height * boxSide);
        rectSplintChance = new Rect(posSplintChance.x * boxSide, posSplintChance.y * boxSide, posSplintChance.width * boxSide, posSplintChance.height * boxSide);
        rectIceDam = new Rect(posBleedChance.x * boxSide, posBleedChance.y * boxSide, posBleedChance.width * boxSide, posBleedChance.height * boxSide);
        rectPoisonDam = new Rect(posPoisonDam.x * boxSide, posPoisonDam.y * boxSide, posPoisonDam.width * boxSide, posPoisonDam.height * boxSide);
        rectFireDam = new Rect(posFireDam.x * boxSide, posFireDam.y * boxSide, posFireDam.width * boxSide, posFireDam.height * boxSide);

        rectWinLocked = new Rect(posWinLock.xMin * boxSide, posWinLock.yMin * boxSide, posWinLock.width * boxSide, posWinLock.height * boxSide);
        rectTextLocked = new Rect(posTextLock.xMin * boxSide, posTextLock.yMin * boxSide, posTextLock.width * boxSide, posTextLock.height * boxSide);
        rectButtonLocked = new Rect(posButtonLock.xMin * boxSide, posButtonLock.yMin * boxSide, 2* boxSide, boxSide);
        rectButtonShop = new Rect(posButtonShop.xMin * boxSide, posButtonShop.yMin * boxSide, 2 * boxSide, boxSide);
        rectLevelLocked = new Rect(posLevelLocked.x * boxSide, posLevelLocked.y * boxSide, 0, 0);
        rectLevelCapLocked = new Rect(posLevelCapLocked.x * boxSide, posLevelCapLocked.y * boxSide, 0, 0);
    }
}
