/*
 * Loads and switches the game's localization strings and exposes device locale details. A static
 * constructor fills three tables: English names to locale codes, locale codes to native names, and
 * language prefixes to locale codes. Start sets Locale from DefaultLocale, and each change of
 * Locale reloads the strings. Downloaded locale files are tried first; otherwise bundled
 * Localization assets and numbered event assets are merged into one StringPackage for
 * ConfigureLocalization. If neither is found, a single text asset named after the locale is tried,
 * then en_US. After each successful load, LocaleChanged subscribers are notified.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.ZLocalization.Command;
using Legacy.Wellezo.Zdk.ZLocalization.Serializer;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public sealed class ZLocManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the constructor and cleared in OnDestroy.
    /// </summary>
    public static ZLocManager Instance;
    private const string kLogCategory = "zLoc";
    
    private const string kDefaultLanguageLocale = "en_US";
    /// <summary>
    /// Unknown means not yet read; PreferredLanguage fills it lazily from
    /// Application.systemLanguage.
    /// </summary>
    private static UnityEngine.SystemLanguage _preferredLanguage = UnityEngine.SystemLanguage.Unknown;
    private string _locale;
    /// <summary>
    /// Pairs of English language name and locale code, kept in registration order.
    /// </summary>
    public static readonly List<KeyValuePair<string, string>> _languageLocale = new List<KeyValuePair<string, string>>();
    /// <summary>
    /// Maps each locale code to its native-language name. SwitchLocale accepts only locales that
    /// are keys here.
    /// </summary>
    public static readonly Dictionary<string, string> _languageLocaleTranslation = new Dictionary<string, string>();
    /// <summary>
    /// DefaultLocale tests the lowercased device locale against these prefixes.
    /// </summary>
    public static readonly Dictionary<string, string> _languageToLocale = new Dictionary<string, string>();

    static ZLocManager()
    {
        AddLanguageLocale("English", kDefaultLanguageLocale, "English");
        AddLanguageLocale("Danish", "da_DK", "Dansk");
        AddLanguageLocale("Dutch", "nl_NL", "Nederlands");
        AddLanguageLocale("French", "fr_FR", "Français");
        AddLanguageLocale("German", "de_DE", "Deutsch");
        AddLanguageLocale("Italian", "it_IT", "Italiano");
        AddLanguageLocale("Japanese", "ja_JP", "日本語");
        AddLanguageLocale("Korean", "ko_KR", "한국어");
        AddLanguageLocale("Norwegian", "nb_NO", "Norsk");
        AddLanguageLocale("Portuguese", "pt_BR", "Português");
        AddLanguageLocale("Russian", "ru_RU", "Русский");
        AddLanguageLocale("Spanish", "es_ES", "Español");
        AddLanguageLocale("Swedish", "sv_SE", "Svenska");
        AddLanguageLocale("Simplified Chinese", "zh_CN", "简体中文");
        AddLanguageLocale("Traditional Chinese", "zh_TW", "繁體中文");

        // There is no plain "zh" entry, so a device locale of just "zh" matches nothing and falls
        // back to en_US. Regional forms such as "zh_hk" select traditional or simplified.
        _languageToLocale.Add("en", kDefaultLanguageLocale);
        _languageToLocale.Add("da", "da_DK");
        _languageToLocale.Add("nl", "nl_NL");
        _languageToLocale.Add("fr", "fr_FR");
        _languageToLocale.Add("de", "de_DE");
        _languageToLocale.Add("it", "it_IT");
        _languageToLocale.Add("ja", "ja_JP");
        _languageToLocale.Add("ko", "ko_KR");
        _languageToLocale.Add("nb", "nb_NO");
        _languageToLocale.Add("pt", "pt_BR");
        _languageToLocale.Add("ru", "ru_RU");
        _languageToLocale.Add("es", "es_ES");
        _languageToLocale.Add("sv", "sv_SE");
        _languageToLocale.Add("zh_cn", "zh_CN");
        _languageToLocale.Add("zh_sg", "zh_CN");
        _languageToLocale.Add("zh_hans", "zh_CN");
        _languageToLocale.Add("zh_chs", "zh_CN");
        _languageToLocale.Add("zh_tw", "zh_TW");
        _languageToLocale.Add("zh_hk", "zh_TW");
        _languageToLocale.Add("zh_mo", "zh_TW");
        _languageToLocale.Add("zh_hant", "zh_TW");
        _languageToLocale.Add("zh_cht", "zh_TW");
    }

    public ZLocManager()
    {
        if (base.GetType() == typeof(ZLocManager))
        {
            Instance = this;
        }
    }
    
    private static void AddLanguageLocale(string nameInEnglish, string localeCode, string nameInNativeLang)
    {
        // Both tables use Add, so registering the same locale code twice throws.
        _languageLocale.Add(new KeyValuePair<string, string>(nameInEnglish, localeCode));
        _languageLocaleTranslation.Add(localeCode, nameInNativeLang);
    }

    public static event LocaleChangedHandler LocaleChanged;
    public static void RaiseLocaleChanged()
    {
        // The null check avoids invoking an event that has no subscribers.
        if (ZLocManager.LocaleChanged != null)
            ZLocManager.LocaleChanged();
    }
    
    public string Locale 
    {
        get { return this._locale; }
        set 
        {
            // Assigning the current value does nothing: no reload and no event. Any new value
            // reloads immediately.
            if (this._locale != value)
            {
                this._locale = value;
                LoadConfigureLocalizer();
            }
        }
    }
    
    private static string _defaultLocale;
    public static string DefaultLocale
    {
        get
        {
            // Computed once and cached. The lowercased device locale takes the first prefix it
            // starts with; for example, "sv_se" matches "sv" and gives "sv_SE". No match gives
            // en_US.
            if (_defaultLocale == null)
            {
                _defaultLocale = DeviceLocale.ToLower();
                bool matched = false;
                foreach (var kvp in _languageToLocale)
                {
                    if (_defaultLocale.StartsWith(kvp.Key))
                    {
                        matched = true;
                        _defaultLocale = kvp.Value;
                        break;
                    }
                }
                if (!matched)
                {
                    _defaultLocale = kDefaultLanguageLocale;
                }
            }
            return _defaultLocale;
        }
    }
    
    // This will return the device locale formatted as "language_COUNTRYCODE". Example: "sv_SE".
    private static string _deviceLocale;
    public static string DeviceLocale
    {
        get
        {
            if (_deviceLocale == null)
            {
                RefreshDeviceLocale();
            }
            return _deviceLocale;
        }
    }
    
    public string Language
    {
        get
        {
            string result = null;
            string localeStr = this.Locale;
            if (!string.IsNullOrEmpty(localeStr))
            {
                // Takes the first two characters; for example, "sv_SE" gives "sv". A null or empty
                // Locale gives null.
                result = localeStr.Substring(0, 2);
            }
            return result;
        }
    }
    
    private static string _deviceLanguage;
    /// <summary>
    /// This will get you the device language. Example: "sv".
    /// </summary>
    public static string DeviceLanguage
    {
        get
        {
            if (_deviceLanguage == null)
            {
                RefreshDeviceLocale();
            }
            return _deviceLanguage;
        }
    }
    
    private static string _deviceCountryCode;
    /// <summary>
    /// This will get you the device country code. Returns an empty string if no country code is found. Example: "SE".
    /// </summary>
    public static string DeviceCountryCode
    {
        get
        {
            if (_deviceCountryCode == null)
            {
                RefreshDeviceLocale();
            }
            return _deviceCountryCode;
        }
    }
    
    private static void RefreshDeviceLocale()
    {
        _deviceLocale = SVPlugin.GetDefaultLocale();
        // On a null or empty plugin result, the language and country code stay null. Their getters
        // then call the plugin again on every read and return null.
        if (!string.IsNullOrEmpty(_deviceLocale))
        {                
            // Dashes become underscores before splitting; for example, "sv-SE" becomes "sv_SE".
            _deviceLocale = _deviceLocale.Replace('-', '_');
            GetLocaleFields(_deviceLocale, out _deviceLanguage, out _deviceCountryCode);
        }
    }
    
    public static void GetLocaleFields(string locale, out string language, out string countryCode)
    {            
        language = string.Empty;
        countryCode = string.Empty;
        if (!string.IsNullOrEmpty(locale))
        {
            // Splits at the last underscore: "zh_Hant_TW" gives language "zh_Hant" and country
            // "TW". With no underscore, the whole string is the language and the country is empty.
            int underscore = locale.LastIndexOf('_');
            if (underscore == -1)
            {
                language = locale;
            }
            else
            {
                language = locale.Substring(0, underscore);
                countryCode = locale.Substring(underscore + 1);
            }
        }
    }
    
    public static UnityEngine.SystemLanguage PreferredLanguage
    {
        get
        {
            if (_preferredLanguage == UnityEngine.SystemLanguage.Unknown)
            {
                _preferredLanguage = UnityEngine.Application.systemLanguage;
            }
            return _preferredLanguage;
        }
    }
    
    private void OnDestroy()
    {
        Instance = null;
    }
    
    private void Start()
    {
        // The field starts null and DefaultLocale is never null, so this assignment always runs
        // the first load.
        Locale = DefaultLocale;
    }
    
    private List<ProtoLanguage> GetTopLevelMultiscopeEntries(string id)
    {
        List<ProtoLanguage> ret = new List<ProtoLanguage>(0);

        // Downloaded files whose path contains the locale take priority. If any are read, bundled
        // assets are skipped entirely.
        if (SVAssetManager.DownloadedLocalePaths.Count > 0)
        {
            foreach (string path in SVAssetManager.DownloadedLocalePaths)
            {
                if (path.Contains(id))
                    LoadBytes(ret, path, System.IO.File.ReadAllBytes(path));
            }
            if (ret.Count > 0)
                return ret;
        }

        LoadAsset(ret, "Localization/" + id);

        // Event assets are probed as Event001, Event002 and so on up to Event998, stopping at the
        // first missing one. For example, "fr_FR" first tries
        // "Localization/Event001/fr_FR@Event001".
        for (int e = 1; e < 999; ++e)
        {
            if (!LoadAsset(ret, String.Format("Localization/Event{0:D3}/" + id + "@Event{0:D3}", e)))
                break;
        }

        return ret;
    }

    /// <summary>
    /// Returns false when the asset is missing, which ends the event probing loop.
    /// </summary>
    private bool LoadAsset(List<ProtoLanguage> ret, string assetName)
    {
        var textAsset = SVAssetManager.Load<TextAsset>(assetName);
        if (textAsset == null)
            return false;
        LoadBytes(ret, assetName, textAsset.bytes);
        return true;
    }

    private void LoadBytes(List<ProtoLanguage> ret, string filename, byte[] fileBytes)
    {
        ProtoLanguage protoLanguage = new ProtoLanguage();
        // The id is the path or asset name; the data stays compressed until CombineAll.
        protoLanguage.id = filename;
        protoLanguage.data = fileBytes;
        ret.Add(protoLanguage);
    }

    private void LoadConfigureLocalizer()
    {
        List<ProtoLanguage> topLevelMultiscopeEntries = GetTopLevelMultiscopeEntries(this._locale);
        if (topLevelMultiscopeEntries.Count > 0)
        {
            StringPackage stringList                             = CombineAll(topLevelMultiscopeEntries);
            new ConfigureLocalization().Execute(_locale, stringList);
            RaiseLocaleChanged();                
        }
        else
        {
            TextAsset textAsset = SVAssetManager.Load<TextAsset>(_locale);
            if (null != textAsset)
            {
                new ConfigureLocalization().Execute(_locale, textAsset.text);
                RaiseLocaleChanged();
            }
            else
            {
                // Falls back by setting Locale, which reloads with en_US. If en_US is also
                // missing, the setter sees no change and the recursion stops.
                this.Locale = kDefaultLanguageLocale;
            }
        }
        // Removing before adding keeps a single subscription of this callback, however many times
        // the locale is reloaded.
        ZLoc.GetCustomKey -= new ZLoc.GetCustomKeyDelegate(this.GetCustomKeyCallback);
        ZLoc.GetCustomKey += new ZLoc.GetCustomKeyDelegate(this.GetCustomKeyCallback);
    }

    private StringPackage CombineAll(List<ProtoLanguage> scopedLanguages)
    {
        StringPackage allStrings = null;
        foreach (ProtoLanguage language in scopedLanguages)
        {
            // Each entry is zlib-decompressed, decoded as UTF-8 and deserialized on its own.
            // Entries are merged in list order, so later entries override earlier ones.
            var uncompressedBytes = Ionic.Zlib.ZlibStream.UncompressBuffer(language.data);
            string xmlText = Encoding.UTF8.GetString(uncompressedBytes, 0, uncompressedBytes.Length);
            IStringPackageSerializer serializer = SerializerFactory.NewSerializer(null);
            StringPackage tmp = serializer.Deserialize(xmlText);
            if (tmp != null)
            {
                allStrings = MergeStringPackages(allStrings, tmp);
            }
        }
        return allStrings;
    }
    
    private StringPackage MergeStringPackages(StringPackage lhs, StringPackage rhs) 
    {
        // If either side is null, the other is returned unchanged. Otherwise the left package is
        // modified in place and returned.
        if (lhs == null) 
        {
            return rhs;
        }
        if (rhs == null) 
        {
            return lhs;
        }
        foreach (KeyValuePair<string, StringBundle> kvp in rhs.bundles) 
        {
            string itemKey = kvp.Key;
            StringBundle selfBundle = kvp.Value;
            // Bundle keys drop everything from "@" on, so a bundle "Item@Event001" merges into
            // "Item".
            int _index = itemKey.IndexOf("@");
            if (_index != -1) 
            {
                itemKey = itemKey.Substring(0, _index);
            }
            StringBundle sortedStringBundle;
            // A bundle new to the left package is added as is. For an existing bundle, each
            // string, variation, default attribute and case is overwritten by the right side's
            // value.
            if (!lhs.bundles.TryGetValue(itemKey, out sortedStringBundle)) 
            {
                lhs.bundles[itemKey] = selfBundle;
                continue;
            }
            foreach (KeyValuePair<string, string> pair in selfBundle.strings) 
            {
                sortedStringBundle.strings[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, object> pair in selfBundle.variations) 
            {
                sortedStringBundle.variations[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, object> pair in selfBundle.defaultAttributes) 
            {
                sortedStringBundle.defaultAttributes[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, object> pair in selfBundle.cases) 
            {
                sortedStringBundle.cases[pair.Key] = pair.Value;
            }
        }
        return lhs;
    }
    
    private string GetCustomKeyCallback(string pkg, string key)
    {
        // Existing keys pass through unchanged; only missing Item name or description keys can be
        // rewritten.
        bool keyExist = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.instance.Exists(pkg, key);
        if (keyExist)
        {
            return key;
        }

        if (pkg == "Item")
        {
            if (key.EndsWith("_name") || key.EndsWith("_description"))
            {
                // loc points at the character before the last underscore. If the key has "_" plus
                // two digits there and the second digit is not 1, that digit becomes 1; for
                // example, "seed_05_name" becomes "seed_01_name".
                int loc = key.LastIndexOf('_') - 1;
                if ((loc >= 2) && char.IsDigit(key[loc]) && (key[loc] != '1') && char.IsDigit(key[loc - 1]) && (key[loc - 2] == '_'))
                {
                    char[] chars = key.ToCharArray();
                    chars[loc] = '1';
                    return new string(chars);
                }
            }
        }

        return key;
    }

    public LocaleChangedHandler AddLocalizeHandler(LocaleChangedHandler handler, bool localizeNow = true)
    {
        // With localizeNow set and a loaded ZLoc instance, the handler runs once now and again on
        // every later locale change. The same handler is returned.
        if (localizeNow && Legacy.Wellezo.Zdk.ZLocalization.ZLoc.instance != null)
            handler();
        LocaleChanged += handler;
        return handler;
    }

    public delegate void LocaleChangedHandler();

    public bool SwitchLocale(string newLocale)
    {
        // Only registered locale codes that differ from the current one switch. For example,
        // "sv_SE" switches, while "sv" or the current locale returns false without reloading.
        if (!string.IsNullOrEmpty(newLocale) && this.Locale != newLocale && _languageLocaleTranslation != null && _languageLocaleTranslation.ContainsKey(newLocale))
        {
            this.Locale = newLocale;
            return true;
        }
        return false;
    }
    
    public static string GetItemName(string itemNameKey)
    {
        // Takes a full key such as "corn_name" and wraps its token in the App friendly-name
        // template.
        var item_name_key_token = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.TK("Item", itemNameKey);
        return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("App", "ItemNameToFriendlyItemName", "itemName", item_name_key_token);
    }
}
