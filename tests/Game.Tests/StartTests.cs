using UnityEngine;
using Xunit;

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
