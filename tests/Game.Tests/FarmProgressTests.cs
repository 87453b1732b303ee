/*
 * Plays the farm's progression systems through the shipped game. Each fact hands a static job to
 * GameWorld.Run. The job calls GameWorld.Start, pins counts with Hold, then acts as the player
 * (Buy, Tap, Press, Open) or calls a manager's Instance directly, and asserts on counts and
 * states. Hold must come after Start, because it overwrites what the new game gave. Delayed
 * rewards arrive only after GameWorld.Frames or RunFor advance the game, so asserts on them follow
 * those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The farm's jobs beyond crops: quests, the workshop, land, storage, achievements, orders, mastery
	// and levels, each played from the start with the shipped content.
	public class FarmProgressTests
	{
		// What the player holds of the item, whatever the new game started with.
		static void Hold(string item, int amount)
		{
			// This sets an absolute count rather than adding, so later asserts count from a known
			// value.
			Currency.ForceSet(item, amount);
		}

		// The quest log, opened from the HUD's quests button, and the dialog of its quest's cell.
		static SVQuestDialog OpenQuest(string questId)
		{
			Press(SVUIManager.Instance.CurrentHud, "btn-quests");
			// Single fails the job if the quest has no cell in the log, or more than one.
			QuestLogCell cell = Open<QuestLog>().GetComponentsInChildren<QuestLogCell>().Single(c => c.Quest.id == questId);
			Press(cell);
			return Open<SVQuestDialog>();
		}

		[Fact]
		public void AQuestIsCompletedFromPlayAndItsRewardLevelsUp() { GameWorld.Run(QuestJob); }

		static void QuestJob()
		{
			GameWorld.Start();
			Hold("coins", 10);
			Hold("wheat", 1);
			Hold("xp", 0);
			List<int> levels = new List<int>();
			// Records the level of every LevelUp, so the list later shows exactly one level-up, to
			// level 2.
			SVLevelManager.LevelUp += (manager, level) => levels.Add(level.level);
			GenericCropStage plot = Buy("farm_plot", new Vector3(10f, 0f, 4f)).GetComponent<GenericCropStage>();
			ProtoQuest quest = SVQuestManager.Instance.GetQuest("quest_harvest_wheat");
			Assert.Equal(ProtoQuestState.Active, quest.runtimeState);

			// Its task is not done: the quest shows its progress and stays active.
			SVQuestDialog dialog = OpenQuest(quest.id);
			Assert.Equal(SVQuestDialogType.ACTIVE, dialog.DialogType);
			Press(dialog.CloseButton);
			Assert.Equal(ProtoQuestState.Active, quest.runtimeState);
			CloseDialogs();

			// The seed dropped on the plot, grown, and harvested with the harvest tool.
			HarvestWheat(plot.gameObject);
			GameWorld.Frames(200);
			// Worked: 1 wheat held, 1 sown and 2 harvested leaves 2 in hand. The task's progress
			// is also 2, and the harvest alone does not raise the level.
			Assert.Equal(2, Currency.GetCount("wheat"));
			Assert.Equal(2, quest.tasks[0].runtimeProgress);
			Assert.Equal(1, SVLevelManager.Instance.Level);

			// With the task done, the dialog opens as COMPLETE. Closing it is what completes the
			// quest, pays the coins, raises the level to 2 and activates the next quest.
			dialog = OpenQuest(quest.id);
			Assert.Equal(SVQuestDialogType.COMPLETE, dialog.DialogType);
			Press(dialog.CloseButton);
			Assert.Equal(ProtoQuestState.Complete, quest.runtimeState);
			Assert.Equal(25, Currency.GetCount("coins"));
			Assert.Equal(2, SVLevelManager.Instance.Level);
			Assert.Equal(new[] { 2 }, levels);
			Assert.Equal(ProtoQuestState.Active, SVQuestManager.Instance.GetState("quest_bake_bread"));

			// The next quest's task bought out with cash shows done at once, with no buy-out left.
			Hold("cash", 5);
			// The log opened for the wheat quest is still up, so its bread cell is pressed
			// directly rather than through OpenQuest. Worked: the buy-out takes cash from 5 to 3.
			Press(Open<QuestLog>().GetComponentsInChildren<QuestLogCell>().Single(c => c.Quest.id == "quest_bake_bread"));
			QuestStatusDialogCell task = Open<SVQuestDialog>().GetComponentInChildren<QuestStatusDialogCell>();
			Press(task.BuyoutButton);
			Assert.Equal(3, Currency.GetCount("cash"));
			Assert.Equal("1/1", task.ProgressLabel.text);
			Assert.False(task.BuyoutButton.gameObject.activeSelf);
		}

		[Fact]
		public void TheWorkshopCraftsAndItsGoodIsCollected() { GameWorld.Run(WorkshopJob); }

		static void WorkshopJob()
		{
			GameWorld.Start();
			Hold("coins", 20);
			Hold("wheat", 1);
			GameObject bakery = Buy("workshop_bakery", new Vector3(10f, 0f, 4f));
			WorkshopCollect workshop = bakery.GetComponent<WorkshopCollect>();
			Assert.Equal(0, Currency.GetCount("coins"));

			// Tapping the bakery's Touch child opens the crafting dialog with bread selected
			// first.
			Tap(bakery.transform.Find("Touch").gameObject);
			CraftingDialog crafting = Open<CraftingDialog>();
			Assert.Equal(new[] { "bread", "pie" }, crafting.Recipes);
			Assert.Equal("bread", crafting.SelectedItemId);

			// One wheat is short of bread's two: nothing is made, and the missing wheat is offered.
			Press(crafting.CraftButton);
			// With one wheat the workshop stays None and keeps the wheat. The out-of-resource
			// dialog must be closed before crafting again.
			Assert.Equal(WorkshopCollectState.None, workshop.QueryCurrentState);
			Assert.Equal(1, Currency.GetCount("wheat"));
			Press(Open<OutOfResourceDialog>(), "Close");

			// Worked: 1 + 1 = 2 wheat, and the bread uses both, leaving 0.
			Currency.Add("wheat", 1);
			Press(crafting.CraftButton);
			Assert.Equal(0, Currency.GetCount("wheat"));
			Assert.Equal(WorkshopCollectState.Working, workshop.QueryCurrentState);
			CloseDialogs();

			// RunFor returns whether the condition held within its limit of 5, so a workshop that
			// never finishes fails here rather than at the collect.
			Assert.True(GameWorld.RunFor(5, () => workshop.QueryCurrentState == WorkshopCollectState.AllDone));
			Tap(bakery.transform.Find("Touch").gameObject);
			GameWorld.Frames(200);
			Assert.Equal(1, Currency.GetCount("bread"));
			Assert.Equal(WorkshopCollectState.None, workshop.QueryCurrentState);
		}

		[Fact]
		public void LandIsBought() { GameWorld.Run(LandJob); }

		static void LandJob()
		{
			GameWorld.Start();
			LandExpansionManager land = LandExpansionManager.Instance;
			ProtoLandExpansion next = land.GetLandExpansion("expansion_1_0");
			// The starting land is already owned, and the ground at (20, 0, 5) belongs to
			// expansion_1_0, which the taps target.
			Assert.True(land.IsPurchased("expansion_0_0"));
			Assert.Equal("expansion_1_0", land.GetId(new Vector3(20f, 0f, 5f)));
			Hold("coins", 20);
			Hold("nails", 0);
			int askedForCoins = 0;
			SVEngineNotifications.NeedMoreSoftCurrency += (a, b, c, d) => askedForCoins++;

			// A tap on the ground of the plot that is not the player's yet.
			Tap(next.position);
			LandExpansionDialog panel = Open<GenericLockedPanel>().LandExpansionScript;
			Assert.Equal("30", panel.CostLabel.text);

			// 20 coins are short of 30: the player is asked for more (the store) and the land stays
			// locked; the player leaves the store and the panel.
			Press(panel.BuyButton);
			// Worked: 20 coins against a cost of 30 raises one request, opens the store dialog and
			// takes nothing.
			Assert.Equal(1, askedForCoins);
			Assert.False(land.IsPurchased("expansion_1_0"));
			Assert.Equal(20, Currency.GetCount("coins"));
			Assert.NotNull(Open<IAPv2Dialog>());
			CloseDialogs();
			Assert.Same(PlayState.Instance, SVGameStateManager.Instance.CurrentState());

			// Worked: 20 + 15 = 35 coins, 30 paid, 5 left. The one nail the land gives arrives
			// only after the frames.
			Currency.Add("coins", 15);
			Tap(next.position);
			Press(Open<GenericLockedPanel>().LandExpansionScript.BuyButton);
			Assert.True(land.IsPurchased("expansion_1_0"));
			Assert.Equal(5, Currency.GetCount("coins"));
			Assert.Null(Open<GenericLockedPanel>());
			GameWorld.Frames(200);
			Assert.Equal(1, Currency.GetCount("nails"));
		}

		[Fact]
		public void TheSiloIsUpgraded() { GameWorld.Run(SiloJob); }

		static void SiloJob()
		{
			GameWorld.Start();
			Hold("coins", 10);
			GameObject silo = Buy("Silo_01", new Vector3(10f, 0f, 4f));
			Assert.True(SiloManager.Instance.isSiloPlaced());
			Assert.True(SiloManager.Instance.isSiloBuilt());
			Hold("nails", 1);
			List<FarmStorageType> upgraded = new List<FarmStorageType>();
			SVGameNotifications.StorageUpgrade += type => upgraded.Add(type);

			Tap(silo);
			StorageUpgradeDialog dialog = Open<StorageUpgradeDialog>();
			// The label reads held/needed: one nail of the two the silo's next level asks for.
			Assert.Equal("1/2", dialog.Guide.UpgradeRequirements[0].CountLabel.text);

			// One nail of two: the silo stays as it is and the missing nail is offered.
			Press(dialog.UpgradeButton);
			Assert.Equal(1, SiloManager.Instance.Level);
			Press(Open<OutOfResourceDialog>(), "Close");

			Currency.Add("nails", 1);
			Press(dialog.UpgradeButton);
			// Worked: 1 + 1 = 2 nails, both spent. The silo reaches level 2 with a 100-item limit
			// and raises StorageUpgrade once, for the silo.
			Assert.Equal(2, SiloManager.Instance.Level);
			Assert.Equal(100, FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Silo));
			Assert.Equal(0, Currency.GetCount("nails"));
			Assert.Equal(new[] { FarmStorageType.Silo }, upgraded);
			Assert.False(dialog.UpgradeButton.gameObject.activeSelf);
		}

		[Fact]
		public void AnAchievementIsCollected() { GameWorld.Run(AchievementJob); }

		static void AchievementJob()
		{
			GameWorld.Start();
			Hold("cash", 0);
			Hold("nails", 0);
			GameObject button = HUD.getHUDElementByName("btn-achievements");
			Press(button);
			// The true argument takes inactive cards too, so the baker card is found whatever its
			// state.
			CastleKeepAchievementCard baker = Open<CastleKeepDialog>().GetComponentsInChildren<CastleKeepAchievementCard>(true).First(c => c.Achievement.id == "ach_baker");

			// Not yet complete: nothing to collect.
			Assert.False(baker.CollectButton.gameObject.activeInHierarchy);
			Assert.False(SVAchievementManager.Instance.IsCollected("ach_baker"));

			// One bread completes ach_baker. The dialog is closed and opened again so the card is
			// fetched afresh with its collect button.
			Currency.Add("bread", 1);
			GameWorld.RunFor(4, () => SVAchievementManager.Instance.IsComplete("ach_baker"));
			CloseDialogs();
			Press(button);
			baker = Open<CastleKeepDialog>().GetComponentsInChildren<CastleKeepAchievementCard>(true).First(c => c.Achievement.id == "ach_baker");
			Press(baker.CollectButton);
			Assert.False(baker.CollectButton.gameObject.activeInHierarchy);
			Assert.True(SVAchievementManager.Instance.IsCollected("ach_baker"));
			// Collecting pays 5 cash and 2 nails from zero. A second Collect returns false and
			// pays nothing more.
			Assert.Equal(5, Currency.GetCount("cash"));
			Assert.Equal(2, Currency.GetCount("nails"));
			Assert.False(SVAchievementManager.Instance.Collect("ach_baker"));
			Assert.Equal(5, Currency.GetCount("cash"));
		}

		[Fact]
		public void AnOrderIsFilled() { GameWorld.Run(OrderJob); }

		static void OrderJob()
		{
			GameWorld.Start();
			Hold("coins", 5);
			Hold("xp", 0);
			Hold("wheat", 0);
			GameObject board = Buy("orderboard_building", new Vector3(10f, 0f, 4f));
			Tap(board.transform.Find("Touch").gameObject);
			OrderboardViewModel dialog = Open<OrderboardViewModel>();
			UpdateableOrderDetailViewModel detail = dialog.GetComponentInChildren<UpdateableOrderDetailViewModel>();
			Assert.Equal("wheat", detail.Tasks[0].ItemId);
			Assert.Equal(2, detail.Tasks[0].Quantity);
			GameObject deliver = detail.transform.Find("btn-deliver").gameObject;

			// Without the wheat the order stays open and the wheat is offered.
			Press(deliver);
			Assert.True(OrderboardManager.Instance.GetSpecificOrder("Default_Orderboard_01", 0).IsActive);
			Press(Open<OutOfResourceDialog>(), "Close");

			Currency.Add("wheat", 3);
			Press(deliver);
			// Worked: 3 wheat, 2 delivered, 1 left. Delivery closes the board and adds one to the
			// ob_OrdersFilled flag, and the coin and xp rewards arrive after the frames.
			Assert.Equal(1, Currency.GetCount("wheat"));
			Assert.Null(Open<OrderboardViewModel>());
			Assert.Equal(1, InventoryHelper.Flags.GetCount("ob_OrdersFilled"));
			GameWorld.Frames(200);
			Assert.Equal(15, Currency.GetCount("coins"));
			Assert.Equal(5, Currency.GetCount("xp"));
		}

		/// <summary>
		/// Builds a quest that starts and spawns on its own and is visible. Its one task's id is
		/// the quest id plus "_0", and history defaults to false.
		/// </summary>
		static ProtoQuest TestQuest(string id, QuestTaskType type, string subtype, string param, int amount, bool history = false)
		{
			ProtoQuest quest = new ProtoQuest { id = id, autoStart = true, autoSpawn = true, visible = true };
			ProtoQuestTask task = new ProtoQuestTask(id + "_0", id) { type = type, subtype = subtype, param = param, amount = amount, history = history };
			quest.tasks = new[] { task };
			return quest;
		}

		[Fact]
		public void QuestTasksCountTheDoingsOfTheirKindOnly() { GameWorld.Run(QuestTaskRules); }

		static void QuestTaskRules()
		{
			GameWorld.Start();
			Hold("coins", 40);
			Hold("nails", 2);
			// spend targets a coin change of -5, flag counts stamps in the flags inventory, held
			// (with history) counts nails in currency, and land waits for expansion_1_0.
			ProtoQuest spend = TestQuest("test_spend", QuestTaskType.ResourceChanged, null, "coins", -5);
			ProtoQuest flag = TestQuest("test_flag", QuestTaskType.ResourceChanged, "flags", "stamp", 2);
			ProtoQuest held = TestQuest("test_held", QuestTaskType.ResourceChanged, "currency", "nails", 3, true);
			ProtoQuest land = TestQuest("test_land", QuestTaskType.LandExpansion, null, "expansion_1_0", 1, true);
			foreach (ProtoQuest quest in new[] { spend, flag, held, land })
			{
				SVQuestManager.Instance.AddDynamicQuest(quest);
			}
			GameWorld.Frames(3);
			Assert.All(new[] { spend, flag, held, land }, quest => Assert.Equal(ProtoQuestState.Active, quest.runtimeState));
			// A task with history starts from what the player already holds.
			Assert.Equal(2, held.tasks[0].runtimeProgress);
			// The land task has history too, but expansion_1_0 is not owned yet, so it starts at
			// 0.
			Assert.Equal(0, land.tasks[0].runtimeProgress);

			// Coins earned do not count towards spending; coins spent do. The same item in another
			// inventory, or another item, counts for nothing.
			Currency.Add("coins", 10);
			Currency.Remove("coins", 3);
			InventoryHelper.Flags.Add("stamp", 1);
			Currency.Add("stamp", 5);
			InventoryHelper.Flags.Add("other", 4);
			// Only the removal of 3 counts for spend, and only the one stamp in flags counts for
			// flag. held goes from 2 to 3 with the added nail.
			Assert.Equal(-3, spend.tasks[0].runtimeProgress);
			Assert.Equal(1, flag.tasks[0].runtimeProgress);
			Currency.Add("nails", 1);
			Assert.Equal(3, held.tasks[0].runtimeProgress);

			Currency.Remove("coins", 4);
			InventoryHelper.Flags.Add("stamp", 3);
			Assert.True(LandExpansionManager.Instance.Purchase(LandExpansionManager.Instance.GetLandExpansion("expansion_1_0")));
			GameWorld.Frames(3);
			// Progress stops at the task's amount: spend would reach -3 - 4 = -7 but reads -5, and
			// flag would reach 1 + 3 = 4 but reads 2.
			Assert.Equal(-5, spend.tasks[0].runtimeProgress);
			Assert.Equal(2, flag.tasks[0].runtimeProgress);
			Assert.Equal(1, land.tasks[0].runtimeProgress);
			Assert.True(SVQuestManager.Instance.CheckQuest(spend) && SVQuestManager.Instance.CheckQuest(flag) && SVQuestManager.Instance.CheckQuest(land));
		}

		[Fact]
		public void StorageLandAndCraftingRefuseWhatThePlayerCannotPay() { GameWorld.Run(RefusalRules); }

		static void RefusalRules()
		{
			GameWorld.Start();
			FarmStorageManager storage = FarmStorageManager.Instance;
			LandExpansionManager land = LandExpansionManager.Instance;

			// The barn: a delete takes no more than it holds; the top level takes no upgrade.
			Hold("nails", 3);
			List<string> deleted = new List<string>();
			SVGameNotifications.OnStorageDeleteResource += (type, item, amount) => deleted.Add(type + " " + item + " " + amount);
			// Deleting 4 nails when 3 are held is refused and raises no event. Deleting 1 raises
			// one event, with its type, item and amount joined by spaces.
			Assert.False(storage.DeleteItem(FarmStorageType.Barn, "nails", 4));
			Assert.True(storage.DeleteItem(FarmStorageType.Barn, "nails", 1));
			Assert.Equal(new[] { "Barn nails 1" }, deleted);
			Assert.True(storage.Upgrade(FarmStorageType.Barn));
			// After one upgrade the barn has no further requirements, so Upgrade and BuyAndUpgrade
			// both refuse, and VaultManager stays at level 2.
			Assert.Null(storage.LevelUpRequirements(FarmStorageType.Barn));
			Assert.False(storage.Upgrade(FarmStorageType.Barn));
			Assert.False(storage.BuyAndUpgrade(FarmStorageType.Barn));
			Assert.Equal(2, VaultManager.Instance.Level);

			// Missing nails bought with premium currency: refused without enough of it.
			Hold("nails", 0);
			Hold("cash", 3);
			// The silo's two missing nails are bought with cash: 3 cash is refused, while 4 is
			// accepted and spent down to 0.
			Assert.False(storage.BuyAndUpgrade(FarmStorageType.Silo));
			Hold("cash", 4);
			Assert.True(storage.BuyAndUpgrade(FarmStorageType.Silo));
			Assert.Equal(0, Currency.GetCount("cash"));

			// Land far from the player's own is refused until the land between is bought.
			Hold("coins", 100);
			List<string> warned = new List<string>();
			LandExpansionManager.OnViewAdjacentWarn += expansion => warned.Add(expansion.id);
			// expansion_2_0 is refused with a warning until expansion_1_0 is bought. Worked: 100 -
			// 30 - 60 leaves 10 coins.
			Assert.False(land.Purchase(land.GetLandExpansion("expansion_2_0")));
			Assert.Equal(new[] { "expansion_2_0" }, warned);
			Assert.True(land.Purchase(land.GetLandExpansion("expansion_1_0")));
			Assert.False(land.Purchase(land.GetLandExpansion("expansion_1_0")));
			Assert.True(land.Purchase(land.GetLandExpansion("expansion_2_0")));
			Assert.Equal(10, Currency.GetCount("coins"));

			// A recipe's missing ingredients are bought with premium currency, at most the cap.
			Hold("bread", 1);
			Hold("cash", 1);
			Dictionary<string, int> recipe = new Dictionary<string, int> { { "bread", 3 } };
			// The recipe needs 3 bread and 1 is held, so 2 are missing. With 1 cash the work is
			// refused and the bread is kept.
			Assert.False(CraftingManager.Instance.StartWork("workshop_bakery#9", recipe, 60, "pie", 1, 2, 20));
			Assert.Equal(1, Currency.GetCount("bread"));
			Hold("cash", 5);
			// With 5 cash and 3 as the last argument, the work starts, all bread is used, and cash
			// drops by 3 to 2. One job runs under the workshop's name.
			Assert.True(CraftingManager.Instance.StartWork("workshop_bakery#9", recipe, 60, "pie", 1, 2, 3));
			Assert.Equal(0, Currency.GetCount("bread"));
			Assert.Equal(2, Currency.GetCount("cash"));
			Assert.Single(CraftingManager.Instance.GetJobsByName("workshop_bakery#9"));
		}

		[Fact]
		public void MasteryCountsWhatDoobersBringAndPaysItsSellBonus() { GameWorld.Run(MasteryRules); }

		static void MasteryRules()
		{
			GameWorld.Start();
			MasteryManager mastery = MasteryManager.Instance;
			Hold("coins", 0);
			// Five bread added directly, though tagged CraftFinish, give no tier (-1). The two
			// brought by a doober reach tier 0.
			Currency.Add("bread", 5, "CraftFinish");
			Assert.Equal(-1, mastery.GetMasteryTierNumberForItem("bread"));
			UIHelper.DooberReward("bread", 2, Vector3.zero);
			GameWorld.Frames(200);
			Assert.Equal(0, mastery.GetMasteryTierNumberForItem("bread"));
			// Tier 0 brings 10 coins and a sell bonus of 10 on a price of 100.
			Assert.Equal(10, Currency.GetCount("coins"));
			Assert.Equal(10, MasteryManager.CalculateBonusCoins("bread", 100));
			UIHelper.DooberReward("bread", 5, Vector3.zero);
			GameWorld.Frames(200);
			Assert.Equal(1, mastery.GetMasteryTierNumberForItem("bread"));
			// The second tier is a doober boost, not a sell bonus.
			Assert.Equal(10, MasteryManager.CalculateBonusCoins("bread", 100));
		}
	}
}
