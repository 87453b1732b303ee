using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The farm's jobs beyond crops: quests, the workshop, land, storage, achievements, orders, mastery
	// and levels, each played from the start with the shipped content.
	public class Farm2Tests
	{
		static SVInventory Currency { get { return InventoryHelper.Currency; } }

		// What the player holds of the item, whatever the new game started with.
		static void Hold(string item, int amount)
		{
			Currency.ForceSet(item, amount);
		}

		// A finger's tap on the screen where the farm's camera sees the point.
		static void Tap(Vector3 position)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(position);
			Input.Tap(p.x, p.y);
			GameWorld.Frames(3);
		}

		static void Tap(GameObject go)
		{
			Tap(go.transform.position);
		}

		// A tap on a button of the UI.
		static bool Click(Component button)
		{
			bool hit = UICamera.Click(button.gameObject);
			GameWorld.Frames(3);
			return hit;
		}

		static T Open<T>() where T : Component
		{
			return SVUIManager.Instance.GetOpenDialogByType<T>();
		}

		static int placed;

		// Buys a record in the market and places it on the farm, moved to a free spot of its own.
		static GameObject BuyAndPlace(string id)
		{
			EntityPlacementController placement = GameObject.Find("EntityPlacement").GetComponent<EntityPlacementController>();
			Market.OpenDialog(id);
			GameWorld.Frames(2);
			ButtonBuy buy = Open<Market>().GetComponentsInChildren<ButtonBuy>(true).First(b => ((ProtoData)b.buyableItem).id == id);
			Click(buy);
			placement.Move(new Vector3(4f + 3f * placed++, 0f, 4f));
			placement.Confirm();
			GameWorld.Frames(3);
			return SVEntitiesManager.GetWorldEntitiesByProtoId(id).Single();
		}

		[Fact]
		public void TheSiloIsUpgraded() { GameWorld.Run(SiloJob); }

		static void SiloJob()
		{
			GameWorld.Start();
			Hold("coins", 10);
			GameObject silo = BuyAndPlace("Silo_01");
			Assert.True(SiloManager.Instance.isSiloPlaced());
			Assert.True(SiloManager.Instance.isSiloBuilt());
			Hold("nails", 1);
			List<FarmStorageType> upgraded = new List<FarmStorageType>();
			SVGameNotifications.StorageUpgrade += type => upgraded.Add(type);

			Tap(silo);
			StorageUpgradeDialog dialog = Open<StorageUpgradeDialog>();
			Assert.Equal("1/2", dialog.Guide.UpgradeRequirements[0].CountLabel.text);

			// One nail of two: the silo stays as it is and the missing nail is offered.
			Click(dialog.UpgradeButton);
			Assert.Equal(1, SiloManager.Instance.Level);
			Assert.NotNull(Open<OutOfResourceDialog>());
			SVUIManager.Instance.CloseDialog(Open<OutOfResourceDialog>().gameObject);

			Currency.Add("nails", 1);
			Click(dialog.UpgradeButton);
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
			ButtonOpenAchievements button = new GameObject("btn-achievements").AddComponent<ButtonOpenAchievements>();
			button.dialogPrefab = SVUIManager.Instance.GetCustomDialogPrefab("CastleKeepDialog");
			Click(button);
			CastleKeepAchievementCard baker = Open<CastleKeepDialog>().GetComponentsInChildren<CastleKeepAchievementCard>(true).First(c => c.Achievement.id == "ach_baker");

			// Not yet complete: nothing to collect.
			Assert.False(Click(baker.CollectButton));
			Assert.False(SVAchievementManager.Instance.IsCollected("ach_baker"));

			Currency.Add("bread", 1);
			GameWorld.RunFor(4, () => SVAchievementManager.Instance.IsComplete("ach_baker"));
			SVUIManager.Instance.CloseAllDialogs();
			Click(button);
			baker = Open<CastleKeepDialog>().GetComponentsInChildren<CastleKeepAchievementCard>(true).First(c => c.Achievement.id == "ach_baker");
			Assert.True(Click(baker.CollectButton));
			Assert.True(SVAchievementManager.Instance.IsCollected("ach_baker"));
			Assert.Equal(5, Currency.GetCount("cash"));
			Assert.Equal(2, Currency.GetCount("nails"));
			Assert.False(SVAchievementManager.Instance.Collect("ach_baker"));
			Assert.Equal(5, Currency.GetCount("cash"));
		}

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
			Assert.Equal(0, land.tasks[0].runtimeProgress);

			// Coins earned do not count towards spending; coins spent do. The same item in another
			// inventory, or another item, counts for nothing.
			Currency.Add("coins", 10);
			Currency.Remove("coins", 3);
			InventoryHelper.Flags.Add("stamp", 1);
			Currency.Add("stamp", 5);
			InventoryHelper.Flags.Add("other", 4);
			Assert.Equal(-3, spend.tasks[0].runtimeProgress);
			Assert.Equal(1, flag.tasks[0].runtimeProgress);
			Currency.Add("nails", 1);
			Assert.Equal(3, held.tasks[0].runtimeProgress);

			Currency.Remove("coins", 4);
			InventoryHelper.Flags.Add("stamp", 3);
			Assert.True(LandExpansionManager.Instance.Purchase(LandExpansionManager.Instance.GetLandExpansion("expansion_1_0")));
			GameWorld.Frames(3);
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
			Assert.False(storage.DeleteItem(FarmStorageType.Barn, "nails", 4));
			Assert.True(storage.DeleteItem(FarmStorageType.Barn, "nails", 1));
			Assert.Equal(new[] { "Barn nails 1" }, deleted);
			Assert.True(storage.Upgrade(FarmStorageType.Barn));
			Assert.Null(storage.LevelUpRequirements(FarmStorageType.Barn));
			Assert.False(storage.Upgrade(FarmStorageType.Barn));
			Assert.False(storage.BuyAndUpgrade(FarmStorageType.Barn));
			Assert.Equal(2, VaultManager.Instance.Level);

			// Missing nails bought with premium currency: refused without enough of it.
			Hold("nails", 0);
			Hold("cash", 3);
			Assert.False(storage.BuyAndUpgrade(FarmStorageType.Silo));
			Hold("cash", 4);
			Assert.True(storage.BuyAndUpgrade(FarmStorageType.Silo));
			Assert.Equal(0, Currency.GetCount("cash"));

			// Land far from the player's own is refused until the land between is bought.
			Hold("coins", 100);
			List<string> warned = new List<string>();
			LandExpansionManager.OnViewAdjacentWarn += expansion => warned.Add(expansion.id);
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
			Assert.False(CraftingManager.Instance.StartWork("workshop_bakery#9", recipe, 60, "pie", 1, 2, 20));
			Assert.Equal(1, Currency.GetCount("bread"));
			Hold("cash", 5);
			Assert.True(CraftingManager.Instance.StartWork("workshop_bakery#9", recipe, 60, "pie", 1, 2, 3));
			Assert.Equal(0, Currency.GetCount("bread"));
			Assert.Equal(2, Currency.GetCount("cash"));
			Assert.Single(CraftingManager.Instance.GetJobsByName("workshop_bakery#9"));
		}

	}
}
