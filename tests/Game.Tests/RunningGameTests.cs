using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The running game once the startup sequence has finished: the state it plays in, the order in
	// which the loaded game is announced, the ticks, a restart, and content from a downloaded bundle.
	public class RunningGameTests
	{
		// What the game announces while it loads, in order.
		static List<string> Listen()
		{
			List<string> heard = new List<string>();
			SVEngineNotifications.GameDidLoad += () => heard.Add("GameDidLoad");
			LootTableManager.LootTablesGenerated += () => heard.Add("LootTablesGenerated at level " + SVLevelManager.Instance.Level);
			SVEntityChunkManager.LoadAddedEntitiesComplete += () => heard.Add("loaded with " + Coins() + " coins");
			return heard;
		}

		static string Saved(string name)
		{
			return Path.Combine(Application.persistentDataPath, name);
		}

		[Fact]
		public void AFreshAndASavedGameAreAnnouncedOnceAllIsRestored()
		{
			string folder = Path.Combine(Path.GetTempPath(), "RunningGame-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(FreshGame, folder);
			GameWorld.Run(SavedGame, folder);
		}

		static void FreshGame()
		{
			List<string> heard = Listen();
			GameWorld.Start();
			Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
			int level = SVLevelManager.Instance.Level;
			Assert.True(level > 0);
			// A new game starts with the shipped starting inventory.
			Assert.Equal(new[] { "GameDidLoad", "LootTablesGenerated at level " + level, "loaded with 100 coins" }, heard);
			Assert.Equal(10, Currency.GetCount("cash"));
			Assert.True(SVEntityChunkManager.AllEntitiesLoaded);

			Currency.Remove("coins", 30);
			File.WriteAllText(Saved("expected"), Coins() + " " + SVGameManager.PlayerID);
			Assert.True(SVGameManager.Instance.InterruptAndSaveUserBlob());
		}

		static void SavedGame()
		{
			string[] expected = File.ReadAllText(Saved("expected")).Split(' ');
			List<string> heard = Listen();
			GameWorld.Start();
			GameWorld.Frames(30);
			// The same player, and the coins saved (not the starting ones again) were back before the
			// game was announced as loaded.
			Assert.Equal(expected[1], SVGameManager.PlayerIDString);
			Assert.Equal(new[] { "GameDidLoad", "LootTablesGenerated at level " + SVLevelManager.Instance.Level, "loaded with " + expected[0] + " coins" }, heard);
			Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
		}

		[Fact]
		public void ReloadStartsTheGameOverOnTheSavedGame() { GameWorld.Run(Reload); }

		static void Reload()
		{
			GameWorld.Start();
			Currency.Add("coins", 5);
			int coins = Coins();
			List<string> heard = Listen();

			// The answer to "new content available".
			SVGameManager.Reload("new content available");
			GameWorld.Frames(1);
			Assert.False(SVStartupManager.Finished);
			for (int frame = 0; frame < 5000 && !SVStartupManager.Finished; frame++)
			{
				GameWorld.Frames(1);
			}

			Assert.True(SVStartupManager.Finished);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<SVGameManager>());
			Assert.IsType<PlayState>(SVGameStateManager.Instance.CurrentState());
			Assert.Equal(new[] { "GameDidLoad", "LootTablesGenerated at level " + SVLevelManager.Instance.Level, "loaded with " + coins + " coins" }, heard);
		}

		[Fact]
		public void TheGameTicksEveryThreeAndNineSeconds() { GameWorld.Run(Ticks); }

		static void Ticks()
		{
			int engine3 = 0, game3 = 0, game9 = 0;
			SVEngineNotifications.PeriodicUpdate3sec += () => engine3++;
			SVGameNotifications.PeriodicUpdate3Sec += () => game3++;
			SVGameNotifications.PeriodicUpdate9Sec += () => game9++;
			GameWorld.Start();
			GameWorld.Frames(30 * 20);

			Assert.True(game3 >= 6);
			Assert.Equal(engine3, game3);
			Assert.Equal(game3 / 3, game9);
		}

		[Fact]
		public void APrefabFromADownloadedBundleLoadsByItsResourcesPath() { GameWorld.Run(BundlePrefab); }

		static void BundlePrefab()
		{
			// Downloaded before this session: a bundle with a prefab, and the manifest that lists it.
			string bundles = Saved("bundles");
			Directory.CreateDirectory(bundles);
			using (ZipArchive bundle = ZipFile.Open(Path.Combine(bundles, "farmart"), ZipArchiveMode.Create))
			using (StreamWriter prefab = new StreamWriter(bundle.CreateEntry("Assets/Resources/Prefabs/Barn.prefab.txt").Open()))
			{
				prefab.Write("object Barn\ncomponent SVDataScript\nProtoInstanceName = \"barn\"\n");
			}
			File.WriteAllText(Path.Combine(bundles, "manifest"), "{\"BuildTime\": 1, \"AssetBundles\": {\"farmart\": [\"farmart\"]}}");

			GameWorld.Start();

			Assert.NotNull(SVAssetManager.LoadAssetBundle("farmart"));
			GameObject barn = SVAssetManager.Load<GameObject>("Prefabs/Barn");
			Assert.NotNull(barn);
			Assert.Equal("barn", barn.GetComponent<SVDataScript>().ProtoInstanceName);
			Assert.Null(SVAssetManager.Load<GameObject>("Prefabs/Silo"));
		}

		[Fact]
		public void RecordsOfADerivedKindAreRecordsOfTheirBaseKind()
		{
			// A co-op event is an event, asked for with or without disableAlliance.
			byte[] file = TestContent.Record("coop_1", 237, TestContent.Len(238, new byte[0]));
			GameObject database = TestContent.LoadDatabase(file);
			try
			{
				Assert.IsType<ProtoCoopEventV2>(SVProtoDatabase.GetDataByType<ProtoEventV2>(true)["coop_1"]);
				Assert.IsType<ProtoCoopEventV2>(SVProtoDatabase.GetDataByType<ProtoEventV2>()["coop_1"]);
				Assert.Empty(SVProtoDatabase.GetDataByType<ProtoCraftingEventV2>(true));
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(database);
			}
		}

		[Fact]
		public void TheTimeLeftDividedByAWaitIsTheShareOfTheWaitLeft()
		{
			// A 300 s wait that started 100 s ago has two thirds left, as a growing crop reads it.
			long start = SVTime.CurrentUnix() - 100;
			float grown = 1.0f - (SVTime.SecondsUntil(start + 300) / 300);
			Assert.InRange(grown, 0.33f, 0.34f);
			Assert.Equal(-50f, SVTime.SecondsUntil(SVTime.CurrentUnix() - 50));
		}
	}
}
