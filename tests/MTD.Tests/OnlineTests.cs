/*
 * Runs the online features through the GameFixture UI taps: social login with save restore,
 * invites and share rewards, the leaderboard, server mail, a scheduled event and energy refill.
 * Several tests write JSON into the fixture's Folder (facebook.json, mail_mtd.json,
 * server_events.json) so the services read known content. Mail and event files are written before
 * StartAfterTutorial so the boot picks them up. The invite and leaderboard tests edit or replace
 * facebook.json after a login. Login is a two-tap helper: the button that asks for a login, then
 * the connect button on the login panel.
 */
using System;
using System.IO;
using System.Linq;
using Melsatra;
using MTD.Business;
using MTD.Services;
using SQLite;
using UnityEngine;
using Xunit;

namespace MTD.Tests
{
	public class OnlineTests : GameFixture
	{
		/// <summary>
		/// Callers tap the success panel's OK themselves where a test needs it.
		/// </summary>
		void Login(string panel, string method)
		{
			Tap(panel, method);
			Tap("FBLoginPanelView", "OnBtnConnectNowClick");
		}

		[Fact]
		public void LoginFindsTheServerSaveAndRestoresIt()
		{
			StartAfterTutorial();
			Tap("HUDView", "OnSettingButtonClick");
			Login("SettingPanelView", "OnFBConnectClick");
			Assert.True(Tap("FBLoginSuccessPanelView", "OnBtnOKClick"));
			// The callback asserts the save succeeded, so the coin read next is the amount the
			// restore must bring back.
			SC.Resolve<FacebookService>().SaveData(success => Assert.True(success));
			long coin = UserData.UserCoin;
			// Earning 500 after the save makes the local balance differ from the saved one, so the
			// restore shows as the coin dropping back.
			UserService.EarnCurrency("Coin", 500);

			Tap("HUDView", "OnSettingButtonClick");
			Tap("SettingPanelView", "OnFBConnectClick");
			Login("SettingPanelView", "OnFBConnectClick");
			Assert.Contains("FBSaveFoundPanelView", Panels());
			Tap("ServerSave", "OnBtnClick");
			Tap("FBRestoreSavePanelView", "OnBtnYesClick");
			// Rebooting loads the restored save, which must hold the coin from save time rather
			// than the extra 500.
			Start();
			Assert.Equal(coin, UserData.UserCoin);
		}

		[Fact]
		public void ShareInviteAndClaimAnAcceptedInvite()
		{
			StartAfterTutorial();
			Tap("HUDView", "OnInviteButtonClick");
			Login("FBInviteFriendPanelView", "OnBtnInviteOrClaimClick");
			Tap("FBLoginSuccessPanelView", "OnBtnOKClick");
			string file = Path.Combine(Folder, "facebook.json");
			// Flipping every stored invite to accepted makes them count on the next opening of the
			// invite panel.
			File.WriteAllText(file, File.ReadAllText(file).Replace("\"Accepted\": false", "\"Accepted\": true"));
			long coin = UserData.UserCoin;
			Tap("FBInviteFriendPanelView", "OnCloseButtonClick");
			Tap("HUDView", "OnInviteButtonClick");
			// One accepted invite of the last tier's 20, and it claims the first tier only.
			Assert.Equal("1/20", Text("TextInvitedCount"));
			Assert.False(Tap("FBInviteFriendElement(Clone)#2", "BtnClick"));
			Assert.True(Tap("FBInviteFriendElement(Clone)", "BtnClick"));
			Assert.Equal(coin + UserService.GetUserFriendInvite(1).FriendInvite.RewardAmount, UserData.UserCoin);
			// After the claim, the first tier's state reads 2 and its reward has been added to the
			// coins.
			Assert.Equal(2, UserService.GetUserFriendInvite(1).State);

			long gem = UserData.UserGem;
			// The share panel is shown and initialised directly instead of through a button; one
			// share adds 60 gems.
			Root.ViewManager.FBSharePanelView.Show(true);
			Root.ViewManager.FBSharePanelView.Init(null);
			Tap("FBSharePanelView", "OnBtnClick");
			Assert.Equal(gem + 60, UserData.UserGem);
		}

