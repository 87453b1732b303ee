using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zlib;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// Spending and earning outside the farm's production, each job played from the start with the
	// shipped content: boosts, merchants, the reward wheel, the daily chest and its prize box, the
	// login series, art schedules and the returning player's daily reward.
	public class EconomyTests
	{
		static string[] OpenDialogs()
		{
			return SVUIManager.Instance.GetOpenDialogsAsList().Select(d => d.name.Replace("(Clone)", string.Empty)).ToArray();
		}

		// Rewards that fly to the HUD have landed.
		static void LetRewardsLand()
		{
			GameWorld.Frames(200);
		}

		// A HUD button that shows while its view model says so (its Button child).
		static void TouchHudButton(string name)
		{
			Press(Child(SVUIManager.Instance.CurrentHud, name), "Button");
		}

		// The HUD's messages of the day, the farm boost's card among them, and its buy button in the boost dialog.
		static void BuyFarmBoost()
		{
			TouchHudButton("btn-motd");
			Assert.Equal(new[] { "MotdMainDialog" }, OpenDialogs());
			Press(UnityEngine.Object.FindObjectOfType<BoostMOTDViewModel>(), "btn-open");
			Assert.Equal(new[] { "BoostDialog" }, OpenDialogs());
			Press(SVUIManager.Instance.GetOpenDialogsAsList()[0], "Slot0/btn-buy");
		}

		[Fact]
		public void ABoughtBoostShortensAPlantedCropsGrowTimeWhileItRuns() { GameWorld.Run(BoostJob); }

		static void BoostJob()
		{
			GameWorld.Start();
			// A plot, bought in the market, dragged to a free spot and put down.
			GameObject plot = Buy("farm_plot", new Vector3(2f, 0f, 2f));

			// A tap on it shows the seeds and how long each grows; wheat dragged onto it grows 3 s.
			Tap(plot);
			CropSeedCell wheat = SeedDragController.Instance.SeedWindow.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_wheat");
			Assert.Equal("3s", wheat.GrowTime.Trim());
			DropOn(wheat._cellModel, plot);
			GenericCropStage crop = plot.GetComponent<GenericCropStage>();
			Assert.Equal(GenericCropState.Seeded, crop.CurrentState);
			Assert.Equal(3, crop.GetWaitTime());

			// Too little cash for the boost (2): nothing is taken and nothing changes.
			Currency.Add("cash", 1 - Currency.GetCount("cash"), "test: one cash");
			BuyFarmBoost();
			Assert.Equal(1, Currency.GetCount("cash"));
			Assert.Null(BoostManager.GetActiveBoostById("boost_farm_grow"));
			Assert.Equal(3, crop.GetWaitTime());
			Assert.Equal(new[] { "OutOfCurrencyDialog" }, OpenDialogs());
			CloseDialogs();

			// Bought: the wheat already growing and the wheat still to plant grow in half the time.
			Currency.Add("cash", 2, "test: enough cash");
			BuyFarmBoost();
			Assert.Equal(1, Currency.GetCount("cash"));
			Assert.Empty(OpenDialogs());
			Assert.NotNull(BoostManager.GetActiveBoostById("boost_farm_grow"));
			Assert.Equal(2, crop.GetWaitTime());
			Assert.True(GameWorld.RunFor(5, () => crop.CurrentState == GenericCropState.Grown));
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
			Press(cleanup, "btn-ok");
			Assert.Empty(OpenDialogs());

			// Over: later checks pay nothing more.
			GameWorld.RunFor(4);
			Assert.Equal(coins + 8, Currency.GetCount("coins"));
		}

		[Fact]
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
			TapOn(shop.SellButtons[corn]);
			LetRewardsLand();
			Assert.Equal(coins, Currency.GetCount("coins"));
			Assert.NotEqual(MerchantOffer.STATE_COMPLETE, shop.Offers[corn].state);

			// Wheat: one is taken; its price (4) and half again in coins, its xp (1) and as much again.
			Press(shop.SellButtons[wheat]);
			LetRewardsLand();
			Assert.Equal(1, Currency.GetCount("wheat"));
			Assert.Equal(coins + 6, Currency.GetCount("coins"));
			Assert.Equal(xp + 2, Currency.GetCount("xp"));
			Assert.Equal(MerchantOffer.STATE_COMPLETE, shop.Offers.First(o => o.itemId == "wheat").state);
			CloseDialogs();
		}

		[Fact]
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
			GameWorld.ChangeSavedGame(blob => ((Dictionary<string, object>)blob["DailyTreasureChest"])["timestamp"] = SVTime.CurrentUnix() - SVTime.DAY_SECONDS - 1);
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
			Press(box, "btn-collect");
			Assert.Equal(cash + 2, Currency.GetCount("cash"));
			Assert.Equal(3, Currency.GetCount("corn"));
			Assert.Equal(0, Currency.GetCount("prize_box_daily"));

			// The next chest waits a day.
			GameWorld.Frames(60);
			Assert.Null(UnityEngine.Object.FindObjectOfType<TreasureChestController>());
		}

		[Fact]
		public void ALoginSeriesDayPaysOnce() { GameWorld.Run(LoginSeriesJob); }

		static void LoginSeriesJob()
		{
			GameWorld.Start();
			int cash = Currency.GetCount("cash");
			TouchHudButton("btn-loginseries");
			LoginSeriesReward_Series_ViewModel series = UnityEngine.Object.FindObjectOfType<LoginSeriesReward_Series_ViewModel>();
			GameObject day = UIHelper.FindInChildren(series.gameObject, "Day0");
			Assert.Equal("Active", UIHelper.FindInChildren(day, "State").GetComponent<UILabel>().text);

			Press(day, "btn-collect");
			LetRewardsLand();
			Assert.Equal(cash + 3, Currency.GetCount("cash"));
			Assert.Equal("Collected", UIHelper.FindInChildren(day, "State").GetComponent<UILabel>().text);

			// A day pays once.
			Press(day, "btn-collect");
			LetRewardsLand();
			Assert.Equal(cash + 3, Currency.GetCount("cash"));
		}

		[Fact]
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
			Press(Open<SVGenericMultifunctionDialog>().Buttons[0]);
			Assert.Empty(OpenDialogs());

			// The test's own call: a video of the game board's slot is ready and will be watched.
			Wellezo.Ads.UnityAdsWrapper.UnityAdsService.ReadyWatchedAd(AdsPlatformManager.GAMEBOARD_SLOT_ID);
			Tap(projector);
			Assert.Equal(new[] { "WatchToEarnDialog" }, OpenDialogs());
			RewardWheelModel wheel = RewardWheelManager.Instance.CurrentGameWheel;
			Assert.Equal(RewardWheelModel.GameState.WATCHVIDEO, wheel.CurrentState);
			Press(SVUIManager.Instance.GetOpenDialogsAsList()[0], "btn-action");
			GameWorld.Frames(5);
			Assert.Equal(new[] { "WatchToEarnDialog" }, OpenDialogs());
			Assert.Equal(RewardWheelModel.GameState.SPIN, wheel.CurrentState);

			// A swipe spins the wheel; it slows down and stops on the slot it won.
			Vector3 wheelAt = OnScreen(GameObject.Find("Wheel").transform);
			Drag(wheelAt, wheelAt + new Vector3(0f, -300f, 0f));
			Assert.Equal(RewardWheelModel.GameState.SPINNING, wheel.CurrentState);
			KeyValuePair<string, int> prize = wheel.GetSlotLootRewards(wheel.LastSlotWon).Single();
			Assert.True(GameWorld.RunFor(20, () => wheel.CurrentState == RewardWheelModel.GameState.COLLECT));

			Press(SVUIManager.Instance.GetOpenDialogsAsList()[0], "btn-action");
			LetRewardsLand();
			// The prize is paid once: its doobers fly to the HUD without paying again.
			Assert.Equal((prize.Key == "coins" ? coins : cash) + prize.Value, Currency.GetCount(prize.Key));
			Assert.Equal(prize.Key == "coins" ? cash : coins, Currency.GetCount(prize.Key == "coins" ? "cash" : "coins"));
			Assert.Equal(1, wheel.NumViews);
			CloseDialogs();
		}

		[Fact]
		public void AReturningPlayerCollectsADaysRewardOnce() { GameWorld.Run(ReturningPlayerJob); }

		static void ReturningPlayerJob()
		{
			// The experiment service puts the player among the returning (lapsed) players.
			Wellezo.Zdk.Services.Common.Experiments.Assign("tt_rux_lapser_experience", "1");
			GameWorld.Start();
			GameWorld.Frames(60);
			Assert.Equal(RUXManager.RUXState.Lapsed, RUXManager.Instance.CurrentRUXState);
			int coins = Currency.GetCount("coins"), cash = Currency.GetCount("cash");

			TouchHudButton("btn-rux");
			Assert.Equal(new[] { "MotdMainDialog" }, OpenDialogs());
			GameObject card = UnityEngine.Object.FindObjectOfType<RUXMOTDViewModel>().gameObject;
			Press(card, "btn-collect");
			Assert.Equal(coins + 50, Currency.GetCount("coins"));
			Assert.Equal(cash + 1, Currency.GetCount("cash"));

			// Today's reward is collected: the next is a day away.
			Press(card, "btn-collect");
			Assert.Equal(coins + 50, Currency.GetCount("coins"));
			Assert.InRange(RUXManager.Instance.TimeUntilNextDailyDrip, SVTime.DAY_SECONDS - 5, SVTime.DAY_SECONDS);
		}

		[Fact]
		public void AtTheDockThePlayerPutsGoodsUpThatAnotherPlayerBuysAndBuysAnothersGoods() { GameWorld.Run(SeaTradingJob); }

		static void SeaTradingJob()
		{
			GameWorld.Start();
			// Another player has put 2 corn up for sale, at 3 coins each.
			Trading("PUT", "player/777/market/o777", "{\"itemId\":\"corn\",\"amount\":2,\"price\":3,\"costItem\":\"coins\",\"sellerId\":\"777\"}");
			string me = TradingService.PlayerId;
			int coins = Currency.GetCount("coins");

			// A tap on the dock opens its sell dialog, with the trading tutorial: one slot, and an apple
			// to sell, as the boathouse holds nothing.
			GameObject dock = GameObject.Find("TradingDock");
			Tap(dock);
			TradeSellDialog sell = UnityEngine.Object.FindObjectOfType<TradeSellDialog>();
			Press(sell.GetComponentsInChildren<TradeSellOfferCell>()[0], "btn-cell");
			TradeSellPopup sale = UnityEngine.Object.FindObjectOfType<TradeSellPopup>();
			Assert.Equal(1, Currency.GetCount("Apple_01"));
			// Nothing picked yet: nothing to sell.
			TapOn(sale.PreSaleButton);
			Assert.Empty(OffersOf(me));

			// With 4 apples, the apple picked: half of them at their value, 5 coins each. By the dial's
			// buttons, one less twice stays at the least, 1; one more thrice makes all 4, and 7 coins each.
			Currency.Add("Apple_01", 3, "test: three apples more");
			Press(sale.GetComponentsInChildren<StorageCard>().Single(c => c.Item.id == "Apple_01"));
			Assert.Equal(new[] { 2, 5 }, new[] { sale.PreSaleAmount.Value, sale.PreSalePrice.Value });
			Press(sale, "Sale/Amount/btn-decrease");
			Press(sale, "Sale/Amount/btn-decrease");
			Assert.Equal(1, sale.PreSaleAmount.Value);
			foreach (string button in new[] { "Amount/btn-increase", "Amount/btn-increase", "Amount/btn-increase", "Price/btn-increase", "Price/btn-increase" })
			{
				Press(sale, "Sale/" + button);
			}
			Press(sale, "Sale/btn-sell");
			Assert.Equal(0, Currency.GetCount("Apple_01"));
			Dictionary<string, object> mine = OffersOf(me).Single();
			Assert.Equal(new object[] { "Apple_01", 4L, 7L, 0L }, new[] { mine["itemId"], mine["amount"], mine["price"], mine["state"] });

			// The tutorial over, the dock's buy button leads to the trading board: the other player's
			// corn is there, the player's own apple is not.
			GameWorld.Frames(90);
			Press(sell, "btn-close");
			Tap(dock);
			Press(UnityEngine.Object.FindObjectOfType<TradeSellDialog>(), "btn-buy-goods");
			Assert.Equal(new[] { "CommunityDialog" }, OpenDialogs());
			TradeBuyOfferCell corn = UnityEngine.Object.FindObjectsOfType<TradeBuyOfferCell>().Single(c => c.BuyButton.gameObject.activeSelf);
			Assert.Equal("x2", corn.AmountLabel.text);

			// Too few coins (the test leaves 5): nothing is bought; the store that it offers is closed.
			Currency.Remove("coins", coins - 5, "test: five coins left");
			Press(corn, "btn-buy");
			Assert.Equal(0, Currency.GetCount("corn"));
			Assert.Equal(0L, OffersOf("777").Single()["state"]);
			Press(UnityEngine.Object.FindObjectOfType<IAPv2Dialog>(), "btn-close");

			// With the coins, the corn is bought: 6 coins paid, the offer closed to the player.
			Currency.Add("coins", coins - 5, "test: the coins back");
			Press(corn, "btn-buy");
			Assert.Equal(2, Currency.GetCount("corn"));
			Assert.Equal(coins - 6, Currency.GetCount("coins"));
			Assert.Equal(new object[] { 2L, me }, new[] { OffersOf("777").Single()["state"], OffersOf("777").Single()["buyerId"] });
			Press(UnityEngine.Object.FindObjectOfType<CommunityDialog>(), "btn-close");

			// A third player buys the player's apples; at the dock the player collects their 28 coins, once.
			Trading("PUT", "player/888/market/" + mine["marketId"] + "/buy", "{\"buyCount\":\"1\"}");
			Tap(dock);
			Press(UnityEngine.Object.FindObjectOfType<TradeSellDialog>().GetComponentsInChildren<TradeSellOfferCell>()[0], "btn-cell");
			Assert.Equal(coins - 6 + 28, Currency.GetCount("coins"));
			Assert.Equal(5L, OffersOf(me).Single()["state"]);

			// Other goods go up within their own ranges. Of 6 nails (from the boathouse) half are picked,
			// at their least price, 1 coin; one more thrice stops at their most, 5, and two more coins
			// make 3 each. Of 10 wheat (from the silo) 5 at their value, 4; five more coins stop at 8.
			Currency.Add("nails", 6, "test: six nails");
			Currency.Add("wheat", 10, "test: ten wheat");
			TradeSellOfferCell[] cells = UnityEngine.Object.FindObjectOfType<TradeSellDialog>().GetComponentsInChildren<TradeSellOfferCell>();
			Press(cells[0], "btn-cell");
			sale = UnityEngine.Object.FindObjectOfType<TradeSellPopup>();
			Press(sale.GetComponentsInChildren<StorageCard>().Single(c => c.Item.id == "nails"));
			Assert.Equal(new[] { 3, 1 }, new[] { sale.PreSaleAmount.Value, sale.PreSalePrice.Value });
			foreach (string button in new[] { "Amount/btn-increase", "Amount/btn-increase", "Amount/btn-increase", "Price/btn-increase", "Price/btn-increase" })
			{
				Press(sale, "Sale/" + button);
			}
			Press(sale, "Sale/btn-sell");
			Press(cells[1], "btn-cell");
			sale = UnityEngine.Object.FindObjectOfType<TradeSellPopup>();
			Press(sale, "Tabs/tab-silo");
			Press(sale.GetComponentsInChildren<StorageCard>().Single(c => c.Item.id == "wheat"));
			Assert.Equal(new[] { 5, 4 }, new[] { sale.PreSaleAmount.Value, sale.PreSalePrice.Value });
			for (int i = 0; i < 5; i++)
			{
				Press(sale, "Sale/Price/btn-increase");
			}
			Press(sale, "Sale/btn-sell");
			Assert.Equal(new[] { 1, 5 }, new[] { Currency.GetCount("nails"), Currency.GetCount("wheat") });
			Assert.Equal(new[] { "nails 5 3", "wheat 5 8" }, OffersOf(me).Where(o => (long)o["state"] == 0).Select(o => o["itemId"] + " " + o["amount"] + " " + o["price"]).OrderBy(o => o));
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
