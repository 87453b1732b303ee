using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.MarketV2Model;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using MarketService = Wellezo.Zdk.Services.Common.Market;
using Wellezo.Zdk.Services.Graph;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The co-op and social jobs, played from the start: clubs, chat and knights, friends and gifts,
	// the welcome wagon, visits and leaderboards. Other players are set up on the in-memory servers.
	public class SocialTests
	{
		// ---- playing: the answers to the open dialogs ----

		// The open confirmation's body, then a tap on its button: "Yes" (1) or, after the work, "OK" (0).
		static string Answer(int button)
		{
			SVGenericMultifunctionDialog dialog = Shown<SVGenericMultifunctionDialog>();
			Assert.NotNull(dialog);
			string body = dialog.BodyLabel.text;
			Press(dialog.Buttons[button].gameObject);
			return body;
		}

		static string Refusal()
		{
			SVGenericDialog dialog = Shown<SVGenericDialog>();
			Assert.NotNull(dialog);
			string body = dialog.BodyLabel.text;
			Press(dialog.Button.gameObject);
			return body;
		}

		static string Me
		{
			get { return SVGameManager.PlayerIDString; }
		}

		// ---- other players ----

		// Friends of the player on the social graph (and the player as the graph knows them).
		static void Befriend(params string[] idNameLevel)
		{
			GraphService.SetPlayer(Me, new Dictionary<string, object> { { "name", "Me" }, { "level", 1L } });
			for (int i = 0; i < idNameLevel.Length; i += 3)
			{
				string id = idNameLevel[i];
				GraphService.SetPlayer(id, new Dictionary<string, object>
				{
					{ "name", idNameLevel[i + 1] }, { "farmName", idNameLevel[i + 1] + "'s farm" }, { "level", long.Parse(idNameLevel[i + 2]) },
					{ "snId", "1" }, { "userId", "fb" + id }
				});
				GraphService.Invite(id, Me);
				GraphService.Invite(Me, id);
			}
		}

		static string ClubOf(string owner, string name, bool open)
		{
			GuildsV2.Reply made = GuildsV2.Create(owner, new Dictionary<string, object>
			{
				{ "name", name }, { "description", "sun and sand" }, { "inviteStatus", open ? "OPEN" : "CLOSED" },
				{ "meta", new Dictionary<string, object> { { "banner", "alliancesFlag_02_maxi" }, { "levelRequirement", 1L } } }
			});
			return (string)((Dictionary<string, object>)made.Data)["guildId"];
		}

		// The club invite that another player's game sends to the player: to the club's server, and
		// as a message to the player.
		static void InviteFrom(string senderId, string senderName, string club, string clubName)
		{
			Assert.Equal("SUCCESS", GuildsV2.PostRequestOrInvite(senderId, club, Me).Code);
			SVConversationInfo.Get("AllianceInvites_" + Me).Deliver(senderId, string.Empty, new Dictionary<string, object>
			{
				{ "senderPlayerId", senderId }, { "senderName", senderName }, { "senderPicUrl", string.Empty }, { "senderIsFriend", true },
				{ "guildId", club }, { "allianceName", clubName }, { "allianceBanner", "alliancesFlag_02_maxi" }, { "memberCount", 1L }, { "replyTo", 0L }
			});
		}

		static List<string> ServerRoles(string guildId, string playerId)
		{
			Dictionary<string, object> members = (Dictionary<string, object>)GuildsV2.GetMembers(guildId).Data;
			Dictionary<string, object> member = ((List<object>)members["members"]).Cast<Dictionary<string, object>>().FirstOrDefault(m => (string)m["playerId"] == playerId);
			return member == null ? null : ((List<object>)member["roles"]).Cast<string>().ToList();
		}

		// The social center, as the HUD's speed seed button opens it (the first time after the speed
		// seeds' intro, whose close grants the first seeds), on one of its tabs.
		static SocialCenterDialog OpenSocialCenter(string tab)
		{
			Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			if (Shown<SpeedSeedIntroDialog>() != null)
			{
				Press(Shown<SpeedSeedIntroDialog>(), "btn-close");
				Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("speedseed") > 0, backToBack: true));
				Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			}
			SocialCenterDialog center = Shown<SocialCenterDialog>();
			Assert.NotNull(center);
			Press(center, "Tabs/tab-" + tab);
			return center;
		}

		// The club manager, as a tap on the beach club's sign on the farm opens it, or on the card over
		// the sign while one shows there (the first time its intro; once, in front of it, the prompt to
		// connect to Facebook, which the player closes).
		internal static BeachClubDialog OpenClubManager()
		{
			if (Shown<FriendGiftingHUDCard>() != null)
			{
				Press(Shown<FriendGiftingHUDCard>().gameObject);
			}
			else
			{
				Tap(GameObject.Find(AllianceManager.BEACH_CLUB_GO_NAME), 10);
			}
			if (Shown<AlliancesIntroDialog>() != null)
			{
				Press(Shown<AlliancesIntroDialog>(), "btn-close");
			}
			GameWorld.Frames(30);
			if (Shown<FriendsConnectDialog>() != null)
			{
				Press(Shown<FriendsConnectDialog>(), "btn-close");
			}
			return Shown<BeachClubDialog>();
		}

		// ---- jobs ----

		[Fact]
		public void APlayerRunsAClub() { GameWorld.Run(RunAClub); }

		static void RunAClub()
		{
			GameWorld.Start();
			// Three friends: the social center's fourth buddy cell lies where a confirmation's yes is.
			Befriend("2002", "Ann", "3", "2003", "Bob", "7", "2004", "Cy", "9");
			BeachClubDialog manager = OpenClubManager();
			Press(manager, "Tabs/tab-create");
			BeachClubCreateContents create = Shown<BeachClubCreateContents>();

			Press(create, "btn-create");
			Assert.Equal("AllianceCreateTab_NoName", Refusal());

			// A club costs the new game's coins: a coin short (the test takes one away), it is refused.
			Type(create, "NameInput", "Sunny Club");
			Type(create, "DescriptionInput", "Sun and sand");
			int cost = AllianceManager.AllianceCreationCost;
			int coins = Coins();
			Assert.True(coins >= cost);
			Currency.Remove("coins", coins - cost + 1, "test");
			Press(create, "btn-create");
			Assert.Equal("AllianceCreateTab_NotEnoughMoney_Generic", Refusal());
			Assert.False(AllianceManager.InAlliance);

			// With the coin back, a private club.
			Currency.Add("coins", 1);
			Press(create, "btn-privacy");
			Press(create, "btn-create");
			GameWorld.Frames(30);
			Assert.Equal("Sunny Club", AllianceManager.CurrentAlliance.Name);
			Assert.Equal("Sun and sand", AllianceManager.CurrentAlliance.Description);
			Assert.True(AllianceManager.CurrentAlliance.LocalPlayerIsLeader);
			Assert.Equal(0, Coins());
			Press(Shown<AllianceCreationIntroDialog>(), "btn-close");
			Press(manager, "Tabs/tab-create");
			Press(create, "btn-create");
			Assert.Equal("AllianceCreateTab_MustLeaveFirst", Refusal());
			string club = AllianceManager.CurrentAlliance.Id;
			CloseDialogs();

			// The leader's message of the day, typed in the club chat, is kept by the club's server.
			Press(HUD.getHUDElementByName("btn-coop"), 10);
			Type(Shown<BeachClubChatContents>(), "MotdInput", "Plant wheat");
			Press(Shown<BeachClubChatContents>(), "btn-motd-save");
			Assert.Equal("AllianceAR_Success", Answer(0));
			Assert.Equal("Plant wheat", AllianceManager.CurrentAlliance.MotdMessage);
			CloseDialogs();

			// Ann asks to join the private club; the player accepts in the social center's inbox.
			Assert.Equal("REQUEST_JOIN_CLOSED_GUILD_SUCCEEDED", GuildsV2.PostRequestOrInvite("2002", club, null).Code);
			OpenSocialCenter("inbox");
			Press(Shown<SocialCenterClubRequesterCard>(), "btn-accept");
			Answer(1);
			Assert.Equal(new[] { "MEMBER" }, ServerRoles(club, "2002"));
			CloseDialogs();

			// In the club's info (which reads the club's members from the server at most every 5 s of the
			// clock, AllianceInfo): Ann made moderator, then sent away.
			GameWorld.RunFor(5.5);
			OpenClubManager();
			BeachClubMemberInfoCell ann = UnityEngine.Object.FindObjectsOfType<BeachClubMemberInfoCell>().Single(cell => !cell.IsPlayer);
			Press(ann, "btn-promote");
			Assert.Equal("AllianceManager_Moderator_AddPrivilege", Answer(1));
			Assert.Equal(new[] { "MEMBER", "LEADER" }, ServerRoles(club, "2002"));
			Answer(0);
			ann = UnityEngine.Object.FindObjectsOfType<BeachClubMemberInfoCell>().Single(cell => !cell.IsPlayer);
			Press(ann, "btn-kick");
			Answer(1);
			Assert.Null(ServerRoles(club, "2002"));
			Answer(0);
			CloseDialogs();

			// Bob is invited from his profile, and takes the invite.
			OpenSocialCenter("buddies");
			Press(UnityEngine.Object.FindObjectsOfType<SocialCenterBuddyCell>().Single(cell => cell.Friend.PlayerID == "2003"), "btn-profile");
			Press(Shown<RichProfileDialog>(), "btn-club-invite");
			Answer(1);
			Assert.Equal("REQUEST_JOIN_INVITE_ACCEPTED", GuildsV2.PostRequestOrInvite("2003", club, null).Code);
			Assert.Equal(new[] { "MEMBER" }, ServerRoles(club, "2003"));
			CloseDialogs();

			// The player leaves; Ann's invite to her own club shows on the club's sign, and the player takes it.
			OpenClubManager();
			GameWorld.RunFor(5.5, () => Shown<BeachClubInfoContents>().CurrentState == BeachClubInfoContents.ViewState.Ready);
			Press(Shown<BeachClubInfoContents>(), "btn-leave");
			Answer(1);
			GameWorld.Frames(30);
			Assert.False(AllianceManager.InAlliance);
			CloseDialogs();

			// Out of any club, the player declines Dan's invite to his club in the inbox.
			string dansClub = ClubOf("2004", "Dan's Club", false);
			FriendGiftingHUDCard first = Shown<FriendGiftingHUDCard>();
			InviteFrom("2004", "Dan", dansClub, "Dan's Club");
			Assert.True(GameWorld.RunFor(6, () => Shown<FriendGiftingHUDCard>() != null && Shown<FriendGiftingHUDCard>() != first));
			OpenSocialCenter("inbox");
			Press(Shown<SocialCenterClubInviteCard>(), "btn-deny");
			Answer(1);
			Assert.Empty(AllianceInviteManager.ReceivedInvites);
			CloseDialogs();

			string annsClub = ClubOf("2002", "Beach Bums", false);
			FriendGiftingHUDCard before = Shown<FriendGiftingHUDCard>();
			InviteFrom("2002", "Ann", annsClub, "Beach Bums");
			// The sign's card, made again at most every 3 s of the clock, now for the invite.
			Assert.True(GameWorld.RunFor(6, () => Shown<FriendGiftingHUDCard>() != null && Shown<FriendGiftingHUDCard>() != before));
			OpenSocialCenter("inbox");
			Press(Shown<SocialCenterClubInviteCard>(), "btn-accept");
			Press(Shown<AllianceJoinSuccessDialog>(), "btn-close");
			Assert.True(GameWorld.RunFor(5, () => AllianceManager.InAlliance));
			Assert.Equal("Beach Bums", AllianceManager.CurrentAlliance.Name);
			Assert.Equal(new[] { "MEMBER" }, ServerRoles(annsClub, Me));
		}

		[Fact]
		public void APlayerJoinsAClubChatsAndIsLentAKnight()
		{
			// A player who has played on this device before: their id is known when the game wakes.
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(GameWorld.Start, folder);
			GameWorld.Run(JoinChatAndKnight, folder);
		}

		static void JoinChatAndKnight()
		{
			GameWorld.Start();
			Befriend("2002", "Ann", "3");
			string club = ClubOf("2002", "Beach Bums", true);
			ClubOf("2003", "Other Club", true);

			BeachClubJoinContents join = OpenClubManager().GetComponentInChildren<BeachClubJoinContents>();
			Type(join, "SearchInput", "Beach");
			Press(join, "btn-search");
			BeachClubInfoCell found = join.GetComponentsInChildren<BeachClubInfoCell>().Single();
			Assert.Equal("Beach Bums", found.AllianceInfo.Name);
			Press(found, "btn-view");
			Press(Shown<BeachClubInfoContents>(), "btn-join");
			GameWorld.Frames(60);
			Assert.Equal(club, AllianceManager.CurrentAlliance.Id);
			CloseDialogs();

			// The club chat, from the HUD: a message, and a request for a knight that Ann answers.
			Press(HUD.getHUDElementByName("btn-coop"), 10);
			BeachClubChatContents chat = Shown<BeachClubChatContents>();
			Type(chat, "Input", "Hello club");
			Press(chat, "btn-send");
			Press(chat, "btn-request-knight");
			List<SVConversationMessage> said = AllianceChatManager.ChatConversation.ReceivedMessages;
			Assert.Equal("Hello club", said.Single(m => m.Meta.GetOrDefault("type", "") == "chat").Text);
			SVConversationMessage request = said.Last();
			Assert.Equal("requestHero", request.Meta["type"]);
			Press(chat, "btn-request-knight");
			Assert.Equal(request, AllianceChatManager.ChatConversation.ReceivedMessages.Last());

			// Ann's answer comes in a later second than the request: the knights manager takes only
			// messages newer than the last it saw, by their whole seconds.
			Assert.True(GameWorld.RunFor(2, () => SVTime.CurrentUnix() > request.CreationTime));
			AllianceChatMessage lend = new AllianceChatMessage("lendHero");
			lend.FromPlayerId = "2002";
			lend.PlayerName = "Ann";
			lend.ToPlayerId = Me;
			lend.LendHeroId = "hero_farmhand";
			lend.ReplyTo = request.MessageID;
			AllianceChatManager.ChatConversation.Deliver("2002", lend.Text, lend.Meta);
			GameWorld.Frames(5);
			Assert.NotNull(GameObject.Find("IntroduceFarmHand"));
			Assert.Equal(0, AllianceKnightsManager.NumKnights);
			GameWorld.Frames(90);
			Assert.Null(GameObject.Find("IntroduceFarmHand"));
			Assert.Equal(1, AllianceKnightsManager.NumKnights);
		}

		[Fact]
		public void FriendsSendAndReceiveGifts() { GameWorld.Run(FriendsAndGifts); }

		static void FriendsAndGifts()
		{
			GameWorld.Start();
			Befriend("2002", "Ann", "3", "2003", "Bob", "7");
			// Ann sends the player two speed seeds.
			MarketService.Put(new Dictionary<string, object>
			{
				{ "ownerId", "2002" },
				{ "entity", new Dictionary<string, object> { { "entityType", 0L }, { "item", "speedseed" }, { "quantity", 2L }, { "targetPlayerId", Me }, { "ownerId", "2002" }, { "timestamp", SVTime.CurrentUnix() }, { "tags", new List<object> { "dest_" + Me, "sunshine" } } } }
			});
			Assert.True(GameWorld.RunFor(10, () => SocialManager.Instance.AppUserFriends.Count == 2 && SocialGiftManager.Instance.GetEntityCountForDestination(SocialGiftManager.DestinationType.SUNSHINE, false) == 1, backToBack: true));

			SocialCenterDialog center = OpenSocialCenter("buddies");
			int seeds = Currency.GetCount("speedseed");
			Assert.Equal(new[] { "Ann's farm", "Bob's farm" }, Shown<SocialCenterBuddiesContent>().Friends.Where(f => !f.IsSelf).Select(f => f.FriendData.FarmName).OrderBy(n => n));
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<SocialCenterBuddyCell>().Length);

			// Ann's gift waits on the sunshine tab; once taken, the tab turns to sending.
			Press(center, "Tabs/tab-sunshine");
			FriendCell fromAnn = Shown<SocialReceiveGiftsPanel>().GetComponentsInChildren<FriendCell>().Single();
			Assert.Equal("Ann's farm", fromAnn.Friend.FarmName);
			Press(fromAnn.AcceptButton.gameObject);
			GameWorld.Frames(2);
			Assert.Equal(seeds + 2, Currency.GetCount("speedseed"));
			Assert.Equal(Me, ((Dictionary<string, object>)MarketService.ItemsOf(new List<string> { "2002" }).Single())["buyerId"]);

			Assert.True(GameWorld.RunFor(3, () => Shown<SendSocialGiftsPanel>() != null, backToBack: true));
			SendSocialGiftsPanel send = Shown<SendSocialGiftsPanel>();
			Press(send, "btn-send");
			Assert.Empty(MarketService.ItemsOf(new List<string> { "2003" }));
			Press(send.GetComponentsInChildren<FriendCell>().Single(cell => cell.Friend.PlayerID == "2003").GiftingCheckBox.gameObject);
			Press(send, "btn-send");
			Dictionary<string, object> toBob = (Dictionary<string, object>)MarketService.ItemsOf(new List<string> { "2003" }).Single();
			Assert.Equal("speedseed", ((Dictionary<string, object>)toBob["entity"])["item"]);
		}

		[Fact]
		public void APlayerWelcomesANewFriend() { GameWorld.Run(WelcomeWagon); }

		static void WelcomeWagon()
		{
			GameWorld.Start();
			Befriend("2002", "Ann", "3", "2003", "Bob", "7");
			Assert.True(GameWorld.RunFor(10, () => SocialManager.Instance.AppUserFriends.Count == 2, backToBack: true));

			// The welcome wagon's message of the day lists the friends who have just started (Bob is past level 5).
			Press(OpenSocialCenter("buddies"), "Contents/Buddies/btn-welcome");
			WelcomeWagonMOTDDialog card = Shown<WelcomeWagonMOTDDialog>();
			Assert.Equal(new[] { "Ann's farm" }, card.GetComponentsInChildren<NeighborCell>().Select(cell => cell.Friend.FarmName));
			Press(card, "btn-send");
			Assert.Empty(WelcomeWagonManager.Instance.FriendsToWelcome);
			Assert.True(GameWorld.RunFor(2, () => Shown<MotdMainDialog>() == null, backToBack: true));
		}

		[Fact]
		public void APlayerVisitsAFriendsFarmAndComesHome() { GameWorld.Run(Visit); }

		static void Visit()
		{
			GameWorld.Start();
			Befriend("2002", "Ann", "3", "2003", "Bob", "7");
			Assert.True(GameWorld.RunFor(10, () => SocialManager.Instance.AppUserFriends.Count == 2, backToBack: true));
			// The player's farm holds a plot; Ann's saved game (as her device uploaded it) a mill.
			GameObject plot = SVEntitiesManager.CreateEntity(SVAssetManager.Load<GameObject>(SVProtoDatabase.GetDataByTypeAndId<IProtoPrefab>("farm_plot").prefab), new Vector3(1, 0, 1));
			plot.name = "MyPlot";
			(plot.GetComponent<SVDataScript>() ?? plot.AddComponent<SVDataScript>()).ProtoInstanceName = "farm_plot";
			Dictionary<string, object> annsGame = new Dictionary<string, object>
			{
				{ "SVEntityChunkManager", new Dictionary<string, object> { { "entities", new List<object>
				{
					new Dictionary<string, object> { { "p", "feed_mill" }, { "n", "AnnsMill" }, { "x", 5.0 }, { "y", 0.0 }, { "z", 5.0 }, { "s", 1.0 } }
				} } } }
			};
			string blob = Convert.ToBase64String(Ionic.Zlib.ZlibStream.CompressBuffer(System.Text.Encoding.UTF8.GetBytes(Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(annsGame))));
			Storage.Store("userblob", blob, "2002");

			// Bob has no saved game: his farm can't be visited and the player stays home.
			OpenSocialCenter("buddies");
			Press(UnityEngine.Object.FindObjectsOfType<SocialCenterBuddyCell>().Single(cell => cell.Friend.PlayerID == "2003"), "btn-visit");
			GameWorld.Frames(5);
			Assert.False(SVGameManager.VisitMode);
			CloseDialogs();

			OpenSocialCenter("buddies");
			Press(UnityEngine.Object.FindObjectsOfType<SocialCenterBuddyCell>().Single(cell => cell.Friend.PlayerID == "2002"), "btn-visit");
			GameWorld.Frames(5);
			Assert.True(SVGameManager.VisitMode);
			Assert.IsType<VisitState>(SVGameStateManager.Instance.CurrentState());
			Assert.Equal(2002, NeighborVisitManager.NeighborPlayerID);
			Assert.Equal("AnnsMill", SVEntitiesManager.GetWorldEntitiesByProtoId("feed_mill").Single().name);
			Assert.Empty(SVEntitiesManager.GetWorldEntitiesByProtoId("farm_plot"));

			// Home again, by the visit HUD's home button.
			Press(HUD.getHUDElementByName("btn-home"), 10);
			GameWorld.Frames(5);
			Assert.False(SVGameManager.VisitMode);
			Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
			Assert.Empty(SVEntitiesManager.GetWorldEntitiesByProtoId("feed_mill"));
			Assert.Equal("MyPlot", SVEntitiesManager.GetWorldEntitiesByProtoId("farm_plot").Single(p => p.name != "FirstPlot").name);
		}

		[Fact]
		public void TheLeaderboardRanksThePlayersScores() { GameWorld.Run(Leaderboard); }

		static void Leaderboard()
		{
			GameWorld.Start();
			RealLeaderboard board = (RealLeaderboard)LeaderboardManager.Instance.GetLeaderboardById("WRR_Leaderboard_01");
			Assert.True(board.IsActive);
			Assert.Equal("league_bronze", board.CurrentLeague.id);
			string tier = board.GetCurrentTier();
			Leaderboards.SetScore("2002", "wrr", 300, tier, "{\"name\":\"Ann\"}");
			Leaderboards.SetScore("2003", "wrr", 50, tier, "{\"name\":\"Bob\"}");

			board.SetPlayerScore(120);
			bool refreshed = false;
			board.RefreshScores(success => refreshed = success, true);
			Assert.True(refreshed);
			Assert.Equal(new[] { "2002:300:0", "me:120:1", "2003:50:2" }, board.GetMembers(true).Select(m => m.PlayerId + ":" + m.Score + ":" + m.Rank));
			Assert.Equal(1, board.GetCurrentRank());

			// A lower score from the server does not lower what the board shows.
			Leaderboards.SetScore("2002", "wrr", 10, tier, "{\"name\":\"Ann\"}");
			board.SetPlayerScore(400);
			board.RefreshScores(null, true);
			Assert.Equal(new[] { "me:400:0", "2002:300:1", "2003:50:2" }, board.GetMembers(true).Select(m => m.PlayerId + ":" + m.Score + ":" + m.Rank));
			Assert.Equal(400, ((Dictionary<string, object>)((List<object>)Leaderboards.Top("wrr", tier, 1, 0)["wrr"])[0])["score"] is long top ? (int)top : 0);
		}

		// ---- the rules the jobs rest on ----

		[Fact]
		public void AGiftAndARequestKeepTheirKindOnTheMarket()
		{
			// A gift (kind 0) and a request (kind 1) read back as such, for the player they are meant for.
			MarketV2EntitySocial gift = new MarketV2EntitySocial("1", "2", "speedseed", 3, null);
			MarketV2EntitySocial request = new MarketV2EntitySocial("1", "2", "speedseed", 1, null, 1);
			foreach (MarketV2EntitySocial sent in new[] { gift, request })
			{
				MarketDataModel item = new MarketDataModel { MarketId = "m", OwnerId = "1", StartTime = 100 };
				item.SetEntity(sent);
				MarketDataModel read = new MarketDataModel();
				Assert.True(read.LoadJson(Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(item.SaveJson()))));
				MarketV2EntitySocial back = read.GetEntity<MarketV2EntitySocial>();
				Assert.Equal(sent.EntityType, back.EntityType);
				Assert.Equal(sent == gift ? MarketV2EntityType.SocialGift : MarketV2EntityType.SocialRequest, read.GetEntityType());
				Assert.Equal("2", back.TargetPlayerId);
			}
		}
	}
}
