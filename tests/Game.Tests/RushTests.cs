using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Zdk.Services.Common;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// Rushing a growing crop from the prompt that a tap on it opens (gems, a speed seed, a boost's free
	// seed, the gem spend confirmation), a working mill rushed at home and sped on a friend's farm, a
	// working habitat rushed, and a workshop's queue collected from its pick and its working good rushed
	// from its crafting dialog, each played from the start with the shipped content.
	public class RushTests
	{
		// A plot bought at the spot, sown with corn (6 s to grow) from the seed window.
		static GenericCropStage SowCorn(Vector3 at)
		{
			Currency.ForceSet("coins", 100);
			Currency.ForceSet("corn", 3);
			GameObject plot = Buy("farm_plot", at);
			Tap(plot);
			DropOn(SeedDragController.Instance.SeedWindow.GetComponentsInChildren<CropSeedCell>().First(c => c._protoCrop.id == "crop_corn")._cellModel, plot);
			GenericCropStage crop = plot.GetComponent<GenericCropStage>();
			Assert.Equal(GenericCropState.Seeded, crop.CurrentState);
			return crop;
		}

		// The prompt that a tap on the growing crop opens.
		static GameObject TapGrowing(GenericCropStage crop)
		{
			Tap(crop.gameObject);
			PickWindow window = Shown<PickWindow>();
			Assert.NotNull(window);
			return window.ContentAnchor.transform.GetChild(0).gameObject;
		}

		static bool Shows(GameObject prompt, string label)
		{
			return UIHelper.FindInChildren(prompt, label).activeInHierarchy;
		}

		[Fact]
		public void AGrowingCropIsRushedWithGemsAndWithoutThemTheStoreIsOffered() { GameWorld.Run(GemRush); }

		static void GemRush()
		{
			GameWorld.Start();
			GenericCropStage crop = SowCorn(new Vector3(10f, 0f, 4f));
			Currency.ForceSet("cash", 0);

			// No cash: nothing is finished, and the store is offered.
			GameObject prompt = TapGrowing(crop);
			Assert.StartsWith("PickWindowSpeedSeed", prompt.name);
			Press(prompt, "btn-action");
			Press(Open<OutOfCurrencyDialog>().StoreButton.gameObject);
			Assert.NotNull(Open<IAPv2Dialog>());
			CloseDialogs();
			Assert.Equal(GenericCropState.Seeded, crop.CurrentState);

			// With cash: one is paid and the corn is grown at once.
			Currency.ForceSet("cash", 3);
			Press(TapGrowing(crop), "btn-action");
			Assert.Equal(GenericCropState.Grown, crop.CurrentState);
			Assert.Equal(2, Currency.GetCount("cash"));
			Assert.Null(Shown<PickWindow>());
		}

		[Fact]
		public void WithTheSpendConfirmationOnARushIsPaidOnTheSecondPressOnly() { GameWorld.Run(ConfirmedRush); }

		static void ConfirmedRush()
		{
			GameWorld.Start();
			PlayerPrefs.SetInt(InventoryHelper.GEM_SPEND_CONFIRM_PREF_KEY, 1);
			GenericCropStage first = SowCorn(new Vector3(10f, 0f, 4f));
			GenericCropStage second = SowCorn(new Vector3(14f, 0f, 4f));
			Currency.ForceSet("cash", 3);

			// One press, then the player turns to another crop: nothing is paid.
			Press(TapGrowing(first), "btn-action");
			Assert.Equal(3, Currency.GetCount("cash"));
			GameObject prompt = TapGrowing(second);
			Assert.Equal(3, Currency.GetCount("cash"));
			Assert.Equal(GenericCropState.Seeded, first.CurrentState);

			// Pressed again: confirmed and paid.
			Press(prompt, "btn-action");
			Assert.Equal(GenericCropState.Seeded, second.CurrentState);
			Press(prompt, "btn-action");
			Assert.Equal(GenericCropState.Grown, second.CurrentState);
			Assert.Equal(2, Currency.GetCount("cash"));
			Assert.Equal(GenericCropState.Seeded, first.CurrentState);
		}

		[Fact]
		public void ASpeedSeedFinishesAGrowingCropAfterTheSeedsIntro() { GameWorld.Run(SpeedSeed); }

		static void SpeedSeed()
		{
			GameWorld.Start();
			GenericCropStage crop = SowCorn(new Vector3(10f, 0f, 4f));
			Currency.ForceSet("speedseed", 0);
			int cash = Currency.GetCount("cash");

			// The first press shows the seeds' intro, which grants the starting seeds; the crop grows on.
			GameObject prompt = TapGrowing(crop);
			Press(prompt, "btn-seed");
			Press(Open<SpeedSeedIntroDialog>(), "btn-close");
			Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("speedseed") == 5, backToBack: true));
			Assert.Equal(GenericCropState.Seeded, crop.CurrentState);

			Press(prompt, "btn-seed");
			Assert.Equal(GenericCropState.Grown, crop.CurrentState);
			Assert.Equal(4, Currency.GetCount("speedseed"));
			Assert.Equal(cash, Currency.GetCount("cash"));
		}

		[Fact]
		public void DuringTheFarmBoostASpeedSeedIsFree() { GameWorld.Run(BoostedSeed); }

		static void BoostedSeed()
		{
			GameWorld.Start();
			InventoryHelper.SetFlag("speedSeedFTUE", 1);
			Currency.ForceSet("speedseed", 2);
			Currency.ForceSet("cash", 2);
			GenericCropStage crop = SowCorn(new Vector3(10f, 0f, 4f));
			GameObject prompt = TapGrowing(crop);
			Assert.True(Shows(prompt, "lbl-FinishForZ"));
			Assert.False(Shows(prompt, "lbl-Free"));

			// The farm boost, bought from its card among the messages of the day.
			Press(SVUIManager.Instance.CurrentHud, "btn-motd/Button");
			Press(Shown<BoostMOTDViewModel>(), "btn-open");
			Press(Open<BoostViewModel>(), "Slot0/btn-buy");
			Assert.NotNull(BoostManager.GetActiveBoostById("boost_farm_grow"));

			prompt = TapGrowing(crop);
			Assert.False(Shows(prompt, "lbl-FinishForZ"));
			Assert.True(Shows(prompt, "lbl-Free"));
			Press(prompt, "btn-seed");
			Assert.Equal(GenericCropState.Grown, crop.CurrentState);
			Assert.Equal(2, Currency.GetCount("speedseed"));
		}

		[Fact]
		public void AWorkingMillIsRushedWithGems() { GameWorld.Run(MillRush); }

		static void MillRush()
		{
			GameWorld.Start();
			Currency.ForceSet("corn", 1);
			Currency.ForceSet("cash", 3);
			GameObject mill = Buy("feed_mill", new Vector3(10f, 0f, 4f));
			MillStage stage = mill.GetComponent<MillStage>();
			Tap(mill);
			DropOn(MillRecipeDragController.Instance.SeedWindow.GetComponentsInChildren<MillRecipeCell>().First(c => c.LootItem == "cow_feed").GetComponentInChildren<CritterHabitatFeedTool>(), mill);
			Assert.Equal(MillStageState.Active, stage.CurrentState);

			Tap(mill);
			Press(Shown<PickWindow>().ContentAnchor.transform.GetChild(0).gameObject, "btn-action");
			Assert.Equal(MillStageState.Done, stage.CurrentState);
			Assert.Equal(2, Currency.GetCount("cash"));
		}

		[Fact]
		public void ASpeedSeedIsUsedOnAFriendsWorkingMill() { GameWorld.Run(FriendsMill); }

		static void FriendsMill()
		{
			GameWorld.Start();
			// Ann's saved game (as her device uploaded it): her mill began its cow feed (5 s) just now.
			Dictionary<string, object> annsGame = new Dictionary<string, object>
			{
				{ "SVEntityChunkManager", new Dictionary<string, object> { { "entities", new List<object>
				{
					new Dictionary<string, object> { { "p", "feed_mill" }, { "n", "AnnsMill" }, { "x", 10.0 }, { "y", 0.0 }, { "z", 4.0 }, { "s", 1.0 } }
				} } } },
				{ "MillStage@AnnsMill", new Dictionary<string, object> { { "uniqueId", "multistage#7" }, { "activeRecipe", 1L }, { "startTime", SVTime.CurrentUnix() } } }
			};
			Storage.Store("userblob", Convert.ToBase64String(Ionic.Zlib.ZlibStream.CompressBuffer(System.Text.Encoding.UTF8.GetBytes(Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(annsGame)))), "2002");
			VisitAnnWithSpeedSeeds("2002");
			MillStage mill = UnityEngine.Object.FindObjectsOfType<MillStage>().Single();
			Assert.Equal(MillStageState.Active, mill.CurrentState);

			Tap(mill.gameObject);
			GameObject prompt = Shown<PickWindow>().ContentAnchor.transform.GetChild(0).gameObject;
			Assert.StartsWith("PickWindowVisitSpeedSeed", prompt.name);
			Press(prompt, "btn-seed");
			Assert.Equal(4, Currency.GetCount("speedseed"));
			string cas;
			Assert.Contains("\"speedSeed\":\"multistage#7\"", Storage.Get("friendAppend", "2002", out cas));
		}

		[Fact]
		public void BothGoodsOfAWorkshopQueueAreCollected() { GameWorld.Run(WorkshopQueue); }

		static void WorkshopQueue()
		{
			GameWorld.Start();
			Currency.ForceSet("coins", 20);
			Currency.ForceSet("wheat", 4);
			Currency.ForceSet("bread", 0);
			GameObject bakery = Buy("workshop_bakery", new Vector3(10f, 0f, 4f));
			WorkshopCollect workshop = bakery.GetComponent<WorkshopCollect>();
			Tap(bakery.transform, "Touch");
			CraftingDialog crafting = Open<CraftingDialog>();
			Press(crafting.CraftButton.gameObject);
			Press(crafting.CraftButton.gameObject);
			Assert.Equal(2, workshop.GetCurrentJobs().Count);
			CloseDialogs();

			// The first good is collected by a tap on the bakery; the second from its pick over it.
			Assert.True(GameWorld.RunFor(10, () => workshop.QueryCurrentState == WorkshopCollectState.AllDone));
			Tap(bakery.transform, "Touch");
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("bread") == 1, backToBack: true));
			Assert.Equal(WorkshopCollectState.AllDone, workshop.QueryCurrentState);
			Assert.True(GameWorld.RunFor(2, () => Shown<SVGuitarPick>() != null));
			Press(Shown<SVGuitarPick>().gameObject);
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("bread") == 2, backToBack: true));
			Assert.Equal(WorkshopCollectState.None, workshop.QueryCurrentState);
		}

		[Fact]
		public void AWorkingHabitatIsRushedWithGemsFromThePromptItsTapOpens() { GameWorld.Run(HabitatRush); }

		static void HabitatRush()
		{
			GameWorld.Start();
			GameObject bought = FeedNewHabitat();
			CritterHabitat habitat = bought.GetComponentInChildren<CritterHabitat>();
			Currency.ForceSet("cash", 0);

			// No cash: nothing is finished, and the store is offered.
			Tap(bought);
			Press(Shown<PickWindow>().ContentAnchor.transform.GetChild(0).gameObject, "btn-action");
			Assert.NotNull(Open<OutOfCurrencyDialog>());
			CloseDialogs();
			Assert.Equal(CritterHabitatState.Active, habitat.CurrentState);

			// With cash: one is paid and the habitat is done at once.
			Currency.ForceSet("cash", 3);
			Tap(bought);
			Press(Shown<PickWindow>().ContentAnchor.transform.GetChild(0).gameObject, "btn-action");
			Assert.Equal(CritterHabitatState.Done, habitat.CurrentState);
			Assert.Equal(2, Currency.GetCount("cash"));
		}

		// The prompt that the rush button of the working bakery's crafting dialog opens.
		static GameObject RushPrompt(GameObject bakery)
		{
			Tap(bakery.transform, "Touch");
			Press(Open<CraftingDialog>().RushButton.gameObject);
			PickWindow window = Shown<PickWindow>();
			Assert.NotNull(window);
			return window.ContentAnchor.transform.GetChild(0).gameObject;
		}

		[Fact]
		public void AWorkingBakerysGoodIsRushedFromItsCraftingDialog() { GameWorld.Run(WorkshopRush); }

		static void WorkshopRush()
		{
			GameWorld.Start();
			Currency.ForceSet("coins", 20);
			Currency.ForceSet("wheat", 2);
			Currency.ForceSet("bread", 2);
			Currency.ForceSet("pie", 0);
			Currency.ForceSet("cash", 0);
			GameObject bakery = Buy("workshop_bakery", new Vector3(10f, 0f, 4f));
			WorkshopCollect workshop = bakery.GetComponent<WorkshopCollect>();
			Tap(bakery.transform, "Touch");
			CraftingDialog crafting = Open<CraftingDialog>();
			Assert.False(crafting.RushButton.gameObject.activeSelf);
			Press(crafting, "Recipes/Recipe_pie");
			Press(crafting.CraftButton.gameObject);
			Press(crafting.CraftButton.gameObject);

			// No cash: nothing is finished, and the store is offered. The rush shows once a good is made.
			Press(crafting.RushButton.gameObject);
			Press(Shown<PickWindow>().ContentAnchor.transform.GetChild(0).gameObject, "btn-action");
			Assert.NotNull(Open<OutOfCurrencyDialog>());
			CloseDialogs();
			Assert.Equal(new[] { CraftingJobState.Working, CraftingJobState.Idle }, workshop.GetCurrentJobs().Select(j => j.State));

			// With cash: the working pie is done for its cost (one) and collected; the second is made next.
			Currency.ForceSet("cash", 3);
			Press(RushPrompt(bakery), "btn-action");
			Assert.Equal(2, Currency.GetCount("cash"));
			Assert.Equal(new[] { CraftingJobState.Done, CraftingJobState.Working }, workshop.GetCurrentJobs().Select(j => j.State));
			Tap(bakery.transform, "Touch");
			Assert.True(GameWorld.RunFor(10, () => Currency.GetCount("pie") == 1, backToBack: true));
		}
	}
}
