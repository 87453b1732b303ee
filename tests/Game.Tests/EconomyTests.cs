using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zlib;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Spending and earning outside the farm's production, each job played from the start with the
	// shipped content: boosts, merchants, the reward wheel, the daily chest and its prize box, the
	// login series, art schedules and the returning player's daily reward.
	public class EconomyTests
	{
		const string WaitsOnViews = "waits on the views part (rewards that fly to the inventory, the HUD's buttons)";

		static SVInventory Currency { get { return SVPlayer.Instance.GetInventory("currency"); } }

		static string[] OpenDialogs()
		{
			return SVUIManager.Instance.GetOpenDialogsAsList().Select(d => d.name.Replace("(Clone)", string.Empty)).ToArray();
		}

		// A tap on a board object: the first of its touch behaviours (its own or its children's) that takes it.
		static void Tap(GameObject target)
		{
			Assert.Contains(target.GetComponentsInChildren<SVTouchBehavior>(), t => t.OnTouch(new SVTapEvent(null)));
			GameWorld.Frames(3);
		}

		static void Click(GameObject dialog, string button)
		{
			Assert.True(UICamera.Click(UIHelper.FindInChildren(dialog, button)));
			GameWorld.Frames(3);
		}

		// Rewards that fly to the HUD have landed.
		static void LetRewardsLand()
		{
			GameWorld.Frames(200);
		}

		// The saved game of the world that ran last, one value of one component's part changed
		// (as a game saved at another time would hold it).
		static void ChangeSavedGame(string component, string key, object value)
		{
			string path = Path.Combine(Application.persistentDataPath, "userblob");
			Dictionary<string, object> blob = (Dictionary<string, object>)Json.Deserialize(Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(File.ReadAllBytes(path))));
			object part;
			if (!blob.TryGetValue(component, out part))
			{
				blob[component] = part = new Dictionary<string, object>();
			}
			((Dictionary<string, object>)part)[key] = value;
			File.WriteAllBytes(path, ZlibStream.CompressBuffer(Encoding.UTF8.GetBytes(Json.Serialize(blob))));
		}

		// The farm boost's card among the messages of the day, and its buy button in the boost dialog.
		static void BuyFarmBoost()
		{
			MotdMainDialog motd = MotdMainDialog.OpenCustomMotd(SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>("MOTD_Boost_Farm"));
			GameWorld.Frames(2);
			Click(motd.gameObject, "btn-open");
			Assert.Equal(new[] { "BoostDialog" }, OpenDialogs());
			Click(SVUIManager.Instance.GetOpenDialogsAsList()[0].gameObject, "btn-buy");
		}

		[Fact(Skip = "waits on the farm part's tool windows in the Globals scene")]
		public void ABoughtBoostHalvesTheCropsGrowTimeWhileItRuns() { GameWorld.Run(BoostJob); }

		static void BoostJob()
		{
			GameWorld.Start();
			// A plot, bought in the market and placed; a tap on it shows the seeds and how long each grows.
			Currency.Add("coins", 10, "test");
			Market.OpenDialog("farm_plot");
			GameWorld.Frames(1);
			Assert.True(UICamera.Click(GameObject.Find("farm_plot")));
			GameWorld.Frames(1);
			GameObject plot = EntityPlacementController.Instance.SelectedEntity;
			EntityPlacementController.Instance.Confirm();
			GameWorld.Frames(2);
			Tap(plot);
			CropSeedCell wheat = SeedDragController.Instance.SeedWindow.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_wheat");
			Assert.Equal("3s", wheat.GrowTime.Trim());
			SeedDragController.Instance.EndInteractionMode();

			// Too little cash for the boost (2): nothing is taken and nothing changes.
			Currency.Add("cash", 1 - Currency.GetCount("cash"), "test: one cash");
			BuyFarmBoost();
			Assert.Equal(1, Currency.GetCount("cash"));
			Assert.Null(BoostManager.GetActiveBoostById("boost_farm_grow"));

			Currency.Add("cash", 2, "test: enough cash");
			SVUIManager.Instance.CloseAllDialogs();
			BuyFarmBoost();
			Assert.Equal(1, Currency.GetCount("cash"));
			Assert.Empty(OpenDialogs());
			Assert.NotNull(BoostManager.GetActiveBoostById("boost_farm_grow"));
			Tap(plot);
			Assert.Equal("2s", wheat.GrowTime.Trim());

			// Ten seconds later the boost has run out.
			SeedDragController.Instance.EndInteractionMode();
			Assert.True(GameWorld.RunFor(15, () => BoostManager.GetActiveBoostById("boost_farm_grow") == null));
			Tap(plot);
			Assert.Equal("3s", wheat.GrowTime.Trim());
		}

		[Fact]
		public void AnArtScheduleEndsWithItsBoostAndPaysOutTheArtItCleansUp() { GameWorld.Run(ArtScheduleJob); }

		static void ArtScheduleJob()
		{
			GameWorld.Start();
			Transform stand = GameObject.Find("Merchant").transform;
			Assert.Equal(0, stand.childCount);
			Assert.False(ArtScheduleManager.IsArtScheduleActive("art_boost_scarecrow"));
			Currency.Add("cash", 2, "test: the boost's price");
			int coins = Currency.GetCount("coins");

			// While the farm boost runs, the scarecrow stands by the merchant's stand.
			BuyFarmBoost();
			Assert.True(GameWorld.RunFor(5, () => ArtScheduleManager.IsArtScheduleActive("art_boost_scarecrow")));
			Assert.Equal("Scarecrow(Clone)", stand.GetChild(0).name);
			Assert.Equal(coins, Currency.GetCount("coins"));

			// The boost ends: the scarecrow is cleaned up, its value paid and the dialog tells so.
			Assert.True(GameWorld.RunFor(20, () => UnityEngine.Object.FindObjectOfType<ArtScheduleCleanupDialog>() != null));
			ArtScheduleCleanupDialog cleanup = UnityEngine.Object.FindObjectOfType<ArtScheduleCleanupDialog>();
			Assert.Equal("+8", cleanup.AmountLabel.text);
			Assert.True(cleanup.CoinGroup.activeSelf);
			Assert.Equal(coins + 8, Currency.GetCount("coins"));
			Assert.False(ArtScheduleManager.IsArtScheduleActive("art_boost_scarecrow"));
			GameWorld.Frames(1);
			Assert.Equal(0, stand.childCount);
			Click(cleanup.gameObject, "btn-ok");
			Assert.Empty(OpenDialogs());

			// Over: later checks pay nothing more.
			GameWorld.RunFor(4);
			Assert.Equal(coins + 8, Currency.GetCount("coins"));
		}

		[Fact(Skip = WaitsOnViews)]
		public void TheMerchantBuysTheGoodsThePlayerHoldsAndPays() { GameWorld.Run(MerchantJob); }

		static void MerchantJob()
		{
			GameWorld.Start();
			Currency.Add("wheat", 2, "test: a harvest");
			GameObject stand = GameObject.Find("Merchant");
			Tap(stand);
			MerchantDialog shop = UnityEngine.Object.FindObjectOfType<MerchantDialog>();
			// Its two offers, one of each good, in the order of the day.
			int wheat = shop.Offers.FindIndex(o => o.itemId == "wheat"), corn = shop.Offers.FindIndex(o => o.itemId == "corn");
			Assert.Equal(1, wheat + corn);
			Assert.StartsWith("1 corn", shop.OfferLabels[corn].text);
			int coins = Currency.GetCount("coins"), xp = Currency.GetCount("xp");

			// No corn: its offer can't be sold.
			Assert.False(shop.SellButtons[corn].isEnabled);
			UICamera.Click(shop.SellButtons[corn].gameObject);
			LetRewardsLand();
			Assert.Equal(coins, Currency.GetCount("coins"));
			Assert.NotEqual(MerchantOffer.STATE_COMPLETE, shop.Offers[corn].state);

			// Wheat: one is taken; its price (4) and half again in coins, its xp (1) and as much again.
			Assert.True(shop.SellButtons[wheat].isEnabled);
			Assert.True(UICamera.Click(shop.SellButtons[wheat].gameObject));
			LetRewardsLand();
			Assert.Equal(1, Currency.GetCount("wheat"));
			Assert.Equal(coins + 6, Currency.GetCount("coins"));
			Assert.Equal(xp + 2, Currency.GetCount("xp"));
			Assert.Equal(MerchantOffer.STATE_COMPLETE, shop.Offers.First(o => o.itemId == "wheat").state);
		}

		[Fact(Skip = WaitsOnViews)]
		public void ADayAfterTheLastChestTheNextIsOnTheFarmAndItsPrizeBoxPays()
		{
			string folder = Path.Combine(Path.GetTempPath(), "Economy-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(NoChestYet, folder);
			GameWorld.Run(ChestJob, folder);
		}

		static void NoChestYet()
		{
			GameWorld.Start();
			GameWorld.Frames(30);
			// A new farm has had no chest opened, so none is due.
			Assert.Null(UnityEngine.Object.FindObjectOfType<TreasureChestController>());
			Assert.True(SVGameManager.Instance.InterruptAndSaveUserBlob());
			// The last chest was opened a day and a second ago.
			ChangeSavedGame("DailyTreasureChest", "timestamp", SVTime.CurrentUnix() - SVTime.DAY_SECONDS - 1);
		}

		static void ChestJob()
		{
			GameWorld.Start();
			GameWorld.Frames(5);
			TreasureChestController chest = UnityEngine.Object.FindObjectOfType<TreasureChestController>();
			Assert.NotNull(chest);
			int coins = Currency.GetCount("coins"), xp = Currency.GetCount("xp"), cash = Currency.GetCount("cash");

			// Opened, it pays coins and xp and a prize box, which opens its dialog.
			Tap(chest.gameObject);
			LetRewardsLand();
			Assert.Equal(coins + 25, Currency.GetCount("coins"));
			Assert.Equal(xp + 3, Currency.GetCount("xp"));
			Assert.Equal(new[] { "PrizeBoxDialog" }, OpenDialogs());
			PrizeBoxV2BaseDialog box = UnityEngine.Object.FindObjectOfType<PrizeBoxV2BaseDialog>();
			Assert.Equal(new[] { "x2", "x3" }, box.PrizeAmountLabels.Where(l => l.gameObject.activeSelf).Select(l => l.text).ToArray());
			Assert.Equal(0, Currency.GetCount("cash") - cash);

			// Its prizes are paid as it closes; the box itself is used up.
			Click(box.gameObject, "btn-collect");
			Assert.Equal(cash + 2, Currency.GetCount("cash"));
			Assert.Equal(3, Currency.GetCount("corn"));
			Assert.Equal(0, Currency.GetCount("prize_box_daily"));

			// The next chest waits a day.
			GameWorld.Frames(60);
			Assert.Null(UnityEngine.Object.FindObjectOfType<TreasureChestController>());
		}

		[Fact(Skip = WaitsOnViews)]
		public void ALoginSeriesDayPaysOnce() { GameWorld.Run(LoginSeriesJob); }

		static void LoginSeriesJob()
		{
			GameWorld.Start();
			int cash = Currency.GetCount("cash");
			LoginSeriesReward_Series_ViewModel series = SVUIManager.Instance.OpenCustomDialog<LoginSeriesReward_Series_ViewModel>();
			GameWorld.Frames(3);
			GameObject day = UIHelper.FindInChildren(series.gameObject, "Day0");
			Assert.Equal("Active", UIHelper.FindInChildren(day, "State").GetComponent<UILabel>().text);

			Click(day, "btn-collect");
			LetRewardsLand();
			Assert.Equal(cash + 3, Currency.GetCount("cash"));
			Assert.Equal("Collected", UIHelper.FindInChildren(day, "State").GetComponent<UILabel>().text);

			// A day pays once.
			Click(day, "btn-collect");
			LetRewardsLand();
			Assert.Equal(cash + 3, Currency.GetCount("cash"));
		}

		[Fact(Skip = "waits on the views part (its message dialog, rewards that fly) and the input part (the experiment service keeps the content's default variant)")]
		public void TheRewardWheelWaitsForAWatchedVideoThenSpinsAndPaysItsSlot() { GameWorld.Run(WheelJob); }

		static void WheelJob()
		{
			GameWorld.Start();
			GameWorld.Frames(10);
			GameObject projector = GameObject.Find("Movie_Projector_01");
			int coins = Currency.GetCount("coins"), cash = Currency.GetCount("cash");

			// No video to watch: the projector says so.
			Tap(projector);
			Assert.Equal(new[] { "SVGenericMultifunctionDialog" }, OpenDialogs());
			SVUIManager.Instance.CloseAllDialogs();
			GameWorld.Frames(2);

			// The test's own call: a video of the game board's slot is ready and will be watched.
			Wellezo.Ads.UnityAdsWrapper.UnityAdsService.ReadyWatchedAd(AdsPlatformManager.GAMEBOARD_SLOT_ID);
			Tap(projector);
			Assert.Equal(new[] { "WatchToEarnDialog" }, OpenDialogs());
			RewardWheelModel wheel = RewardWheelManager.Instance.CurrentGameWheel;
			Assert.Equal(RewardWheelModel.GameState.WATCHVIDEO, wheel.CurrentState);
			Click(SVUIManager.Instance.GetOpenDialogsAsList()[0].gameObject, "btn-action");
			GameWorld.Frames(5);
			Assert.Equal(new[] { "WatchToEarnDialog" }, OpenDialogs());
			Assert.Equal(RewardWheelModel.GameState.SPIN, wheel.CurrentState);

			// A swipe spins the wheel; it slows down and stops on the slot it won.
			GameObject wheelObject = GameObject.Find("Wheel");
			UICamera.Notify(wheelObject, "OnPress", true);
			GameWorld.Frames(2);
			UICamera.Notify(wheelObject, "OnDrag", new Vector2(0f, -300f));
			UICamera.Notify(wheelObject, "OnPress", false);
			Assert.Equal(RewardWheelModel.GameState.SPINNING, wheel.CurrentState);
			KeyValuePair<string, int> prize = wheel.GetSlotLootRewards(wheel.LastSlotWon).Single();
			Assert.True(GameWorld.RunFor(20, () => wheel.CurrentState == RewardWheelModel.GameState.COLLECT));

			Click(SVUIManager.Instance.GetOpenDialogsAsList()[0].gameObject, "btn-action");
			LetRewardsLand();
			// The prize is granted, and its rewards fly to the HUD as well (the wheel's own code does both).
			Assert.True(Currency.GetCount(prize.Key) >= (prize.Key == "coins" ? coins : cash) + prize.Value);
			Assert.Equal(prize.Key == "coins" ? cash : coins, Currency.GetCount(prize.Key == "coins" ? "cash" : "coins"));
			Assert.Equal(1, wheel.NumViews);
		}

		// The rules the jobs rest on.

		[Fact]
		public void ABoostAppliesEachModifierOfTheAskedTypeToItsOwnItemsOnly()
		{
			ProtoBoost data = new ProtoBoost
			{
				id = "b",
				duration = 60,
				mods = new ProtoBoostModifier[]
				{
					new BoostModGrowTime { amount = 50, itemId = "wheat,corn", waitTimeType = "multiply" },
					new BoostModGrowTime { amount = 10, itemId = "corn", waitTimeType = "static" },
					new BoostModCost { amount = 0, currencyId = "speedseed", operation = BoostModCost.Operation.SET },
				},
			};
			Boost boost = new Boost(data, SVTime.CurrentUnix(), false);
			Assert.Equal(50, boost.ApplyBoost(100, BoostModifierType.GrowTime, "wheat"));
			// Both grow-time modifiers apply to corn, in order: 100 -> 50 -> 10.
			Assert.Equal(10, boost.ApplyBoost(100, BoostModifierType.GrowTime, "corn"));
			Assert.Equal(100, boost.ApplyBoost(100, BoostModifierType.GrowTime, "apple"));
			Assert.Equal(0, boost.ApplyBoost(1, BoostModifierType.Cost, "speedseed"));
			Assert.Equal(1, boost.ApplyBoost(1, BoostModifierType.Cost, "cash"));

			// A boost that has not started, or has run out, changes nothing.
			Assert.Equal(100, new Boost(data, SVTime.CurrentUnix() + 10, false).ApplyBoost(100, BoostModifierType.GrowTime, "wheat"));
			Assert.Equal(100, new Boost(data, SVTime.CurrentUnix() - 61, false).ApplyBoost(100, BoostModifierType.GrowTime, "wheat"));
		}
	}
}
