using System.Linq;
using UnityEngine;
using Xunit;

public class ItemsTests
{
	static GUI_Inventory Inventory() { return Object.FindObjectOfType<GUI_Inventory>(); }
	static item_control Items() { return Object.FindObjectOfType<item_control>(); }
	static Player_Control Hero() { return Object.FindObjectOfType<Player_Control>(); }
	// Screen points (origin bottom left) of the inventory's bag slots and body slots, as GUI_Inventory lays them out.
	static string Bag(int slot) { return (875 + slot % 5 * 90) + " " + (720 - (495 + slot / 5 * 90)); }
	static string Body(eInvBodyItem part)
	{
		Rect r = new Rect[] { new(18, 18, 90, 90), new(342, 18, 90, 90), new(180, 18, 90, 90), new(18, 126, 90, 90), new(18, 234, 90, 180), new(342, 234, 90, 180),
			new(180, 126, 90, 144), new(342, 126, 90, 90), new(90, 225, 72, 72), new(90, 306, 72, 72), new(180, 288, 90, 90), new(279, 306, 72, 72) }[(int)part];
		return (int)(830 + r.x + r.width / 2) + " " + (int)(720 - r.y - r.height / 2);
	}
	// The inventory opened from the HUD with the items given in its bag.
	static Play OpenInventory(Play play, params ItemClass[] items)
	{
		foreach (ItemClass item in items) Inventory().Drop2Bag(item);
		play.TapObject("StatsButton").Run("frames 2");
		return play;
	}

	[Fact]
	public void TheInventoryEquipsBothRingsMovesDropsAndRefusesWhatTheHeroCannotWear()
	{
		Play play = Play.Continue();
		item_control items = Items();
		ItemClass helm = items.GetItem(eItemType.helm, eItemQuality.magic, 1), ring1 = items.GetItem(eItemType.ring, eItemQuality.magic, 1),
			ring2 = items.GetItem(eItemType.ring, eItemQuality.magic, 1), potion = items.GetItem(eItemType.potion, eItemQuality.normalQ, 1),
			armor = items.GetItem(eItemType.armor, eItemQuality.normalQ, 20);
		OpenInventory(play, helm, ring1, ring2, potion, armor);
		Assert.True(play.Shows("helm_01") && play.Shows("ring_01"));
		play.Run("drag " + Bag(0) + " " + Body(eInvBodyItem.helm), "drag " + Bag(1) + " " + Body(eInvBodyItem.ring1),
			"drag " + Bag(2) + " " + Body(eInvBodyItem.ring2), "drag " + Bag(3) + " " + Body(eInvBodyItem.potion), "frames 2");
		GUI_Inventory inv = Inventory();
		Assert.Same(helm, inv.body[(int)eInvBodyItem.helm]);
		Assert.Same(ring1, inv.body[(int)eInvBodyItem.ring1]);
		Assert.Same(ring2, inv.body[(int)eInvBodyItem.ring2]);
		Assert.Same(potion, inv.body[(int)eInvBodyItem.potion]);
		Assert.True(Hero().potion.equiped);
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
	}

