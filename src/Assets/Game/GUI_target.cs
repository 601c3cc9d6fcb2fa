/*
 * Shows the targeted enemy's name, level, life bar and damage-over-time icons at the top center of
 * the screen. InitEnemyInfo sets or clears the target: it toggles the bar objects, picks their
 * materials by enemy quality and refreshes the DoT icons. Update rescales the life bar only when
 * the target or its life changes, tracked through lastEnemy and oldLife. OnGUI draws the name and
 * level labels. Both skip their work while all enemies sleep or the skills or options GUI is open.
 * Start must run before InitEnemyInfo, because it fetches gameControl.
 */
using UnityEngine;


//////////////////////////////////
//WHAT THIS CODE DOES:
//Shows an information about the currentely targeted enemy in a 2d gui at the top center of the screen

public class GUI_target : MonoBehaviour {
	public Material[] matEnemyInfoBg;
	public Material[] matEnemyInfoLife;
	public Material[] matEnemyInfoFrame;

	public GameObject goEnemyInfoBg;
	public GameObject goEnemyInfoLife;
	public GameObject goEnemyInfoFrame;
	public GameObject[] goDoT; //0 bleed, 1 poison, 2 burn

	public GUISkin guiSkinIblis;

	private Rect rectEnemyInfoName;
	private Rect rectEnemyInfoLvl;

	public Rect posEnemyInfoName;
	public Rect posEnemyInfoLvl;
	
	public float fontSizeName;
	public float fontSizeLvl;

	private Color colorName;
	private Color colorLvl;

	private float boxSide;

	private Enemy_Control enemy;
	private Enemy_Control lastEnemy;
	private float oldLife;

		private Game_Control gameControl;

	void Start() {
		InitGUI();

		gameControl=InstanceFinder.Find<Game_Control>();

						goEnemyInfoBg.SetActive(false);
						goEnemyInfoLife.SetActive(false);
						goEnemyInfoFrame.SetActive(false);
						foreach(GameObject DoT in goDoT) {
							DoT.SetActive(false);
						}
		
		//GRAFICS:
		enemy=null;
		lastEnemy=null;

		colorName=Color.white;
		colorLvl=Color.white;
	}
	
	private void InitGUI() {
		// Integer division, so 1050 pixels gives 131, not 131.25.
		boxSide=Screen.height/8;
		
		// posEnemyInfoName is in box units and only its width, height and yMin are used; x is
		// centered, e.g. width 4, boxSide 135, screen 1920 gives x=960-270=690.
		rectEnemyInfoName=new Rect(Screen.width/2-posEnemyInfoName.width*boxSide/2, posEnemyInfoName.yMin*boxSide, posEnemyInfoName.width*boxSide, posEnemyInfoName.height*boxSide);
		rectEnemyInfoLvl=new Rect(Screen.width/2-posEnemyInfoLvl.width*boxSide/2, posEnemyInfoLvl.yMin*boxSide, posEnemyInfoLvl.width*boxSide, posEnemyInfoLvl.height*boxSide);
	}

	public void InitEnemyInfo(Enemy_Control newEnemy) {
		// A null target or sleeping enemies hides every part of the display and clears the target.
		if(newEnemy==null || gameControl.allEnemiesSleep) {
				goEnemyInfoBg.SetActive(false);
				goEnemyInfoLife.SetActive(false);
				goEnemyInfoFrame.SetActive(false);
						foreach(GameObject DoT in goDoT) {
							DoT.SetActive(false);
						}
				enemy=null;
				return;
		}

		//Tutorial hints:
		gameControl.InitTutorialHint( 3);

		goEnemyInfoBg.SetActive(true);
		goEnemyInfoLife.SetActive(true);
		goEnemyInfoFrame.SetActive(true);

		enemy=newEnemy;

		// Each material array needs an entry for every quality value.
		goEnemyInfoBg.transform.GetComponent<Renderer>().material=matEnemyInfoBg[(int)enemy.quality];
		goEnemyInfoLife.transform.GetComponent<Renderer>().material=matEnemyInfoLife[(int)enemy.quality];
		goEnemyInfoFrame.transform.GetComponent<Renderer>().material=matEnemyInfoFrame[(int)enemy.quality];

		UpdateDoT();
	}

	void Update() {
		if(gameControl.allEnemiesSleep || gameControl.guiInfo[(int)eGuiMode.skills].on || gameControl.guiInfo[(int)eGuiMode.options].on) {return;}

		if(enemy!=null) {
			if(enemy!=lastEnemy  || enemy.life!=oldLife) {
				UpdateDoT();
				lastEnemy=enemy;
				oldLife=enemy.life;

				// Life fraction on x, e.g. life 50 of lifeMax 200 gives scale 0.25.
				goEnemyInfoLife.transform.localScale=new Vector3(enemy.life/enemy.lifeMax,1,1);
			}
		}
	}

	void UpdateDoT() {
		goDoT[0].SetActive(enemy.dotActive[(int)eDamageType.bleeding]);
		goDoT[1].SetActive(enemy.dotActive[(int)eDamageType.poison]);
		goDoT[2].SetActive(enemy.dotActive[(int)eDamageType.fire]);
	}

	void OnGUI() {
		// Drawing only on Repaint draws the labels once per frame instead of once per GUI event.
		if(Event.current.type!=EventType.Repaint || gameControl.allEnemiesSleep || gameControl.guiInfo[(int)eGuiMode.skills].on || gameControl.guiInfo[(int)eGuiMode.options].on) {return;}

		if(enemy!=null) {
			GUI.skin=guiSkinIblis;
			GUI.depth=10;

			// Font size scales with boxSide and truncates, e.g. 0.3 times 135 gives 40.
			GUI.skin.customStyles[7].fontSize=(int)(boxSide*fontSizeName);
			GUI.color=colorName;
			GUI.Label(rectEnemyInfoName,enemy.nameID,"bold_center");
			GUI.skin.customStyles[7].fontSize=(int)(boxSide*fontSizeLvl);
			GUI.color=colorLvl;
			GUI.Label(rectEnemyInfoLvl,enemy.lvl.ToString(),"bold_center");
		}
	}
}
