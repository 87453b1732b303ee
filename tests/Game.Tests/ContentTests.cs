using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Graph;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The shipped content's jobs, played from the start: avatars, the weekly challenge's tournament
	// and the second hero its league brings, the first-run tutorial, the bakery's footprint, the
	// castle keep's ruins and the gem spend confirmation. Other players are set up on the stand-ins.
	public class ContentTests
	{
		// A profile from the social center's buddies, which list the player once the social graph knows
		// a friend, Ann.
		static RichProfileDialog OpenProfile(string playerId)
		{
			string me = SVGameManager.PlayerIDString;
			GraphService.SetPlayer(me, new Dictionary<string, object> { { "name", "Me" }, { "level", 1L } });
			GraphService.SetPlayer("2002", new Dictionary<string, object> { { "name", "Ann" }, { "farmName", "Ann's farm" }, { "level", 3L }, { "snId", "1" }, { "userId", "fb2002" } });
			GraphService.Invite("2002", me);
			GraphService.Invite(me, "2002");
			Assert.True(GameWorld.RunFor(10, () => SocialManager.Instance.AppUserFriends.Count == 1, backToBack: true));
			Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			if (Shown<SpeedSeedIntroDialog>() != null)
			{
				Press(Shown<SpeedSeedIntroDialog>(), "btn-close");
				Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("speedseed") > 0, backToBack: true));
				Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			}
			Press(Shown<SocialCenterDialog>(), "Tabs/tab-buddies");
			Press(Object.FindObjectsOfType<SocialCenterBuddyCell>().Single(cell => cell.Friend.PlayerID == playerId), "btn-profile");
			return Shown<RichProfileDialog>();
		}

		// The avatar picker, as the player's own profile opens it.
		static AvatarCustomizationViewModel OpenAvatarPicker()
		{
			Press(OpenProfile(SVGameManager.PlayerIDString), "btn-avatar");
			return Open<AvatarCustomizationViewModel>();
		}

		// The farm saved, at level 5 (the avatars' level): its save holds the xp of a game played on to there.
		static void SaveAtLevelFive()
		{
			Assert.True(SVGameManager.Instance.InterruptAndSaveUserBlob());
			GameWorld.ChangeSavedGame(blob => ((Dictionary<string, object>)((Dictionary<string, object>)blob["SVPlayer"])["currency"])["xp"] = 100);
		}

		static void NewFarm()
		{
			GameWorld.Start();
			SaveAtLevelFive();
		}

		static AvatarCardViewModel Avatar(string id)
		{
			return Object.FindObjectsOfType<AvatarCardViewModel>().Single(card => card.avatar.id == id);
		}

		[Fact]
		public void ABoughtAvatarIsPickedAndKeptAfterARestart()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ContentTests-" + System.Guid.NewGuid().ToString("N"));
			GameWorld.Run(NoAvatarBelowLevelFive, folder);
			GameWorld.Run(PickAvatar, folder);
			GameWorld.Run(AvatarKept, folder);
		}

		static void NoAvatarBelowLevelFive()
		{
			GameWorld.Start();
			Assert.False(Child(OpenProfile(SVGameManager.PlayerIDString), "btn-avatar").activeSelf);
			SaveAtLevelFive();
		}

		static void PickAvatar()
		{
			GameWorld.Start();
			AvatarCustomizationViewModel picker = OpenAvatarPicker();
			Assert.Equal(CustomAvatar.AVATARSTATE.SELECTED, Avatar("Avatar_default").GetState);

			// The farmer costs more coins than a new game holds: refused, the store offered instead.
			Press(Avatar("Avatar_farmer"), "btn");
			Press(Open<IAPv2Dialog>(), "btn-close");
			Assert.Equal(100, Coins());
			Assert.Equal("Avatar_default", AvatarManager.Instance.CurrentAvatar);

			// The captain is bought with 5 gems and is the player's avatar, on the profile that the
			// picker gives back as it closes.
			Press(Avatar("Avatar_captain"), "btn");
			Assert.Equal(5, Currency.GetCount("cash"));
			Assert.Equal(CustomAvatar.AVATARSTATE.SELECTED, Avatar("Avatar_captain").GetState);
			Assert.Equal(CustomAvatar.AVATARSTATE.UNLOCKED, Avatar("Avatar_default").GetState);
			Press(picker, "btn-close");
			RichProfileDialog profile = Open<RichProfileDialog>();
			Assert.Equal("Avatar_captain", Child(profile, "Picture").GetComponent<UISprite>().spriteName);
			Assert.True(profile.Friend.IsUsingCustomAvatar());

			// A friend's profile has no avatar button.
			CloseDialogs();
			Assert.False(Child(OpenProfile("2002"), "btn-avatar").activeSelf);
			GameWorld.Frames(5);
		}

		static void AvatarKept()
		{
			GameWorld.Start();
			Assert.Equal("Avatar_captain", AvatarManager.Instance.CurrentAvatar);
			Assert.Equal(5, Currency.GetCount("cash"));
			Assert.Equal(CustomAvatar.AVATARSTATE.SELECTED, AvatarManager.Instance.GetAvatarById("Avatar_captain").State);
		}

		[Fact]
		public void TheSpendConfirmationTurnedOnFromItsCardAsksBeforeTheNextGemSpend()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ContentTests-" + System.Guid.NewGuid().ToString("N"));
			GameWorld.Run(NewFarm, folder);
			GameWorld.Run(GemSpendConfirmation, folder);
		}

		static void GemSpendConfirmation()
		{
			GameWorld.Start();
			Press(Child(SVUIManager.Instance.CurrentHud, "btn-motd/Button"));
			Press(Shown<GemSpendConfirmMOTD>(), "btn-settings");
			GameSettingsDialog settings = Open<GameSettingsDialog>();
			Press(settings, "GemSpendConfirm");
			Assert.True(settings.GemSpendConfirmToggle.value);
			Press(settings, "btn-close");

			// The captain's first press only asks (the floating text); the second buys him.
			OpenAvatarPicker();
			Press(Avatar("Avatar_captain"), "btn");
			Assert.Equal(10, Currency.GetCount("cash"));
			Assert.Contains(SVUIManager.Instance.DooberPanel.GetComponentsInChildren<UILabel>(), label => label.text == "ButtonConfirmFlyOffText");
			Assert.Equal(CustomAvatar.AVATARSTATE.LOCKED, Avatar("Avatar_captain").GetState);
			Press(Avatar("Avatar_captain"), "btn");
			Assert.Equal(5, Currency.GetCount("cash"));
			Assert.Equal("Avatar_captain", AvatarManager.Instance.CurrentAvatar);
		}

		[Fact]
		public void ANewPlayerIsLedThroughTheFirstPlantAndHarvest() { GameWorld.Run(Tutorial); }

		static void Tutorial()
		{
			GameWorld.Start(true);
			GameObject plot = GameObject.Find("FirstPlot");
			Assert.True(GameWorld.RunFor(5, () => SVGameStateManager.Instance.CurrentState() is ForcedQuestFlowState, backToBack: true));

			// Only the plot takes a tap: the hero house opens nothing.
			GameObject house = Shown<HeroHouse>().gameObject;
			Tap(house);
			Assert.Null(Shown<HeroHouseDialog>());

			// Planted, grown and harvested; then the farm is the player's again.
			HarvestWheat(plot);
			GameWorld.Frames(10);
			Assert.Equal(ProtoQuestState.Complete, SVQuestManager.Instance.GetState("ftue_harvest"));
			Assert.False(FTUEManager.IsFTUEActive());
			Assert.Same(PlayState.Instance, SVGameStateManager.Instance.CurrentState());
			Tap(house);
			Assert.NotNull(Shown<HeroHouseDialog>());
		}

		[Fact]
		public void TheBakeryIsMovedAndStoredAndAPlotIsRefusedOnItsCells() { GameWorld.Run(Bakery); }

		static void Bakery()
		{
			GameWorld.Start();
			GameObject bakery = Buy("workshop_bakery", new Vector3(10f, 0f, 4f));

			// Held, it is moved.
			Vector3 at = OnScreen(bakery.transform.position);
			Input.Press(0, at.x, at.y);
			Assert.True(GameWorld.RunFor(5, () => SVGameStateManager.Instance.CurrentState() == EditState.Instance));
			Drag(at, OnScreen(new Vector3(14f, 0f, 8f)));
			Press("Confirm");
			Assert.Equal(new Vector3(14f, 0f, 8f), bakery.transform.position);

			// A plot is not put down on its cells.
			int coins = Coins();
			GameObject plot = Buy("farm_plot", new Vector3(14f, 0f, 8f));
			Assert.Same(plot, EntityPlacementController.Instance.SelectedEntity);
			Press("Cancel");
			Assert.Equal(coins, Coins());

			// Stored, it leaves the farm for the back porch.
			at = OnScreen(bakery.transform.position);
			Input.Press(0, at.x, at.y);
			Assert.True(GameWorld.RunFor(5, () => SVGameStateManager.Instance.CurrentState() == EditState.Instance));
			Input.Release(0);
			Press("Store");
			GameWorld.Frames(2);
			Assert.True(bakery == null);
			Assert.Equal(1, BackPorchManager.Instance.GetStoredCount("workshop_bakery"));
		}

		static CastleKeepAnimalCard OpenRuinCard()
		{
			Press(HUD.getHUDElementByName("btn-achievements"), 10);
			CastleKeepDialog keep = Open<CastleKeepDialog>();
			Press(keep, "Tabs/tab-overview");
			return keep.GetComponentsInChildren<CastleKeepAnimalCard>().Single();
		}

		[Fact]
		public void TheCastleKeepsRuinCardGoesToTheMarketAndThenToTheRuin() { GameWorld.Run(Ruin); }

		static void Ruin()
		{
			GameWorld.Start();

			// The ruin is not the player's: its card's button opens the market, which sells it.
			CastleKeepAnimalCard card = OpenRuinCard();
			Assert.True(card.NotPurchasedGroup.activeSelf);
			Press(card, "btn-go");
			Assert.NotNull(Open<Market>());
			Press("ruin_old_tower");
			GameObject ruin = EntityPlacementController.Instance.SelectedEntity;
			Drag(OnScreen(ruin.transform.position), OnScreen(new Vector3(4f, 0f, 2f)));
			Press("Confirm");
			Assert.Same(ruin.GetComponent<RuinBehavior>(), HeroManager.Instance.GetRuin("ruin_old_tower"));

			// Owned up to its cap (one), it is not sold again: a tap on its cell buys nothing.
			Press(HUD.getHUDElementByName("btn-market"));
			TapOn(GameObject.Find("ruin_old_tower").transform);
			Assert.Null(EntityPlacementController.Instance.SelectedEntity);
			CloseDialogs();

			// Now its card shows it with its mastery, and the button takes the camera to it.
			card = OpenRuinCard();
			Assert.True(card.AvailableGroup.activeSelf);
			Assert.Equal(new[] { 0f, 0f, 0f }, card.MasteryStars.Select(star => star.value));
			Press(card, "btn-go");
			GameWorld.RunFor(3, null, backToBack: true);
			Assert.Empty(SVUIManager.Instance.GetOpenDialogsAsList());
			Assert.Equal(4f, Camera.main.transform.position.x, 2);
		}

		const string Weekly = "WeeklyChallenge_1";

		static string EventState()
		{
			return EventV2Manager.Instance.GetEventStateName(Weekly);
		}

		// The finished round collected at the challenge's building (its tiers' rewards), then the
		// tournament's reward for the player's place on the round's board (none for a round whose
		// board the player joined late).
		static void CollectRound(WeeklyChallengeEventV2BuildingViewModel building)
		{
			Tap(building, "Touch");
			Assert.True(GameWorld.RunFor(3, () => Shown<WeeklyChallengeEventV2_RatingsRewardViewModel>() != null, backToBack: true));
			Press(Shown<WeeklyChallengeEventV2_RatingsRewardViewModel>(), WeeklyChallengeEventV2Manager.GetCurrentContext().getTierAttained() >= 0 ? "CollectButton" : "Scrim");
			GameWorld.RunFor(3, () => Open<FarmSceneCollectDialog>() != null || !EventState().Contains("Reward"), backToBack: true);
			if (Open<FarmSceneCollectDialog>() != null)
			{
				Press(Open<FarmSceneCollectDialog>(), "btn-collect");
			}
		}

		[Fact]
		public void ARoundRanksThePlayerOnTheTournamentBoardWhoseLeagueBringsASecondHero() { GameWorld.Run(Tournament); }

		static void Tournament()
		{
			GameWorld.Start();
			GameObject plot = GameObject.Find("FirstPlot");
			Assert.True(GameWorld.RunFor(15, () => EventState() == "WeeklyChallengeEventV2ActiveForMeState", backToBack: true));
			WeeklyChallengeEventV2BuildingViewModel building = Shown<WeeklyChallengeEventV2BuildingViewModel>();
			Tap(building, "IntroSign");
			Press(Shown<WeeklyChallengeEventV2_IntroMOTDViewModel>(), "StartButton");

			// In a round with time for a harvest, Ann and Bob play on the tournament's board (the
			// leaderboard server's), and the harvest's 5 points put the player between them.
			RealLeaderboard board = (RealLeaderboard)LeaderboardManager.Instance.GetLeaderboardById("wc_tournament_real");
			WeeklyChallengeEventV2Manager.EventContext challenge = WeeklyChallengeEventV2Manager.GetCurrentContext();
			Assert.True(GameWorld.RunFor(20, () =>
			{
				if (EventState() == "WeeklyChallengeEventV2RewardState")
				{
					CollectRound(building);
				}
				return EventState() == "WeeklyChallengeEventV2ActiveState" && challenge.ChallengeEndTimestamp - SVTime.CurrentUnix() >= 7;
			}, backToBack: true));
			Leaderboards.SetScore("2002", "wc_tournament", 8, board.GetCurrentTier(), "{\"name\":\"Ann\"}");
			Leaderboards.SetScore("2003", "wc_tournament", 3, board.GetCurrentTier(), "{\"name\":\"Bob\"}");
			HarvestWheat(plot);
			Assert.True(GameWorld.RunFor(5, () => board.GetPlayerScore() == 5, backToBack: true));
			Tap(building, "Board");
			WeeklyChallengeEventV2_GEM_MainViewModel window = Open<WeeklyChallengeEventV2_GEM_MainViewModel>();
			Press(window, "Tabs/tab-Tournament");
			Assert.Equal(new[] { "1 Ann 8", "2 me 5", "3 Bob 3" }, window.GetComponentsInChildren<WCTournament_LeaderboardMemberViewModel>()
				.Select(row => string.Join(" ", row.GetComponentsInChildren<UILabel>().Select(label => label.text))));
			Press(window, "btn-close");

			// The round over, its tier pays the gardener, and the league pays the second place: 40
			// coins and the head gardener, who is shown next to the gardener he overrides.
			Assert.True(GameWorld.RunFor(10, () => EventState() == "WeeklyChallengeEventV2RewardState", backToBack: true));
			int coins = Coins();
			CollectRound(building);
			Assert.True(GameWorld.RunFor(5, () => Shown<HeroOverrideDialog>() != null, backToBack: true));
			Assert.True(GameWorld.RunFor(5, () => Coins() == coins + 40, backToBack: true));
			Assert.NotNull(HeroManager.Instance.GetHero("hero_gardener"));
			Assert.NotNull(HeroManager.Instance.GetHero("hero_head_gardener"));
		}
	}
}
