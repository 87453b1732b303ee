/*
 * Tests the startup manager's step ordering, progress and failure flag, the bootstrap's first-time
 * intro flag, the blob save collections, and the sampled counts and economy records that
 * StatManager sends. The startup tests record order in a shared static list or collect reported
 * percents. The StatManager tests load a content database of settings, build an inactive
 * StatManager whose private tracker is a Tracked, and compare the strings Tracked built. Each test
 * destroys what it created, and resets the statics it touched, in a finally block so the next test
 * starts clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Wellezo.Zdk.Services.Track;
using Xunit;

namespace Game.Tests
{
	public class GameCoreTests
	{
		/// <summary>
		/// Static, so it outlives a test; the ordering test clears it before adding steps.
		/// </summary>
		static readonly List<string> order = new List<string>();

		static class Loader
		{
			/// <summary>
			/// Yields twice, so "load end" is only recorded two frames after "load start".
			/// </summary>
			public static IEnumerator Load()
			{
				order.Add("load start");
				yield return null;
				yield return null;
				order.Add("load end");
			}
		}

		static class User
		{
			public static IEnumerator Use()
			{
				order.Add("use");
				yield break;
			}
		}

		[Fact]
		public void StartupRunsAStepAfterTheTypeItDependsOnAndReportsFinished()
		{
			// Without this, entries left by an earlier run would break the exact sequence asserted
			// below.
			order.Clear();
			// Added first, but it waits for every initializer of Loader.
			SVStartupManager.AddInitializer(User.Use, typeof(Loader));
			SVStartupManager.AddInitializer(Loader.Load);
			bool completeCalled = false;
			SVStartupManager.CallWhenComplete(() => completeCalled = true);

			// Runs the startup frames until the added steps have ended.
			TestContent.RunStartup();

			Assert.True(completeCalled);
			Assert.Equal(new[] { "load start", "load end", "use" }, order);
		}

		/// <summary>
		/// A step of n frames yields n times, so with n from 1 to 6 the six steps end on six
		/// different frames.
		/// </summary>
		class Step
		{
			readonly int frames;
			public Step(int frames) { this.frames = frames; }

			public IEnumerator Run()
			{
				for (int i = 0; i < frames; i++)
				{
					yield return null;
				}
			}
		}

		[Fact]
		public void StartupCountsProgressInWholePercentsAndKeepsTheFailureFlagUntilEveryStepEnds()
		{
			// Set before any frame runs; the manager must see it and report a recovery, then clear
			// it only once all steps are done.
			PlayerPrefs.SetInt(SVStartupManager.kFailedToLoad, 1);
			List<int> reported = new List<int>();
			// The progress percent arrives as the second replacement, and the test casts it to
			// int.
			SVStartupManager.LoadingScreenProgressFunc = (key, progress, replacements) => reported.Add((int)replacements[1]);
			// Six steps that end on different frames, and the Step type that waits for them: 7 nodes.
			for (int frames = 1; frames <= 6; frames++)
			{
				SVStartupManager.AddInitializer(new Step(frames).Run);
			}
			try
			{
				HostLoop.RunFrame();
				Assert.True(SVStartupManager.IsRecoveringFromFailedLoad());
				Assert.Equal(1, PlayerPrefs.GetInt(SVStartupManager.kFailedToLoad));
				// Capped at 50 frames so a startup that never finishes fails the asserts instead
				// of looping forever.
				for (int frame = 0; frame < 50 && !SVStartupManager.Finished; frame++)
				{
					HostLoop.RunFrame();
				}
				HostLoop.RunFrame();

				// Each of the 7 nodes adds 100/7 and the value is truncated, not rounded: 2/7 is
				// 28.57 and gives 28, 6/7 is 85.71 and gives 85, 7/7 gives 100.
				Assert.Equal(new[] { 0, 14, 28, 42, 57, 71, 85, 100 }, reported);
				Assert.Equal(0, PlayerPrefs.GetInt(SVStartupManager.kFailedToLoad));
				// Once finished, an action runs inside the call and no step may be added.
				bool ran = false;
				SVStartupManager.CallWhenComplete(() => ran = true);
				Assert.True(ran);
				Assert.Throws<Exception>(() => SVStartupManager.AddInitializer(new Step(0).Run));
			}
			finally
			{
				SVStartupManager.LoadingScreenProgressFunc = null;
				// The failed-load state and the manager object persist between tests, so both are
				// reset by hand.
				SVStartupManager._previousLoadFailed = false;
				UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<SVStartupManager>().gameObject);
			}
		}

		[Fact]
		public void FirstTimeIntroLastsUntilTheBootstrapSeesItsEnd()
		{
			// With the flag deleted, the intro counts as playing even before any bootstrap exists.
			PlayerPrefs.DeleteKey(SVBootstrap.kFirstTimeFlag);
			Assert.True(SVBootstrap.IsPlayingFirstTimeIntro());
			GameObject bootstrap = new GameObject("Bootstrap");
			bootstrap.AddComponent<SVBootstrap>();

			SVEngineNotifications.RaiseFirstTimeIntro(true);
			Assert.True(SVBootstrap.IsPlayingFirstTimeIntro());
			// Only the end notification, received by a live bootstrap, stores the flag that ends
			// the intro.
			SVEngineNotifications.RaiseFirstTimeIntro(false);
			Assert.False(SVBootstrap.IsPlayingFirstTimeIntro());

			// A destroyed bootstrap no longer listens.
			UnityEngine.Object.DestroyImmediate(bootstrap);
			// Deleting the flag again means only a live listener could set it; none does, so the
			// intro still counts as playing.
			PlayerPrefs.DeleteKey(SVBootstrap.kFirstTimeFlag);
			SVEngineNotifications.RaiseFirstTimeIntro(false);
			Assert.True(SVBootstrap.IsPlayingFirstTimeIntro());
		}

		[Fact]
		public void BlobCollectionsTakeOnlySavableValues()
		{
			var data = new Dictionary<string, object>
			{
				{ "coins", 5 },
				{ "tags", new List<object> { "a", 2L } },
				{ "inner", new Dictionary<string, object> { { "ok", true } } },
			};
			// The default constructor deep-copies, turning the nested list and dictionary into
			// BlobSaveList and BlobSaveDictionary.
			BlobSaveDictionary blob = new BlobSaveDictionary(data.GetEnumerator());
			BlobSaveList tags = Assert.IsType<BlobSaveList>(blob.InternalDictionary["tags"]);
			// Plain values such as a string and a long are kept as given.
			Assert.Equal(new object[] { "a", 2L }, tags.InternalList);
			Assert.IsType<BlobSaveDictionary>(blob.InternalDictionary["inner"]);

			// Without a deep copy, nested collections are refused; chars and other collection types always.
			var nested = new Dictionary<string, object> { { "inner", new Dictionary<string, object>() } };
			// The second argument turns deep copying off.
			Assert.Throws<NotSupportedException>(() => new BlobSaveDictionary(nested.GetEnumerator(), false));
			Assert.Throws<NotSupportedException>(() => new BlobSaveList(new List<object> { new List<object>() }.GetEnumerator(), false));
			Assert.Throws<NotSupportedException>(() => new BlobSaveList(new List<object> { 'x' }.GetEnumerator()));
			Assert.Throws<NotSupportedException>(() => new BlobSaveList(new List<object> { new Dictionary<string, int>() }.GetEnumerator()));
			// Only the typed Add methods insert.
			Assert.Throws<InvalidOperationException>(() => ((IDictionary)blob).Add("more", 1));
			Assert.Throws<InvalidOperationException>(() => ((IList)tags).Add(1));
		}
			// Keeps what StatManager sends to the tracking service.
		class Tracked : ITrackService
		{
			public readonly List<string> sent = new List<string>();

			public void LogCount(string counter, int value, Taxonomy taxonomy, string requestId = null, bool sampled = false, float sampleRate = 1f)
			{
				// Invariant culture keeps the rate written as 0.5 on any machine locale.
				sent.Add(taxonomy.Kingdom + " " + value + " at " + sampleRate.ToString(CultureInfo.InvariantCulture));
			}

			public void LogEconomy(int amount, string currency, Taxonomy taxonomy, string specialCurrency, string itemId, string itemType,
				string spendType, int purchased, int free, string source, int balance)
			{
				// An empty special currency leaves two spaces in a row, as in the expected
				// strings.
				sent.Add(string.Join(" ", amount, currency, specialCurrency, spendType, purchased, free, balance));
			}

			public void LogMessage(Zid[] zids, string channel, string sendKey = null, string status = null, Taxonomy taxonomy = null) { }
			public void LogMessageClick(string zid, string channel, string sendKey, string category, string subcategory, string creative,
				string genus, string status, string trackingCode, string language, Taxonomy taxonomy) { }
			public void LogMessageClickSendKey(string sendKey) { }
			public void LogMilestone(string milestone, string value) { }
			public void LogSocial(string action, Zid[] targets, Taxonomy taxonomy, float sampleRate = 1f) { }
			public void LogVisit(bool active, Taxonomy taxonomy, string channel) { }
			public void LogInstall(string source, string referrer, Taxonomy taxonomy) { }
			public void LogAssociate(string key, string value1, Taxonomy taxonomy, long? value2, long? value3, string value4) { }
			public void LogSession(DateTime start, DateTime end, Taxonomy clientId = null) { }
			public void LogLanguage(string locale, string previousLocale, string deviceLocale, string source, bool needsNotification) { }
			public void LogDemographic(int birthYear = 0, string nickname = null, Gender gender = Gender.Unknown, string email = null, string locale = null) { }
		}

		// A StatManager that has not woken (its object is inactive), sending to a Tracked.
		static StatManager StatsInto(Tracked tracked)
		{
			GameObject go = new GameObject("StatManager");
			go.SetActive(false);
			StatManager stats = go.AddComponent<StatManager>();
			// The tracker field is private, so reflection sets it.
			typeof(StatManager).GetField("_tracker", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(stats, tracked);
			return stats;
		}

		[Fact]
		public void SampledCountsTakeTheLongestMatchingRateAndAreScaledBackUp()
		{
			// Beach_Club is matched in lower case, so its count takes the longer key's 0.5 over
			// 0.25 and is sent as 3 / 0.5 = 6; farm gets 3 / 0.25 = 12.
			GameObject database = TestContent.LoadDatabase(TestContent.Setting("StatSampleRates",
				"{\"logCount.game_actions\": 0.25, \"logCount.game_actions.beach_club\": 0.5, \"\": 2}"));
			Tracked tracked = new Tracked();
			StatManager stats = StatsInto(tracked);
			try
			{
				stats.TrackCount("game_actions", "Beach_Club", 3);
				stats.TrackCount("game_actions", "farm", 3);
				// The empty pattern catches the rest; its rate of 2 is clamped to 1.
				stats.TrackCount("other", "farm", 3);
				Assert.Equal(new[] { "beach_club 6 at 0.5", "farm 12 at 0.25", "farm 3 at 1" }, tracked.sent);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(stats.gameObject);
				UnityEngine.Object.DestroyImmediate(database);
				// Clears the static instance so a later StatsInto call starts without this one.
				StatManager.Instance = null;
			}
		}

		[Fact]
		public void SpendingUsesPurchasedCurrencyFirst()
		{
			GameObject database = TestContent.LoadDatabase(TestContent.Msg(
				TestContent.Setting("HardCostCurrency", "cash"),
				TestContent.Setting("SoftCostCurrency", "coins"),
				TestContent.Setting("SpecialCostCurrencyNames", "pearls")));
			GameObject game = new GameObject("Game");
			game.AddComponent<SVGameManager>();
			// The balance written in each cash record, 77, is read from this inventory; tracking
			// does not change it.
			game.AddComponent<SVPlayer>().GetInventory("currency").ForceSet("cash", 77);
			Tracked tracked = new Tracked();
			StatManager stats = StatsInto(tracked);
			try
			{
				// This source makes the 30 paid credit and adds 30 to the purchased pool.
				stats.TrackEconomy(30, "cash", "inflow", "purchase_iap_product_pack");
				// The spend of 20 comes from the purchased pool, leaving 10, so it is sent as -20
				// paid_spend 20 0.
				stats.TrackEconomy(20, "cash", "outflow", "market");
				// Either sign is taken; 10 purchased units remain for a spend of 50.
				stats.TrackEconomy(-50, "cash", "outflow", "market");
				// The purchased pool is empty, so all 5 are free.
				stats.TrackEconomy(5, "cash", "outflow", "market");
				// A zero amount sends nothing: six calls give five records.
				stats.TrackEconomy(0, "cash", "outflow", "market");
				// Hay is none of the configured currencies, so it is sent as special_items with
				// the lowercased name and a balance of 0.
				stats.TrackEconomy(4, "Hay", "inflow", "harvest");
				Assert.Equal(new[]
				{
					"30 cash  paid_credit 0 0 77",
					"-20 cash  paid_spend 20 0 77",
					"-50 cash  mixed_spend 10 40 77",
					"-5 cash  free_spend 0 5 77",
					"4 special_items hay  0 0 0",
				}, tracked.sent);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(stats.gameObject);
				UnityEngine.Object.DestroyImmediate(game);
				// A SVStartupManager object exists by now and is destroyed so later tests start
				// without it.
				UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<SVStartupManager>().gameObject);
				UnityEngine.Object.DestroyImmediate(database);
				StatManager.Instance = null;
			}
		}
	}
}
