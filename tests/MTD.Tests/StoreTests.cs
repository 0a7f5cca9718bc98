/*
 * Exercises the store, bundles, achievements and settings through UI taps on a game started past
 * the tutorial. Real-money purchases go through the Billing store, which leaves a purchase unpaid
 * unless PayNextPurchase was called, so these tests check both that nothing is granted and that
 * IsPurchasing is cleared.
 */
using System.Linq;
using Billing;
using MTD.Views;
using UnityEngine;
using Xunit;

namespace MTD.Tests
{
	public class StoreTests : GameFixture
	{
		/// <summary>
		/// Starts the game and opens the store from the main menu, returning its panel.
		/// </summary>
		StorePanelView OpenStore()
		{
			StartAfterTutorial();
			Tap("MainMenuView", "OnOpenMenuButtonClick");
			Tap("MainMenuView", "OnStoreButtonClick");
			return Root.ViewManager.StorePanelView;
		}

		[Fact]
		public void CurrencyPurchaseSpendsGemsThenAShortageOffersGemPacks()
		{
			OpenStore();
			// With 50 gems the first store element costs all of them and adds 5000 coins; the
			// second buy, at 0 gems, opens the gem packs titled "Not enough Gems".
			UserData.UserGem = 50;
			long coin = UserData.UserCoin;
			Assert.True(Tap("StoreElement(Clone)", "OnBuyButtonClick"));
			Assert.Equal(0, UserData.UserGem);
			Assert.Equal(coin + 5000, UserData.UserCoin);

			Tap("EarnPanelView", "OnConfirmButtonClick");
			Tap("StoreElement(Clone)", "OnBuyButtonClick");
			Assert.Contains("CurrencyStorePanelView", Panels());
			Assert.Equal("Not enough Gems", Text("TitleText"));
		}

		[Fact]
		public void UnpaidInAppPurchaseUnlocksTheStoreAndGrantsNothing()
		{
			StorePanelView store = OpenStore();
			long gem = UserData.UserGem;
			// Picks the first real-money gem pack; unpaid, it grants no gems and shows no earn
			// panel.
			var gemPack = store.List.OfType<StoreElementView>().First(x => x.StoreProduct.PurchaseType == "IAP" && x.StoreProduct.ProductType == "Gem");
			gemPack.OnBuyButtonClick();
			Assert.False(store.IsPurchasing);
			Assert.Equal(gem, UserData.UserGem);
			Assert.DoesNotContain("EarnPanelView", Panels());
		}

		[Fact]
		public void StarterBundleShowsItsTowerAndAPaidPurchaseGrantsOnce()
		{
			StartAfterTutorial();
			Assert.True(Tap("HUDView", "OnBundleButtonClick"));
			Assert.Contains("StoreProductBundlePanelView", Panels());
			Assert.Equal(UserService.GetTowerText("Name", 5), Text("TowerNameText"));
			long coin = UserData.UserCoin;

			// The first buy is unpaid and changes nothing; PayNextPurchase makes only the next
			// purchase pay, adding 10000 coins and marking bundle 301 bought.
			Tap("StoreProductBundlePanelView", "OnBuyButtonClick");
			Assert.Equal(coin, UserData.UserCoin);
			BillingStore.PayNextPurchase();
			Tap("StoreProductBundlePanelView", "OnBuyButtonClick");
			Assert.Equal(coin + 10000, UserData.UserCoin);
			Assert.True(UserService.GetUserStoreProductBundle(301).Purchased);
			Assert.False(Root.ViewManager.StorePanelView.IsPurchasing);
			// A bought bundle is not offered again.
			Assert.False(Tap("StoreProductBundlePanelView", "OnBuyButtonClick") || Tap("HUDView", "OnBundleButtonClick"));
		}

		[Fact]
		public void AchievementRewardIsCollectedAndTheRowMovesToTheNextTier()
		{
			StartAfterTutorial();
			// One summon reaches the first tier, which turns the HUD notice on.
			UserService.UpdateAchievementAmount("SummonCount");
			Assert.NotNull(GameObject.Find("AchievementNotice"));
			long gem = UserData.UserGem;

			Tap("HUDView", "OnAchievementButtonClick");
			Assert.True(Tap("AchievementElement(Clone)", "OnRewardButtonClick"));
			Assert.Equal(gem + 10, UserData.UserGem);
			// After collecting, the row shows the next tier, whose reward cannot be taken yet.
			Assert.Equal("Summoner", Text("AchievementNameText"));
			Assert.Null(GameObject.Find("AchievementNotice"));
			Assert.False(Tap("AchievementElement(Clone)", "OnRewardButtonClick"));
		}

		[Fact]
		public void SettingsToggleSoundChangeLanguageSignInForTheNextStartsAndKeepCheatsHidden()
		{
			StartAfterTutorial();
			Tap("HUDView", "OnSettingButtonClick");
			string music = Text("MusicText");
			Tap("SettingPanelView", "OnMusicButtonClick");
			Assert.NotEqual(music, Text("MusicText"));
			// Toggling from a label ending in "On" stores volume 0, otherwise 1.
			Assert.Equal(music.EndsWith("On") ? 0f : 1f, PlayerPrefs.GetFloat("music_volume"));

			Tap("SettingPanelView", "OnLanguageButtonClick");
			Tap("SettingPanelView", "OnFRButtonClick");
			Assert.StartsWith("Musique", Text("MusicText"));
			Assert.Equal("Vague 1", Text("HUDView/WaveText"));

			Tap("SettingPanelView", "OnSignInOutGoogleClick");
			Assert.Equal(UserService.GetUIText("ConnectedText"), Text("GoogleStateText"));
			Tap("AlertPanelView", "OnConfirmButtonClick");
			Tap("SettingPanelView", "OnLeaderboardButtonClick");
			Assert.Contains("score:leaderboard_wave_record", System.IO.File.ReadAllText(System.IO.Path.Combine(Folder, "social.txt")));
			Tap("SettingPanelView", "OnMoreGameButtonClick");
			Assert.Contains("MoreGamePanelView", Panels());
			Tap("SettingPanelView", "OnMapSelectButtonClick");
			Assert.True(Tap("NewSelectMapPanelView", "OnCloseButtonClick"));

			// The reset and cheat buttons must not be tappable in this build.
			Assert.False(Tap("SettingPanelView", "OnResetButtonClick") || Tap("SettingPanelView", "OnCheatIAPButtonClick")
				|| Tap("SettingPanelView", "OnEarnPowerStoneButtonClick") || Tap("SettingPanelView", "OnEarnEvolutionStoneButtonClick"));

			Start();
			// Signing in is remembered, so the next start initialises the social service.
			Assert.True(Melsatra.SC.Resolve<MTD.Services.SocialService>().Inited);
		}
	}
}
