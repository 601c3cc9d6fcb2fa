using System.Linq;
using UnityEngine;
using Xunit;

public class ItemsTests
{
	// Screen points (origin bottom left) of the inventory's bag slots and body slots, as GUI_Inventory lays them out.
	static string Bag(int slot) { return (875 + slot % 5 * 90) + " " + (Screen.height - (495 + slot / 5 * 90)); }
	static string Body(eInvBodyItem part)
	{
		Rect r = new Rect[] { new(18, 18, 90, 90), new(342, 18, 90, 90), new(180, 18, 90, 90), new(18, 126, 90, 90), new(18, 234, 90, 180), new(342, 234, 90, 180),
			new(180, 126, 90, 144), new(342, 126, 90, 90), new(90, 225, 72, 72), new(90, 306, 72, 72), new(180, 288, 90, 90), new(279, 306, 72, 72) }[(int)part];
		return (int)(830 + r.x + r.width / 2) + " " + (int)(Screen.height - r.y - r.height / 2);
	}
	// The inventory opened from the HUD with the items given in its bag.
	static Play OpenInventory(Play play, params ItemClass[] items)
	{
		foreach (ItemClass item in items) Play.Inventory().Drop2Bag(item);
		play.TapObject("StatsButton").Run("frames 2");
		return play;
	}

	[Fact]
	public void TheInventoryEquipsBothRingsMovesDropsAndRefusesWhatTheHeroCannotWear()
	{
		Play play = Play.Continue();
		item_control items = Play.Items();
		ItemClass helm = items.GetItem(eItemType.helm, eItemQuality.magic, 1), ring1 = items.GetItem(eItemType.ring, eItemQuality.magic, 1),
			ring2 = items.GetItem(eItemType.ring, eItemQuality.magic, 1), potion = items.GetItem(eItemType.potion, eItemQuality.normalQ, 1),
			armor = items.GetItem(eItemType.armor, eItemQuality.normalQ, 20), ring3 = items.GetItem(eItemType.ring, eItemQuality.magic, 1);
		OpenInventory(play, helm, ring1, ring2, potion, armor, ring3);
		Assert.True(play.Shows("helm_01") && play.Shows("ring_01"));
		play.Run("drag " + Bag(0) + " " + Body(eInvBodyItem.helm), "drag " + Bag(1) + " " + Body(eInvBodyItem.ring1),
			"drag " + Bag(2) + " " + Body(eInvBodyItem.ring2), "drag " + Bag(3) + " " + Body(eInvBodyItem.potion), "frames 2");
		GUI_Inventory inv = Play.Inventory();
		Assert.Same(helm, inv.body[(int)eInvBodyItem.helm]);
		Assert.Same(ring1, inv.body[(int)eInvBodyItem.ring1]);
		Assert.Same(ring2, inv.body[(int)eInvBodyItem.ring2]);
		Assert.Same(potion, inv.body[(int)eInvBodyItem.potion]);
		Assert.True(Play.Hero().potion.equiped);
		// the rings change hands; the armor of level 20 goes back to its slot
		play.Run("drag " + Body(eInvBodyItem.ring1) + " " + Body(eInvBodyItem.ring2), "drag " + Bag(4) + " " + Body(eInvBodyItem.armor), "frames 2");
		Assert.Same(ring2, inv.body[(int)eInvBodyItem.ring1]);
		Assert.Same(ring1, inv.body[(int)eInvBodyItem.ring2]);
		Assert.Null(inv.body[(int)eInvBodyItem.armor]);
		Assert.Same(armor, inv.bag[0][4]);
		// unequipped into the bag, moved in the bag, dropped to the floor
		play.Run("drag " + Body(eInvBodyItem.helm) + " " + Bag(12), "drag " + Bag(12) + " " + Bag(8), "frames 2");
		Assert.Same(helm, inv.bag[0][8]);
		play.Run("drag " + Bag(8) + " 640 360", "seconds 1");
		Assert.Null(inv.body[(int)eInvBodyItem.helm]);
		Assert.DoesNotContain(helm, inv.bag[0]);
		Assert.Contains(Object.FindObjectOfType<floorLoot>().floorItems, l => l.Item == helm);
		// a third ring dropped on the body outside the ring slots sends the first slot's ring to the bag, and its stats with it
		int[] worn = Play.Hero().component.Select(c => c.value).ToArray();
		play.Run("drag " + Bag(5) + " " + Body(eInvBodyItem.armor), "frames 2");
		Assert.Same(ring3, inv.body[(int)eInvBodyItem.ring1]);
		Assert.Same(ring2, inv.bag[0][5]);
		play.Run("drag " + Body(eInvBodyItem.ring1) + " " + Bag(6), "drag " + Bag(5) + " " + Body(eInvBodyItem.ring1), "frames 2");
		Assert.Same(ring2, inv.body[(int)eInvBodyItem.ring1]);
		Assert.Equal(worn, Play.Hero().component.Select(c => c.value));
	}

