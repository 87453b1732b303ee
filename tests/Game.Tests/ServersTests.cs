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
			Press(OpenProfile(cell => cell.Friend.PlayerID == "2002"), "btn-like");
			string cas;
			Assert.Contains("{\"from\":\"" + me + "\",\"type\":\"like\"", Storage.Get("friendAppend", "2002", out cas));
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

		[Fact]
		public void APlotThatFriendsSpeedOnAVisitShowsTheirHelpOnTheNextLoad()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(SowWheat, folder);
			GameWorld.Run(ComeBackToTheHelpedPlot, folder);
		}

		static void SowWheat()
		{
			GameWorld.Start();
			Currency.Add("coins", 100, "test");
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Tap(plot);
			DropOn(SeedDragController.Instance.SeedWindow.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_wheat")._cellModel, plot);
			Assert.Equal(GenericCropState.Seeded, plot.GetComponent<GenericCropStage>().CurrentState);
			SVGameManager.Instance.InterruptAndSaveUserBlob();
			File.WriteAllText(Note("me"), SVGameManager.PlayerIDString);
			File.WriteAllText(Note("plot"), plot.GetComponent<GenericCropStage>().GetId());
		}

		static void ComeBackToTheHelpedPlot()
		{
			// Ann's visit sped the plot, then Bob's: the first helper is the one kept.
			string me = File.ReadAllText(Note("me"));
			string plotId = File.ReadAllText(Note("plot"));
			AppendedBy("2002", me, "\"type\":\"message\",\"speedSeed\":\"" + plotId + "\"");
			AppendedBy("2003", me, "\"type\":\"message\",\"speedSeed\":\"" + plotId + "\"");
			GameWorld.Start();
			GenericCropStage plot = UnityEngine.Object.FindObjectsOfType<GenericCropStage>().Single(crop => crop.GetId() == plotId);
			Assert.Equal("2002", plot.GetBlobDataToSave().InternalDictionary["neighbor"]);
			Assert.True(GameWorld.RunFor(3, () => Shown<FriendGiftingHUDCard>() != null, backToBack: true));
			Assert.Same(plot.transform, Shown<FriendGiftingHUDCard>().GetComponent<SVUIFollowTarget>().Target);
		}
	}
}
