using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.ZLocalization.Pluralizer;
using Legacy.Wellezo.Zdk.ZLocalization.Serializer;
using Xunit;

namespace Game.Tests
{
    public class GameSystems2Tests
    {
        [Fact]
        public void PluralRulesAndRelativeTimesFollowTheLanguage()
        {
            IPluralizer russian = PluralizerFactory.NewPluralizer(LocaleOf("ru_RU"));
            Assert.Equal("one", russian.GetPluralCategory(21));
            Assert.Equal("few", russian.GetPluralCategory(3));
            Assert.Equal("many", russian.GetPluralCategory(11));
            Assert.Equal("one", PluralizerFactory.NewPluralizer(LocaleOf("fr_FR")).GetPluralCategory(0));
            Assert.Equal("other", PluralizerFactory.NewPluralizer(LocaleOf("en_US")).GetPluralCategory(0));

            // Plural forms given on a string are read as its variations.
            StringPackage package = SerializerFactory.NewSerializer(null).Deserialize(
                "<package locale=\"en_US\"><bundle name=\"Item\"><string key=\"apple\" one=\"apple\" other=\"apples\">apples</string></bundle></package>");
            Dictionary<string, object> forms = (Dictionary<string, object>)package.GetBundle("Item").variations["apple"];
            Assert.Equal("apple", (string)forms["one"]);

            // 1 day, 2 hours and 3 minutes, written with at most two units.
            Assert.Equal("1d 2h", LocaleFormatter.formatRelativeTime(86400 + 7200 + 180, "%mhdy", 2));
            Assert.Equal("0m", LocaleFormatter.formatRelativeTime(20, "%mhdy", 1));
        }

        private static ILocale LocaleOf(string code)
        {
            return SerializerFactory.NewSerializer(null).Deserialize("<package locale=\"" + code + "\"/>").locale;
        }

        [Fact]
        public void EndingALeaderboardPeriodRanksItsMembersByScore()
        {
            LeaderboardHistory history = new LeaderboardHistory();
            history.StartPeriod(1000, "League_01", "tier1");
            LeaderboardHistory.PeriodData period = history.Current;
            period.GetPlayerMember().Score = 50;

            List<BaseLeaderboardMember> members = new List<BaseLeaderboardMember>(period.Members);
            members.Add(new RealLeaderboardMember(new LeaderboardPlayerData { PlayerId = "p2", Score = 80 }));
            members.Add(new RealLeaderboardMember(new LeaderboardPlayerData { PlayerId = "p3", Score = 10 }));
            history.EndPeriod(members);

            Assert.True(period.Final);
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
            offer.UpdateState("77", TradingOffer.State.REWARDED);

            TradingOffer copy = TradingOffer.CreateOffer("offer_1", offer.Save());
            Assert.Equal("apple", copy.itemId);
            Assert.Equal(5, copy.amount);
            Assert.Equal("77", copy.buyerZid);
            Assert.True(copy.IsRewarded);
            Assert.False(copy.IsReverseAuction);
        }
    }
}
