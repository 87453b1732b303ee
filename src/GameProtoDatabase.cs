/*
 * Builds the game's proto database. Load resets the data dictionary and search caches, then fills
 * it from downloaded protodb files if any exist, and otherwise from the bundled base asset
 * followed by numbered event assets. A later file overwrites entries with the same id. After
 * loading, it records each setting's initial string value, which BoostModAsymDrop uses as its
 * fallback, then initializes experiment overrides. The static helpers read currency and plot names
 * from settings.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class GameProtoDatabase : SVProtoDatabase
{
    protected override void Load()
    {
        _protoDB = new ProtoDatabase();
        // _datas and the new database share one dictionary, so every LoadBytes write also lands in
        // _protoDB.
        _datas = _protoDB.datas = new Dictionary<string, ProtoData>();
        _cachedSearches = new Dictionary<System.Type, IDictionary>();
        _cachedSOSearches = new Dictionary<System.Type, IDictionary>();

        // If downloaded protodb files are available, load from those instead of the application's own copies.
        if (SVAssetManager.DownloadedProtoDBPaths.Count > 0)
        {
            foreach (string path in SVAssetManager.DownloadedProtoDBPaths)
            {
                this.LoadBytes(path, System.IO.File.ReadAllBytes(path));
            }
        }
        else
        {
            this.LoadAsset("ProtoDB/ProtoDB");
            // Event assets are tried in order Event001, Event002 and so on up to Event998. Loading
            // stops at the first one that is missing or fails, so any later events after a gap are
            // not loaded.
            for (int eventIndex = 1; eventIndex < 999; eventIndex++)
            {
                if (!this.LoadAsset("ProtoDB/Event" + eventIndex.ToString("D3")))
                {
                    break;
                }
            }
        }

        // This runs after every file is merged, so originalStringValue holds the merged value, and
        // before GameExperimentOverrideManager.Initialize.
        CacheInitialSettings();
        GameExperimentOverrideManager.Initialize();
    }

    // Caches the initial setting values.
    private static void CacheInitialSettings()
    {
        SODictionary<ProtoSetting> settings = GetSODictionaryByType<ProtoSetting>(true);

        foreach (KeyValuePair<string, object> entry in settings)
        {
            // Entries that are not a ProtoSetting are skipped.
            if (entry.Value != null && entry.Value is ProtoSetting)
            {
                ProtoSetting setting = (ProtoSetting)entry.Value;
                setting.originalStringValue = setting.stringValue;
            }
        }
    }

    private bool LoadAsset(string assetName)
    {
        UnityEngine.TextAsset textAsset = SVAssetManager.Load<UnityEngine.TextAsset>(assetName);
        if (textAsset == null)
        {
            // A missing asset returns false, which ends the event loop in Load.
            return false;
        }
        return this.LoadBytes(assetName, textAsset.bytes);
    }

    private bool LoadBytes(string filename, byte[] fileBytes)
    {
        // Is this file empty? Happens on Android after HOPS Shadow build.
        if (fileBytes.Length == 0)
        {
            return false;
        }

        MemoryStream memoryStream = new MemoryStream(fileBytes);
        SVProtoSerializer2 serializer = new SVProtoSerializer2();
        ProtoDatabase loadProtoDB = serializer.Deserialize(memoryStream, null, typeof(ProtoDatabase)) as ProtoDatabase;
        // A file that deserializes to nothing, or that has no datas, counts as a failure and
        // leaves _datas unchanged.
        if (loadProtoDB == null || loadProtoDB.datas == null)
        {
            return false;
        }

        // Iterate over the data entries we got from the file and add them to the active one. Overwrite data entries if they already exist.
        // Don't just cannibalize the dictionary, because we need the code to work for the basic asset as well.
        foreach (KeyValuePair<string, ProtoData> it in loadProtoDB.datas)
        {
            _datas[it.Key] = it.Value;
        }
        return true;
    }

    public static string GetSpecialCostCurrencyName()
    {
        return (string)GameProtoDatabase.GetSetting("SpecialCostCurrency");
    }    

    public static string GetConsumablesCurrencyName()
    {
        return (string)GameProtoDatabase.GetSetting("ConsumablesCurrency");
    }

    public static string[] GetSpecialCostCurrencyNames()
    {
        // This list is separated by semicolons, unlike the comma lists used by the boosts.
        string setting = (string)GameProtoDatabase.GetSetting("SpecialCostCurrencyNames");
        if (setting == null)
        {
            return null;
        }
        return setting.Split(';');
    }

    public static bool IsSpecialCurrency(string currency)
    {
        string[] specialCurrencies = GetSpecialCostCurrencyNames();
        for (int i = 0; i < specialCurrencies.Length; ++i)
        {
            // The comparison is exact and case-sensitive, unlike the hard and soft currency checks
            // in IsCurrency.
            if (currency == specialCurrencies[i])
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsCurrency(string currency)
    {
        // A null currency returns false. Hard and soft names match ignoring case, and special
        // names are checked through IsSpecialCurrency.
        return (currency != null)
            && (currency.Equals(GetHardCostCurrencyName(), System.StringComparison.OrdinalIgnoreCase)
            || currency.Equals(GetSoftCostCurrencyName(), System.StringComparison.OrdinalIgnoreCase)
            || IsSpecialCurrency(currency));
    }

    public static string GetSpecialCurrencyDeckOfCardsKey()
    {
        return (string)GameProtoDatabase.GetSetting("SpecialCurrencyDeckOfCardsKey");
    }

    public static string GetSoftCostCurrencyName()
    {
        return (string)GameProtoDatabase.GetSetting("SoftCostCurrency");
    }

    public static string GetHardCostCurrencyName()
    {
        return (string)GameProtoDatabase.GetSetting("HardCostCurrency");
    }

    public static string GetFarmPlotName()
    {
        return (string)GameProtoDatabase.GetSetting("FarmPlot");
    }

}
