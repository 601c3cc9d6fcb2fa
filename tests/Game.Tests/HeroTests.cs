using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The hero and combat (issue 6): moving, fighting, enemies, skills, potion, level-up and stats, death.
public class HeroTests
{
	static Player_Control Hero() { return Object.FindObjectOfType<Player_Control>(); }
	static Vector3 Screen(Vector3 world) { return GameObject.Find("GameCam").GetComponent<Camera>().WorldToScreenPoint(world); }
	static Vector2 ScreenInt(Vector3 world) { Vector3 p = Screen(world); return new Vector2((int)p.x, (int)p.y); }
	static void TapAt(Play play, Vector3 world) { Vector2 p = ScreenInt(world); play.Run("tap " + p.x + " " + p.y); }

	// A new character, who starts in a generated dungeon with the starter weapons and the default attacks on skill buttons 3 and 4.
	static Play NewGame()
	{
		Play play = new Play().Until("texBtAgree").Run("press texBtAgree", "press newName");
		foreach (char c in "newName") play.Run("key Backspace");
		play.Run("type Newbie", "press texBtStartNew", "press texBtStart", "frames 5");
		for (int i = 0; i < 600 && !Play.Game().LevelLoadingEvent.dungeonIsReadyToPlay; i++) Program.Frames(1);
		return play;
	}
	// Runs up to the given seconds of game time until the condition holds, as a player would: closing tutorial hints (which lock
	// floor taps), drinking the potion (Space) when life runs low, and walking toward the nearest living enemy when the hero
	// stands idle with none awake.
	static string hunt = "";
	static void Fight(Play play, System.Func<bool> until, float seconds = 60)
	{
		for (int i = 0; i < seconds * 30 && !until(); i++)
		{
			Player_Control hero = Hero();
			if (play.Shows("texOkButton")) play.Run("press texOkButton");
			if (hero.life < hero.lifeMax / 3) play.Run("key Space");
			Enemy_Control[] enemies = Object.FindObjectsOfType<Enemy_Control>().Where(e => e.AI.isAlive).ToArray();
			if (i % 60 == 59 && hero.AI.state == ePlayerState.observe && enemies.Length > 0 && !enemies.Any(e => e.AI.isActive))
			{
				Vector3 to = enemies.OrderBy(e => Vector3.Distance(e.transform.position, hero.transform.position)).First().transform.position;
				List<Vector2Int> path = Object.FindObjectOfType<Dungeon_Control>().MakePath(hero.transform.position, to, 5000);
				if (path != null && path.Count > 0) TapAt(play, Dungeon_Control.Tile2Pos(path[Mathf.Min(path.Count - 1, 10)], true));
				hunt = "hunt " + (path == null ? "null" : path.Count + " to " + (path.Count > 0 ? path[Mathf.Min(path.Count - 1, 10)].ToString() : "")) + " -> " + hero.AI.state + " lock " + Play.Game().hintsLockScreenTouch;
			}
			Program.Frames(1);
		}
		Assert.True(until(), "not reached in " + seconds + " s: hero " + Hero().AI.state + " life " + Hero().life + " exp " + Hero().exp + " at " + Hero().movement.tile +
			", alive " + string.Join(" ", Object.FindObjectsOfType<Enemy_Control>().Where(e => e.AI.isAlive).Select(e => e.movement.tile)) + ", " + hunt + ", awake " +
			string.Join(", ", Object.FindObjectsOfType<Enemy_Control>().Where(e => e.AI.isActive).Select(e => e.AI.state + " " + e.life + " at " + e.distanceToPlayer)));
	}
	static Enemy_Control Targetable() { return Object.FindObjectsOfType<Enemy_Control>().FirstOrDefault(e => e.AI.isAlive && e.AI.isOnScreen && e.AI.isVisible); }

	[Fact]
	public void TheHeroWalksWhereTheFloorIsTappedMovesWithTheJoystickAndGoesToTriggersAndPortals()
	{
		Play play = Play.Continue();
		Player_Control hero = Hero();
		play.TapWorld(16, 14);
		Assert.Equal(ePlayerState.walk, hero.AI.state);
		Assert.NotEmpty(hero.movement.path);
		play.Run("seconds 3");
		Assert.Equal(ePlayerState.observe, hero.AI.state);
		Assert.True(Vector2Int.Distance(Dungeon_Control.Pos2Tile(new Vector3(16, 0, 14)), hero.movement.tile) <= 1f, "the hero walked to the tapped floor");

		Vector3 stick = Screen(GameObject.Find("JoystickCol").transform.position);
		float x = hero.transform.position.x;
		play.Run("hold " + (int)(stick.x + 30) + " " + (int)stick.y + " 1");
		Assert.True(hero.transform.position.x > x + 2, "the joystick moved the hero right");
		x = hero.transform.position.x;
		play.Run("seconds 1");
		Assert.Equal(ePlayerState.observe, hero.AI.state);
		Assert.Equal(x, hero.transform.position.x, 2);

		// The XP portal: an object on layer 17 where the hero can go.
		Vector3 at = new Vector3(16, 0, 14);
		GameObject portal = new GameObject("XpPortal") { layer = 17 };
		portal.transform.position = at + Vector3.up;
		portal.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		TapAt(play, portal.transform.position);
		Assert.Equal(ePlayerState.gotoPortal, hero.AI.state);
		play.Run("seconds 4");
		Assert.Equal(ePlayerState.observe, hero.AI.state);
		Assert.True(Vector2Int.Distance(Dungeon_Control.Pos2Tile(at), hero.movement.tile) <= 1f, "the hero walked to the portal");
		TriggerClass stash = Object.FindObjectsOfType<TriggerClass>().First(t => t.type == eTriggerType.stash);
		TapAt(play, stash.transform.position + Vector3.up);
		Assert.Equal(ePlayerState.gotoTrigger, hero.AI.state);
		play.Run("seconds 4");
		Assert.True(Vector2Int.Distance(hero.movement.tile, stash.bestPos) < 2f, "the hero walked to the stash");

	}

	[Fact]
	public void ATappedEnemyIsTargetedShownInTheTargetInfoAndFoughtWithDamageNumbersAndArrowsTillAKillGivesXp()
	{
		Play play = NewGame();
		Player_Control hero = Hero();
		Enemy_Control enemy = null;
		Fight(play, () => (enemy = Targetable()) != null);
		// aimed at its middle, or at the middle of another enemy in front of it
		Camera cam = GameObject.Find("GameCam").GetComponent<Camera>();
		for (int i = 0; i < 3 && Physics.Raycast(cam.transform.position, cam.ScreenPointToRay(ScreenInt(enemy.transform.position + Vector3.up)).direction, out RaycastHit hit, 50, 1 << 11); i++)
			enemy = hit.transform.GetComponent<Enemy_Control>();
		TapAt(play, enemy.transform.position + Vector3.up);
		Assert.True(enemy == hero.AI.targetEnemy || enemy == hero.AI.nextTargetEnemy, "the tapped enemy is the hero's target");
		Enemy_Control target = hero.AI.targetEnemy;
		Assert.True(play.Shows(target.nameID) && play.Shows(target.lvl.ToString()), "the target info shows the target's name and level");
		bool numbers = false, ranged = false;
		Fight(play, () =>
		{
			numbers |= GUI.drawn.Any(c => c.kind == "label" && int.TryParse(c.text, out int n) && n > 0);
			ranged = GameObject.Find("Missiles").transform.Cast<Transform>().Any(m => m.name.StartsWith("arrow"));
			return hero.exp > 0 && ranged;
		});
		Assert.True(numbers, "damage numbers were shown");
	}
}
