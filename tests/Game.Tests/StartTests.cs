using UnityEngine;
using Xunit;

// The engine stand-in is one global loop, as Unity's is: tests that run frames must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheGameStartsAndRunsOn() { GameWorld.Run(StartAndPlay); }

		static void StartAndPlay()
		{
			GameWorld.Start();
			Assert.True(SVStartupManager.Finished);
			GameWorld.Frames(30);
		}
	}
}
