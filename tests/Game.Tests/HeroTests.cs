using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The hero and combat: moving, fighting, enemies, skills, potion, level-up and stats, death.
public class HeroTests
{
	/// <summary>
	/// World point to screen pixels through the GameCam camera. The joystick is found in the world,
	/// but taps and holds are given in screen pixels.
	/// </summary>
	static Vector3 Screen(Vector3 world) { return GameObject.Find("GameCam").GetComponent<Camera>().WorldToScreenPoint(world); }

	// Learns a skill to level 1 and puts it on a skill button, as the skill tree does (GUI_Skilltree, tested on its own).
	static void Equip(string skill, int button)
	{
		GUI_Skilltree tree = Object.FindObjectOfType<GUI_Skilltree>();
		// Every tree and every skill is searched. If two skills share the NameID, both are learned
		// and the button keeps the last one found.
		for (int t = 0; t < tree.skills.Length; t++)
			for (int i = 0; i < tree.skills[t].Count; i++)
				if (tree.skills[t][i].NameID == skill)
				{
					tree.skills[t][i].lvl = 1;
					tree.skillsEquip[button] = new Vector2Int(t, i);
				}
		// The skill buttons only change after this call. Without it, the equipped skill is not on
		// the button.
		tree.UpdateSkillButtonControl();
	}
	static GameObject Button(int i, string part) { return Object.FindObjectOfType<Skillbutton_Control>().buttonGO[i].transform.Find(part).gameObject; }
	/// <summary>
	/// A ready button shows its fx texture at offset (0.5, 0.5). Any other offset is read as a
	/// cooldown running.
	/// </summary>
	static bool Cooling(int i) { return Button(i, "fx").GetComponent<Renderer>().material.mainTextureOffset != new Vector2(0.5f, 0.5f); }
	/// <summary>
	/// Rects of the buttons drawn this frame whose text is the texture name, in draw order.
	/// </summary>
	static Rect[] PlusButtons(string texture) { return GUI.drawn.Where(c => c.kind == "button" && c.text == texture).Select(c => c.rect).ToArray(); }
	// equal but for what a frame of refilling adds
	static void Near(float expected, float actual, float tolerance = 0.1f) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }
	/// <summary>
	/// Null when no enemy is alive, on screen and visible at once.
	/// </summary>
	static Enemy_Control Targetable() { return Object.FindObjectsOfType<Enemy_Control>().FirstOrDefault(e => e.AI.isAlive && e.AI.isOnScreen && e.AI.isVisible); }

	[Fact]
	public void TheHeroWalksWhereTheFloorIsTappedMovesWithTheJoystickAndGoesToTriggersAndPortals()
	{
		Play play = Play.Continue();
		Player_Control hero = Play.Hero();
		play.TapWorld(16, 14);
		Assert.Equal(ePlayerState.walk, hero.AI.state);
		Assert.NotEmpty(hero.movement.path);
		play.Run("seconds 3");
		Assert.Equal(ePlayerState.observe, hero.AI.state);
		// Within one tile, since the walk ends on the tile nearest the tapped point or beside it.
		Assert.True(Vector2Int.Distance(Dungeon_Control.Pos2Tile(new Vector3(16, 0, 14)), hero.movement.tile) <= 1f, "the hero walked to the tapped floor");

		Vector3 stick = Screen(GameObject.Find("JoystickCol").transform.position);
		float x = hero.transform.position.x;
		// Held 30 pixels right of the stick's centre for one second. It must carry the hero more
		// than 2 units to the right.
		play.Run("hold " + (int)(stick.x + 30) + " " + (int)stick.y + " 1");
		Assert.True(hero.transform.position.x > x + 2, "the joystick moved the hero right");
		x = hero.transform.position.x;
		// Once the stick is let go, the hero stops: x stays the same to two decimals.
		play.Run("seconds 1");
		Assert.Equal(ePlayerState.observe, hero.AI.state);
		Assert.Equal(x, hero.transform.position.x, 2);

		// The XP portal: an object on layer 17 where the hero can go.
		Vector3 at = new Vector3(16, 0, 14);
		GameObject portal = new GameObject("XpPortal") { layer = 17 };
		// Raised by one, the 1×2×1 box spans the floor up to a height of 2, so a tap's ray meets
		// it above the floor.
		portal.transform.position = at + Vector3.up;
		portal.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		play.TapAt(portal.transform.position);
		Assert.Equal(ePlayerState.gotoPortal, hero.AI.state);
		play.Run("seconds 4");
		Assert.Equal(ePlayerState.observe, hero.AI.state);
		Assert.True(Vector2Int.Distance(Dungeon_Control.Pos2Tile(at), hero.movement.tile) <= 1f, "the hero walked to the portal");
		// Throws if the scene has no stash trigger.
		TriggerClass stash = Object.FindObjectsOfType<TriggerClass>().First(t => t.type == eTriggerType.stash);
		play.TapBody(stash.transform);
		Assert.Equal(ePlayerState.gotoTrigger, hero.AI.state);
		play.Run("seconds 4");
		Assert.True(Vector2Int.Distance(hero.movement.tile, stash.bestPos) < 2f, "the hero walked to the stash");

	}

	[Fact]
	public void ATappedEnemyIsTargetedShownInTheTargetInfoAndFoughtWithDamageNumbersAndArrowsTillItsKillIsCountedAndGivesXp()
	{
		Play play = Play.NewGame();
		Player_Control hero = Play.Hero();
		Enemy_Control enemy = null;
		// an enemy where a tap reaches it (not under a HUD button): the one the game's raycast meets first there, standing (a tap
		// may miss one that moves), with no hint open (it locks taps), not the one being attacked (a tap on it changes nothing) and
		// far enough to be shot at (GetAttackMode)
		bool numbers = false, ranged = false, kept = true;
		do  // one that flees out of the fight (out of the targetable list, and so of ChooseAttacker's choice): the next is tapped
		{
			// The wait ends only when such an enemy is found, and the same expression stores it in
			// enemy for the tap.
			Play.Fight(play, () => !Play.Game().hintsLockScreenTouch && (enemy = Object.FindObjectsOfType<Enemy_Control>().FirstOrDefault(e => e.AI.isAlive && e.AI.isOnScreen && e.AI.isVisible
				&& e.AI.state != eEnemyState.rush && e.AI.state != eEnemyState.flee && e != hero.AI.targetEnemy && e.distanceToPlayer > hero.AI.meleeRange + e.distanceToPlayer * hero.AI.autofightStyle
				&& Play.Meets(e.transform.position + Vector3.up) == e.transform)) != null);
			play.TapBody(enemy.transform);
			Assert.True(enemy == hero.AI.targetEnemy || enemy == hero.AI.nextTargetEnemy, "the tapped enemy is the hero's target");
			Play.Fight(play, () => enemy == hero.AI.targetEnemy && play.Shows(enemy.nameID) && play.Shows(enemy.lvl.ToString()), 2);  // once an attack begun is done: the target info
			bool fought = true;
			Play.Fight(play, () =>
			{
				// Any label that parses as a positive whole number counts as a damage number.
				numbers |= GUI.drawn.Any(c => c.kind == "label" && int.TryParse(c.text, out int n) && n > 0);
				ranged |= GameObject.Find("Missiles").transform.Cast<Transform>().Any(m => m.name.StartsWith("arrow"));
				// Goes false for good once the enemy is alive but out of the targetable list, that
				// is, it fled the fight.
				fought &= Object.FindObjectOfType<Spawn_Control>().enemies[(int)eEnemyList.targetable].Contains(enemy) || !enemy.AI.isAlive;
				// The hero must keep this target only while it is alive and still in the fight.
				kept &= enemy == hero.AI.targetEnemy || !enemy.AI.isAlive || !fought;
				// The wait ends early when the enemy fled. Otherwise it waits for a death, some XP
				// and at least one arrow seen.
				return !fought || !enemy.AI.isAlive && hero.exp > 0 && ranged;
			});
		} while (enemy.AI.isAlive);
		Assert.True(numbers, "damage numbers were shown");
		Assert.True(kept, "the hero fought the tapped enemy while it was in the fight");
		Assert.DoesNotContain(enemy, Object.FindObjectOfType<Spawn_Control>().enemies[(int)eEnemyList.active]);
		// killedEnemies is indexed by quality, so the count is read at this enemy's quality.
		Assert.True(Play.Game().dungeon.stats.killedEnemies[(int)enemy.quality] > 0, "the kill is counted");
	}

	[Fact]
	public void EnemiesWakeRushAndAttackTheHeroWithBlowsArrowsAndSpit()
	{
		Play play = Play.Continue();  // in the hub, where no other monster joins in
		Player_Control hero = Play.Hero();
		hero.AI.autoFightModeOn = Play.Game().gameSettings.autofight = false;  // the option: the hero does not fight back by himself
		var dungeon = Play.Game().dungeon;
		// The archer and spitter start 5 away, far enough to shoot and spit rather than strike.
		Enemy_Control[] enemies = { Play.Spawn("Skeleton"), Play.Spawn("SkeletonArcher", away: 5), Play.Spawn("Spitter", away: 5) };
		Assert.All(enemies, e => Assert.NotNull(e));
		Assert.All(enemies, e => Assert.False(e.AI.isActive));
		System.Collections.Generic.HashSet<eEnemyState> states = new System.Collections.Generic.HashSet<eEnemyState>();
		bool arrow = false, spit = false;
		Play.Fight(play, () =>
		{
			// Unity's null check also skips an enemy whose object was destroyed.
			foreach (Enemy_Control e in enemies) if (e != null) states.Add(e.AI.state);
			arrow |= Object.FindObjectOfType<missileControl>().missilesEnemy.Count > 0;
			// Spit counts only when all three are seen: a spit grenade, an enemy poison tile, and
			// poison on the hero.
			spit |= GameObject.Find("Grenades").transform.Cast<Transform>().Any(g => g.name.StartsWith("spit"))
				&& Object.FindObjectOfType<TileEffect_Control>().tileEffectList.Any(t => t.type == eDamageType.poison && t.fromEnemy) && hero.DoT.Any(d => d.type == eDamageType.poison);
			Play.hunt = "melee " + dungeon.stats.gotHitMelee + " arrow " + arrow + " spit " + spit;
			return dungeon.stats.gotHitMelee > 0 && arrow && spit;
		}, walk: false);  // no tap on an enemy either: the hero's blows would break off the Skeleton's or make it flee
		Assert.Contains(eEnemyState.rush, states);
		Assert.Contains(eEnemyState.attack, states);
	}

	[Fact]
	public void ChampionsAndRaresGetTheirNameAndAuraAndANecromancerRaisesTheDead()
	{
		Play play = Play.Continue().ToTheCrypt();
		Player_Control hero = Play.Hero();
		hero.AI.autoFightModeOn = Play.Game().gameSettings.autofight = false;  // the option: the hero does not fight back by himself
		Enemy_Control champion = Play.Spawn("Skeleton", eEnemyQualityType.champion);
		Assert.Equal(eLootType.monChampion, champion.TCtype);
		Assert.Matches("^Grim (Bonebreaker|Gravewalker|Skullcrusher)$", champion.nameID);
		Enemy_Control rare = Play.Spawn("SkeletonArcher", eEnemyQualityType.rare);
		Assert.Equal(eLootType.monRare, rare.TCtype);
		// a champion necromancer has its own aura, whose name leads
		Enemy_Control leader = Play.Spawn("Necromancer", eEnemyQualityType.champion);
		Assert.Equal("Swift Grim Gravecaller", leader.nameID);

		// a skeleton of the dungeon (not raised before) falls beside an awake necromancer, who raises it
		Enemy_Control skeleton = Play.Spawn("Skeleton", away: 1.5f, near: leader.transform.position);
		float rush = skeleton.movement.rushSpeed;
		// Cleared so this skeleton can be raised. It is also what the check below expects to turn
		// true.
		skeleton.resurrected = false;
		Play.Fight(play, () => skeleton.AI.isActive && leader.AI.isActive && skeleton.movement.rushSpeed > rush, 10, walk: false);  // hastened by the aura
		int total = Object.FindObjectOfType<Spawn_Control>().totalEnemies;
		// Damage of life + 1 kills it in one blow.
		skeleton.ApplyDamageToLife(new DamageClass(eDamageType.physic, skeleton.life + 1));
		// A raised skeleton shows up as a rise in totalEnemies.
		Play.Fight(play, () => Object.FindObjectOfType<Spawn_Control>().totalEnemies > total, 15, walk: false);
		// The raised skeleton is taken as the last living one found.
		Enemy_Control raised = Object.FindObjectsOfType<Enemy_Control>().Last(e => e.AI.isAlive && e.monClass.NameID == "Skeleton");
		Assert.True(raised.resurrected);
	}

	[Fact]
	public void SkillButtonsFireAttacksBuffsFireFloorsWildBlowAndBaitWithTheirCooldownShown()
	{
		Play play = Play.NewGame();
		Player_Control hero = Play.Hero();
		// The tap below must find a target and an idle hero, or no attack starts.
		Play.Fight(play, () => Targetable() != null && hero.AI.state == ePlayerState.observe);
		// the default ranged attack on button 3: an arrow flies, and the button shows its cooldown till it is ready again
		Assert.False(Cooling(3));
		play.TapObject("SkillButton03");
		Assert.True(Cooling(3));
		Assert.Equal(eAttackMode.ranged, hero.AI.attackMode);
		Assert.False(hero.AI.currentAttackIsAutoAttack);
		Play.Fight(play, () => !Cooling(3), 3);

		Equip("Diligence", 0);
		Equip("Pyre", 1);
		Equip("Wildblow", 2);
		// Freshly equipped skills may start on cooldown, so up to 40 is allowed.
		Play.Fight(play, () => !Cooling(0) && !Cooling(1) && !Cooling(2), 40);
		float damage = hero.attack[(int)eAttackMode.melee].damMax;
		play.TapObject("SkillButton00");
		// Diligence adds a melee-damage component of 10 for a time.
		Assert.Contains(hero.CoT, c => c.type == eCompType.damageMelee && c.value == 10);
		Assert.True(hero.attack[(int)eAttackMode.melee].damMax > damage, "the buff raised the melee damage");
		play.TapObject("SkillButton01");
		Assert.Contains(Object.FindObjectOfType<TileEffect_Control>().tileEffectList, t => t.type == eDamageType.fire && !t.fromEnemy);
		play.Run("key Alpha3");  // a skill fires from its key as well
		Assert.True(hero.AI.wildBlow);
		Assert.True(Cooling(0) && Cooling(1) && Cooling(2));
		Play.Fight(play, () => !hero.AI.wildBlow, 6);
		// The buff is over when no component over time remains. Then damMax is back to its old
		// value to three decimals.
		Play.Fight(play, () => hero.CoT.Count == 0, 12);
		Assert.Equal(damage, hero.attack[(int)eAttackMode.melee].damMax, 3);

		// the hunter's bait: thrown ahead, it lands, and awake enemies go for it when it is nearer than the hero
		Equip("Bait", 0);
		Play.Fight(play, () => !Cooling(0), 20);
		play.TapObject("SkillButton00");
		Assert.Contains(GameObject.Find("Grenades").transform.Cast<Transform>(), g => g.name.StartsWith("bait") && g.gameObject.activeInHierarchy);
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		Play.Fight(play, () => dungeon.bait.active, 3);
		// Spawn may give null where no floor is free, so three distances from the bait are tried
		// in turn.
		Assert.NotNull(Play.Spawn("Skeleton", away: 1.5f, near: dungeon.bait.pos) ?? Play.Spawn("Skeleton", away: 2.5f, near: dungeon.bait.pos) ?? Play.Spawn("Skeleton", away: 1, near: dungeon.bait.pos));
		Play.Fight(play, () => Object.FindObjectsOfType<Enemy_Control>().Any(e => e.AI.isActive && e.AI.targetPosition == dungeon.bait.pos), 8, walk: false);
	}

	[Fact]
	public void ASkillIsRefusedWithItsSignWhenTheHeroLacksTheWeaponItNeeds()
	{
		Play play = Play.Continue();  // a hero with no weapon
		Equip("Bash", 0);
		Equip("Multishot", 1);
		play.Run("seconds 5");  // past the first cooldown: a button is "not yet" (noTime) before
		// Both buttons show the disabled sign when the hero lacks the weapon.
		Assert.True(Button(0, "disabled").activeInHierarchy && Button(1, "disabled").activeInHierarchy);
		Assert.Equal("noMelee", Button(0, "disabled").GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal("noRanged", Button(1, "disabled").GetComponent<Renderer>().material.mainTexture.name);
		play.TapObject("SkillButton00").TapObject("SkillButton01");
		// A refused skill starts no cooldown and leaves the hero observing.
		Assert.False(Cooling(0) || Cooling(1));
		Assert.Equal(ePlayerState.observe, Play.Hero().AI.state);
	}

	[Fact]
	public void ThePotionIsDrunkWithSpaceTheFlaskAndAutoHealAndRefillsOnKillsAndOverTime()
	{
		Play play = Play.NewGame();
		Player_Control hero = Play.Hero();
		Play.EnemiesAsleep();  // only the test's own blows land (fighting is tested on its own)
		// One drink. For example, lifeMax 100 with pullSize 4 makes a dose of 25.
		float dose = hero.potion.lifeMax / hero.potion.pullSize;
		Assert.Equal(hero.potion.lifeMax, hero.potion.life);
		hero.GetDamage(new List<DamageClass> { new DamageClass(eDamageType.physic, 30) });  // a heavy blow, taken over a second
		play.Run("seconds 1.2");
		float life = hero.life, potion = hero.potion.life;
		// The hero must lack more than a dose, or a full drink could not show in his life.
		Assert.True(life < hero.lifeMax - dose);
		play.Run("key Space");
		Assert.InRange(hero.life - life, dose - 8, dose + 2);  // less what blows land in that frame
		Near(potion - dose, hero.potion.life);
		life = hero.life;
		play.TapObject("FlaskControl");
		Assert.InRange(hero.life - life, dose - 8, dose + 2);
		// Two doses are gone from a full flask. The wider tolerance allows for the refill over the
		// frames in between.
		Near(hero.potion.lifeMax - 2 * dose, hero.potion.life, 0.5f);

		potion = hero.potion.life;
		play.Run("seconds 3");
		Assert.True(hero.potion.life > potion, "the flask refills by itself");

		// the option: auto-heal at half life drinks the whole flask
		Play.Game().gameSettings.autoheal = true;
		Play.Game().gameSettings.autohealValue = 0.5f;
		Play.Game().UpdateGameSettings();
		// Before the test blow, the flask must hold at least a dose and life must be above 60%.
		Play.Fight(play, () => hero.potion.life >= dose && hero.life > hero.lifeMax * 0.6f, 30);
		potion = hero.potion.life;
		// Leaves the hero at 40% of his life, below the 0.5 auto-heal line.
		hero.GetDamage(new List<DamageClass> { new DamageClass(eDamageType.physic, hero.life - hero.lifeMax * 0.4f) });
		play.Run("seconds 1.2");
		Near(0, hero.potion.life, 1);
		// Life rose by about what the flask held. The 5 allows for blows and rounding.
		Assert.True(hero.life > hero.lifeMax * 0.4f + potion - 5, "the flask went into life");

		// a kill by his blows refills it by a tenth at least
		Play.Game().allEnemiesSleep = false;
		int kills = Play.Game().dungeon.stats.killedEnemies.Sum();
		// Each check stores the flask level, so the comparison below starts from the level just
		// before the kill.
		Play.Fight(play, () => Play.Game().dungeon.stats.killedEnemies.Sum() > kills || (potion = hero.potion.life) < 0);
		// A kill adds at least a tenth of lifeMax × lifeReg.
		Assert.True(hero.potion.life >= potion + hero.potion.lifeMax * hero.potion.lifeReg / 10, "a kill refills the flask");
	}

	[Fact]
	public void KillsLevelTheHeroUpAndTheStatsScreenSpendsHisStatPointsOnStrengthDexterityAndVitality()
	{
		Play play = Play.NewGame("Newbie");
		Player_Control hero = Play.Hero();
		Assert.Equal(1, hero.lvl);
		Assert.False(Play.Game().goStatsButton.activeInHierarchy);
		Play.Fight(play, () => hero.lvl == 2, 240, summon: true);
		// One level-up gives 5 stat points and 1 skill point.
		Assert.Equal(5, hero.statPoints.avaliable);
		Assert.Equal(1, hero.skillPointsAvaliable);
		// A level-up refills life.
		Assert.Equal(hero.lifeMax, hero.life);
		Assert.True(Play.Game().goStatsButton.activeInHierarchy && Play.Game().goSkillButton.activeInHierarchy, "the HUD buttons glow");
		play.Until("lvlUpBG");
		Assert.True(play.Shows("2"), "the level-up message with the new level");

		play.TapObject("StatsButton");
		Assert.False(Play.Game().goStatsButton.activeInHierarchy);
		Assert.True(play.Shows("texWallPaper") && play.Shows("Newbie") && play.Shows("<color=#94ff00>5</color>"));
		Rect[] plus = PlusButtons("texButtonPlusOn");
		Assert.Equal(3, plus.Length);
		float lifeMax = hero.lifeMax;
		// The plus buttons are drawn as strength, dexterity, vitality. From 10 each, this makes
		// 11, 11, 12 and leaves 5 − 4 = 1 point.
		play.TapRect(plus[0]).TapRect(plus[1]).TapRect(plus[2]).TapRect(plus[2]);
		Assert.Equal((11, 11, 12), (hero.str, hero.dex, hero.vit));
		Assert.Equal(1, hero.statPoints.avaliable);
		// Two vitality points add 2 × lifePerVit to the maximum life.
		Assert.Equal(lifeMax + 2 * hero.init.lifePerVit, hero.lifeMax);
		Assert.True(play.Shows("11") && play.Shows("12") && play.Shows("<color=#94ff00>1</color>"));
		play.TapRect(plus[0]);
		// With the last point spent, no plus button is drawn as on.
		Assert.Empty(PlusButtons("texButtonPlusOn"));
	}

	[Fact]
	public void StatPointsBeyondTheLevelCapAreLockedWithTheWayToTheShop()
	{
		// a level-10 hero who has spent what a level-8 cap allows: 7 levels of 5 points
		Play play = Play.Continue(Play.Edit(save =>
		{
			save.player_lvl = 10;
			save.player_exp = 9700;
			save.player_str = 35;
			save.player_statPointsAvaliable = 10;
		}));
		Assert.Equal(8, Object.FindObjectOfType<GUI_shop>().GetLevelCap());
		play.TapObject("StatsButton");
		// 0 points are spendable, and the 10 held beyond the cap are shown in orange.
		Assert.True(play.Shows("<color=#94ff00>0</color> <color=#f06100>(10)</color>"));
		Rect[] locked = PlusButtons("texButtonPlusCapOff");
		Assert.Equal(3, locked.Length);
		// A locked button spends nothing and opens the level-cap notice.
		play.TapRect(locked[1]);
		Assert.Equal(10, Play.Hero().statPoints.avaliable);
		Assert.True(play.Shows("Level-cap reached\nIncrease it to spend all stat-points") && play.Shows("LevelCap → <color=#f06100>8</color>"));
		play.Run("press texBtClose");
		Assert.False(play.Shows("Level-cap reached\nIncrease it to spend all stat-points"));
	}

	[Fact]
	public void BlowsPoisonAndIceHurtOverTimeAndTheChillSlowsTheHeroForAWhileAndAKillStreakBoostsHisSkills()
	{
		Play play = Play.Continue();  // in the hub, where nobody else hurts him
		Player_Control hero = Play.Hero();
		float speed = hero.movement.speed;
		hero.GetDamage(new List<DamageClass> { new DamageClass(eDamageType.physic, 10), new DamageClass(eDamageType.poison, 12, 4, 0), new DamageClass(eDamageType.ice, 4, 3, 0) });
		Assert.Contains(hero.CoT, c => c.type == eCompType.walkSpeed && c.value < 0);
		hero.UpdateStats();
		Assert.True(hero.movement.speed < speed, "the chill slows");
		// The lifebar turns pure blue while chilled.
		Assert.Equal(new Color(0, 0, 1, 1), hero.lifebarColor);
		play.Run("seconds 1.1");
		Assert.InRange(hero.life, 50 - 10 - 4 - 4, 50 - 10 - 4 + 2);  // the blow and the chill within a second, a third of the poison
		Assert.Contains(hero.DoT, d => d.type == eDamageType.poison);
		// 3.5 seconds later, the poison, the chill and its slowing are all over.
		play.Run("seconds 3.5");
		Assert.DoesNotContain(hero.DoT, d => d.type == eDamageType.poison);
		Assert.Empty(hero.CoT);
		Assert.Equal(speed, hero.movement.speed);

		// six kills in a row charge the skill boost's first stage: faster attacks and more crits, till it drains away
		play = Play.NewGame();
		hero = Play.Hero();
		Game_Control game = Play.Game();
		Play.Fight(play, () => game.skillBoost.isActive[0], 240, summon: true);
		Assert.True(game.skillBoost.goGlow[0].activeInHierarchy);
		// The first boost stage adds 5 to total attack speed and 5 to total crit chance.
		Assert.Equal(5, hero.getComp(hero.component, eCompType.aSpeedTotal));
		Assert.Equal(5, hero.getComp(hero.component, eCompType.critChTotal));
		Play.Fight(play, () => !game.skillBoost.isActive[0], 30, walk: false);
		Assert.Equal(0, hero.getComp(hero.component, eCompType.aSpeedTotal));
	}

	[Fact]
	public void DeathInTheFirstDungeonEndsTheGameButDeeperTheShopFollowsAndTheHeroRisesAtTheCheckpoint()
	{
		Play play = Play.NewGame();  // stage 0
		Play.Hero().GetDamage(new List<DamageClass> { new DamageClass(eDamageType.physic, 1000) });
		play.Until("dead").Until("btContinue");
		Assert.True(Play.Hero().AI.dead);
		play.Run("press btContinue");
		// Waits up to 300 frames for the scene to switch.
		for (int i = 0; i < 300 && Engine.activeScene != "startGame"; i++) Program.Frames(1);
		Assert.Equal("startGame", Engine.activeScene);

		play = Play.Continue(Play.Played(settings => settings.showHints = true)).ToTheCrypt();  // stage 1, hints on
		Player_Control hero = Play.Hero();
		Game_Control game = Play.Game();
		play.Until("texTutorialBG");  // a hint is open, as in play, when the blow falls
		hero.GetDamage(new List<DamageClass> { new DamageClass(eDamageType.physic, 1000) });
		play.Until("btRevive");
		Assert.True(hero.AI.dead && hero.AI.spawnAfterDeath);
		play.Run("press btRevive");
		GUI_shop shop = Object.FindObjectOfType<GUI_shop>();
		Assert.True(shop.guiActive);
		// The dungeon stays not ready while the shop is open. It loads once the shop closes.
		Assert.False(game.LevelLoadingEvent.dungeonIsReadyToPlay);
		play.Until("texBtClose").Run("press texBtClose").Loaded(eLevelType.standard);
		Assert.True(game.LevelLoadingEvent.dungeonIsReadyToPlay);
		Assert.False(shop.guiActive);
		Assert.False(hero.AI.dead || hero.AI.sleep);
		Assert.Equal(hero.lifeMax, hero.life);
		Vector3 risen = hero.transform.position;
		Dungeon_Control dungeon = Object.FindObjectOfType<Dungeon_Control>();
		TileClass tile = dungeon.tileMap[hero.movement.tile.x, hero.movement.tile.y];  // on the checkpoint, a floor tile of the goal sector
		Assert.True(tile.type == eTileType.empty && tile.trigger.type == eTriggerType.checkpoint && dungeon.Sector[tile.sector].sectorFunction == eSectorFunction.goal);
		Assert.Equal(eLevelType.standard, game.dungeon.type);
		// A walk 3 units off proves the hero moves again, and the enemies are awake again.
		play.TapWorld(risen.x + 3, risen.z + 3).Run("seconds 2");
		Assert.False(game.allEnemiesSleep);
		Assert.NotEqual(risen, hero.transform.position);
	}
}
