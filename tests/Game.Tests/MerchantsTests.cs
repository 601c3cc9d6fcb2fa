using System.Linq;
using UnityEngine;
using Xunit;

// Issue 7, continued: the healer and the identifier, met in the hub.
public class MerchantsTests
{
	static GUI_Inventory Inventory() { return Object.FindObjectOfType<GUI_Inventory>(); }
	static item_control Items() { return Object.FindObjectOfType<item_control>(); }
	static Player_Control Hero() { return Object.FindObjectOfType<Player_Control>(); }
	static NPC Npc(eMerchantType type) { return Object.FindObjectsOfType<NPC>().First(n => n.merchant != null && n.merchant.type == type); }
	// Taps an NPC a metre above its feet and waits for the hero to walk there and talk.
	static Play TalkTo(Play play, NPC npc)
	{
		play.TapBody(npc.transform).Run("seconds 1");
		for (int i = 0; i < 600 && !Play.Game().guiInfo[(int)eGuiMode.merchant].on; i++) Program.Frames(1);
		return play.Run("frames 2");
	}
	// The first bag slot and the potion slot on the screen (origin bottom left), as GUI_Inventory lays them out.
	const string Bag0 = "875 225", PotionSlot = "893 549";

	[Fact]
	public void TheHealerHealsTheHeroAndFillsHisPotionForGold()
	{
		Play play = Play.Continue();
		Inventory().Drop2Bag(Items().GetItem(eItemType.potion, eItemQuality.normalQ, 1));
		Hero().life = 1;
		TalkTo(play, Npc(eMerchantType.healer));
		Assert.Equal(Hero().lifeMax, Hero().life);
		Assert.True(play.Shows("texHealer"));
		play.Run("drag " + Bag0 + " " + PotionSlot, "frames 2");
		Assert.True(Hero().potion.equiped);
		Hero().potion.life = 0;
		play.Run("frames 2");
		// too little gold: nothing filled
		Inventory().gold = 0;
		play.Run("press texFillPotion", "frames 2");
		Assert.Equal(0, Hero().potion.life);
		Inventory().gold = 1000;
		play.Run("press texFillPotion", "frames 2");
		Assert.Equal(Hero().potion.lifeMax, Hero().potion.life);
		Assert.True(Inventory().gold < 1000);
	}

	[Fact]
	public void TheIdentifierIdentifiesTheBagForGold()
	{
		Play play = Play.Continue();
		item_control items = Items();
		ItemClass[] found = Enumerable.Range(0, 50).SelectMany(_ => items.ItemDrop(items.treasureType[10][0], 1)).Where(i => !i.identified && !i.invBig).Take(2).ToArray();
		ItemClass first = found[0], second = found[1];
		Inventory().Drop2Bag(first);
		Inventory().Drop2Bag(second);
		Assert.False(first.identified || second.identified);
		Inventory().gold = 15;
		TalkTo(play, Npc(eMerchantType.identifier));
		Assert.True(play.Shows("texBgIdentify") && play.Shows("texIdentifyAll") && play.Shows("potion_01"));
		Assert.DoesNotContain(play.log, l => l.StartsWith("Error"));
		// gold for one only: the first is identified, then it stops
		play.Run("press texIdentifyAll", "frames 2");
		Assert.True(first.identified || second.identified);
		Assert.False(first.identified && second.identified);
		Assert.Equal(5, Inventory().gold);
		Inventory().gold = 100;
		play.Run("frames 2", "press texIdentifyAll", "frames 2");
		Assert.True(Inventory().bag[0].Where(i => i != null).All(i => i.identified));
		Assert.Equal(90, Inventory().gold);
	}
}
