/*
 * Chests and the stash are driven through the screen, and the test then checks where the items end
 * up. Chests opened by taps drop items onto floorLoot. The loot window's loot-all button empties
 * the floor into the inventory, and gold drops are added to the hero's gold. The stash takes the
 * whole bag with shift-all and still holds it after a reload. NewGame sets up a dungeon with no
 * enemies before any of this runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LootTests
{
	// A new game into the dungeon, the hints dismissed; the enemies are taken away (fighting is another part's) and the
	// option "open chests" set as the settings window sets it.
	static Play NewGame()
	{
		Play play = Play.NewGame();
		foreach (Enemy_Control e in Object.FindObjectsOfType<Enemy_Control>()) Object.Destroy(e.gameObject);
		Play.Hero().AI.autoOpenChests = true;
		play.Run("seconds 3");
		while (play.Shows("texOkButton")) play.Run("press texOkButton", "seconds 1");
		return play;
	}

	[Fact]
	public void AnOpenedChestDropsLootThatTheLootWindowPicksUp()
	{
		Play play = NewGame();
		floorLoot floor = Object.FindObjectOfType<floorLoot>();
		Camera cam = GameObject.Find("GameCam").GetComponent<Camera>();
		foreach (TriggerClass chest in Object.FindObjectsOfType<TriggerClass>().Where(t => t.type == eTriggerType.chest))
		{
			Vector3 p = cam.WorldToScreenPoint(chest.transform.position);
			// Each chest still on screen gets up to three taps, each one unit further along z, and
			// only while nothing has dropped yet. A chest projected off screen is skipped, since a
			// tap there could not reach it.
			for (int tries = 0; tries < 3 && floor.floorItems.Count == 0 && p.x > 0 && p.x < Screen.width && p.y > 0 && p.y < Screen.height; tries++)
				play.TapWorld(chest.transform.position.x, chest.transform.position.z + tries).Run("seconds 4");
		}
		Assert.NotEmpty(floor.floorItems);
		// Gold drops are summed by priceSell, the amount the final check expects to be added to
		// the gold.
		int dropped = floor.floorItems.Where(l => l.Item.type == eItemType.gold).Sum(l => l.Item.priceSell);
		play.TapObject("LootButton").Run("frames 2");
		Assert.True(play.Shows("texBtLootAll"));
		Assert.Contains(floor.floorItems, l => play.Shows(l.Item.icon.name));
		GUI_Inventory inv = Play.Inventory();
		int gold = inv.gold;
		play.Run("press texBtLootAll", "frames 2");
		Assert.Empty(floor.floorItems);
		Assert.Equal(gold + dropped, inv.gold);
		Assert.True(play.Shows(inv.gold.ToString()));
	}

	[Fact]
	public void TheStashTakesTheBagWithShiftAllAndKeepsItInStashIgd()
	{
		Play play = Play.Continue();
		Play.Inventory().Drop2Bag(Play.Items().GetItem(eItemType.helm, eItemQuality.magic, 1));
		play.TapWorld(12, 12).Run("seconds 2").TapWorld(8, 16).Run("seconds 4");   // nearer first: far off, the stash lies under the HUD
		Assert.True(play.Shows("texShiftAll"));
		Assert.True(play.Shows("helm_01"));
		play.Run("press texShiftAll", "frames 2");
		// The helm's icon is drawn left of the stash window's right edge, so it now sits in the
		// stash rather than in the bag.
		Assert.Contains(GUI.drawn, c => c.text == "helm_01" && c.rect.x < Object.FindObjectOfType<GUI_stash>().rectWindow.xMax);
		play.Run("tap 640 360", "frames 2");
		Assert.False(play.Shows("texShiftAll"));
		Assert.True(System.IO.File.Exists(play.Path("Stash.igd")));
		// Reloaded from the saves, the helm must be back in the stash and the bag must be empty.
		Play.Continue(keep: true);
		Assert.Contains(Object.FindObjectOfType<GUI_stash>().bag.SelectMany(b => b), i => i != null && i.type == eItemType.helm);
		Assert.DoesNotContain(Play.Inventory().bag.SelectMany(b => b), i => i != null);
	}
}
