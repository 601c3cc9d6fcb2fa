/*
 * Tests the in-app shop, opened from the title screen by a player who has played before. TitleShop
 * skips the intro, agrees and opens the shop. Each test then presses product buttons and checks
 * the drawn text and the purchase flags in the saved settings. UnityPurchasing.MarkBoughtForTest
 * makes the store report a product as owned before the press or the restore.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	static Play TitleShop()
	{
		// The skip button appears only because Played sets alreadyPlayed.
		return new Play(Play.Played).Run("seconds 4", "press texBtSkipIntro").Until("texBtAgree").Run("press texBtAgree", "press texBtShop", "seconds 2");
	}

	[Fact]
	public void APurchaseFromTheTitleShopFailsUnpaidAndGrantsNothing()
	{
		Play play = TitleShop();
		Assert.True(play.Shows("Raise Your LevelCap") && play.Shows("8"));
		play.Run("press up1atrium", "seconds 1");
		// An unpaid purchase shows the error, and its flag in the saved settings stays false.
		Assert.True(play.Shows("InAppPurchase ERROR"));
		Assert.False(FileIO.LoadGameSettings().pidPurchased[(int)eProductID.upgrade_1_atrium_android]);
	}

	[Fact]
	public void AProductThatTheStoreReportsBoughtRaisesTheLevelCap()
	{
		Play play = TitleShop();
		UnityPurchasing.MarkBoughtForTest(eProductID.upgrade_1_atrium_android.ToString());
		play.Run("press up1atrium", "seconds 1");
		Assert.True(play.Shows("Your LevelCap increased to 25"));
		Assert.True(FileIO.LoadGameSettings().pidPurchased[(int)eProductID.upgrade_1_atrium_android]);
		Assert.Equal(25, InstanceFinder.Find<GUI_shop>().GetLevelCap());
	}

	[Fact]
	public void AWatchedVideoGivesSoulpointsAndWaitsItsCooldown()
	{
		Play play = TitleShop().Run("press vid1sp", "seconds 6");
		// Each watched video adds 200 soul points, and a countdown from 9 minutes and some seconds
		// replaces its button.
		Assert.True(play.Shows("200") && play.Shows("10"));
		Assert.Contains(play.Screen(), t => t.StartsWith("avaliable\nin 9:"));
		Assert.DoesNotContain(GUI.drawn, c => c.kind == "button" && c.text == "vid1sp");
		Assert.Equal(200, FileIO.LoadGameSettings().spEarned.spOffset);
		play.Run("press vid2sp", "seconds 6");
		Assert.True(play.Shows("400"));
		// spOffset adds up across videos: 200 after the first, 400 after the second.
		Assert.Equal(400, FileIO.LoadGameSettings().spEarned.spOffset);
		Assert.DoesNotContain(GUI.drawn, c => c.kind == "button" && c.text == "vid2sp");
	}

	[Fact]
	public void RestoreTakesBackWhatTheStoreHoldsAndNothingElse()
	{
		Play play = TitleShop();
		UnityPurchasing.MarkBoughtForTest(eProductID.upgrade_1_purgatory_android.ToString());
		play.Run("press texBtRestore", "seconds 4");
		Assert.True(play.Shows("Restore successful!"));
		bool[] purchased = FileIO.LoadGameSettings().pidPurchased;
		Assert.True(purchased[(int)eProductID.upgrade_1_purgatory_android]);
		// Restore sets only the products the store reports as owned; VIP stays unpurchased.
		Assert.False(purchased[(int)eProductID.vip_android]);
	}
}
