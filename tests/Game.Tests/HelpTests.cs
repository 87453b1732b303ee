using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;
using Wellezo.Zdk.Services.Graph;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// Help on the wholesaler's orders, played from the start: the player fills one order with their
	// own goods and asks friends for help on the other; a friend fulfils the request on the trading
	// server, and the next time the player starts the game the help is collected, the visit is done
	// and its bonus lands.
	public class HelpTests
	{
		const string Board = "One_Eyed_Jack_Wholesaler";

		// The server outlives a session, its in-memory stand-in does not outlive a world: what it holds
		// of the player is kept beside the saved game and put back before the next session starts.
		static string ServerFile
		{
			get { return Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "trading-server.json"); }
		}

		[Fact]
		public void FriendsHelpFillTheWholesalersOrders()
		{
			string folder = Path.Combine(Path.GetTempPath(), "GameWorld-" + Guid.NewGuid().ToString("N"));
			GameWorld.Run(FillAnOrderAndAskForHelp, folder);
			GameWorld.Run(ComeBackToTheHelp, folder);
		}

		static void FillAnOrderAndAskForHelp()
		{
			GameWorld.Start();
			string me = SVGameManager.PlayerIDString;
			GraphService.SetPlayer(me, new Dictionary<string, object> { { "name", "Me" }, { "level", 1L } });
			foreach (string[] friend in new[] { new[] { "2002", "Ann" }, new[] { "2003", "Bob" } })
			{
				GraphService.SetPlayer(friend[0], new Dictionary<string, object> { { "name", friend[1] }, { "level", 3L } });
				GraphService.Invite(friend[0], me);
				GraphService.Invite(me, friend[0]);
			}
			Assert.True(GameWorld.RunFor(10, () => SocialManager.Instance.AppUserFriends.Count == 2));

			// The first tap on the wholesaler shows its intro; closing it opens its orders.
			Tap(GameObject.Find("Wholesaler"), 10);
			Press(Shown<WholesalerInfoDialog>(), "btn-close");
			Assert.True(GameWorld.RunFor(3, () => Shown<WholesalerActiveViewModel>() != null));
			SingleTaskCellViewModel[] cells = Shown<WholesalerActiveViewModel>().GetComponentsInChildren<SingleTaskCellViewModel>();
			Assert.Equal(2, cells.Length);
			List<Order> orders = OrderboardManager.Instance.GetOrders(Board);

			// Without the goods the order is not filled: the missing ones are offered for cash.
			Press(cells[0], "btn-sell");
			Assert.NotNull(Shown<OutOfResourceDialog>());
			Assert.True(orders[0].IsActive);
			Press(Shown<OutOfResourceDialog>(), "Close");

			// With them (as harvested: the test puts them in the silo) it is filled and pays at once.
			Currency.Add("wheat", 5, "test");
			Currency.Add("corn", 5, "test");
			GameWorld.Frames(3);
			OrderTask task = orders[0].Tasks[0];
			int coins = Currency.GetCount("coins"), xp = Currency.GetCount("xp"), goods = Currency.GetCount(task.ItemId);
			Press(cells[0], "btn-sell");
			Assert.False(orders[0].IsActive);
			Assert.Equal(goods - task.Quantity, Currency.GetCount(task.ItemId));
			Assert.Equal(coins + orders[0].CoinAmt, Currency.GetCount("coins"));
			Assert.Equal(xp + orders[0].XpAmt, Currency.GetCount("xp"));

			// Help is asked on the other: the request goes up to the trading server and both friends
			// hear of it; asking again on it sends nothing more.
			Press(cells[1], "btn-ask");
			Assert.Equal(SocialHelpButtonState.Requested, cells[1].RequestButtonState);
			Press(cells[1], "btn-ask");
			Assert.Equal(1, SocialHelpManager.Instance.GetTotalRequestsSent());
			Assert.Equal(new[] { "2002", "2003" }, SVZoomClient.Instance.Sent.Where(kv => kv.Value == "updatesocialhelp").Select(kv => kv.Key).OrderBy(k => k));
			Dictionary<string, object> request = OffersOf(me).Single();
			Assert.Equal(orders[1].Tasks[0].ItemId, request["itemId"]);

			// Ann fulfils it (what her game does with the request it fetched).
			object fulfilled = Trading("PUT", "player/2002/market/" + request["marketId"] + "/buy", "{}");
			Assert.True(orders[1].IsActive);
			SVGameManager.Instance.InterruptAndSaveUserBlob();
			File.WriteAllText(ServerFile, Json.Serialize(new Dictionary<string, object> { { "player", me }, { "offers", new List<object> { fulfilled } } }));
		}

		static void ComeBackToTheHelp()
		{
			Dictionary<string, object> server = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(ServerFile));
			foreach (Dictionary<string, object> offer in (List<object>)server["offers"])
			{
				Trading("PUT", "player/" + server["player"] + "/market/" + offer["marketId"], Json.Serialize(offer));
			}
			GameWorld.Start();

			// The help is collected as the game loads: with both orders done the wholesaler leaves,
			// and its bonus (xp and a special currency) waits in the complete dialog.
			Assert.True(GameWorld.RunFor(5, () => Shown<DragonMerchantCompleteDialog>() != null));
			Assert.Equal(1, InventoryHelper.GetFlag("JackTotalWins"));
			Assert.False(((TimedOrderboard)OrderboardManager.Instance.GetOrderboard(Board)).IsActive);
			List<ItemReward> bonus = OrderboardManager.Instance.GetPendingRewards(Board);
			int bonusXp = bonus.Single(reward => reward.IsXp).Quantity;
			string special = ItemReward.PeekSpecial();
			int xp = Currency.GetCount("xp");
			Assert.Equal(0, Currency.GetCount(special));

			Press(Shown<DragonMerchantCompleteDialog>(), "btn-collect");
			Assert.True(GameWorld.RunFor(5, () => Currency.GetCount("xp") == xp + bonusXp && Currency.GetCount(special) == 1));
			Assert.Empty(OrderboardManager.Instance.GetPendingRewards(Board));
		}
	}
}
