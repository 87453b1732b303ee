/*
 * Maps a count's absolute value to a plural category by two-letter language code; any code not
 * listed, the empty one included, takes the default one/other rule.
 */
namespace Legacy.Wellezo.Zdk.ZLocalization.Pluralizer {
  /// <summary>
  /// Plural rules by language code, for the languages the game ships.
  /// </summary>
  public class LocalePluralizer : IPluralizer {
    private readonly string _language;

    public LocalePluralizer(string language) {
      _language = language ?? string.Empty;
    }

    public string GetPluralCategory(int count) {
      int n = count < 0 ? -count : count;
      switch (_language) {
        case "ja":
        case "ko":
        case "zh":
          return "other";
        case "fr":
        case "pt":
          return n <= 1 ? "one" : "other";
        case "ru":
          // Russian goes by the last digits: 21 gives "one", 22 "few", and 12 and 25 "many", since
          // endings 11 to 14 are excluded.
          if (n % 10 == 1 && n % 100 != 11) {
            return "one";
          }
          if (n % 10 >= 2 && n % 10 <= 4 && (n % 100 < 12 || n % 100 > 14)) {
            return "few";
          }
          return "many";
        default:
          return n == 1 ? "one" : "other";
      }
    }
  }
}
