/*
 * Tests that loading a locale's string package sets ZLoc's locale, after which T2 fills named
 * tokens from other bundles, writes numbers the locale's way, and gives a counted token the plural
 * form of the language.
 */
using System.Globalization;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.ZLocalization.Command;
using Xunit;

namespace Game.Tests
{
    public class GameSystemsTests
    {
        [Fact]
        public void LocalizerFillsTokensWithContractionsAndLocaleNumbers()
        {
            string package = "<package locale=\"fr_FR\">" +
                "<bundle name=\"Dialogs\"><string key=\"Gift\">Cadeau {de item} pour {name} : {n}</string></bundle>" +
                "<bundle name=\"Item\"><string key=\"apple_name\">les pommes</string></bundle></package>";
            // Lookups read the package loaded here, so each test loads its own package first.
            new ConfigureLocalization().Execute("fr_FR", package);

            // "de" + "les pommes" contracts to "des pommes"; the number takes the French grouping.
            string expected = "Cadeau des pommes pour Ann : " + 12345.ToString("#,0", new CultureInfo("fr-FR"));
            // T2 takes a bundle and a key, then name and value pairs: a TK value is looked up in
            // another bundle, a TN value is used as given, and a number is formatted for the
            // locale.
            Assert.Equal(expected, ZLoc.T2("Dialogs", "Gift", "item", ZLoc.TK("Item", "apple_name"), "name", ZLoc.TN("Ann"), "n", 12345));
            Assert.Equal("fr_FR", ZLoc.Locale.Code);
            // A string the package lacks reads as its key.
            Assert.Equal("Missing", ZLoc.T("Dialogs", "Missing"));
        }
        [Fact]
        public void CountedTokensTakeThePluralFormOfTheLanguage()
        {
            string package = "<package locale=\"ru_RU\"><bundle name=\"Dialogs\"><string key=\"Have\">{item}</string></bundle>" +
                "<bundle name=\"Item\"><string key=\"apple\" one=\"1\" few=\"2-4\" many=\"5+\">apples</string></bundle></package>";
            new ConfigureLocalization().Execute("ru_RU", package);

            // 21 ends in 1 but is not 11, so Russian takes the form named one, whose attribute
            // text is the result.
            Assert.Equal("1", ZLoc.T2("Dialogs", "Have", "item", ZLoc.TK("Item", "apple", "", 21)));
            Assert.Equal("2-4", ZLoc.T2("Dialogs", "Have", "item", ZLoc.TK("Item", "apple", "", 3)));
            // 11 takes many even though it ends in 1, since Russian keeps 11 to 14 apart from the
            // one and few forms.
            Assert.Equal("5+", ZLoc.T2("Dialogs", "Have", "item", ZLoc.TK("Item", "apple", "", 11)));
            // Without a count, the plain string.
            Assert.Equal("apples", ZLoc.T2("Dialogs", "Have", "item", ZLoc.TK("Item", "apple")));

            // 1 day, 2 hours and 3 minutes, written with at most two units.
            Assert.Equal("1d 2h", LocaleFormatter.formatRelativeTime(86400 + 7200 + 180, "%mhdy", 2));
        }
    }
}