	// The open store's items, read from GUI_merchant's store list.
	static System.Collections.Generic.List<ItemClass> GetStore()
	{
		GUI_merchant m = Object.FindObjectOfType<GUI_merchant>();
		object list = typeof(GUI_merchant).GetField("storeList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m);
		StoreClass store = ((StoreClass[])list)[(int)m.merchantType];
		return store.bag[m.bagNumber].ToList();
	}
	// A merchant's slot on the screen (origin bottom left), as GUI_merchant lays out its 30 slots.
	static string Store(int slot) { return (45 + slot % 5 * 90) + " " + (Screen.height - (225 + slot / 5 * 90)); }

	[Fact]
	public void TheBlacksmithSellsBuysAndRepairs()
	{
		Play play = Play.Continue(Play.Edit(s => s.gold = 1000));
		GUI_Inventory inv = Play.Inventory();
		ItemClass old = Play.Items().GetItem(eItemType.helm, eItemQuality.normalQ, 1), gloves = Play.Items().GetItem(eItemType.gloves, eItemQuality.normalQ, 1);
		old.durability = gloves.durability = 5;  // worn in earlier fights
		inv.Drop2Bag(old);
		inv.Drop2Bag(gloves);
		play.TalkTo(Play.Npc("Blacksmith")).Run("drag " + Bag(1) + " " + Body(eInvBodyItem.gloves), "frames 2");
		Assert.True(play.Shows("texBlacksmith") && play.Shows(GetStore()[0].icon.name));
		// bought into the bag at its price less the barter
		ItemClass sword = GetStore()[0];
		int gold = inv.gold;
		play.Run("drag " + Store(0) + " " + Bag(1), "frames 2");
		Assert.Same(sword, inv.bag[0][1]);
		Assert.DoesNotContain(sword, GetStore());
		Assert.Equal(gold - (int)(sword.priceBuy * Play.Hero().barter), inv.gold);
		// sold by drag onto the store
		gold = inv.gold;
		play.Run("drag " + Bag(0) + " " + Store(29), "frames 2");
		Assert.Null(inv.bag[0][0]);
		Assert.Contains(old, GetStore());
		Assert.Equal(gold + old.priceSell, inv.gold);
		// sell all
		gold = inv.gold;
		play.Run("press texSellAll", "frames 2");
		Assert.DoesNotContain(inv.bag[0], i => i != null);
		Assert.Equal(gold + sword.priceSell, inv.gold);
		// repair one: tap the repair button, then tap and hold the worn item
		play.Run("drag " + Store(GetStore().IndexOf(old)) + " " + Body(eInvBodyItem.helm), "frames 2");
		Assert.Same(old, inv.body[(int)eInvBodyItem.helm]);
		gold = inv.gold;
		play.Run("press texRepair", "hold " + Body(eInvBodyItem.helm) + " 0.5");
		Assert.Equal(old.maxDurability, old.durability);
		Assert.True(inv.gold < gold);
		// repair all: the gloves
		gold = inv.gold;
		play.Run("frames 2", "press texRepairAll", "frames 2");
		Assert.Equal(gloves.maxDurability, gloves.durability);
		Assert.Equal(gold - (gloves.maxDurability - 5) * Object.FindObjectOfType<GUI_merchant>().GetRepairCostPerDurability(gloves), inv.gold);
	}

	[Fact]
	public void TheCrafterTurnsTheBagIntoOneItemWithARefundAndGivesTheBagBackOnClose()
	{
		Play play = Play.Continue();
		GUI_Inventory inv = Play.Inventory();
		foreach (eItemType t in new[] { eItemType.helm, eItemType.helm, eItemType.gloves }) inv.Drop2Bag(Play.Items().GetItem(t, eItemQuality.normalQ, 1));
		play.TalkTo(Play.Npc("Crafter"));
		Assert.True(play.Shows("texCraftAll"));
		play.Run("press texCraftAll", "frames 2");
		Assert.DoesNotContain(inv.bag[0], i => i != null);
		Assert.Contains(play.Screen(), t => t.StartsWith("You get: "));
		GUI_crafting craft = Object.FindObjectOfType<GUI_crafting>();
		int gold = inv.gold;
		play.Run("press texBtCraft", "frames 2");
		ItemClass made = craft.bag.Single(i => i != null);
		Assert.Equal(eItemType.helm, made.type);
		Assert.True(inv.gold > gold);
		play.Run("tap 640 360", "frames 2");
		Assert.False(play.Shows("texBtCraft"));
		Assert.Same(made, inv.body[(int)eInvBodyItem.helm]);
		// two items of no quality give no recipe, and both go into the crafting bag
		for (int i = 0; i < 2; i++) inv.Drop2Bag(Play.Items().GetItem(eItemType.ring, eItemQuality.none, 1));
		play.TalkTo(Play.Npc("Crafter")).Run("press texCraftAll", "frames 2");
		Assert.DoesNotContain(inv.bag[0], i => i != null);
		Assert.False(play.Shows("texBtCraft"));
		play.Run("tap 640 360", "frames 2");
		// fifteen rings fill the crafting bag; the helm dragged onto it from the body finds no room and goes back on
		for (int i = 0; i < 15; i++) inv.Drop2Bag(Play.Items().GetItem(eItemType.ring, eItemQuality.normalQ, 1));
		play.TalkTo(Play.Npc("Crafter")).Run("press texCraftAll", "drag " + Body(eInvBodyItem.helm) + " 225 600", "frames 2");
		Assert.Same(made, inv.body[(int)eInvBodyItem.helm]);
	}

	[Fact]
	public void TapAndHoldShowsTheItemInfoWithTheEquippedItemAndTheSkillIdentifiesIt()
	{
		Play play = Play.Continue();
		item_control items = Play.Items();
		ItemClass worn = items.GetItem(eItemType.helm, eItemQuality.normalQ, 1);
		ItemClass found = Enumerable.Range(0, 50).SelectMany(_ => items.ItemDrop(items.treasureType[(int)eLootType.rareHelm][0], 1)).First(i => !i.identified && i.type == eItemType.helm);
		OpenInventory(play, worn, found);
		play.Run("drag " + Bag(0) + " " + Body(eInvBodyItem.helm), "tap " + Bag(1), "frames 2");
		Assert.True(play.Shows("Inventory"));
		Assert.True(play.Shows("Identify with Skill or\nfor gold with the priest"));
		Assert.False(play.Shows("Equiped Item"));
		// held, the equipped helm shows beside it
		Vector2 at = new Vector2(965, 225);
		Input.Press(at);
		for (int i = 0; i < 12; i++) { Input.Hold(at); Program.Frames(1); }
		Assert.True(play.Shows("Inventory") && play.Shows("Equiped Item"));
		Input.Release(at);
		Program.Frames(1);
		play.Run("press texIdentifyOff", "hold " + Bag(1) + " 0.5", "frames 2");
		Assert.True(found.identified);
		Assert.True(play.Shows("id0"));
	}

	[Fact]
	public void ASetGivesItsBonusesAndWornItemsBreakInAFight()
	{
		Play play = Play.Continue();
		item_control items = Play.Items();
		ItemClass hood = items.GetItem(eItemType.helm, eItemQuality.set, 1), coat = items.GetItem(eItemType.armor, eItemQuality.set, 1), boots = items.GetItem(eItemType.boots, eItemQuality.normalQ, 1);
		boots.durability = 1.05f;  // worn nearly out in earlier fights
		OpenInventory(play, hood, coat, boots);
		int str = Play.Hero().str;
		play.Run("drag " + Bag(0) + " " + Body(eInvBodyItem.helm), "drag " + Bag(1) + " " + Body(eInvBodyItem.armor), "drag " + Bag(2) + " " + Body(eInvBodyItem.boots), "frames 2");
		Assert.Equal(3, Play.Inventory().GetSetProperties().Count);
		Assert.Equal(str + 2, Play.Hero().str);
		// the hits taken wear what the hero wears; worn out, the boots break off the body
		float durability = coat.durability;
		play.Run("tap 640 360", "frames 2");
		Play.Spawn("Skeleton");
		Play.Fight(play, () => Play.Inventory().body[(int)eInvBodyItem.boots] == null, 60, summon: true);
		Assert.True(coat.durability < durability);
		Assert.Same(coat, Play.Inventory().body[(int)eInvBodyItem.armor]);
	}

	[Fact]
	public void TheGamblerSellsUnidentifiedItemsAtHisPriceButNotForTooLittleGold()
	{
		Play play = Play.Continue(Play.Edit(s => s.gold = 1500)).TalkTo(Play.Npc("Gambler"));
		Assert.True(play.Shows("texTrader") && play.Shows("texUnknown"));
		// the cheapest bet is bought and identified at the gambler's price; the dearest costs more than the gold left
		ItemClass[] bets = GetStore().Where(i => i != null && !i.identified).Distinct().OrderBy(i => i.priceGambler).ToArray();
		play.Run("drag " + Store(GetStore().IndexOf(bets[0])) + " " + Bag(0), "frames 2");
		Assert.Contains(bets[0], Play.Inventory().bag[0]);
		Assert.True(bets[0].identified);
		int gold = 1500 - (int)(bets[0].priceGambler * Play.Hero().barter);
		Assert.Equal(gold, Play.Inventory().gold);
		play.Run("drag " + Store(GetStore().IndexOf(bets[^1])) + " " + Bag(2), "frames 2");
		Assert.Contains(bets[^1], GetStore());
		Assert.Equal(gold, Play.Inventory().gold);
	}
}
