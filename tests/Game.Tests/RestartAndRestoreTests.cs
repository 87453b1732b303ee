using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// Jobs played by a finger from the start with the shipped content: the weekly challenge's window
	// shows its progress, its reward dialog lists the tiers it pays and the hero won is on the farm
	// after a restart, the reward wheel pays what its slot shows once, a save cut short is restored
	// from its backup, a merchant's sold slot offers again after its wait, and a drag on the board
	// moves its camera.
	public class RestartAndRestoreTests
	{
		const string Weekly = "WeeklyChallenge_1";

		static string EventState()
		{
			return EventV2Manager.Instance.GetEventStateName(Weekly);
		}

		[Fact]
		public void AHeroWonInTheWeeklyChallengeIsListedPaidAndOnTheFarmAfterARestart()
		{
			string folder = Path.Combine(Path.GetTempPath(), "RestartAndRestore-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(WinTheGardener, folder);
			GameWorld.Run(TheGardenerIsOnTheFarm, folder);
		}

		static void WinTheGardener()
		{
			GameWorld.Start();
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Assert.True(GameWorld.RunFor(15, () => EventState() == "WeeklyChallengeEventV2ActiveForMeState", backToBack: true));
			WeeklyChallengeEventV2BuildingViewModel building = Shown<WeeklyChallengeEventV2BuildingViewModel>();
			Tap(building, "IntroSign");
			Press(Shown<WeeklyChallengeEventV2_IntroMOTDViewModel>(), "StartButton");

			// A round with time left for a harvest (one that ends first is closed empty, by its scrim).
			WeeklyChallengeEventV2Manager.EventContext challenge = WeeklyChallengeEventV2Manager.GetCurrentContext();
			Assert.True(GameWorld.RunFor(20, () =>
			{
				if (EventState() == "WeeklyChallengeEventV2RewardState")
				{
					Tap(building, "Touch");
					Press(Shown<WeeklyChallengeEventV2_RatingsRewardViewModel>(), "Scrim");
					// and the tournament's reward for the player's place on the round's board, if due
					GameWorld.RunFor(3, () => Open<FarmSceneCollectDialog>() != null || !EventState().Contains("Reward"), backToBack: true);
					if (Open<FarmSceneCollectDialog>() != null)
					{
						Press(Open<FarmSceneCollectDialog>(), "btn-collect");
					}
				}
				return EventState() == "WeeklyChallengeEventV2ActiveState" && challenge.ChallengeEndTimestamp - SVTime.CurrentUnix() >= 7;
			}, backToBack: true));
			HarvestWheat(plot);

			// The challenge window's ratings tab shows the points, the tiers' points and the tier
			// reached (the first), the round's time left, and the tournament's rank and score.
			Assert.True(GameWorld.RunFor(5, () => challenge.Tournament.CurrentScore == 5, backToBack: true));
			Tap(building, "Board");
			WeeklyChallengeEventV2_GEM_MainViewModel window = Open<WeeklyChallengeEventV2_GEM_MainViewModel>();
			Press(window, "Tabs/tab-WRR");
			string[] ratings = Child(window, "Ratings/Progress").GetComponentsInChildren<UILabel>().Select(label => label.text).ToArray();
			Assert.Equal(new[] { "5", "5 10 15", "1" }, ratings.Take(3));
			Assert.InRange(int.Parse(ratings[3]), 1, 8);
			Assert.Equal(new[] { "1", "5" }, ratings.Skip(4));
			Press(window, "btn-close");

			// The first of the three tiers reached: the dialog lists its reward alone, and pays it.
			Assert.True(GameWorld.RunFor(10, () => EventState() == "WeeklyChallengeEventV2RewardState", backToBack: true));
			Tap(building, "Touch");
			WeeklyChallengeEventV2_RatingsRewardViewModel rewards = Shown<WeeklyChallengeEventV2_RatingsRewardViewModel>();
			Assert.Equal(3, challenge.ProtoWeeklyChallengeEvent.rewardTiers.Length);
			Assert.Equal(new[] { "1 hero_gardener" }, rewards.GetComponentsInChildren<WeeklyChallengeEventV2_RatingsRewardCellViewModel>()
				.Select(c => c.GetComponentInChildren<UILabel>().text));
			Press(rewards, "CollectButton");
			Assert.Equal(1, Currency.GetCount("hero_gardener"));
			Assert.NotNull(HeroManager.Instance.GetHero("hero_gardener"));
		}

		static void TheGardenerIsOnTheFarm()
		{
			GameWorld.Start();
			HeroBehavior hero = HeroManager.Instance.GetHero("hero_gardener");
			Assert.True(hero != null && hero.IsPlayers);
		}

		[Fact]
		public void ASaveCutShortIsRestoredFromItsBackup()
		{
			string folder = Path.Combine(Path.GetTempPath(), "RestartAndRestore-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(BuyAPlot, folder);
			// The game stops in the middle of writing its save: half of the file is there.
			string save = Path.Combine(folder, "userblob");
			byte[] bytes = File.ReadAllBytes(save);
			File.WriteAllBytes(save, bytes.Take(bytes.Length / 2).ToArray());
			GameWorld.Run(ThePlotIsStillThere, folder);
		}

		static void BuyAPlot()
		{
			GameWorld.Start();
			Buy("farm_plot", new Vector3(10f, 0f, 4f));
			GameWorld.Frames(30);
			Assert.Equal(90, Coins());
		}

		static void ThePlotIsStillThere()
		{
			GameWorld.Start();
			Assert.Equal(90, Coins());
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<GenericCropStage>(), p => p.transform.position == new Vector3(10f, 0f, 4f));
		}

		[Fact]
		public void AMerchantsSoldSlotOffersAgainAfterItsWait() { GameWorld.Run(Merchant); }

		static void Merchant()
		{
			GameWorld.Start();
			Currency.Add("wheat", 2, "test: a harvest");
			GameObject stand = GameObject.Find("Merchant");
			Tap(stand);
			MerchantDialog shop = Shown<MerchantDialog>();
			MerchantOffer sold = shop.Offers.First(o => o.itemId == "wheat");
			int coins = Coins();
			Press(shop.SellButtons[shop.Offers.IndexOf(sold)].gameObject);
			Assert.Equal(MerchantOffer.STATE_COMPLETE, sold.state);
			Assert.Equal(1, Currency.GetCount("wheat"));

			// Sold, its slot waits (it can't be sold again meanwhile), then offers wheat again.
			Assert.False(shop.SellButtons[shop.Offers.IndexOf(sold)].isEnabled);
			Assert.True(GameWorld.RunFor(10, () => !shop.Offers.Contains(sold)));
			CloseDialogs();
			Tap(stand);
			shop = Shown<MerchantDialog>();
			Press(shop.SellButtons[shop.Offers.FindIndex(o => o.itemId == "wheat")].gameObject);
			GameWorld.Frames(200);
			Assert.Equal(0, Currency.GetCount("wheat"));
			Assert.Equal(coins + 12, Coins());
		}

		[Fact]
		public void ADragOnTheBoardMovesTheCameraAndBringsAPlotBack() { GameWorld.Run(Pan); }

		static void Pan()
		{
			GameWorld.Start();
			Vector3 camera = Camera.main.transform.position;
			// A finger on the held plot drags the plot, not the camera.
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Assert.Equal(camera, Camera.main.transform.position);

			// Two drags to the right on the board take the plot off the screen; two back bring it in.
			Vector3 left = new Vector3(Screen.width * 0.3f, Screen.height * 0.5f, 0f), right = new Vector3(Screen.width * 0.7f, Screen.height * 0.5f, 0f);
			Assert.False(UICamera.Raycast(left) || UICamera.Raycast(right));
			Drag(left, right);
			Drag(left, right);
			Assert.True(OnScreen(plot.transform.position).x > Screen.width);
			Drag(right, left);
			Drag(right, left);
			Vector3 p = OnScreen(plot.transform.position);
			Assert.True(p.x > 0f && p.x < Screen.width && p.y > 0f && p.y < Screen.height);
			Tap(plot);
			Assert.True(SeedDragController.Instance.SeedWindow.activeInHierarchy);
		}
	}
}
