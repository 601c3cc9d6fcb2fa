/*
 * Skill trees of the player and the screen that spends points on them. Initialize turns the
 * SkillEditor assets under Resources Data/Skills into one SkillClass list per tree, then links
 * parents and boosters. OnGUI draws the trees and, on taps, raises skills, picks an active skill
 * for one of the five skill buttons, or gives back all points. Levels, tiers reached and slots are
 * kept here, while points and stats sit on remote.playerControl, whose components passive skills
 * change directly. Initialize must run first, as it makes the arrays the other members index. It
 * does not set remote.playerControl, which has to be set before skills are raised or the screen is
 * drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_Skilltree : MonoBehaviour {

	[System.Serializable]
	public class SkillTier {
		public int lvl;		//tiers reached in this tree (0 = none): skills up to the next tier can be learned
	}

	/// <summary>
	/// Controllers this screen calls; Initialize fills all of them but playerControl.
	/// </summary>
	public struct RemoteScript {
		public Player_Control		playerControl;
		public Game_Control			gameControl;
		public Skillbutton_Control	skillButtonControl;
		public GUI_Inventory		inventoryControl;
	}
	[HideInInspector]
	public RemoteScript remote;

	[Header("Graphics")]
	public GUISkin		guiSkinIblis;
	public Texture2D	texWindow;
	public Texture2D	texButtonPlus;
	public Texture2D	texSlotEmpty;
	public Texture2D	texBtRespec;
	public Texture2D	texBtClose;

	[HideInInspector]
	public List<SkillClass>[]	skills;			//one list per eSkillTreeType, in load order (saves keep the index)
	[HideInInspector]
	public SkillTier[]			tier;			//one per eSkillTreeType
	[HideInInspector]
	public Vector2Int[]			skillsEquip;	//the five skill buttons: x = tree, y = index in skills[x], (-99,-99) = empty

	[Header("Item Bonus")]
	public int[]	allSkillsAdd;				//+lvl to the skills of a tree, by eSkillTreeType
	public float	cooldownMulti;
	/// <summary>
	/// Bonus levels from items for each active attack type; GetItemSkillBonus picks one by the
	/// skill's playerSkillType.
	/// </summary>
	public int		skillAddMultishot;
	public int		skillAddPoisonArrow;
	public int		skillAddFireArrow;
	public int		skillAddIceBolt;
	public int		skillAddAssault;
	public int		skillAddBash;
	public int		skillAddSweep;
	public int		skillAddWildblow;

	public bool guiActive;
	/// <summary>
	/// While true, presses on this screen's buttons are ignored; OnGUI clears it on a mouse-up,
	/// after that event's buttons were checked.
	/// </summary>
	public bool waitMouseUp;

	/// <summary>
	/// Stands for an empty slot or no selection; its negative indexes make GetSkill return null.
	/// </summary>
	static readonly Vector2Int noSkill = new Vector2Int(-99, -99);
	Vector2Int	selected;
	float		boxSide;
	Rect[]		rectSlot;
	Rect		rectPoints;
	Rect		rectRespec;
	Rect		rectClose;

	public void Initialize(){
		remote.gameControl = InstanceFinder.Find<Game_Control>();
		remote.skillButtonControl = InstanceFinder.Find<Skillbutton_Control>();
		remote.inventoryControl = InstanceFinder.Find<GUI_Inventory>();

		int treeCount = System.Enum.GetNames(typeof(eSkillTreeType)).Length;
		skills = new List<SkillClass>[treeCount];
		tier = new SkillTier[treeCount];
		allSkillsAdd = new int[treeCount];
		for (int i = 0; i < treeCount; i++) {
			skills[i] = new List<SkillClass>();
			tier[i] = new SkillTier();
		}
		skillsEquip = new Vector2Int[5];
		for (int i = 0; i < skillsEquip.Length; i++) {
			skillsEquip[i] = noSkill;
		}
		selected = noSkill;
		cooldownMulti = 1f;

		SkillEditor[] editor = Resources.LoadAll<SkillEditor>("Data/Skills");
		for (int i = 0; i < editor.Length; i++) {
			SkillEditor e = editor[i];
			// Each asset is copied field by field into a new SkillClass and keeps a link to it in
			// thisSkillClass for the second pass.
			SkillClass skill = new SkillClass();
			skill.NameID = e.NameID;
			skill.icon = e.icon;
			skill.iconButton = e.iconButton;
			skill.skillTree = e.skillTree;
			skill.skillType = e.skillType;
			skill.hasAnim = e.hasAnim;
			skill.skillClip = e.skillClip;
			skill.attackClip = e.attackClip;
			skill.skillInfo1 = e.skillInfo1;
			skill.skillInfo2 = e.skillInfo2;
			skill.skillInfo3 = e.skillInfo3;
			skill.effect = e.effect;
			skill.GrenadeType = e.GrenadeType;
			skill.TileEffectDamageType = e.TileEffectDamageType;
			skill.playerSkillType = e.playerSkillType;
			skill.needShield = e.needShield;
			skill.locked1Hand = e.locked1Hand;
			skill.locked2Hand = e.locked2Hand;
			skill.lockedSword = e.lockedSword;
			skill.lockedBlunt = e.lockedBlunt;
			skill.lockedAxe = e.lockedAxe;
			skill.lockedSpear = e.lockedSpear;
			skill.lockedBow = e.lockedBow;
			skill.lockedXBow = e.lockedXBow;
			skill.param = new List<SkillClass.structParam>();
			foreach (SkillEditor.structParam p in e.param) {
				SkillClass.structParam newParam = new SkillClass.structParam();
				newParam.isInt = p.isInt;
				newParam.show = p.show;
				newParam.strParamText = p.strParamText;
				newParam.strParamPrefix = p.strParamPrefix;
				newParam.strParamSuffix = p.strParamSuffix;
				newParam.value = p.value;
				newParam.paramType = p.paramType;
				newParam.enemyComponent = p.enemyComponent;
				newParam.playerComponent = p.playerComponent;
				newParam.enemyState = p.enemyState;
				skill.param.Add(newParam);
			}
			skill.induction = e.induction;
			skill.cooldown = e.cooldown;
			skill.lvlMax = e.lvlMax;
			skill.tier = e.tier;
			skill.row = e.row;
			skill.particleFX = e.particleFX;
			skill.soundClip = e.soundClip;
			skill.attackMode = e.attackMode;

			e.thisSkillClass = skill;
			skills[(int)skill.skillTree].Add(skill);
		}
		//booster and parent point to the made skills
		for (int i = 0; i < editor.Length; i++) {
			if (editor[i].boosterSkill != null) {
				editor[i].thisSkillClass.boosterSkill = editor[i].boosterSkill.thisSkillClass;
			}
			if (editor[i].parentSkill != null) {
				editor[i].thisSkillClass.parentSkill = editor[i].parentSkill.thisSkillClass;
			}
		}
	}

	#region skills
	/// <summary>
	/// Gives the learned level only, with no item or tree bonus, from the first skill with that
	/// NameID, or 0 if none has it.
	/// </summary>
	public int GetSkillLevelByName(string nameID){
		for (int tI = 0; tI < skills.Length; tI++) {
			foreach (SkillClass skill in skills[tI]) {
				if (skill.NameID == nameID) {
					return skill.lvl;
				}
			}
		}
		return 0;
	}

	//learned level plus the item bonus for that skill
	public int GetSkillLevelByAttackType(ePlayerSkillType skillType){
		// Only the first active skill of that type counts: lvl 2, skillAddMultishot 1 and
		// allSkillsAdd[tree] 1 give 4 for multishot.
		for (int tI = 0; tI < skills.Length; tI++) {
			foreach (SkillClass skill in skills[tI]) {
				if (skill.skillType == eSkillType.active && skill.playerSkillType == skillType) {
					return skill.lvl + GetItemSkillBonus(skill) + allSkillsAdd[tI];
				}
			}
		}
		return 0;
	}

	public int GetItemSkillBonus(SkillClass skill){
		if (skill.skillType != eSkillType.active) {
			return 0;
		}
		switch (skill.playerSkillType) {
			case ePlayerSkillType.multishot:	return skillAddMultishot;
			case ePlayerSkillType.poisonArrow:	return skillAddPoisonArrow;
			case ePlayerSkillType.fireArrow:	return skillAddFireArrow;
			case ePlayerSkillType.iceBolt:		return skillAddIceBolt;
			case ePlayerSkillType.assault:		return skillAddAssault;
			case ePlayerSkillType.bash:			return skillAddBash;
			case ePlayerSkillType.sweep:		return skillAddSweep;
			case ePlayerSkillType.wildBlow:		return skillAddWildblow;
		}
		return 0;
	}

	/// <summary>
	/// Call this before a level change and SetPassiveSkillEffects after it, so the player keeps
	/// only the new level's values.
	/// </summary>
	public void ResetPassiveSkillEffects(SkillClass skill, bool all){
		ApplyPassiveSkillEffects(skill, all, -1);
	}

	public void SetPassiveSkillEffects(SkillClass skill, bool all){
		ApplyPassiveSkillEffects(skill, all, 1);
	}

	//puts on (sign 1) or takes off (sign -1) the PlayerComponent params of learned passive skills: the one given, or all
	void ApplyPassiveSkillEffects(SkillClass skill, bool all, int sign){
		Player_Control player = remote.playerControl;
		for (int tI = 0; tI < skills.Length; tI++) {
			foreach (SkillClass s in skills[tI]) {
				if ((all || s == skill) && s.skillType == eSkillType.passive && s.lvl > 0) {
					foreach (SkillClass.structParam p in s.param) {
						if (p.paramType == eSkillParamType.PlayerComponent && p.value.Length > 0) {
							// Level plus tree bonus picks the value, clamped into the array: lvl
							// 2, bonus 1 and values {0,5,10,15} give index 3, value 15; with three
							// values it is index 2.
							int index = Mathf.Clamp(s.lvl + allSkillsAdd[tI], 0, p.value.Length - 1);
							int value = (int)player.getComp(player.component, p.playerComponent) + sign * (int)p.value[index];
							player.setComp(player.component, p.playerComponent, value);
						}
					}
				}
			}
		}
	}

	//tier of the first learnable row of a tree (whatever the data counts from)
	int LowestTier(int tree){
		// Tiers 1, 2 and 3 give 1; a tree where every skill has lvlMax 0, or that has no skill at
		// all, gives 0.
		int lowest = int.MaxValue;
		foreach (SkillClass skill in skills[tree]) {
			if (skill.lvlMax > 0 && skill.tier < lowest) {
				lowest = skill.tier;
			}
		}
		return (lowest == int.MaxValue) ? 0 : lowest;
	}

	bool CanRaise(SkillClass skill){
		int tree = (int)skill.skillTree;
		// Open tiers run from the lowest to lowest + tier[tree].lvl, so with lowest 1 and none
		// reached only tier-1 skills qualify; a child also needs its parent learned.
		return remote.playerControl.skillPointsAvaliable > 0
			&& skill.lvl < skill.lvlMax
			&& skill.tier <= LowestTier(tree) + tier[tree].lvl
			&& (skill.parentSkill == null || skill.parentSkill.lvl > 0);
	}

	void RaiseSkill(SkillClass skill){
		int tree = (int)skill.skillTree;
		// The old level's passive effect comes off before lvl changes and the new one goes on
		// after, so components move by the difference.
		ResetPassiveSkillEffects(skill, false);
		skill.lvl++;
		// Counts the points spent on this skill, which Respec gives back.
		skill.skillPoints++;
		remote.playerControl.skillPointsAvaliable--;
		remote.playerControl.skillPointsUsed++;
		// The reached tier never drops: with lowest 1, raising a tier-2 skill makes it at least 2,
		// which opens tier 3.
		tier[tree].lvl = Mathf.Max(tier[tree].lvl, skill.tier - LowestTier(tree) + 1);
		SetPassiveSkillEffects(skill, false);
		remote.playerControl.UpdateStats();
		remote.gameControl.SfxPlay(eUIsoundType.skillUp, eUIspeakerType.ambient);
	}

	//all skill points back, all skills and tiers to 0
	void Respec(){
		Player_Control player = remote.playerControl;
		// Effects come off while the levels are still set, so they are taken off at the levels
		// they were put on.
		ResetPassiveSkillEffects(null, true);
		for (int tI = 0; tI < skills.Length; tI++) {
			foreach (SkillClass skill in skills[tI]) {
				player.skillPointsAvaliable += skill.skillPoints;
				player.skillPointsUsed -= skill.skillPoints;
				skill.skillPoints = 0;
				skill.lvl = 0;
			}
			tier[tI].lvl = 0;
		}
		player.UpdateStats();
		//bags that a passive skill gave (Portare) go to the floor
		for (int b = 1 + (int)player.getComp(player.component, eCompType.inventoryGrow); b < 3; b++) {
			remote.inventoryControl.DropBagToFloor(b);
		}
		// Slots whose skill no longer has a level are emptied here; default attacks stay.
		UpdateSkillButtonControl();
	}
	#endregion

	#region skill buttons
	SkillClass GetSkill(Vector2Int index){
		// Out-of-range indexes, noSkill among them, give null instead of throwing.
		if (index.x < 0 || index.x >= skills.Length || index.y < 0 || index.y >= skills[index.x].Count) {
			return null;
		}
		return skills[index.x][index.y];
	}

	//active skills with a level (learned or from items), and the default attacks
	bool CanEquip(SkillClass skill){
		return skill != null && skill.skillType == eSkillType.active
			&& (skill.lvl + GetItemSkillBonus(skill) + allSkillsAdd[(int)skill.skillTree] > 0
				|| skill.playerSkillType == ePlayerSkillType.defaultMelee
				|| skill.playerSkillType == ePlayerSkillType.defaultRanged);
	}

	public void UpdateSkillButtonControl(){
		remote.skillButtonControl.UpdateUsedSkills();
		// A slot keeps its skill only while CanEquip holds; otherwise it is emptied and its button
		// disabled.
		for (int i = 0; i < skillsEquip.Length; i++) {
			SkillClass skill = GetSkill(skillsEquip[i]);
			if (CanEquip(skill)) {
				remote.skillButtonControl.assignSkill(skill, i);
			}
			else {
				skillsEquip[i] = noSkill;
				remote.skillButtonControl.disableSkill(i);
			}
		}
	}

	public void RemoveEquipedSkill(ePlayerSkillType skillType){
		for (int i = 0; i < skillsEquip.Length; i++) {
			SkillClass skill = GetSkill(skillsEquip[i]);
			if (skill != null && skill.playerSkillType == skillType) {
				skillsEquip[i] = noSkill;
			}
		}
		UpdateSkillButtonControl();
	}

	void EquipSkill(int slot){
		// The selected skill leaves any slot it held, then replaces whatever the chosen slot held.
		for (int i = 0; i < skillsEquip.Length; i++) {
			if (skillsEquip[i] == selected) {
				skillsEquip[i] = noSkill;
			}
		}
		skillsEquip[slot] = selected;
		selected = noSkill;
		UpdateSkillButtonControl();
	}
	#endregion

	void OnGUI(){
		if (!guiActive) {
			return;
		}
		Player_Control player = remote.playerControl;
		// The layout is rebuilt from the screen size on every call.
		InitGUI();

		GUI.skin = guiSkinIblis;
		GUI.depth = 5;
		GUI.color = Color.white;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texWindow, ScaleMode.StretchToFill, true);
		GUI.skin.customStyles[6].fontSize = (int)(boxSide * 0.3f);
		GUI.skin.customStyles[7].fontSize = (int)(boxSide * 0.26f);

		//trees: name and tier, skills with lvl/lvlMax, + to learn; tap an active skill to pick it for a slot
		for (int tI = 0; tI < skills.Length; tI++) {
			GUI.color = Color.white;
			GUI.Label(new Rect(tI * Screen.width / 3f, 0, Screen.width / 3f, boxSide / 2), ((eSkillTreeType)tI).ToString() + "  Tier " + tier[tI].lvl, "bold_center");
			for (int i = 0; i < skills[tI].Count; i++) {
				SkillClass skill = skills[tI][i];
				Vector2Int index = new Vector2Int(tI, i);
				// Yellow marks the selected skill, white a learned or equippable one, gray the
				// rest.
				if (index == selected) {
					GUI.color = Color.yellow;
				}
				else if (skill.lvl > 0 || CanEquip(skill)) {
					GUI.color = Color.white;
				}
				else {
					GUI.color = Color.gray;
				}
				// A tap selects an equippable skill, and a second tap on it clears the selection.
				if (GUI.Button(skill.rectButton, skill.icon, "button") && !waitMouseUp && CanEquip(skill)) {
					selected = (index == selected) ? noSkill : index;
				}
				GUI.color = Color.white;
				GUI.Label(new Rect(skill.rectButton.x, skill.rectButton.y + skill.rectButton.height - 0.3f * boxSide, skill.rectButton.width, 0.3f * boxSide), skill.lvl + "/" + skill.lvlMax, "bold_center");
				if (CanRaise(skill)) {
					if (GUI.Button(new Rect(skill.rectButton.x + skill.rectButton.width, skill.rectButton.y, 0.4f * boxSide, 0.4f * boxSide), texButtonPlus, "button") && !waitMouseUp) {
						RaiseSkill(skill);
					}
				}
			}
		}

		//skill button slots
		for (int i = 0; i < skillsEquip.Length; i++) {
			SkillClass skill = GetSkill(skillsEquip[i]);
			Texture2D tex = texSlotEmpty;
			if (skill != null) {
				tex = skill.iconButton;
			}
			// Pressing a slot does nothing unless a skill is selected.
			if (GUI.Button(rectSlot[i], tex, "button") && !waitMouseUp && GetSkill(selected) != null) {
				EquipSkill(i);
			}
		}

		GUI.Label(rectPoints, "Skill points: " + player.skillPointsAvaliable, "bold_left");

		if (player.skillPointsUsed > 0) {
			if (GUI.Button(rectRespec, texBtRespec, "button") && !waitMouseUp) {
				Respec();
			}
		}

		if (GUI.Button(rectClose, texBtClose, "button") && !waitMouseUp) {
			// The skill button stays shown only while unspent points are left.
			selected = noSkill;
			remote.gameControl.setGUI(eGuiMode.skills, false);
			remote.gameControl.goSkillButton.SetActive(player.skillPointsAvaliable > 0);
		}
		if (Event.current.type == EventType.MouseUp) {
			waitMouseUp = false;		//the tap that opened the screen ends after its buttons
		}
	}

	void InitGUI(){
		// Eight cells fill the height: tree rows start 0.6 cells down and the slot row is at 7.
		boxSide = Screen.height/8;

		float colWidth = Screen.width / 3f;
		for (int tI = 0; tI < skills.Length; tI++) {
			int lowest = LowestTier(tI);
			foreach (SkillClass skill in skills[tI]) {
				// With height 800 and width 1200 (boxSide 100), tree 1, row 1, two tiers above the
				// lowest gives x = 400 + 1.5·100 = 550 and y = (0.6 + 2·1.05)·100 = 270, an
				// 80-pixel square.
				skill.rectButton = new Rect(tI * colWidth + (0.25f + skill.row * 1.25f) * boxSide, (0.6f + Mathf.Max(0, skill.tier - lowest) * 1.05f) * boxSide, 0.8f * boxSide, 0.8f * boxSide);
			}
		}

		rectSlot = new Rect[skillsEquip.Length];
		for (int i = 0; i < rectSlot.Length; i++) {
			// The five slots are centred: width 1200 and boxSide 100 put slot 0 at x 350 and slot
			// 4 ending at 850.
			rectSlot[i] = new Rect(Screen.width / 2f + (i - 2.5f) * boxSide, 7 * boxSide, boxSide, boxSide);
		}
		rectPoints = new Rect(0.25f * boxSide, 7 * boxSide, 3 * boxSide, boxSide);
		rectRespec = new Rect(Screen.width - 2 * boxSide, 7 * boxSide, boxSide, boxSide);
		rectClose = new Rect(Screen.width - boxSide, 7 * boxSide, boxSide, boxSide);
	}
}
