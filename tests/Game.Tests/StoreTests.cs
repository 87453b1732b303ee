using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Player;

namespace Game.Tests
{
	// The store (in-app purchases, which stay unpaid): opened from the HUD's cash counter and from a
	// rush the player has too little cash for, each played from the start as a player reaches it.
	public class StoreTests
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
			Press(refused.Buttons[0]);
			Assert.False(SVUIManager.Instance.AnyOpenDialogs());
			Assert.Equal(cash, Currency.GetCount("cash"));
		}

		[Fact]
		public void ARushWithTooLittleCashOffersTheStore() { GameWorld.Run(OutOfCashJob); }

		static void OutOfCashJob()
		{
			GameWorld.Start();
			Currency.ForceSet("cash", 1);
			ViewsTests.TimedTask task = new ViewsTests.TimedTask("Task", 5 * 60 * 60);
			GameWorld.Frames(2);

			// Given up: the dialog closes, nothing is paid.
			task.TapPickAndPay();
			Press(Open<OutOfCurrencyDialog>(), "btn-close");
			Assert.False(SVUIManager.Instance.AnyOpenDialogs());

			// To the store: its cash page opens; the task runs on.
			GameWorld.Frames(2);
			task.TapPickAndPay();
			Press(Open<OutOfCurrencyDialog>().StoreButton.gameObject);
			Assert.Null(Open<OutOfCurrencyDialog>());
			string[] cards;
			Assert.Equal("Cash", ShownPage(Open<IAPv2Dialog>(), out cards));
			Assert.False(task.Finished);
			Assert.Equal(1, Currency.GetCount("cash"));
		}
	}
}
