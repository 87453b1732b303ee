/*
 * Five plain tests, run without playing from the start, each building its objects directly and
 * checking what they return. A leaderboard period is ended with extra members and its ranks are
 * read back. A trading offer is saved and rebuilt from its save. Rival members' scores are read
 * off a curve, and a mixed board is sorted. Offers of a nine-slot board are handed in line by
 * line. Two discounts are put on an item loaded from a small content database.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RankingTradingAndSaleTests
	{
		[Fact]
		public void EndingALeaderboardPeriodRanksItsMembersByScore()
		{
			LeaderboardHistory history = new LeaderboardHistory();
			history.StartPeriod(1000, "League_01", "tier1");
			LeaderboardHistory.PeriodData period = history.Current;
			period.GetPlayerMember().Score = 50;

			// The period's own members, which hold the player at 50, plus two others, are what
			// ends the period.
			List<BaseLeaderboardMember> members = new List<BaseLeaderboardMember>(period.Members);
			members.Add(new RealLeaderboardMember(new LeaderboardPlayerData { PlayerId = "p2", Score = 80 }));
			members.Add(new RealLeaderboardMember(new LeaderboardPlayerData { PlayerId = "p3", Score = 10 }));
			history.EndPeriod(members);

			// Final only once the server's standings of the period are in (RealLeaderboard.GetFinalScores).
			Assert.False(period.Final);
			// Sorted high to low: p2 (80) comes first, the player (50) gets rank 1 and p3 (10)
			// rank 2, so ranks count from zero.
			Assert.Equal(1, period.GetPlayerMember().Rank);
			Assert.Equal("p2", period.Members[0].PlayerId);
			Assert.Equal(2, period.Members.Find(m => m.PlayerId == "p3").Rank);
		}

		[Fact]
		public void TradingOfferKeepsItsStateThroughSaveAndLoad()
		{
			TradingOffer offer = TradingOffer.CreateOffer("offer_1", new Dictionary<string, object>
			{
				{ "itemId", "apple" }, { "amount", 5L }, { "sellerId", "42" }, { "state", (long)TradingOffer.State.OPEN },
			});
			// The state change comes before Save, so the rebuilt copy must carry the buyer and the
			// rewarded state.
			offer.UpdateState("77", TradingOffer.State.REWARDED);

			TradingOffer copy = TradingOffer.CreateOffer("offer_1", offer.Save());
			Assert.Equal("apple", copy.itemId);
			// The amount goes in as a long, 5L, and comes back as the int 5.
			Assert.Equal(5, copy.amount);
			Assert.Equal("77", copy.buyerZid);
			Assert.True(copy.IsRewarded);
			Assert.False(copy.IsReverseAuction);
		}

		[Fact]
		public void RivalsFollowTheirCurveAndRankByTargetWithThePlayerWinningTies()
		{
			// A straight curve up to half the target at the end of the period.
			AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f, 0.5f, 0.5f), new Keyframe(1f, 0.5f, 0.5f, 0.5f));
			var rival = new FauxLeaderboardMember(new ProtoFauxLeaderboardMember { id = "bot1" }, curve, 1000);
			var rounder = new FauxLeaderboardMember(new ProtoFauxLeaderboardMember { id = "bot2" }, curve, 6);
			// At half the period the curve stands at 0.25, and 0.25 × 1000 = 250.
			Assert.Equal(250, rival.GetScoreAtTime(0.5f));
			// 6 × 0.25 = 1.5 comes out as the whole score 2.
			Assert.Equal(2, rounder.GetScoreAtTime(0.5f));
			// Past the end, exactly the target, whatever the curve ends at.
			Assert.Equal(1000, rival.GetScoreAtTime(2f));

			// Rivals rank by the score they will end with, others by their score now.
			var tied = new FauxLeaderboardMember(new ProtoFauxLeaderboardMember { id = "bot3" }, curve, 500);
			// This member's id is "me", and its 500 ties with bot3's final 500.
			var player = new PlayerLeaderboardMember { Score = 500 };
			var friend = new BaseLeaderboardMember("p2") { Score = 700 };
			List<BaseLeaderboardMember> board = new List<BaseLeaderboardMember> { tied, player, friend, rival };
			board.Sort(FauxLeaderboardMember.CompareByFinalScore);
			// bot1 ends at 1000 and p2 has 700; in the 500 tie the player comes before bot3.
			Assert.Equal(new[] { "bot1", "p2", "me", "bot3" }, board.ConvertAll(m => m.PlayerId));
		}

		[Fact]
		public void Connect4LinesAreSolvedOnceEachAndTheJackpotShowsLast()
		{
			// Read row by row as a 3×3 grid; only the ninth offer, the jackpot, starts hidden.
			ProtoConnect4Offer[] offers = new ProtoConnect4Offer[9];
			for (int i = 0; i < 9; i++)
			{
				offers[i] = new ProtoConnect4Offer { id = "o" + i, isJackpot = i == 8 };
			}
			Connect4OfferSet board = new Connect4OfferSet(new ProtoConnect4OfferSet { offers = offers }, SVTime.CurrentUnix());
			Assert.True(board.Offers[8].Hidden);

			// Marks the given offers fulfilled and returns how many lines that newly solves.
			int Hand(params int[] indexes)
			{
				foreach (int i in indexes)
				{
					board.Offers[i].State = Connect4OfferState.Fulfilled;
				}
				return board.CheckForConnect4s();
			}

			Assert.Equal(0, Hand(0, 1));
			// The last open offer of a line is hot.
			Assert.True(board.Offers[2].IsHot);
			Assert.False(board.Offers[4].IsHot);
			// Offers 0, 1 and 2 complete the first row.
			Assert.Equal(1, Hand(2));
			Assert.Equal(Connect4OfferState.Complete, board.Offers[1].State);
			Assert.Equal(0, Hand(3, 4));
			// One hand-in finishing a column and a diagonal solves both; the first row is not counted again.
			Assert.Equal(2, Hand(6));
			// One row, one column and one diagonal; offer 8 is never handed in.
			Assert.Equal(3, board.NumConnect4s);
			Hand(5, 7);
			Assert.False(board.Offers[8].Hidden);
		}
		[Fact]
		public void AnActiveDiscountPutsAnItemOnSale()
		{
			long now = SVTime.CurrentUnix();
			GameObject database = TestContent.LoadDatabase(TestContent.Msg(
				TestContent.Setting("HardCostCurrency", "cash"),
				TestContent.Record("barn_paint", 1001, TestContent.Len(103, TestContent.Msg(TestContent.Str(1, "cash"), TestContent.Int(2, 99))), TestContent.Int(104, 5))));
			GameObject items = new GameObject("ItemManager");
			ItemManager itemManager = items.AddComponent<ItemManager>();
			try
			{
				MarketItemProrates prorates = new MarketItemProrates("barn_paint");
				// Both windows stay open, with an end of -1; the one that started later, 50 s ago,
				// sets the price.
				prorates.addProrate(new MarketItemProrates.MarketItemProrate { discount = 25, timeStart = now - 50, timeEnd = -1 });
				prorates.addProrate(new MarketItemProrates.MarketItemProrate { discount = 10, timeStart = now - 100, timeEnd = -1 });
				prorates.refresh();

				// The latest window that has started applies; 99 at 25% off is 74.
				Assert.Equal(new[] { new KeyValuePair<string, int>("cash", 74) }, prorates.item.currentPurchaseCosts);
				Assert.True(SVAlertManager.Instance.AlertExistsForIdAndCategory("barn_paint", ((MarketCategory)0).ToStringInvariant()));
				Assert.True(itemManager.IsItemEligibleForSale(prorates.item));
				Assert.Equal("25", itemManager.GetItemDiscountStat("barn_paint"));
				Assert.Equal("flash_sale", itemManager.GetItemSaleName("barn_paint"));
				// Above the player's level it is listed only when forced.
				itemManager.RefreshFlashSales(false);
				Assert.False(itemManager.AnyFlashSalesInMarket());
				itemManager.RefreshFlashSales(true);
				Assert.Same(prorates.item, Assert.Single(itemManager.FlashSalesInMarket));
			}
			finally
			{
				// The alert and both objects are removed even when an assert fails, so later tests
				// don't see them.
				SVAlertManager.RemoveAlertById("barn_paint");
				Object.DestroyImmediate(items);
				Object.DestroyImmediate(database);
			}
		}
	}
}
