using System;
using System.Linq;
using UnityEngine;
using Legacy;
using Legacy.Wellezo;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;


/// <summary>
/// Collects club search filters and raises SearchRequested; the language choice is sent as a locale
/// code, empty meaning all languages.
/// </summary>
public class AllianceV2SearchPanel : AllianceV2BasePanel 
{
    public UILabel NameSearchInput;
    public UILabel MottoSearchInput;
    public UILabel MinLevelInput;
    public UILabel MaxLevelInput;

    public SVButtonCallDelegate searchButtonDelegate = null;
    public SVButtonCallDelegate languageButtonDelegate = null;

    public delegate void SearchQueryHandler(string allianceName, string allianceMotto, string allianceLanguage, int? minLevel, int? maxLevel);

    public event SearchQueryHandler SearchRequested;

    public UILabel LanguageLabel;

    public GameObject LanguageMenuAnchor;
    public GameObject LanguageMenuCenterUnder;
    public GameObject LanguageMenuPrefab;

    /// <summary>
    /// Display text for the chosen language; locale holds the code actually sent with a search.
    /// </summary>
    private string language = "All";
    private string locale = string.Empty;

    void Start()
    {        
        NameSearchInput.text = string.Empty;
        MottoSearchInput.text = string.Empty;
        MinLevelInput.text = string.Empty;
        MaxLevelInput.text = string.Empty;

        if (searchButtonDelegate != null)
        {
            searchButtonDelegate.OnActivateMethod += OnSearchClicked;
        }

        if (languageButtonDelegate != null)
        {
            languageButtonDelegate.OnActivateMethod += OnLanguageClicked;
        }

        if (LanguageLabel != null)
        {
            // Replaces the "All" default with the localized text, which OnLanguageClicked later
            // compares against menu entries.
            language = ZLoc.T2("Dialogs", "Alliance_Language_all");
            LanguageLabel.text = ZLoc.T2("Dialogs", "Alliance_Language") + language;
        }
    }

    void OnSearchClicked(SVButtonCallDelegate dispatchingComponent)
    {
        // Without a SearchRequested subscriber nothing is read or sent.
        if (SearchRequested == null) return;

        string nameFilter = NameSearchInput.text;
        // An empty box becomes null so the search ignores that filter rather than matching an
        // empty string.
        if (nameFilter == string.Empty) nameFilter = null;

        string mottoFilter = MottoSearchInput.text;
        if (mottoFilter == string.Empty) mottoFilter = null;

        int? minLevel = null;
        int? maxLevel = null;

        int levelFilter;
        // Text that does not parse, such as blank or "abc", leaves the bound null, so that side is
        // unbounded.
        if (Int32.TryParse(MinLevelInput.text, out levelFilter))
        {
            minLevel = levelFilter;
        }

        if (Int32.TryParse(MaxLevelInput.text, out levelFilter))
        {
            maxLevel = levelFilter;
        }

        SearchRequested(nameFilter, mottoFilter, locale, minLevel, maxLevel);
    }


    //language set
    private void SetLanagage(string loc, string lang)
    {
        // The "all" entry clears locale, so searches carry an empty language string instead of the
        // key "all".
        if (loc == "all")
        {
            locale = string.Empty;
            language = lang;
        }
        else
        {
            language = lang;
            locale = loc;
        }

        LanguageLabel.text = ZLoc.T2("Dialogs", "Alliance_Language") + language;

    }



    //The drop down list for languages
    private void OnLanguageClicked(SVButtonCallDelegate dispatchingComponent)
    {
        // The menu is only offered while a search handler exists, same as the search button.
        if (SearchRequested == null) return;

        SVContextMenu menu = NGUITools.AddChild(LanguageMenuAnchor, LanguageMenuPrefab).GetComponent<SVContextMenu>();
        AllianceContextMenus contextmenus = new AllianceContextMenus(menu);

        // About half the languages per line, giving roughly two rows; for example 9 entries gives
        // 9 / 2 + 1 = 5 per line.
        contextmenus.ContextMenu.Grid.maxPerLine = ZLocManager._languageLocaleTranslation.Count / 2 + 1;
        contextmenus.AddLanguageButton("all", ZLoc.T2("Dialogs", "Alliance_Language_all"), SetLanagage, locale == string.Empty);

        foreach (var localeKeyValue in ZLocManager._languageLocaleTranslation)
        {
            // The current pick is marked by matching display text, because locale is not kept per
            // entry.
            contextmenus.AddLanguageButton(localeKeyValue.Key, localeKeyValue.Value, SetLanagage, language == localeKeyValue.Value);
        }

        contextmenus.ContextMenu.Show(LanguageMenuCenterUnder.transform, SVContextMenu.AnchorPosition.MiddleCenter);
    }


    //correct the input to match max and min level
    public void onMinChanged()
    {

        // Clamps the minimum to at least the eligibility level and at most the entered maximum, or
        // the top level when no maximum is set. Example: eligibility 7 and max 20 turn 3 into 7
        // and 25 into 20. Text that is not a number is left as it is, as the search ignores it.
        UIInput maxLineInput = MaxLevelInput.GetComponent<UIInput>();
        UIInput InputLine = MinLevelInput.GetComponent<UIInput>();
        int minLevel, maxLevel;
        if (InputLine != null && Int32.TryParse(InputLine.value, out minLevel))
        {
            InputLine.value = Convert.ToString(System.Math.Max(minLevel, AllianceManager.AllianceEligibilityLevel));
            InputLine.value = Convert.ToString(System.Math.Min(Convert.ToInt32(InputLine.value),
                Int32.TryParse(maxLineInput.value, out maxLevel) ? maxLevel : SVLevelManager.GetMaxLevel()));
        }
    }

    public void onMaxChanged()
    {

        // Clamps the maximum to the top level and to no less than the entered minimum; with no
        // minimum the second step leaves the value unchanged. Text that is not a number is left
        // as it is.
        UIInput minLineInput = MinLevelInput.GetComponent<UIInput>();
        UIInput InputLine = MaxLevelInput.GetComponent<UIInput>();
        int minLevel, maxLevel;
        if (InputLine != null && Int32.TryParse(InputLine.value, out maxLevel))
        {
            InputLine.value = Convert.ToString(System.Math.Min(maxLevel, SVLevelManager.GetMaxLevel()));
            InputLine.value = Convert.ToString(System.Math.Max(Convert.ToInt32(InputLine.value),
                 Int32.TryParse(minLineInput.value, out minLevel) ? minLevel : Convert.ToInt32(InputLine.value)));
        }
    }
}
