using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The store (in-app purchases, which stay unpaid): opened from the HUD's cash counter and from a
	// rush the player has too little cash for, each played from the start as a player reaches it.
	public class Views2Tests
	{
		// The page that the store shows, once its panel has come to rest, and the codes of its cards.
		static string ShownPage(IAPv2Dialog store, out string[] cards)
		{
			GameWorld.Frames(60);
			Transform page = store.scrollablePanelController.GetComponent<SVSnappedPanel>().SelectedItem;
			Assert.InRange(page.position.x - store.transform.position.x, -1f, 1f);
			cards = page.GetComponent<IAPPage>().itemGrid.GetComponentsInChildren<InAppPurchaseCell>().Select(c => c.Code).ToArray();
			return page.name;
		}

		[Fact]
		public void TheStoreOpensOnTheCountersPageAndAPurchaseIsRefusedUnpaid() { GameWorld.Run(StoreJob); }

		static void StoreJob()
		{
			GameWorld.Start();
			int cash = Currency.GetCount("cash");
			Press(SVUIManager.Instance.CurrentHud, "Cash/btn-buy");
			IAPv2Dialog store = Open<IAPv2Dialog>();
			string[] cards;
			Assert.Equal("Cash", ShownPage(store, out cards));
			Assert.Equal(new[] { "cash_pack_1", "cash_pack_2" }, cards);
			Assert.Equal("cash_icon", store.bannerIcon.spriteName);

			// The arrows step to the coins' page and back.
			Press(store.leftNavigateButton.gameObject);
			Assert.Equal("Coins", ShownPage(store, out cards));
			Assert.Equal(new[] { "coins_pack_1", "coins_pack_2" }, cards);
			Assert.False(store.leftNavigateButton.gameObject.activeSelf);
			Press(store.rightNavigateButton.gameObject);
			Assert.Equal("Cash", ShownPage(store, out cards));

			// A card's purchase: the store closes and billing refuses it; nothing is paid out.
			InAppPurchaseCell card = store.GetComponentsInChildren<InAppPurchaseCell>().First(c => c.Code == "cash_pack_2");
			Assert.Equal("$4.99", card.priceLabel.text);
			Press(card.purchaseButton.gameObject);
			GameWorld.Frames(10);
			Assert.Null(Open<IAPv2Dialog>());
			SVGenericMultifunctionDialog refused = Open<SVGenericMultifunctionDialog>();
			Assert.Equal("MECO_ErrorTitle", refused.TitleLabel.text);
			Assert.Equal(cash, Currency.GetCount("cash"));
			refused.Close();
			GameWorld.Frames(10);
			Assert.False(SVUIManager.Instance.AnyOpenDialogs());
			Assert.Equal(cash, Currency.GetCount("cash"));
		}

		// A running timed task with its pick, joined to its FastFinish as TimeConstructionStage joins its own.
		static FastFinish TimedTask(int secondsLeft)
		{
			FastFinish task = new GameObject("Task").AddComponent<FastFinish>();
			long end = SVTime.CurrentUnix() + secondsLeft;
			task.Setup(GameProtoDatabase.GetHardCostCurrencyName(), 0);
			task.SetupPick(task.transform, "ShieldCraftable_02_Icon", () => task.ShowFastFinishPrompt(), null);
			task.IsIdle = (out bool idle) => idle = false;
			task.GetTime = (out int duration, out long endTime) => { duration = 2 * secondsLeft; endTime = end; };
			GameWorld.Frames(2);
			return task;
		}

		// A tap on the task's pick, then on its pay prompt's pay button.
		static void TapPickAndPay(FastFinish task)
		{
			Press(task.Pick.gameObject);
			Press(UIHelper.FindInChildren(Object.FindObjectOfType<PickWindow>().gameObject, "btn-action"));
		}

		[Fact]
		public void ARushWithTooLittleCashOffersTheStore() { GameWorld.Run(OutOfCashJob); }

		static void OutOfCashJob()
		{
			GameWorld.Start();
			Currency.ForceSet("cash", 1);
			FastFinish task = TimedTask(5 * 60 * 60);
			bool rushed = false;
			task.OnFastFinish = (left, total, cost) => rushed = true;

			// Given up: the dialog closes, nothing is paid.
			TapPickAndPay(task);
			Press(Open<OutOfCurrencyDialog>(), "btn-close");
			Assert.False(SVUIManager.Instance.AnyOpenDialogs());

			// To the store: its cash page opens; the task runs on.
			GameWorld.Frames(2);
			TapPickAndPay(task);
			Press(Open<OutOfCurrencyDialog>().StoreButton.gameObject);
			Assert.Null(Open<OutOfCurrencyDialog>());
			string[] cards;
			Assert.Equal("Cash", ShownPage(Open<IAPv2Dialog>(), out cards));
			Assert.False(rushed);
			Assert.Equal(1, Currency.GetCount("cash"));
		}
	}
}
