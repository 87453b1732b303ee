using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The events part's jobs, played from the start with the shipped content: the forager, the back
	// forty, the timed events (weekly challenge, Connect 4, leaderboard), the event board, heroes
	// and the cruise ship. A finger taps the farm, the HUD and the dialogs' buttons. The
	// events count the wheat a plot (bought, seeded and harvested as the farm's jobs do) gives.
	public class EventsTests
	{
		static string EventState(string eventId)
		{
			return EventV2Manager.Instance.GetEventStateName(eventId);
		}

		[Fact]
		public void TheForagerIsHiredSearchesAndGathers() { GameWorld.Run(Forager); }

		static void Forager()
		{
			GameWorld.Start();
			HirableForager forager = Shown<HirableForager>();
			Assert.Equal(HirableForagerState.ReadyToHire, forager.State);

			// The free trial hire.
			Tap(forager, "Touch");
			HirableForagerDialog dialog = Shown<HirableForagerDialog>();
			Assert.Equal(HirableForagerHireOptionState.TrialHire, dialog.HireOptions.Single().State);
			Press(dialog, "Hire0/Button");
			Assert.Equal(HirableForagerState.ReadyToSearch, forager.State);
			Press(dialog, "btn-close");

			// A search needs goods picked: twine is never searched for, berries are; the first shown is picked.
			Tap(forager, "Touch");
			dialog = Shown<HirableForagerDialog>();
			string[] searched = dialog.SearchOptions.Select(o => o.ItemName).ToArray();
			Assert.Contains("berries", searched);
			Assert.DoesNotContain("twine", searched);
			Press(dialog, "SearchButton");
			Assert.Equal(HirableForagerState.ReadyToSearch, forager.State);
			Press(dialog, "Search0/Button");
			Press(dialog, "SearchButton");
			Assert.Equal(HirableForagerState.Searching, forager.State);

			// What it found is gathered for coins (half its sea price), then collected.
			Assert.True(GameWorld.RunFor(15, () => forager.State == HirableForagerState.SearchComplete, backToBack: true));
			Tap(forager, "Touch");
			HirableForagerGatherOption gather = Shown<HirableForagerDialog>().GatherOptions[0];
			int coins = Coins();
			Press(Shown<HirableForagerDialog>(), "Gather0/Button");
			Assert.Equal(HirableForagerState.Gathering, forager.State);
			Assert.Equal(coins - gather.Cost, Coins());
			Assert.True(GameWorld.RunFor(15, () => forager.State == HirableForagerState.GatherComplete, backToBack: true));
			Tap(forager, "Touch");
			Assert.Equal(HirableForagerState.Cooldown, forager.State);
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount(searched[0]) == gather.Quantity, backToBack: true));
		}
	

		const string Weekly = "WeeklyChallenge_1";

		// The finished round collected at the challenge's building: its reward dialog's collect
		// button, or its scrim when no tier was reached; then the tournament's reward for the
		// player's place on the round's board (none for a round whose board the player joined late).
		static void CollectRound(WeeklyChallengeEventV2BuildingViewModel building)
		{
			Tap(building, "Touch");
			Assert.True(GameWorld.RunFor(3, () => Shown<WeeklyChallengeEventV2_RatingsRewardViewModel>() != null, backToBack: true));
			Press(Shown<WeeklyChallengeEventV2_RatingsRewardViewModel>(), WeeklyChallengeEventV2Manager.GetCurrentContext().getTierAttained() >= 0 ? "CollectButton" : "Scrim");
			GameWorld.RunFor(3, () => Open<FarmSceneCollectDialog>() != null || !EventState(Weekly).Contains("Reward"), backToBack: true);
			if (Open<FarmSceneCollectDialog>() != null)
			{
				Press(Open<FarmSceneCollectDialog>(), "btn-collect");
			}
		}

		[Fact]
		public void TheWeeklyChallengeCountsHarvestsAndPaysAHeroWhoMovesIntoItsHouse() { GameWorld.Run(WeeklyChallenge); }

		static void WeeklyChallenge()
		{
			GameWorld.Start();
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Assert.True(GameWorld.RunFor(15, () => EventState(Weekly) == "WeeklyChallengeEventV2ActiveForMeState", backToBack: true));

			// The challenge's sign opens its intro card, whose button starts it.
			WeeklyChallengeEventV2BuildingViewModel building = Shown<WeeklyChallengeEventV2BuildingViewModel>();
			Tap(building, "IntroSign");
			Press(Shown<WeeklyChallengeEventV2_IntroMOTDViewModel>(), "StartButton");
			Assert.True(EventV2Manager.Instance.IsEventActiveForMe(Weekly));

			// A round with time left for a harvest (one that ends first is collected, empty).
			WeeklyChallengeEventV2Manager.EventContext challenge = WeeklyChallengeEventV2Manager.GetCurrentContext();
			Assert.True(GameWorld.RunFor(20, () =>
			{
				if (EventState(Weekly) == "WeeklyChallengeEventV2RewardState")
				{
					CollectRound(building);
				}
				return EventState(Weekly) == "WeeklyChallengeEventV2ActiveState" && challenge.ChallengeEndTimestamp - SVTime.CurrentUnix() >= 7;
			}, backToBack: true));
			Assert.Equal(new[] { 5, 10, 15 }, challenge.GetRewardThresholdFromSaveData);

			// While the round runs its building pays nothing; a wheat harvest brings 5 points. Ann and
			// Bob score more on the tournament's board, which the player never opens.
			RealLeaderboard board = (RealLeaderboard)LeaderboardManager.Instance.GetLeaderboardById("wc_tournament_real");
			Leaderboards.SetScore("2002", "wc_tournament", 8, board.GetCurrentTier(), "{\"name\":\"Ann\"}");
			Leaderboards.SetScore("2003", "wc_tournament", 6, board.GetCurrentTier(), "{\"name\":\"Bob\"}");
			Tap(building, "Touch");
			Assert.Null(Shown<WeeklyChallengeEventV2_RatingsRewardViewModel>());
			HarvestWheat(plot);
			Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("wc_points") == 5, backToBack: true));
			Assert.Equal(0, challenge.getTierAttained());

			// The round over, its first tier's reward, a hero, is collected; the points are spent,
			// and the hero comes to live in the hero house. The tournament pays the third place: 20 coins,
			// though its board's next period has begun (the game's clocks at a player's pace).
			Assert.Null(HeroManager.Instance.GetHero("hero_gardener"));
			Assert.True(GameWorld.RunFor(20, () => EventState(Weekly) == "WeeklyChallengeEventV2RewardState"));
			Assert.True(GameWorld.RunFor(3, () => board.IsActive));
			int coins = Coins();
			CollectRound(building);
			Assert.True(GameWorld.RunFor(5, () => Coins() == coins + 20, backToBack: true));
			Assert.Equal(0, Currency.GetCount("wc_points"));
			Assert.NotEqual("WeeklyChallengeEventV2RewardState", EventState(Weekly));
			HeroBehavior hero = HeroManager.Instance.GetHero("hero_gardener");
			Assert.True(hero != null && hero.IsPlayers);

			// A tap on the house lists the heroes of its kind, the player's first.
			Tap(Shown<HeroHouse>().gameObject);
			HeroHouseDialog house = Shown<HeroHouseDialog>();
			Assert.Equal(SVProtoDatabase.GetDataByType<ProtoHero>(true).Values.Count(h => h.heroType == HeroType.Hero), house.heroGrid.transform.childCount);
			Assert.Equal(SVProtoDatabase.GetDataByTypeAndId<ProtoHero>("hero_gardener").GetItemName(), house.heroGrid.transform.GetChild(0).GetComponent<CastleKeepCard>().NameLabel.text);
			CloseDialogs();
		}

		[Fact]
		public void AConnect4BoardTakesGoodsAndPaysALine() { GameWorld.Run(Connect4); }

		static void Connect4()
		{
			GameWorld.Start();
			const string id = "Connect4_1";
			Assert.True(GameWorld.RunFor(15, () => EventState(id) == "Connect4EventV2ActiveForAllState", backToBack: true));
			Connect4EventV2_OrderBoardBuildingViewModel building = Shown<Connect4EventV2_OrderBoardBuildingViewModel>();
			Tap(building, "IntroSign");
			Connect4EventV2_IntroMOTDViewModel card = Shown<Connect4EventV2_IntroMOTDViewModel>();
			Press(card, "StartButton");
			Assert.True(EventV2Manager.Instance.IsEventActiveForMe(id));
			Press(card, "btn-close");

			// The board: berries, twine, wheat and corn; an offer without its goods stays open.
			Tap(building, "Touch");
			Connect4EventV2_OrderBoardOfferViewModel[] offers = Shown<Connect4EventV2_OrderBoardViewModel>().GetComponentsInChildren<Connect4EventV2_OrderBoardOfferViewModel>();
			Assert.Equal(4, offers.Length);
			Press(offers[0], "SellButton");
			Assert.True(offers[0].isOfferIncomplete);

			// With the goods (the test gives what the forager brings) the first row is filled: each
			// offer pays 2 coins and 5 points, the line 10 points, 5 more for its fast finish, and a
			// chest.
			Currency.Add("berries", 1, "test");
			Currency.Add("twine", 1, "test");
			int coins = Coins();
			Press(offers[0], "SellButton");
			Press(offers[1], "SellButton");
			Assert.Equal(0, Currency.GetCount("berries") + Currency.GetCount("twine"));
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("c4_points") == 25 && Currency.GetCount("c4_chest") == 1, backToBack: true));
			Assert.Equal(coins + 4, Coins());
			Assert.False(offers[2].isOfferComplete);
			CloseDialogs();
		}
	

		[Fact]
		public void TheEventBoardCountsAHarvestAndPaysAMilestone() { GameWorld.Run(EventBoard); }

		static void EventBoard()
		{
			GameWorld.Start();
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));

			// The HUD's event board button takes the camera to the board and opens the pool's goal
			// event, once: pressed again while the camera moves, no second dialog opens.
			GameObject button = HUD.getHUDElementByName("btn-eventboard/Button");
			Assert.True(GameWorld.RunFor(5, () => button.activeInHierarchy, backToBack: true));
			Press(button);
			Press(button);
			Assert.True(GameWorld.RunFor(5, () => Shown<EventBoardEventViewModel>() != null, backToBack: true));
			GameWorld.Frames(90);
			EventBoardEventViewModel board = Shown<EventBoardEventViewModel>();
			Assert.Single(UnityEngine.Object.FindObjectsOfType<EventBoardEventViewModel>());
			Assert.Equal("eb_pool_1", board.EventBoardEventPool.Data.id);
			Assert.Equal("0/2", Child(board, "Progress").GetComponent<UILabel>().text);
			Press(board, "btn-close");

			// The harvest's 2 wheat reach the first milestone: its toaster, then its 2 berries.
			HarvestWheat(plot);
			Assert.Equal(1, EventBoardManager.Instance.CurrentEvent.CurrentMilestoneIndex);
			Assert.NotNull(Shown<TwoIconToasterViewModel>());
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("berries") == 2, backToBack: true));
			Assert.Equal("berries", EventBoardManager.Instance.CurrentEvent.GetMilestoneRewardID(0));
		}
	

		[Fact]
		public void ALeaderboardStageRanksTheHarvestAndPaysItsTier() { GameWorld.Run(Leaderboard); }

		static void Leaderboard()
		{
			GameWorld.Start();
			const string id = "Leaderboard_1";
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Assert.True(GameWorld.RunFor(20, () => EventState(id) == "LeaderboardEventV2CoolDownState", backToBack: true));

			// The intro card starts the stage (its intro quest, then play); while it runs the card
			// is not offered again.
			LeaderboardEventV2_BuildingViewModel building = Shown<LeaderboardEventV2_BuildingViewModel>();
			Tap(building, "IntroSign");
			Press(Shown<LeaderboardEventV2_IntroMOTDViewModel>(), "StartButton");
			Assert.True(GameWorld.RunFor(5, () => EventState(id) == "LeaderboardEventV2ActiveState", backToBack: true));
			Tap(building, "IntroSign");
			Assert.Null(Shown<LeaderboardEventV2_IntroMOTDViewModel>());

			// The harvest's 5 points are the player's score on the stage's board, first of one.
			LeaderboardEventV2Manager.EventContext stage = (LeaderboardEventV2Manager.EventContext)EventV2Manager.Instance.GetEventContext(id);
			HarvestWheat(plot);
			Assert.True(GameWorld.RunFor(5, () => stage.CurrentStageData.score == 5, backToBack: true));

			// The stage over, its reward dialog pays the top tier's 40 coins.
			Assert.True(GameWorld.RunFor(15, () => Shown<LeaderboardEventV2_RewardDialogViewModel>() != null, backToBack: true));
			int coins = Coins();
			Press(Shown<LeaderboardEventV2_RewardDialogViewModel>(), "CollectButton");
			Assert.True(GameWorld.RunFor(10, () => Coins() == coins + 40, backToBack: true));
			Assert.True(stage.StageData(0).isRewarded);
		}
	

		// The player joins a club that another player opened (on the clubs' server) through the club
		// manager (as the beach club's sign opens it): searched, viewed and joined.
		static void JoinClub()
		{
			GuildsV2.Create("2002", new Dictionary<string, object>
			{
				{ "name", "Cruisers" }, { "description", "at sea" }, { "inviteStatus", "OPEN" },
				{ "meta", new Dictionary<string, object> { { "banner", "alliancesFlag_02_maxi" }, { "levelRequirement", 1L } } }
			});
			BeachClubJoinContents join = SocialTests.OpenClubManager().GetComponentInChildren<BeachClubJoinContents>();
			Type(join, "SearchInput", "Cruisers");
			Press(join, "btn-search");
			Press(join.GetComponentsInChildren<BeachClubInfoCell>().Single(), "btn-view");
			Press(Shown<BeachClubInfoContents>(), "btn-join");
			// The join's waiting message goes once the club is the player's.
			Assert.True(GameWorld.RunFor(5, () => AllianceManager.CurrentAlliance != null && Shown<SVGenericMultifunctionDialog>() == null, backToBack: true));
			CloseDialogs();
		}

		[Fact]
		public void TheCruiseShipArrivesTakesAnOrderAndBringsItsVisitor() { GameWorld.Run(CruiseShip); }

		static void CruiseShip()
		{
			GameWorld.Start();
			CruiseShipManager cruise = CruiseShipManager.Instance;
			CruiseShipGameboardViewModel dock = Shown<CruiseShipGameboardViewModel>();

			// Outside a club the ship is locked: a tap shows why.
			Tap(dock, "Ship");
			Assert.NotNull(Shown<GenericLockedPanel>());
			CloseDialogs();

			// In a club, the club's cruise is there; a tap on the ship brings it in.
			JoinClub();
			Assert.True(GameWorld.RunFor(15, () => cruise.GetState() is CruiseShipIntroState, backToBack: true));
			Tap(dock, "Ship");
			Assert.True(GameWorld.RunFor(20, () => cruise.GetState() is CruiseShipActiveState, backToBack: true));
			// Its excursion, as long as the cruise, under way.
			Assert.True(GameWorld.RunFor(20, () => cruise.GetActiveSubStateName() == "PlayState", backToBack: true));

			// The order board lists the excursion's orders; the first is claimed and its visitor
			// comes ashore.
			Tap(dock, "OrderBoard");
			CruiseShipOrderboardDialogViewModel board = Shown<CruiseShipOrderboardDialogViewModel>();
			Assert.Equal(CruiseShips.OrdersPerExcursion, board.GetOrders.Count);
			Press(board.GetComponentsInChildren<CruiseShipOrderCellViewModel>()[0], "Select");
			Press(board.GetComponentInChildren<CruiseShipUpdateableOrderViewModel>(), "ClaimButton");
			Assert.True(GameWorld.RunFor(5, () => Shown<VisitorGameboardViewModel>() != null, backToBack: true));
			VisitorSlotModel slot = cruise.MyContext.Slots.Single(s => s.State == VisitorSlotModel.VisitorSlotState.ACTIVE);

			// The visitor's request: refused without the goods (no collect yet); with them (the test
			// gives what the farm grows) handed in, the goods leave, the club's score grows and the
			// visitor goes.
			Tap(Shown<VisitorGameboardViewModel>(), "Touch");
			VisitorRequestViewModel request = Shown<VisitorRequestViewModel>();
			Press(request, "FulfillButton");
			Assert.Equal(0, cruise.MyContext.OrdersFulfilledThisExcursion);
			Assert.False(Child(request, "CollectButton").activeInHierarchy);
			OrderTask[] goods = slot.Order.Tasks.ToArray();
			foreach (OrderTask task in goods)
			{
				Currency.Add(task.ItemId, task.Quantity, "test");
			}
			long score = cruise.MyContext.CurrentCruise.GuildScore;
			Press(request, "FulfillButton");
			Assert.True(GameWorld.RunFor(5, () => cruise.MyContext.OrdersFulfilledThisExcursion == 1, backToBack: true));
			Assert.All(goods, task => Assert.Equal(0, Currency.GetCount(task.ItemId)));
			Assert.True(cruise.MyContext.CurrentCruise.GuildScore > score);
			Assert.Null(Shown<VisitorGameboardViewModel>());

			// Its rewards' collect: their doobers land, the request closes and the cruise's dialog opens.
			Assert.Equal(2, request.GetComponentsInChildren<ItemRewardCellViewModel>().Length);
			Press(request, "CollectButton");
			Assert.True(GameWorld.RunFor(10, () => Open<VisitorRequestViewModel>() == null && Open<CruiseShipMainViewModel>() != null, backToBack: true));
			CloseDialogs();
		}

		[Fact]
		public void InItsCooldownTheCruiseShipsTapOpensItsMainDialog() { GameWorld.Run(CruiseShipCooldown); }

		static void CruiseShipCooldown()
		{
			GameWorld.Start();
			// The club's cruise ended an hour ago and the next starts in an hour: none runs.
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			CruiseShips.Schedule(new CruiseShips.Cruise { Id = "cruise_1", ThemeId = "cruise_theme_1", StartTimestamp = now - 7200, DurationSeconds = 3600 });
			CruiseShips.Schedule(new CruiseShips.Cruise { Id = "cruise_2", ThemeId = "cruise_theme_1", StartTimestamp = now + 3600, DurationSeconds = 3600 });
			JoinClub();
			Assert.True(GameWorld.RunFor(15, () => CruiseShipManager.Instance.GetState() is CruiseShipCooldownState, backToBack: true));

			// In the cooldown a tap on the dock opens the cruise's main dialog, which closes by its button.
			Tap(Shown<CruiseShipGameboardViewModel>(), "OrderBoard");
			Assert.NotNull(Open<CruiseShipMainViewModel>());
			CloseDialogs();
		}
	

		[Fact]
		public void BackFortyGoodsAreSentAndReceived() { GameWorld.Run(BackFortyJob); }

		static void BackFortyJob()
		{
			GameWorld.Start();
			Currency.Add("berries", 5, "test");
			string me = SVGameManager.PlayerIDString;

			// The HUD's back forty button: its intro, closed, leads to the send dialog.
			Press(HUD.getHUDElementByName("btn-backforty"));
			Press(Shown<BackFortyIntroDialog>(), "btn-close");
			BackFortyDialog dialog = Shown<BackFortyDialog>();
			Assert.Equal(3, dialog.SendGrid.transform.childCount);

			// A slot, the berries from the storage, their amount picked on the dial (never below 1),
			// packed and sent to the web farm (the panels slide in and out as each is pressed).
			Press(dialog.SendGrid.transform.GetChild(0).gameObject, 30);
			Press(dialog.VaultPanel.Grid.transform.GetChild(0).gameObject);
			Press(dialog.PreSendAmount.DecreaseButton);
			Press(dialog.PreSendAmount.IncreaseButton);
			Press(dialog.PreSendAmount.IncreaseButton);
			Assert.Equal("3", dialog.PreSendAmount.ValueLabel.text);
			Press(dialog.PreSendButton.gameObject, 30);
			Press(dialog.SendButton.gameObject);
			Assert.Equal(2, Currency.GetCount("berries"));
			Assert.Equal(new[] { new System.Collections.Generic.KeyValuePair<string, int>("berries", 3) }, BackForty.Take(BackForty.WebFarm, me));
			Assert.Null(Shown<BackFortyDialog>());

			// Goods the web farm sends arrive, and the player is told.
			BackForty.Post(BackForty.MobileFarm, me, "berries", 3);
			Assert.True(GameWorld.RunFor(10, () => Shown<BackFortyGoodsWaitingDialog>() != null, backToBack: true));
			Assert.Equal(5, Currency.GetCount("berries"));
			Press(Shown<BackFortyGoodsWaitingDialog>().gameObject);

			// More than the barn holds waits (its dialog says so), and is sold from there.
			BackForty.Post(BackForty.MobileFarm, me, "berries", 100);
			Assert.True(GameWorld.RunFor(10, () => Shown<BackFortyInventoryFullDialog>() != null, backToBack: true));
			Assert.Equal(5, Currency.GetCount("berries"));
			Assert.True(BackFortyManager.Instance.HasWaitingGoods());
			int coins = Coins();
			Press(Shown<BackFortyInventoryFullDialog>(), "SellButton");
			Assert.True(GameWorld.RunFor(5, () => Coins() == coins + 300, backToBack: true));
			Assert.False(BackFortyManager.Instance.HasWaitingGoods());
		}
	

		[Fact]
		public void TheCoopEventCountsAClubMembersHarvestTowardsItsChallenge() { GameWorld.Run(CoopEvent); }

		static void CoopEvent()
		{
			GameWorld.Start();
			const string id = "CoopEvent_1";
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Assert.True(GameWorld.RunFor(12, () => EventV2Manager.Instance.IsEventActiveForAll(id), backToBack: true));
			Assert.False(EventV2Manager.Instance.IsEventActiveForMe(id));

			// In a club the event is the player's; a harvest's 5 points reach the challenge's goal,
			// which pays 30 coins.
			JoinClub();
			Assert.True(EventV2Manager.Instance.IsEventActiveForMe(id));
			int coins = Coins();
			HarvestWheat(plot);
			Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("coop_points") == 5, backToBack: true));
			Assert.True(GameWorld.RunFor(5, () => Coins() >= coins + 30, backToBack: true));
		}

		[Fact]
		public void TheCraftingEventCountsTheMillsFeedAndPaysItsPhase() { GameWorld.Run(CraftingEvent); }

		static void CraftingEvent()
		{
			GameWorld.Start();
			CraftingEventV2Manager.EventContext crafting = (CraftingEventV2Manager.EventContext)EventV2Manager.Instance.GetEventContext("CraftingEvent_1");
			Assert.True(GameWorld.RunFor(20, () => SVQuestManager.isQuestStarted("craft_phase_1_quest"), backToBack: true));

			// The first phase: a chicken feed from the feed mill (the test gives a harvest's wheat).
			GameObject mill = Buy("feed_mill", new Vector3(10f, 0f, 4f));
			Currency.Add("wheat", 1, "test");
			Tap(mill);
			MillRecipeCell recipe = MillRecipeDragController.Instance.SeedWindow.GetComponentsInChildren<MillRecipeCell>().First(c => c.LootItem == "chicken_feed");
			DropOn(recipe.GetComponentInChildren<CritterHabitatFeedTool>(), mill);
			MillStage stage = mill.GetComponent<MillStage>();
			Assert.True(GameWorld.RunFor(10, () => stage.CurrentState == MillStageState.Done, backToBack: true));
			int coins = Coins();
			Tap(mill);

			// Its quest complete, the phase pays 25 coins; the second phase waits behind its gate.
			Assert.True(GameWorld.RunFor(15, () => crafting.PhaseIndex == 1, backToBack: true));
			Assert.True(GameWorld.RunFor(5, () => Coins() >= coins + 25, backToBack: true));
			GameWorld.Frames(300);
			Assert.False(SVQuestManager.isQuestStarted("craft_phase_2_quest"));
		}
	

		[Fact]
		public void TheLighthouseMerchantBuysBerriesAndCountsItsOrders() { GameWorld.Run(Lighthouse); }

		static void Lighthouse()
		{
			GameWorld.Start();
			Currency.Add("berries", 2, "test: what the forager finds");
			int coins = Currency.GetCount("coins"), xp = Currency.GetCount("xp");

			// The HUD's lighthouse button takes the camera to the lighthouse, where a tap opens its
			// shop, whose one offer is for a berry.
			GameObject lighthouse = GameObject.Find("Lighthouse");
			Press(HUD.getHUDElementByName("btn-lighthouse"));
			Assert.True(GameWorld.RunFor(5, () =>
			{
				Vector3 p = OnScreen(lighthouse.transform.position);
				return Mathf.Abs(p.x - Screen.width / 2f) < 2f && Mathf.Abs(p.y - Screen.height / 2f) < 2f;
			}, backToBack: true));
			Tap(lighthouse);
			LighthouseMerchantDialog shop = Shown<LighthouseMerchantDialog>();
			Assert.Equal("berries", shop.Offers.Single().itemId);

			// Sold: a berry goes for its price (4) and half again in coins, its xp (1) and as much
			// again; the shipment's orders all done count toward the lighthouse's level.
			Press(shop.SellButtons[0].gameObject);
			Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("coins") == coins + 6 && Currency.GetCount("xp") == xp + 2, backToBack: true));
			Assert.Equal(1, Currency.GetCount("berries"));
			Assert.Equal(1, InventoryHelper.GetFlag(LighthouseMerchantBehavior.OrdersCompletedFlag));
			CloseDialogs();
		}

		[Fact]
		public void TheSpeedSeedIntroGrantsFiveSeedsOnce() { GameWorld.Run(SpeedSeeds); }

		static void SpeedSeeds()
		{
			GameWorld.Start();

			// The HUD's speed seed button opens the intro; closed, it grants its five seeds.
			Press(HUD.getHUDElementByName("btn-speedseed"));
			Press(Shown<SpeedSeedIntroDialog>(), "btn-close");
			Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("speedseed") == 5, backToBack: true));

			// Pressed again, the intro is not offered again and grants nothing more.
			CloseDialogs();
			Press(HUD.getHUDElementByName("btn-speedseed"));
			Assert.Null(Shown<SpeedSeedIntroDialog>());
			GameWorld.Frames(150);
			Assert.Equal(5, Currency.GetCount("speedseed"));
		}
	

		// ---- the rules the jobs rest on ----

		[Fact]
		public void ATablesContentChangesAddTheirDropsWhileTheirFilterHolds()
		{
			// The table gives 2 wheat; one change adds points (its filter holds) and a sure random
			// drop, another a bonus (its filter does not), a third belongs to another table.
			GameObject database = TestContent.LoadDatabase(TestContent.Msg(
				TestContent.Record("table", 201, TestContent.Len(2, TestContent.Msg(TestContent.Str(1, "wheat"), TestContent.Int(2, 2)))),
				TestContent.Record("points_change", 236,
					TestContent.Len(2, TestContent.Msg(TestContent.Str(1, "points"), TestContent.Int(2, 5), TestContent.Expression(6, "true"))),
					TestContent.Len(3, TestContent.Msg(TestContent.Str(1, "gem"), TestContent.Int(2, 1), TestContent.Expression(12, "1"))),
					TestContent.Str(5, "table")),
				TestContent.Record("bonus_change", 236,
					TestContent.Len(2, TestContent.Msg(TestContent.Str(1, "bonus"), TestContent.Int(2, 9), TestContent.Expression(6, "false"))),
					TestContent.Str(5, "table")),
				TestContent.Record("other_change", 236,
					TestContent.Len(2, TestContent.Msg(TestContent.Str(1, "other"), TestContent.Int(2, 1))),
					TestContent.Str(5, "other_table"))));
			GameObject loot = new GameObject("LootTableManager");
			try
			{
				LootTableManager manager = loot.AddComponent<LootTableManager>();
				System.Collections.Generic.Dictionary<string, int> rolled = manager.RollDoobers("table");
				Assert.Equal(new[] { "gem=1", "points=5", "wheat=2" }, rolled.Select(kvp => kvp.Key + "=" + kvp.Value).OrderBy(x => x));
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(loot);
				UnityEngine.Object.DestroyImmediate(database);
			}
		}

		[Fact]
		public void AWeeklyChallengesRoundsRepeatFromItsStart()
		{
			WeeklyChallengeEventV2Manager.EventContext challenge = new WeeklyChallengeEventV2Manager.EventContext();
			challenge.ProtoEventV2 = new ProtoWeeklyChallengeEventV2 { challengeTimeSeconds = 600, coolDownTimeSeconds = 100 };

			// Rounds of 600 s play and 100 s rest from 1000: at 2500 the third round, from 2400.
			challenge.StartTimestamp = 1000;
			Assert.Equal(2400, challenge.CalculateCurrentChallengeStartTimestamp(2500));
			Assert.Equal(3000, challenge.CalculateCurrentChallengeEndTimestamp(2500));
			Assert.Equal(-1, challenge.CalculateCurrentChallengeStartTimestamp(999));
		}
	}
}