		[Fact]
		public void RankingAfterAnElementMapSubmitsTheDamageToTheFacebookBoard()
		{
			StartAfterTutorial();
			// Eleven rivals below the player: eleven rows around the player, then the top ten.
			File.WriteAllText(Path.Combine(Folder, "facebook.json"), "{\"Scores\":[" + string.Join(",", Enumerable.Range(1, 11)
				.Select(i => "{\"Mode\":1,\"UserId\":\"r" + i + "\",\"Name\":\"R\",\"Value\":" + i + ",\"ProfileUrl\":\"file:///r.png\"}")) + "]}");
			// Pointing the current map at the normal Element map makes ShowFinishMapPanel open the
			// element finish panel with the damage as score.
			UserData.CurrentMapId = UserService.MapList.First(m => m.MapType == "Element" && m.MapLevel == "Normal").MapId;
			UserData.TotalDamage = 12345;
			Root.ViewManager.ShowFinishMapPanel();
			// The first ranking tap asks for a login; only the tap after the success panel opens
			// the leaderboard.
			Login("FinishElementMapPanelView", "OnBtnRankingClick");
			Tap("FBLoginSuccessPanelView", "OnBtnOKClick");
			Tap("FinishElementMapPanelView", "OnBtnRankingClick");
			Assert.Contains("LeaderboardPanelView", Panels());
			Assert.Equal("12345", Text("ScoreText"));
			// A later map that raises the best of the logged-in player submits it as it ends.
			UserData.TotalDamage = UserData.ElementNormalMaxDamage = 23456;
			Root.ViewManager.ShowFinishMapPanel();
			Tap("FinishElementMapPanelView", "OnBtnRankingClick");
			Assert.Equal("23456", Text("ScoreText"));
			Tap("LeaderboardPanelView", "OnBtnTopRankClick");
			// Twelve scores exist (eleven rivals plus the player), yet the top view lists ten
			// rows.
			Assert.Equal(10, SceneContent.Objects.Count(g => g.activeInHierarchy && g.name == "LeaderboardElement(Clone)"));
		}

		[Fact]
		public void AMailPutInIsListedAndItsRewardCollected()
		{
			// The folder is created up front because the mail file must exist before the game
			// boots.
			Directory.CreateDirectory(Folder);
			File.WriteAllText(Path.Combine(Folder, "mail_mtd.json"),
				"[{\"MailId\":7,\"Title\":\"Gift\",\"Message\":\"For you\",\"RewardList\":[{\"RewardType\":\"gem\",\"RewardValue\":100}]}]");
			StartAfterTutorial();
			long gem = UserData.UserGem;
			Tap("HUDView", "OnSettingButtonClick");
			Tap("SettingPanelView", "OnServerMailButtonClick");
			Assert.Equal("Gift", Text("MailTitleText"));
			Assert.True(Tap("ServerMailElement(Clone)", "OnRewardButtonClick"));
			Assert.Equal(gem + 100, UserData.UserGem);
			Assert.Null(Text("MailTitleText"));
			// A collected mail is removed from the file, leaving an empty JSON array.
			Assert.Equal("[]", File.ReadAllText(Path.Combine(Folder, "mail_mtd.json")));
		}

