using System.Globalization;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Implementation of the ILocale interface
/// </summary>
class StringLocale : ILocale
{
  private string _languageCode = null;
  private string _countryCode = null;
  private string _value = null;
  private CultureInfo _cultureInfo = null;

  /// <summary>
  /// Leaves language, country and culture null until Code is assigned.
  /// </summary>
  public StringLocale() { }

  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="code">Code.</param>
  public StringLocale(string code)
  {
    Code = code;
  }

  /// <summary>
  /// Language code, example "en"
  /// </summary>
  /// <returns>2-letter lowercase language code</returns>
  public string Language{
    get{ return _languageCode; }
  }

  /// <summary>
  /// Country code, example "US"
  /// </summary>
  /// <returns>2-letter uppercase country code</returns>
  public string Country{
    get{ return _countryCode; }
  }

  /// <summary>
  /// Locale canonical code, loc_CC (eg. "pt_BR").
  /// </summary>
  /// <returns>The code.</returns>
  public string Code{
    get{ return _value; }
    set {
      _value = value;

      if (null != _value) {
        // For "pt_BR", the language is "pt" and the country is "BR", taken from characters 3 and
        // 4. This assumes a two-letter language and a one-character separator.
        if (_value.Length >= 2) {
          _languageCode = _value.Substring(0,2);
        }
        if (_value.Length >= 5) {
          _countryCode = _value.Substring(3,2);
        }
        // CultureInfo names use hyphens, so "pt_BR" becomes "pt-BR". A name the runtime does not
        // know makes this constructor throw.
        _cultureInfo = new CultureInfo(_value.Replace('_', '-'));
      } else {
        _languageCode = null;
        _countryCode = null;
        _cultureInfo = null;
      }
    }
  }

  /// <summary>
  /// Gets the culture info.
  /// </summary>
  /// <returns>The culture info.</returns>
  public CultureInfo CultureInfo{
    get{ return _cultureInfo; }
  }

  /// <summary>
  /// Returns whether this language is a right-to-left language.
  /// </summary>
  /// <returns><c>true</c> if is rtl; otherwise, <c>false</c>.</returns>
  public bool IsRtl{
    // Only "he" and "ar" count as right-to-left. A null Code gives false.
    get{ return (this.Language == "he" || this.Language == "ar"); }
  }
}
