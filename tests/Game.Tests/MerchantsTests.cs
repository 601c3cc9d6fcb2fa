using System.Linq;
using UnityEngine;
using Xunit;

// The healer and the identifier, met in the hub.
public class MerchantsTests
{
	// The first bag slot, the potion slot and the store's last slot on the screen (origin bottom left), as GUI_Inventory and GUI_merchant lay them out.
	const string Bag0 = "875 225", PotionSlot = "893 549", Store29 = "405 45";

	[Fact]
	public void TheHealerHealsTheHeroAndFillsHisPotionForGold()
	{
		// No gold in the save, so the first fill cannot be paid for.
		Play play = Play.Continue(Play.Edit(s => s.gold = 0));
		ItemClass helm = Play.Items().GetItem(eItemType.helm, eItemQuality.normalQ, 1);
		Play.Inventory().Drop2Bag(Play.Items().GetItem(eItemType.potion, eItemQuality.normalQ, 1));
		Play.Inventory().Drop2Bag(helm);
		// Life at 1 makes the healing to lifeMax visible.
		Play.Hero().life = 1;  // hurt in earlier fights
		play.TalkTo(Play.Npc("Healer"));
		Assert.Equal(Play.Hero().lifeMax, Play.Hero().life);
		Assert.True(play.Shows("texHealer"));
		// the potion worn, the window closed and two sips drunk
		play.Run("drag " + Bag0 + " " + PotionSlot, "frames 2", "tap 640 360", "frames 2", "key Space", "frames 2", "key Space", "frames 2");
		float life = Play.Hero().potion.life;
		Assert.True(life < Play.Hero().potion.lifeMax / 2);
		// no gold: nothing filled; the helm sold, the potion filled for gold
		play.TalkTo(Play.Npc("Healer")).Run("press texFillPotion", "frames 2");
		// Less than one point was added, so nothing was bought.
		Assert.True(Play.Hero().potion.life < life + 1);
		play.Run("press texSellAll", "frames 2", "press texFillPotion", "frames 2");
		Assert.Equal(Play.Hero().potion.lifeMax, Play.Hero().potion.life);
		// Above zero and below the helm's price: the sale paid and the fill cost something.
		Assert.InRange(Play.Inventory().gold, 1, helm.priceSell - 1);
	}

	[Fact]
	public void TheIdentifierIdentifiesTheBagForGold()
	{
		Play play = Play.Continue(Play.Edit(s => s.gold = 15));
		item_control items = Play.Items();
		// Up to 50 drops of the rare helm treasure, keeping unidentified one-slot items. At least
		// two must turn up, or found[1] throws.
		ItemClass[] found = Enumerable.Range(0, 50).SelectMany(_ => items.ItemDrop(items.treasureType[(int)eLootType.rareHelm][0], 1)).Where(i => !i.identified && !i.invBig).Take(2).ToArray();
		ItemClass first = found[0], second = found[1];
		Play.Inventory().Drop2Bag(first);
		Play.Inventory().Drop2Bag(second);
		Assert.False(first.identified || second.identified);
		play.TalkTo(Play.Npc("Identifier"));
		Assert.True(play.Shows("texBgIdentify") && play.Shows("texIdentifyAll") && play.Shows("potion_01"));
		Assert.DoesNotContain(play.log, l => l.StartsWith("Error"));
		// gold for one only: the first is identified, then it stops
		play.Run("press texIdentifyAll", "frames 2");
		Assert.True(first.identified ^ second.identified);
		// 15 gold minus 10 for one identification leaves 5.
		Assert.Equal(5, Play.Inventory().gold);
		// the identified one sold, the other is identified for gold
		ItemClass known = first.identified ? first : second;
		// Bag row 0 starts at x 875 with 90 per slot, so slot 2 is at 1055. Dropping it on the
		// store slot sells it.
		play.Run("drag " + (875 + 90 * System.Array.IndexOf(Play.Inventory().bag[0], known)) + " 225 " + Store29, "frames 2", "press texIdentifyAll", "frames 2");
		Assert.True(first.identified && second.identified);
		// 5 left, plus the sale, minus 10 for the second identification.
		Assert.Equal(5 + known.priceSell - 10, Play.Inventory().gold);
	}
}