		[Fact]
		public void TheScheduledEventOpensItsPanelsAndSendsItsEnemy()
		{
			Directory.CreateDirectory(Folder);
			// The event window runs from a day ago to a day ahead, so it is open at start.
			File.WriteAllText(Path.Combine(Folder, "server_events.json"), "[{\"EventId\":1,\"Start\":\""
				+ DateTimeOffset.UtcNow.AddDays(-1).ToString("o") + "\",\"End\":\"" + DateTimeOffset.UtcNow.AddDays(1).ToString("o") + "\"}]");
			StartAfterTutorial();
			Assert.True(Tap("HUDView", "OnSpEventButtonClick"));
			Assert.True(Tap("SpEventMainPanelView", "OnBtnHowToPlayClick"));
			Assert.Contains("SpEventHowPanelView", Panels());

			// Without stones the summon opens the stone packs; a pack bought with gems gives the
			// stones the next summon uses.
			ServerEventService events = SC.Resolve<ServerEventService>();
			Assert.True(Tap("SpEventMainPanelView", "OnBtnSummonNowClick"));
			// Gems are set to a known 20 before buying the first stone pack, which adds 10 stones.
			UserData.UserGem = 20;
			Assert.True(Tap("CurrencyStoreElement(Clone)", "OnBuyButtonClick"));
			Assert.Equal(10, UserService.GetUserEvent(events.EventId).UltraStoneEarn);
			Tap("EarnPanelView", "OnConfirmButtonClick");
			Tap("CurrencyStorePanelView", "OnCloseButtonClick");
			Assert.True(Tap("SpEventMainPanelView", "OnBtnSummonNowClick"));
			Assert.True(UserService.GetUserTowerGroupByTowerId(events.TowerId).IsOwned);

			// An appear chance of 1 puts the event enemy into the next wave's nodes.
			UserService.GetUltraEnemyRate(UserService.GetUserEvent(events.EventId).Event.EnemyRateType, UserData.CurrentMapId).AppearChance = 1f;
			Root.ViewManager.MapView.StartWave();
			Assert.Contains(Root.ViewManager.MapView.WaveNodeList, n => n.EnemyWave != null && n.EnemyWave.EnemyId == events.EnemyId);

			// The salesman's offer of the event's stones can come while it runs, and pays them.
			((UserService)UserService).SalesmanOfferList.ForEach(x => x.Weight = x.EventOnly ? 1 : 0);
			UserService.UpdateSalesmanAction(NpcActionType.Come);
			Root.ViewManager.SalesmanPanelView.Show(true);
			Root.ViewManager.SalesmanPanelView.Init();
			int stones = UserService.GetUserEvent(events.EventId).UltraStoneEarn;
			// Earning exactly the cost lets the buy go through, so the stone count can only grow
			// by ReceiveAmount.
			UserService.EarnCoin(UserService.UserSalesman.CostAmount);
			Assert.True(Tap("SalesmanPanelView", "OnBuyButtonClick"));
			Assert.Equal(stones + UserService.UserSalesman.ReceiveAmount, UserService.GetUserEvent(events.EventId).UltraStoneEarn);
			// The event tower at its last gacha level offers no summon.
			for (int i = 0; i < 6; i++)
			{
				// Six more summons of the event tower raise it to its last gacha level.
				UserService.GachaTowerPiece("Coin", 0, "Ultra", events.TowerId);
			}
			// Re-initialising the panel makes the summon button reflect that level.
			Root.ViewManager.SpEventMainPanelView.Init();
			Assert.False(Tap("SpEventMainPanelView", "OnBtnSummonNowClick"));
		}

		[Fact]
		public void EnergyRefillsWhileAwayOnTheNextStartAndAfterAPause()
		{
			StartAfterTutorial();
			int max = UserData.UserEnergy;
			// EnergyRefillTime is in seconds; one period restores one energy point.
			int refill = (int)UserService.GetGeneralConfig("EnergyRefillTime");
			UserService.UseEnergy();
			UserService.UseEnergy();
			Application.Quit();
			using (var db = new SQLiteConnection(Path.Combine(Folder, "mtd.db"), SQLiteOpenFlags.ReadWrite, false))
			{
				// Moving sign-out back by one period plus a second returns one point of the two
				// used: max − 2 + 1 = max − 1.
				db.Execute("update user_data set sign_out_time = ?", DateTime.Now.AddSeconds(-refill - 1));
			}
			Start();
			Assert.Equal(max - 1, UserData.UserEnergy);

			// Pausing, moving SignOutTime back another period and resuming refills the last point
			// to max.
			PlayerLoop.ApplicationPause(true);
			UserData.SignOutTime = UserData.SignOutTime.AddSeconds(-refill);
			PlayerLoop.ApplicationPause(false);
			Assert.Equal(max, UserData.UserEnergy);
		}
	}
}
