using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Text;
using Ionic.Zlib;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;

namespace Game.Tests
{
	// Job tests start the game as example/Host does, each in a world of its own: the game, the engine
	// stand-in and this test assembly are loaded afresh, so that every job runs from the start.
	// A job is a static method of a test class; it calls Start() and then plays:
	//     [Fact] public void WheatIsHarvested() { GameWorld.Run(HarvestWheat); }
	//     static void HarvestWheat() { GameWorld.Start(); ... GameWorld.Frames(30); Assert...; }
	public static class GameWorld
	{
		static readonly object oneAtATime = new object();

		sealed class World : AssemblyLoadContext
		{
			public World() : base(true) { }

			protected override Assembly Load(AssemblyName name)
			{
				string file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				bool shared = name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name.StartsWith("xunit") || name.Name == "netstandard";
				return shared || !File.Exists(file) ? null : LoadFromAssemblyPath(file);
			}
		}

		// The saved game of the world that ran last, changed by change (as a game saved at another time
		// would hold it).
		public static void ChangeSavedGame(Action<Dictionary<string, object>> change)
		{
			string path = Path.Combine(Application.persistentDataPath, "userblob");
			Dictionary<string, object> blob = (Dictionary<string, object>)Json.Deserialize(Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(File.ReadAllBytes(path))));
			change(blob);
			File.WriteAllBytes(path, ZlibStream.CompressBuffer(Encoding.UTF8.GetBytes(Json.Serialize(blob))));
		}

		// Runs the job in a new world; saveFolder (the persistent data folder) keeps a saved game between runs.
		public static void Run(Action job, string saveFolder = null)
		{
			lock (oneAtATime)
			{
				string data = saveFolder ?? Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
				Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
				World world = new World();
				try
				{
					Assembly tests = world.LoadFromAssemblyPath(typeof(GameWorld).Assembly.Location);
					MethodBase method = tests.ManifestModule.ResolveMethod(job.Method.MetadataToken);
					method.Invoke(null, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				finally
				{
					world.Unload();
				}
			}
		}

		// Inside a world: the start, as example/Host runs it, until the startup sequence has finished.
		// The jobs play past the first-run tutorial (the game's own switch, SVQuestManager.IsFTUEDisabled)
		// unless tutorial is true.
		public static void Start()
		{
			Start(false);
		}

		public static void Start(bool tutorial)
		{
			SVQuestManager.IsFTUEDisabled = !tutorial;
			Type host = Assembly.Load("Host").GetType("Program");
			int rc = (int)host.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, new object[] { new[] { "5000" } });
			if (rc != 0) throw new InvalidOperationException("the startup sequence did not finish");
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) HostLoop.RunFrame();
		}

		// The game's timers read the wall clock, as on a device: runs frames, a frame's step apart, for
		// that many real seconds, or until done answers true. backToBack runs them with no pause, so the
		// engine's clock (Time.time: periodic ticks, tweens, doobers in flight) runs ahead of the wall clock.
		public static bool RunFor(double seconds, Func<bool> done = null, bool backToBack = false)
		{
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < seconds)
			{
				HostLoop.RunFrame();
				if (done != null && done()) return true;
				if (!backToBack) System.Threading.Thread.Sleep(33);
			}
			return done == null || done();
		}
	}
}
