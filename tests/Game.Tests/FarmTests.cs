using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The farm's jobs, played from the start with the shipped content: objects bought in the market
	// and placed with a finger, a plot seeded and harvested, the mill and a habitat fed and collected,
	// an obstacle cleared with its tool. A finger taps the farm and drags tools out of their windows;
	// the buttons of the HUD, the dialogs and the placement UI are tapped. The farm's own objects
	// (merchant, chest, projector) stand left of x = 8, so the jobs use the ground right of them.
	public class FarmTests
	{
		// The out-of-resource dialog that a refusal opens, closed.
		static void CloseOutOfResource()
		{
			Press(Open<OutOfResourceDialog>(), "Close");
		}

		[Fact]
		public void APlotAndAMillAreBoughtAndPlaced() { GameWorld.Run(BuyAndPlace); }

		static void BuyAndPlace()
		{
			GameWorld.Start();
			Assert.Equal(100, Currency.GetCount("coins"));

			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Assert.Same(PlayState.Instance, SVGameStateManager.Instance.CurrentState());
			Assert.Equal(90, Currency.GetCount("coins"));
			Assert.Contains(plot, SVEntitiesManager.GetWorldEntitiesByGroupName("crops"));

			// The mill held over the plot's cells is not put down; moved beside it, it is, and paid.
			GameObject mill = Buy("feed_mill", new Vector3(11f, 0f, 4f), false);
			Press("Confirm");
			Assert.Same(mill, EntityPlacementController.Instance.SelectedEntity);
			Assert.Equal(90, Currency.GetCount("coins"));
			Drag(OnScreen(mill.transform.position), OnScreen(new Vector3(14f, 0f, 4f)));
			Press("Confirm");
			Assert.Null(EntityPlacementController.Instance.SelectedEntity);
			Assert.Equal(70, Currency.GetCount("coins"));
			Assert.Equal(new Vector3(14f, 0f, 4f), mill.transform.position);
		}

		[Fact]
		public void APlotIsSeededGrowsAndIsHarvested() { GameWorld.Run(SeedAndHarvest); }

		static void SeedAndHarvest()
		{
			GameWorld.Start();
			GameObject first = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			GameObject second = Buy("farm_plot", new Vector3(13f, 0f, 4f));
			GenericCropStage wheat = first.GetComponent<GenericCropStage>();
			GenericCropStage corn = second.GetComponent<GenericCropStage>();

			// A tap on an empty plot opens the seeds; the wheat seed dropped on it is sown.
			Tap(first);
			GameObject seeds = SeedDragController.Instance.SeedWindow;
			Assert.True(seeds.activeSelf);
			DropOn(seeds.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_wheat")._cellModel, first);
			Assert.Equal(GenericCropState.Seeded, wheat.CurrentState);
			Assert.Equal("crop_wheat", wheat.GetCropId());

			// No wheat is left to sow while it grows and the silo is empty: the second plot gets corn.
			Tap(second);
			DropOn(seeds.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_wheat")._cellModel, second);
			Assert.Equal(GenericCropState.Idle, corn.CurrentState);
			CloseOutOfResource();
			Tap(second);
			DropOn(seeds.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_corn")._cellModel, second);
			Assert.Equal("crop_corn", corn.GetCropId());

			// Grown, a tap offers the scythe; swept over the plot, the wheat goes to the silo, with xp.
			Assert.True(GameWorld.RunFor(10, () => wheat.CurrentState == GenericCropState.Grown));
			Assert.NotEqual(GenericCropState.Grown, corn.CurrentState);
			int xp = Currency.GetCount("xp");
			Tap(first);
			DropOn(SeedDragController.Instance.HarvestWindow.GetComponentInChildren<CropHarvestTool>(), first);
			Assert.Equal(GenericCropState.Idle, wheat.CurrentState);
			Assert.True(GameWorld.RunFor(10, () => FarmStorageManager.Instance.GetItemCount(FarmStorageType.Silo, "wheat") == 2));
			Assert.Equal(xp + 1, Currency.GetCount("xp"));
		}

		[Fact]
		public void TheMillIsFedAndCollected() { GameWorld.Run(FeedTheMill); }

		static void FeedTheMill()
		{
			GameWorld.Start();
			GameObject mill = Buy("feed_mill", new Vector3(10f, 0f, 4f));
			MillStage stage = mill.GetComponent<MillStage>();
			GameObject recipes = MillRecipeDragController.Instance.SeedWindow;

			// Without corn the cow feed is refused.
			Tap(mill);
			Assert.True(recipes.activeSelf);
			DropOn(recipes.GetComponentsInChildren<MillRecipeCell>().First(c => c.LootItem == "cow_feed").GetComponentInChildren<CritterHabitatFeedTool>(), mill);
			Assert.Equal(MillStageState.Idle, stage.CurrentState);
			CloseOutOfResource();

			// Wheat (the test gives what a harvest gives) makes chicken feed.
			Currency.Add("wheat", 2, "test");
			Tap(mill);
			DropOn(recipes.GetComponentsInChildren<MillRecipeCell>().First(c => c.LootItem == "chicken_feed").GetComponentInChildren<CritterHabitatFeedTool>(), mill);
			Assert.Equal(MillStageState.Active, stage.CurrentState);
			Assert.Equal(1, Currency.GetCount("wheat"));
			Assert.True(GameWorld.RunFor(10, () => stage.CurrentState == MillStageState.Done));
			Tap(mill);
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("chicken_feed") == 1));
			Assert.Equal(MillStageState.Idle, stage.CurrentState);
		}

		[Fact]
		public void AHabitatIsFedCollectedAndLevelsUp() { GameWorld.Run(FeedAHabitat); }

		static void FeedAHabitat()
		{
			GameWorld.Start();
			GameObject bought = Buy("critter_habitat_meadow", new Vector3(10f, 0f, 4f));
			CritterHabitat habitat = bought.GetComponentInChildren<CritterHabitat>();
			GameObject feeds = CritterHabitatDragController.Instance.SeedWindow;

			// Without feed nothing starts (the feeds in order of their ids: chicken feed, cow feed).
			Tap(bought);
			Assert.True(feeds.activeSelf);
			DropOn(feeds.GetComponentsInChildren<CritterHabitatFeedTool>()[1], habitat.gameObject);
			Assert.Equal(CritterHabitatState.Idle, habitat.CurrentState);
			CloseOutOfResource();

			// Chicken feed (the test gives what the mill makes) rescues a critter, new to the player.
			Currency.Add("chicken_feed", 1, "test");
			Tap(bought);
			DropOn(feeds.GetComponentsInChildren<CritterHabitatFeedTool>()[0], habitat.gameObject);
			Assert.Equal(0, Currency.GetCount("chicken_feed"));
			Assert.True(GameWorld.RunFor(5, () => Open<CritterNewCard>() != null));
			Press(Open<CritterNewCard>(), "Close");

			// Done, a tap shows what it gave; collected, the photo and coins are the player's and the
			// habitat's xp raises it a level (whose bonus comes with the next rescues).
			Assert.True(GameWorld.RunFor(10, () => habitat.CurrentState == CritterHabitatState.Done));
			int coins = Currency.GetCount("coins");
			Tap(bought);
			Press(Open<CritterHabitatCollectDialog>(), "Collect");
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("photo_bunny") == 1 && Currency.GetCount("coins") == coins + 5));
			Assert.Equal(1, habitat.Level);
			Assert.NotNull(Open<CritterHabitatLevelupDialog>());
			Assert.Equal(CritterHabitatState.Idle, habitat.CurrentState);
		}

		[Fact]
		public void AnObstacleIsClearedWithItsTool() { GameWorld.Run(ClearAnObstacle); }

		static void ClearAnObstacle()
		{
			GameWorld.Start();
			GameObject boulder = Buy("boulder", new Vector3(10f, 0f, 4f));
			GameObject tools = ObstacleDragController.Instance.SeedWindow;

			// A tap shows its tools and brings the view over it; without a shovel, the one dropped on it
			// (the window gives way as it lands) leaves it standing.
			Tap(boulder);
			Assert.True(tools.activeSelf);
			GameWorld.Frames(60);
			DropOn(tools.GetComponentInChildren<ObstacleClearTool>(), boulder);
			Assert.False(tools.activeSelf);
			GameWorld.Frames(10);
			Assert.True(boulder != null);

			// With the shovel that a wheat harvest turns up (given here), it is cleared: stone, coins and xp.
			Currency.Add("Shovel", 1, "test");
			int coins = Currency.GetCount("coins");
			int xp = Currency.GetCount("xp");
			Tap(boulder);
			DropOn(tools.GetComponentInChildren<ObstacleClearTool>(), boulder);
			Assert.Equal(0, Currency.GetCount("Shovel"));
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("stone") == 1 && Currency.GetCount("coins") == coins + 10));
			Assert.Equal(xp + 2, Currency.GetCount("xp"));
			Assert.True(boulder == null);
		}

		// Rules the jobs rest on.

		[Fact]
		public void APlacedObjectIsMovedTurnedStoredAndSold() { GameWorld.Run(EditPlaced); }

		static void EditPlaced()
		{
			GameWorld.Start();
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));

			// Held, it is edited: it follows the finger, turns, and a cancel puts it back.
			Vector3 at = OnScreen(plot.transform.position);
			Input.Press(0, at.x, at.y);
			Assert.True(GameWorld.RunFor(5, () => SVGameStateManager.Instance.CurrentState() == EditState.Instance));
			Drag(at, OnScreen(new Vector3(14f, 0f, 8f)));
			Assert.Equal(new Vector3(14f, 0f, 8f), plot.transform.position);
			Press("Rotate");
			Assert.Equal(90f, plot.transform.eulerAngles.y, 3);
			Press("Cancel");
			Assert.Equal(new Vector3(10f, 0f, 4f), plot.transform.position);
			Assert.Equal(0f, plot.transform.eulerAngles.y, 3);
			Assert.Same(PlayState.Instance, SVGameStateManager.Instance.CurrentState());

			// Stored, it leaves the farm for the back porch, and the market places it again for free.
			Input.Press(0, at.x, at.y);
			Assert.True(GameWorld.RunFor(5, () => SVGameStateManager.Instance.CurrentState() == EditState.Instance));
			Input.Release(0);
			Press("Store");
			GameWorld.Frames(2);
			Assert.True(plot == null);
			Assert.Equal(1, BackPorchManager.Instance.GetStoredCount("farm_plot"));
			int coins = Currency.GetCount("coins");
			plot = Buy("farm_plot", new Vector3(13f, 0f, 4f));
			Assert.Equal(0, BackPorchManager.Instance.GetStoredCount("farm_plot"));
			Assert.Equal(coins, Currency.GetCount("coins"));

			// Sold, it pays its sell price.
			at = OnScreen(plot.transform.position);
			Input.Press(0, at.x, at.y);
			Assert.True(GameWorld.RunFor(5, () => SVGameStateManager.Instance.CurrentState() == EditState.Instance));
			Input.Release(0);
			Press("Sell");
			GameWorld.Frames(2);
			Assert.True(plot == null);
			Assert.Equal(coins + 5, Currency.GetCount("coins"));
		}

		[Fact]
		public void APurchaseWithoutTheCoinsIsGivenUp() { GameWorld.Run(BuyWithoutCoins); }

		static void BuyWithoutCoins()
		{
			GameWorld.Start();
			Currency.Remove("coins", 95, "test");
			GameObject plot = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			CloseOutOfResource();
			Assert.True(plot == null);
			Assert.Equal(5, Currency.GetCount("coins"));
			Assert.Equal(0, SVPlayer.Instance.GetInventory("items").GetCount("farm_plot"));
			Assert.Same(PlayState.Instance, SVGameStateManager.Instance.CurrentState());
		}

		[Fact]
		public void ASavedFarmKeepsWhereAndHowItsObjectsStand()
		{
			string save = Path.Combine(Path.GetTempPath(), "FarmTests-" + System.Guid.NewGuid().ToString("N"));
			GameWorld.Run(PlaceTurnedAndSave, save);
			GameWorld.Run(LoadTurned, save);
		}

		static void PlaceTurnedAndSave()
		{
			GameWorld.Start();
			Buy("farm_plot", new Vector3(10f, 0f, 4f), false);
			Press("Rotate");
			Press("Confirm");
			Assert.True(SVGameManager.Instance.InterruptAndSaveUserBlob());
		}

		static void LoadTurned()
		{
			GameWorld.Start();
			GameObject plot = SVEntitiesManager.GetWorldEntitiesByGroupName("crops").Single(p => p.name != "FirstPlot");
			Assert.Equal(new Vector3(10f, 0f, 4f), plot.transform.position);
			Assert.Equal(90f, plot.transform.eulerAngles.y, 3);
			// Its cells are taken: another plot is not put down on them.
			GameObject other = Buy("farm_plot", new Vector3(10f, 0f, 4f));
			Assert.Same(other, EntityPlacementController.Instance.SelectedEntity);
		}
	}
}
