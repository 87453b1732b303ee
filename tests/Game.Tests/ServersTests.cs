using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Graph;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The outside servers, played from the start: new content from the content server, and what
	// friends append for the player (likes, helps, speed seeds used on a visit) as the next session
	// finds it. Other players' doings are set up on the in-memory servers by the test.
	public class ServersTests
	{
		// ---- the content server's folder, as the content's build publishes to it ----

		static string Folder
		{
			get { return Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "content-server"); }
		}

		// The shipped content database with the records added.
		static byte[] Database(params byte[][] records)
		{
			byte[] shipped = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "ProtoDB", "ProtoDB.bytes"));
			return shipped.Concat(records.SelectMany(record => record)).ToArray();
		}

		// The default locale's strings of the dialogs (a string package, zlib-compressed).
		static byte[] Strings(string key, string text)
		{
			string package = "<package locale=\"en_US\"><bundle name=\"Dialogs\"><string key=\"" + key + "\">" + text + "</string></bundle></package>";
			return Ionic.Zlib.ZlibStream.CompressBuffer(Encoding.UTF8.GetBytes(package));
		}

		static void Publish(int build, long appVersion, string database, byte[] databaseBytes, string locale = null, byte[] localeBytes = null)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllBytes(Path.Combine(Folder, database), databaseBytes);
			if (locale != null)
			{
				File.WriteAllBytes(Path.Combine(Folder, locale), localeBytes);
			}
			File.WriteAllText(Path.Combine(Folder, "manifest"), "{\"BuildTime\":" + build + ",\"AppVersionRequiredByDLC\":" + appVersion
				+ ",\"MustDownloadImmediately\":true,\"ProtoDBs\":[\"" + database + "\"],\"Locales\":[" + (locale == null ? "" : "\"" + locale + "\"") + "]}");
		}

		static SVGenericMultifunctionDialog NewContentDialog()
		{
			Assert.True(GameWorld.RunFor(8, () => Shown<SVGenericMultifunctionDialog>() != null));
			return Shown<SVGenericMultifunctionDialog>();
		}

		[Fact]
		public void ContentFromTheContentServerIsInTheGameAndChangedContentReloadsIt() { GameWorld.Run(NewContent); }

		static void NewContent()
		{
			// Before the start: the game's strings, and a content database whose check for new content
			// comes every 3 s.
			Publish(1, 1, "db_1", Database(TestContent.Setting("DLCCheckPeriodInSeconds", "3")), "en_US_1", Strings("DLC_Available", "New content is here"));
			Environment.SetEnvironmentVariable("CONTENT_SERVER_PATH", Folder);
			try
			{
				GameWorld.Start();
			}
			finally
			{
				Environment.SetEnvironmentVariable("CONTENT_SERVER_PATH", null);
			}
			Assert.Equal(3, (int)SVProtoDatabase.GetSetting("DLCCheckPeriodInSeconds"));
			Currency.Add("xp", 60, "test");
			Assert.Equal(4, SVLevelManager.Instance.Level);

			// Content that needs a newer game is not taken: the player is told to update, and plays on.
			Publish(2, 999, "db_2", Database(TestContent.Setting("ServersNote", "2")));
			Assert.True(GameWorld.RunFor(8, () => Shown<SVGenericDialog>() != null));
			Assert.Equal("DLC_NeedAppUpdate", Shown<SVGenericDialog>().BodyLabel.text);
			Press(Shown<SVGenericDialog>().Button.gameObject);

			// Changed content: the dialog (in the strings that came at the start) asks to load it; No plays on.
			Publish(3, 1, "db_3", Database(TestContent.Setting("DLCCheckPeriodInSeconds", "3"), TestContent.Setting("ServersNote", "3")));
			SVGameManager game = SVGameManager.Instance;
			SVGenericMultifunctionDialog dialog = NewContentDialog();
			Assert.Equal("New content is here", dialog.BodyLabel.text);
			Press(dialog.Buttons[1].gameObject, 30);
			Assert.Same(game, SVGameManager.Instance);
			Assert.Null(SVProtoDatabase.GetSetting("ServersNote"));

			// Asked again at the next check; Yes loads the game again, on the saved game, with the new content.
			Press(NewContentDialog().Buttons[0].gameObject);
			Assert.True(GameWorld.RunFor(20, () => SVGameManager.Instance != game && SVStartupManager.Finished, backToBack: true));
			Assert.Equal("3", (string)SVProtoDatabase.GetSetting("ServersNote"));
			Assert.Equal(60, Currency.GetCount("xp"));
		}

		// ---- what friends append for the player, and the next session ----

		// What a session leaves for the next one (the servers' stand-ins do not outlive a session).
		static string Note(string name)
		{
			return Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "servers-" + name + ".txt");
		}

		// A line that another player's game appends to the player's append blob.
		static void AppendedBy(string from, string me, string fields)
		{
			Storage.Append("friendAppend", "{\"from\":\"" + from + "\",\"time\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "," + fields + "}\n", me);
		}

		static void BefriendAnn()
		{
			string me = SVGameManager.PlayerIDString;
			GraphService.SetPlayer(me, new Dictionary<string, object> { { "name", "Me" }, { "level", 1L } });
			GraphService.SetPlayer("2002", new Dictionary<string, object> { { "name", "Ann" }, { "level", 3L }, { "snId", "1" }, { "userId", "fb2002" } });
			GraphService.Invite("2002", me);
			GraphService.Invite(me, "2002");
			Assert.True(GameWorld.RunFor(10, () => SocialManager.Instance.AppUserFriends.Count == 1, backToBack: true));
		}

		// A profile in the social center's buddies, as the HUD's speed seed button opens it (the first
		// time after the speed seeds' intro).
		static RichProfileDialog OpenProfile(Func<SocialCenterBuddyCell, bool> whose)
		{
			Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			if (Shown<SpeedSeedIntroDialog>() != null)
			{
				Press(Shown<SpeedSeedIntroDialog>(), "btn-close");
				Press(HUD.getHUDElementByName("btn-speedseed"), 10);
			}
			Press(Shown<SocialCenterDialog>(), "Tabs/tab-buddies");
			Press(UnityEngine.Object.FindObjectsOfType<SocialCenterBuddyCell>().Single(whose), "btn-profile");
			return Shown<RichProfileDialog>();
		}

		[Fact]
		public void LikesAndHelpsThatFriendsAppendReachThePlayerOnceOnTheNextLoads()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(LikeAnn, folder);
			GameWorld.Run(ComeBackToLikesAndHelp, folder);
			GameWorld.Run(ComeBackAgain, folder);
		}

		static void LikeAnn()
		{
			GameWorld.Start();
			BefriendAnn();
			string me = SVGameManager.PlayerIDString;
			RichProfileDialog ann = OpenProfile(cell => cell.Friend.PlayerID == "2002");
			Press(ann, "btn-like");
			// The like shows at once: the profile offers the unlike, and no second like.
			Assert.False(Child(ann, "btn-like").activeSelf);
			Assert.True(Child(ann, "btn-unlike").activeSelf);
			string cas;
			Assert.Single(Storage.Get("friendAppend", "2002", out cas).Split('\n'), line => line.StartsWith("{\"from\":\"" + me + "\",\"type\":\"like\""));
			Currency.Add("wheat", 2, "test");
			SVGameManager.Instance.InterruptAndSaveUserBlob();
			File.WriteAllText(Note("me"), me);
			File.WriteAllText(Note("coins"), Coins().ToString());
		}

		// What the servers hold for the player since: Ann likes the player, Bob liked and took it back,
		// and a help of the player's to Ann's request (a wheat for 10 coins and 3 xp) is settled.
		static string FriendsAppended()
		{
			string me = File.ReadAllText(Note("me"));
			AppendedBy("2002", me, "\"type\":\"like\"");
			AppendedBy("2003", me, "\"type\":\"like\"");
			AppendedBy("2003", me, "\"type\":\"unlike\"");
			AppendedBy("2002", me, "\"type\":\"message\",\"socialHelpFulfilled\":\"One_Eyed_Jack_Wholesaler,1,"
				+ (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600) + ",All,wheat,1,10,3,2002,offer1\"");
			return me;
		}

		static void ComeBackToLikesAndHelp()
		{
			FriendsAppended();
			GameWorld.Start();
			int coins = int.Parse(File.ReadAllText(Note("coins")));
			Assert.Equal(1, InventoryHelper.GetFlag(SocialHelpManager.kTotalHelpsSent));
			Assert.Equal(1, Currency.GetCount("wheat"));
			Assert.Equal(coins + 10, Coins());
			Assert.Equal(3, Currency.GetCount("xp"));

			BefriendAnn();
			RichProfileDialog profile = OpenProfile(cell => cell.IsSelf);
			Assert.Equal("1", Child(profile, "lbl-likes").GetComponent<UILabel>().text);
			// The player's like of Ann is still there.
			CloseDialogs();
			Assert.True(Child(OpenProfile(cell => cell.Friend.PlayerID == "2002"), "btn-unlike").activeSelf);
			GameWorld.Frames(5);
		}

		// The servers still hold the same lines: the help is not settled twice.
		static void ComeBackAgain()
		{
			FriendsAppended();
			GameWorld.Start();
			Assert.Equal(1, InventoryHelper.GetFlag(SocialHelpManager.kTotalHelpsSent));
			Assert.Equal(1, Currency.GetCount("wheat"));
			Assert.Equal(1, FriendAppendBlobManager.Instance.PlayersThatLikeMe);
		}

		// ---- a visit: the player speeds a friend's crop, and the friend's next load ----

		// What one player's session leaves for another's: beside the players' own folders.
		static string Shared(string name)
		{
			return Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")), "visit-" + name + ".txt");
		}

		static GenericCropStage Plot(string note)
		{
			string id = File.ReadAllText(Shared(note));
			return UnityEngine.Object.FindObjectsOfType<GenericCropStage>().Single(crop => crop.GetId() == id);
		}

		[Fact]
		public void ACropThatThePlayerSpeedsOnAFriendsFarmShowsTheHelpOnTheFriendsNextLoad()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(AnnSowsCorn, Path.Combine(folder, "ann"));
			GameWorld.Run(VisitAnn, Path.Combine(folder, "me"));
			GameWorld.Run(AnnComesBack, Path.Combine(folder, "ann"));
		}

		// Ann's game: two plots, corn (6 s to grow) sown in one, and her device's save in the cloud.
		static void AnnSowsCorn()
		{
			GameWorld.Start();
			Currency.ForceSet("coins", 100);
			Currency.ForceSet("corn", 1);
			GameObject empty = Buy("farm_plot", new Vector3(14f, 0f, 4f));
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Tap(plot);
			DropOn(SeedDragController.Instance.SeedWindow.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_corn")._cellModel, plot);
			bool synced = false;
			SVGameManager.CloudSyncNow((result, extra) => synced = true);
			Assert.True(GameWorld.RunFor(5, () => synced, backToBack: true));
			string cas;
			File.WriteAllText(Shared("blob"), Storage.Get("userblob", SVGameManager.PlayerIDString, out cas));
			File.WriteAllText(Shared("ann"), SVGameManager.PlayerIDString);
			File.WriteAllText(Shared("plot"), plot.GetComponent<GenericCropStage>().GetId());
			File.WriteAllText(Shared("empty"), empty.GetComponent<GenericCropStage>().GetId());
		}

		static void VisitAnn()
		{
			string ann = File.ReadAllText(Shared("ann"));
			GameWorld.Start();
			Storage.Store("userblob", File.ReadAllText(Shared("blob")), ann);
			string me = SVGameManager.PlayerIDString;
			VisitAnnWithSpeedSeeds(ann);

			// A tap on her empty plot opens the visit's prompt and takes nothing.
			Tap(Plot("empty").gameObject);
			Assert.StartsWith("PickWindowVisitSpeedSeed", Shown<PickWindow>().ContentAnchor.transform.GetChild(0).name);
			Assert.Equal(5, Currency.GetCount("speedseed"));

			// Her growing corn: one seed is used on it, and her append blob is told.
			GenericCropStage corn = Plot("plot");
			Assert.NotEqual(GenericCropState.Grown, corn.CurrentState);
			Tap(corn.gameObject);
			GameObject prompt = Shown<PickWindow>().ContentAnchor.transform.GetChild(0).gameObject;
			Assert.StartsWith("PickWindowVisitSpeedSeed", prompt.name);
			Press(prompt, "btn-seed");
			Assert.Equal(4, Currency.GetCount("speedseed"));
			Assert.Null(Shown<PickWindow>());

			// A plot takes one seed a visit: a second tap opens no prompt.
			Tap(corn.gameObject);
			Assert.Null(Shown<PickWindow>());
			Assert.Equal(4, Currency.GetCount("speedseed"));
			string cas;
			File.WriteAllText(Shared("append"), Storage.Get("friendAppend", ann, out cas));
			File.WriteAllText(Shared("me"), me);
		}

		// Ann's next load: her servers hold the visitor's line, then Bob's on the same corn; the first
		// helper is the one kept, and the plot shows the help.
		static void AnnComesBack()
		{
			string ann = File.ReadAllText(Shared("ann"));
			Storage.Append("friendAppend", File.ReadAllText(Shared("append")), ann);
			AppendedBy("2003", ann, "\"type\":\"message\",\"speedSeed\":\"" + File.ReadAllText(Shared("plot")) + "\"");
			GameWorld.Start();
			GenericCropStage corn = Plot("plot");
			Assert.Equal(File.ReadAllText(Shared("me")), corn.GetBlobDataToSave().InternalDictionary["neighbor"]);
			Assert.Equal(string.Empty, Plot("empty").GetBlobDataToSave().InternalDictionary["neighbor"]);
			Assert.True(GameWorld.RunFor(3, () => Shown<FriendGiftingHUDCard>() != null, backToBack: true));
			Assert.Same(corn.transform, Shown<FriendGiftingHUDCard>().GetComponent<SVUIFollowTarget>().Target);

			// Grown, the helped corn gives two more at its harvest, and the help is spent.
			Assert.True(GameWorld.RunFor(10, () => corn.CurrentState == GenericCropState.Grown));
			Tap(corn.gameObject);
			DropOn(SeedDragController.Instance.HarvestWindow.GetComponentInChildren<CropHarvestTool>(), corn.gameObject);
			Assert.True(GameWorld.RunFor(10, () => FarmStorageManager.Instance.GetItemCount(FarmStorageType.Silo, "corn") == 4, backToBack: true));
			Assert.Equal(string.Empty, corn.GetBlobDataToSave().InternalDictionary["neighbor"]);
			Assert.Null(Shown<FriendGiftingHUDCard>());
		}

		// A tap on the help card over a helped plot: the card goes and the plot's prompt opens, the
		// neighbour's help; the card is back once the prompt has closed.
		[Fact]
		public void ATapOnAHelpCardOpensTheHelpedPlotsPrompt()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(SowCorn, folder);
			GameWorld.Run(TapTheHelpCard, folder);
		}

		static void SowCorn()
		{
			GameWorld.Start();
			Currency.ForceSet("corn", 1);
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Tap(plot);
			DropOn(SeedDragController.Instance.SeedWindow.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_corn")._cellModel, plot);
			SVGameManager.Instance.InterruptAndSaveUserBlob();
			File.WriteAllText(Note("me"), SVGameManager.PlayerIDString);
			File.WriteAllText(Note("plot"), plot.GetComponent<GenericCropStage>().GetId());
		}

		static void TapTheHelpCard()
		{
			AppendedBy("2002", File.ReadAllText(Note("me")), "\"type\":\"message\",\"speedSeed\":\"" + File.ReadAllText(Note("plot")) + "\"");
			GameWorld.Start();
			Assert.True(GameWorld.RunFor(3, () => Shown<FriendGiftingHUDCard>() != null, backToBack: true));
			FriendGiftingHUDCard card = Shown<FriendGiftingHUDCard>();
			Press(card.gameObject);
			Assert.False(card.gameObject.activeSelf);
			Assert.StartsWith("PickWindowNeighborHelp", Shown<PickWindow>().ContentAnchor.transform.GetChild(0).name);
			Assert.True(GameWorld.RunFor(10, () => Shown<PickWindow>() == null && card.gameObject.activeSelf));
		}

		// ---- a visit: the player speeds a friend's working habitat; its help card on her next load ----

		static CritterHabitat Habitat()
		{
			string id = File.ReadAllText(Shared("habitat"));
			return UnityEngine.Object.FindObjectsOfType<CritterHabitat>().Single(habitat => habitat.GetId() == id);
		}

		[Fact]
		public void AHabitatThatThePlayerSpeedsOnAFriendsFarmShowsAHelpCardWhoseTapOpensItsPrompt()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(AnnFeedsHerHabitat, Path.Combine(folder, "ann"));
			GameWorld.Run(VisitAnnsHabitat, Path.Combine(folder, "me"));
			GameWorld.Run(AnnComesBackToHerHabitat, Path.Combine(folder, "ann"));
		}

		// Ann's game: her habitat fed with cow feed, saved as it is an hour before its end; her device's
		// save as it uploads it (the saved game, in base64).
		static void AnnFeedsHerHabitat()
		{
			GameWorld.Start();
			CritterHabitat habitat = FeedNewHabitat().GetComponentInChildren<CritterHabitat>();
			// Her mill, bought after the habitat, makes cow feed.
			Currency.ForceSet("corn", 1);
			GameObject mill = Buy("feed_mill", new Vector3(5f, 0f, 8f));
			Tap(mill);
			DropOn(MillRecipeDragController.Instance.SeedWindow.GetComponentsInChildren<MillRecipeCell>().First(c => c.LootItem == "cow_feed").GetComponentInChildren<CritterHabitatFeedTool>(), mill);
			Assert.True(SVGameManager.Instance.InterruptAndSaveUserBlob());
			GameWorld.ChangeSavedGame(blob =>
			{
				((Dictionary<string, object>)blob["CritterHabitat@Habitat"])["startTime"] = SVTime.CurrentUnix() + SVTime.HOUR_SECONDS;
				((Dictionary<string, object>)blob["MillStage@" + mill.name])["startTime"] = SVTime.CurrentUnix() + SVTime.HOUR_SECONDS;
			});
			File.WriteAllText(Shared("blob"), Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "userblob"))));
			File.WriteAllText(Shared("ann"), SVGameManager.PlayerIDString);
			File.WriteAllText(Shared("habitat"), habitat.GetId());
		}

		static void VisitAnnsHabitat()
		{
			string ann = File.ReadAllText(Shared("ann"));
			GameWorld.Start();
			Storage.Store("userblob", File.ReadAllText(Shared("blob")), ann);
			string me = SVGameManager.PlayerIDString;
			VisitAnnWithSpeedSeeds(ann);

			// Her working habitat: its tap opens the visit's prompt, and one seed is used on it.
			Assert.Equal(CritterHabitatState.Active, Habitat().CurrentState);
			Assert.Equal(MillStageState.Active, UnityEngine.Object.FindObjectsOfType<MillStage>().Single().CurrentState);
			Tap(Habitat().transform.parent.gameObject);
			Assert.StartsWith("PickWindowVisitSpeedSeed", Shown<PickWindow>().ContentAnchor.transform.GetChild(0).name);
			Press(Shown<PickWindow>().ContentAnchor.transform.GetChild(0).gameObject, "btn-seed");
			Assert.Equal(4, Currency.GetCount("speedseed"));
			string cas;
			File.WriteAllText(Shared("append"), Storage.Get("friendAppend", ann, out cas));
			File.WriteAllText(Shared("me"), me);
		}

		// Ann's next load: the visitor's help is kept on the habitat, whose help card's tap opens its prompt.
		static void AnnComesBackToHerHabitat()
		{
			Storage.Append("friendAppend", File.ReadAllText(Shared("append")), File.ReadAllText(Shared("ann")));
			GameWorld.Start();
			Assert.Equal(File.ReadAllText(Shared("me")), Habitat().GetBlobDataToSave().InternalDictionary["neighbor"]);
			Assert.True(GameWorld.RunFor(3, () => Shown<FriendGiftingHUDCard>() != null, backToBack: true));
			FriendGiftingHUDCard card = Shown<FriendGiftingHUDCard>();
			Assert.Same(Habitat().transform, card.GetComponent<SVUIFollowTarget>().Target);
			Press(card.gameObject);
			Assert.False(card.gameObject.activeSelf);
			Assert.StartsWith("PickWindowFastFinish", Shown<PickWindow>().ContentAnchor.transform.GetChild(0).name);
		}
	}
}