	static NPC Npc(eNPCFunction f) { return Object.FindObjectsOfType<NPC>().First(n => n.npcFunction == f); }
	// Taps an NPC at its middle, a metre above its feet, and waits for the hero to walk there and talk.
	static Play TalkTo(Play play, NPC npc)
	{
		play.TapBody(npc.transform).Run("seconds 1");
		for (int i = 0; i < 600 && !Play.Game().guiInfo[(int)eGuiMode.merchant].on && !Play.Game().guiInfo[(int)eGuiMode.crafting].on; i++) Program.Frames(1);
		return play;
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
	static string Store(int slot) { return (45 + slot % 5 * 90) + " " + (720 - (225 + slot / 5 * 90)); }

	[Fact]
	public void TheBlacksmithSellsBuysAndRepairs()
	{
		Play play = Play.Continue();
		GUI_Inventory inv = Inventory();
		ItemClass old = Items().GetItem(eItemType.helm, eItemQuality.normalQ, 1);
		inv.Drop2Bag(old);
		inv.gold = 1000;
		TalkTo(play, Npc(eNPCFunction.merchant)).Run("frames 2");
		Assert.True(play.Shows("texBlacksmith") && play.Shows(GetStore()[0].icon.name));
		// too little gold: the sword stays in the store
		inv.gold = 0;
		play.Run("drag " + Store(0) + " " + Bag(1), "frames 2");
		Assert.Null(inv.bag[0][1]);
		// bought into the bag at its price less the barter
		inv.gold = 1000;
		ItemClass sword = GetStore()[0];
		play.Run("drag " + Store(0) + " " + Bag(1), "frames 2");
		Assert.Same(sword, inv.bag[0][1]);
		Assert.DoesNotContain(sword, GetStore());
		Assert.Equal(1000 - (int)(sword.priceBuy * Hero().barter), inv.gold);
		// sold by drag onto the store
		int gold = inv.gold;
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
		old.durability = 5;
		gold = inv.gold;
		play.Run("press texRepair", "hold " + Body(eInvBodyItem.helm) + " 0.5");
		Assert.Equal(old.maxDurability, old.durability);
		Assert.True(inv.gold < gold);
		// repair all
		old.durability = 5;
		gold = inv.gold;
		play.Run("frames 2", "press texRepairAll", "frames 2");
		Assert.Equal(old.maxDurability, old.durability);
		Assert.Equal(gold - (old.maxDurability - 5) * Object.FindObjectOfType<GUI_merchant>().GetRepairCostPerDurability(old), inv.gold);
	}

	[Fact]
	public void TheCrafterTurnsTheBagIntoOneItemWithARefundAndGivesTheBagBackOnClose()
	{
		Play play = Play.Continue();
		GUI_Inventory inv = Inventory();
		foreach (eItemType t in new[] { eItemType.helm, eItemType.helm, eItemType.gloves }) inv.Drop2Bag(Items().GetItem(t, eItemQuality.normalQ, 1));
		TalkTo(play, Npc(eNPCFunction.crafter)).Run("frames 2");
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
	}

	[Fact]
	public void TapAndHoldShowsTheItemInfoWithTheEquippedItemAndTheSkillIdentifiesIt()
	{
		Play play = Play.Continue();
		item_control items = Items();
		ItemClass worn = items.GetItem(eItemType.helm, eItemQuality.normalQ, 1);
		ItemClass found = Enumerable.Range(0, 50).SelectMany(_ => items.ItemDrop(items.treasureType[10][0], 1)).First(i => !i.identified && i.type == eItemType.helm);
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
	public void ASetGivesItsBonusesWornItemsBreakAndTheGamblerSellsUnidentified()
	{
		Play play = Play.Continue();
		item_control items = Items();
		ItemClass hood = items.GetItem(eItemType.helm, eItemQuality.set, 1), coat = items.GetItem(eItemType.armor, eItemQuality.set, 1);
		OpenInventory(play, hood, coat);
		int str = Hero().str;
		play.Run("drag " + Bag(0) + " " + Body(eInvBodyItem.helm), "drag " + Bag(1) + " " + Body(eInvBodyItem.armor), "frames 2");
		Assert.Equal(3, Inventory().GetSetProperties().Count);
		Assert.Equal(str + 2, Hero().str);
		// a hit taken wears what the hero wears; worn out, it breaks off the body
		float durability = coat.durability;
		Inventory().UpdateDurability(eAttackMode.melee, 100);
		Assert.Equal(durability - 1, coat.durability, 3);
		Inventory().UpdateDurability(eAttackMode.melee, 100000);
		Assert.Null(Inventory().body[(int)eInvBodyItem.armor]);
		play.Run("tap 640 360", "frames 2");
		// the gambler's goods are unidentified; bought, they are identified and cost the gambler's price
		NPC npc = Npc(eNPCFunction.merchant);
		npc.merchant = Resources.Load<MerchantEditor>("Data/Merchant/gambler");
		Inventory().gold = 100000;
		TalkTo(play, npc).Run("frames 2");
		Assert.Contains(GetStore(), i => i != null && !i.identified);
		ItemClass bet = GetStore().First(i => i != null && !i.identified);
		play.Run("drag " + Store(GetStore().IndexOf(bet)) + " " + Bag(0), "frames 2");
		Assert.True(bet.identified);
		Assert.Equal(100000 - (int)(bet.priceGambler * Hero().barter), Inventory().gold);
	}
}
