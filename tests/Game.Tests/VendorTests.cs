using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class VendorTests
	{
		static List<AllianceInfo> Search(string name, bool publicOnly)
		{
			List<AllianceInfo> found = null;
			AllianceManager.SearchExtendedNew(name, "en_US", null, 29, publicOnly, 0, 20, (result, alliances) => found = alliances);
			Assert.NotNull(found);
			return found;
		}

		// A co-op created through AllianceInfo.Create is found by AllianceManager's search, through the
		// guild service stand-in; a search for public co-ops leaves out a private one.
		[Fact]
		public void CreatedCoOpComesBackFromTheSearch()
		{
			GameObject statsObject = new GameObject("StatManager");
			statsObject.SetActive(false);
			statsObject.AddComponent<StatManager>();
			List<string> joined = new List<string>();
			AllianceManager.AllianceJoinHandler onJoin = (allianceId, isOwner) => joined.Add(allianceId);
			AllianceManager.AllianceJoin += onJoin;
			try
			{
				AllianceInfo.Create("Sunny Hollow", "invite only", "flag_1", 1, "en_US", true, null);
				AllianceInfo hollow = Assert.Single(Search("sunny", false));
				Assert.Empty(Search("sunny", true));
				// A player is in one co-op at a time: leave it before creating the next.
				hollow.Leave(null);

				AllianceInfo.Create("Sunny Acres", "we farm", "flag_3", 5, "en_US", false, null);
				Assert.Equal(2, joined.Count);
				AllianceInfo open = Assert.Single(Search("sunny", true));
				Assert.Equal(joined[1], open.Id);
				Assert.Equal("Sunny Acres", open.Name);
				Assert.Equal("flag_3", open.BannerIcon);
				Assert.Equal(5, open.LevelRequirement);
				Assert.Equal(1, open.MemberCount);
			}
			finally
			{
				AllianceManager.AllianceJoin -= onJoin;
				Object.DestroyImmediate(statsObject);
				StatManager.Instance = null;
			}
		}

		// An offer posted through TradingService, over HTTP to the trading service stand-in as the
		// game's TradingManager sends it, comes back from another service's fetch of the player's offers.
		[Fact]
		public void PostedOfferComesBackFromAFetch()
		{
			GameObject database = TestContent.LoadDatabase(TestContent.Setting("TradingCreateUrl", "auctions/app/{0}/player/{1}/market/{2}"));
			ZDKComponent.Initialize();
			try
			{
				TradingService seller = new TradingService();
				seller.Initialize();
				TradingOffer offer = new TradingOffer { id = seller.GetNextOfferID(), itemId = "apple", amount = 12, sellerZid = TradingService.PlayerId };
				List<TradingOffer> posted = null;
				seller.PostOffer(offer, (zid, offers) => posted = offers, (failed, error) => false, TradingService.STYLE_VALUE_NORMAL);
				Assert.Same(offer, Assert.Single(posted));

				TradingService buyer = new TradingService();
				buyer.Initialize();
				List<TradingOffer> found = null;
				buyer.FetchOffersByZid(TradingService.PlayerId, true, (zid, offers) => found = offers);
				TradingOffer back = Assert.Single(found);
				Assert.NotSame(offer, back);
				Assert.Equal(offer.id, back.id);
				Assert.Equal("apple", back.itemId);
				Assert.Equal(12, back.amount);
			}
			finally
			{
				Object.DestroyImmediate(database);
			}
		}
	}
}
