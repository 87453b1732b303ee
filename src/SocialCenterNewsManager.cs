/*
 * Gathers game-news entries from the proto database into hint, MOTD, update and yellowbox
 * collections and gives callers filtered subsets by appending to their list and returning a count.
 * Setup runs at most once successfully, when an experiment variant enables in-game messaging,
 * either on experiment initialization or lazily from the getters. Filtering by show requirements,
 * caps read from settings and experiment flags fills the "available" lists, which are reused while
 * non-empty. Downloaded yellowbox configurations and yellowbox banners become inbox alerts once
 * added entities finish loading, and RemoveAlerts takes them away.
 */
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

/// <summary>
/// This class handles gathering all data for Yellowbox, Triple Town rollover
/// and MOTD banners that will show up in the settings panel
/// </summary>
public class SocialCenterNewsManager : MonoBehaviour
{
    /// <summary>
    /// MOTD key whose banner is used when the first active MOTD card has no banner of its own.
    /// </summary>
    public static string DEFAULT_MOTD_NAME = "default";
    
    /// <summary>
    /// When the UpdateBannerURLOverrides setting equals this value exactly,
    /// GetCurrentUpdateBannerData adds nothing; UpdateURLOverrides parses it to an empty dictionary
    /// because it has no comma.
    /// </summary>
    private static string SHOW_NONE_CHECK = "none";
    
    /// <summary>
    /// Set in Awake only when the component is exactly this type, not a subclass; OnDestroy leaves
    /// it as is.
    /// </summary>
    public static SocialCenterNewsManager Instance { get; private set; }

    /// <summary>
    /// Filled by SetupDataLists; MOTD entries are keyed by motdId and yellowbox entries by news id,
    /// so a later entry with the same key replaces an earlier one.
    /// </summary>
    private List<ProtoGameNews> _allUpdateBannerData;
    private List<ProtoGameNews> _allHintBannerData;
    private Dictionary<string, ProtoGameNews> _allMOTDBannerData;
    private Dictionary<string, ProtoGameNews> _allYellowboxBannerData;
    
    /// <summary>
    /// Filtered subsets built on first use; nothing clears them, so filtering reruns only while a
    /// list is still empty.
    /// </summary>
    private List<ProtoGameNews> _availableUpdateBannerData = new List<ProtoGameNews>();
    private List<ProtoGameNews> _availableHintBannerData = new List<ProtoGameNews>();
    private List<ProtoGameNews> _availableYellowboxBannerData = new List<ProtoGameNews>();
    
    private List<ProtoGameNews> _lastShownHints;
    /// <summary>
    /// Replaced as a whole when a download yields a configuration.
    /// </summary>
    private List<YellowboxConfiguration> _downloadedYellowboxConfigs = new List<YellowboxConfiguration>();

    /// <summary>
    /// Set only once at least one yellowbox banner alert has been added, so until then CheckAlerts
    /// can add the downloaded config alerts again.
    /// </summary>
    private bool _addedYellowboxAlerts;
    private bool _setupBannerData;
    
    public int MaxUpdateBannersToShow
    {
        // Each of these caps reads the setting anew on every access.
        get { return (int) SVProtoDatabase.GetSetting("MaxUpdateBannersToShow"); }
    }
    
    public int MaxMOTDBannersToShow
    {
        get { return (int) SVProtoDatabase.GetSetting("MaxMOTDBannersToShow"); }
    }
    
    public int MaxYellowboxBannersToShow
    {
        get { return (int) SVProtoDatabase.GetSetting("MaxYellowboxBannersToShow"); }
    }

    public int MaxBannersToShow
    {
        get { return (int) SVProtoDatabase.GetSetting("MaxBannersToShow"); }
    }

    /// <summary>
    /// Strips all spaces and parses "key,value" pairs separated by ';'; entries without exactly one
    /// comma are skipped and a later duplicate key wins. Example: "u1,p1; u2,p2;bad" gives {u1: p1,
    /// u2: p2}. Split returns at least one element, so a non-empty setting always yields a
    /// dictionary, possibly empty; a null or empty setting yields null.
    /// </summary>
    public Dictionary<string, string> UpdateURLOverrides()
    {
        string updateOverrides = (string)SVProtoDatabase.GetSetting("UpdateBannerURLOverrides");
        if (updateOverrides.IsNotNullOrEmpty())
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string[] sources = updateOverrides.Replace(" ", string.Empty).Split(';');
            if (sources.Length > 0)
            {
                for(int i = 0; i < sources.Length; ++i)
                {
                    string[] keyValuePair = sources[i].Split(',');
                    if (keyValuePair.Length == 2) result[keyValuePair[0]] = keyValuePair[1];
                }
                
                return result;
            }
        }
        return null;
    }

    public bool ShowYellowBoxAlert1
    {
        // True when the experiment variant is above 0.
        get { return EosManager.Instance.GetExperimentVariantAsInt("tt_yellowbox1_onoff") > 0; }
    }

    public string[] YellowBoxAlert1
    {
        get
        {
            // Comma-separated yellowbox news ids with spaces removed; each access reads and splits
            // the setting again, and an empty setting yields null.
            string yellowBoxAlert1 = (string)SVProtoDatabase.GetSetting("YellowBoxAlert1");
            if (yellowBoxAlert1.IsNotNullOrEmpty())
            {
                return yellowBoxAlert1.Replace(" ", string.Empty).Split(',');
            }
            return null;
        }
    }
    
    public bool ShowYellowBoxAlert2
    {
        get { return EosManager.Instance.GetExperimentVariantAsInt("tt_yellowbox2_onoff") > 0; }
    }

    public string[] YellowBoxAlert2
    {
        get
        {
            string yellowBoxAlert2 = (string)SVProtoDatabase.GetSetting("YellowBoxAlert2");
            if (yellowBoxAlert2.IsNotNullOrEmpty())
            {
                return yellowBoxAlert2.Replace(" ", string.Empty).Split(',');
            }
            return null;
        }
    }
    
    
    #region Initialization
    
    /// <summary>
    /// The collections are created here, so the setup and filter methods depend on Awake having
    /// run; the three event subscriptions are undone in OnDestroy.
    /// </summary>
    private void Awake()
    {
        if (GetType() == typeof(SocialCenterNewsManager))
        {
            Instance = this;
        }

        _allUpdateBannerData = new List<ProtoGameNews>();
        _allHintBannerData = new List<ProtoGameNews>();
        _allMOTDBannerData = new Dictionary<string, ProtoGameNews>();
        _allYellowboxBannerData = new Dictionary<string, ProtoGameNews>();
        _lastShownHints = new List<ProtoGameNews>();
        GameNewsManager.OnGameNewsDownloaded += GameNewsManager_OnGameNewsDownloaded;
        EosManager.Instance.ExperimentsInitialized += EOSMananger_ExperimentsIntialized;
        SVEntityChunkManager.LoadAddedEntitiesComplete += SVEntityChunkManager_LoadAddedEntitiesComplete;
    }

    private void OnDestroy()
    {
        GameNewsManager.OnGameNewsDownloaded -= GameNewsManager_OnGameNewsDownloaded;
        EosManager.Instance.ExperimentsInitialized -= EOSMananger_ExperimentsIntialized;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= SVEntityChunkManager_LoadAddedEntitiesComplete;
    }

    private void EOSMananger_ExperimentsIntialized()
    {
        HandleSetup();
    }

    private void SVEntityChunkManager_LoadAddedEntitiesComplete()
    {
        CheckAlerts();
    }

    private void GameNewsManager_OnGameNewsDownloaded()
    {
        GameNewsConfiguration gameNews = GameNewsManager.GetYellowboxConfiguration();
        if (gameNews != null)
        {
            // When no configuration is returned, the previously downloaded list is kept.
            _downloadedYellowboxConfigs = gameNews.YellowBoxConfigs;
        }
    }

    #endregion

    #region Public Methods
    
    /// <summary>
    /// Determine if IGM is available for the user
    /// </summary>
    /// <returns></returns>
    public bool InGameMessagingAvailable()
    {
        return EosManager.Instance.GetExperimentVariantAsInt("tt_in_game_messaging_onoff") > 0;
    }

    /// <summary>
    /// Check to make sure bannerData lists are loaded
    /// </summary>
    public void HandleSetup()
    {
        // _setupBannerData becomes true only when the news archive exists, so a missing archive
        // lets a later call try again.
        if (InGameMessagingAvailable() && !_setupBannerData)
        {
            SetupDataLists();
        }
    }

    /// <summary>
    /// Setup MOTD, Yellowbox and Update lists.  Also check to see if
    /// any yellowbox messages require a player profile button icon
    /// </summary>
    private void SetupDataLists()
    {
        // Create the current configuration here.  MOTDManager handles getting archived MOTD Banners.
        SODictionary<ProtoGameNews> newsArchive = SVProtoDatabase.GetSODictionaryByType<ProtoGameNews>(true);
        
        // Overrides apply to UPDATE entries whose news id is a key; such entries get the value as
        // externalURL and move to the front.
        Dictionary<string, string> externalSourceList = UpdateURLOverrides();
        
        if (newsArchive != null)
        {
            List<ProtoGameNews> topList = new List<ProtoGameNews>();
            foreach (ProtoGameNews motd in newsArchive.Values)
            {
                switch (motd.type)
                {
                    case ProtoGameNews.NEWSTYPE.HINT:
                        _allHintBannerData.Add(motd);
                        break;

                    case ProtoGameNews.NEWSTYPE.MOTD:
                        _allMOTDBannerData[motd.motdId] = motd;
                        break;

                    case ProtoGameNews.NEWSTYPE.UPDATE:
                        if(externalSourceList != null && externalSourceList.ContainsKey(motd.id))
                        {
                            motd.externalURL = externalSourceList[motd.id];
                            topList.Add(motd);
                        }
                        else
                        {   
                            _allUpdateBannerData.Add(motd);
                        }
                        break;
                    
                    case ProtoGameNews.NEWSTYPE.YELLOWBOX:
                        _allYellowboxBannerData[motd.id] = motd;
                        break;
                }
            }

            // this will put the externalsources ad the top
            foreach (ProtoGameNews motd in topList)
            {
                // Inserting each at index 0 reverses their archive order: overrides met as A then
                // B leave the list starting B, A.
                _allUpdateBannerData.Insert(0, motd);
            }

            _setupBannerData = true;
        }
    }
    
    /// <summary>
    /// Checks against a users's vip level and level to see if they match up.
    /// </summary>
    private void FilterUpdateBannerData()
    {
        if (_allUpdateBannerData.Count == 0)
        {
            // If messaging is unavailable, setup doesn't run, the list stays empty and nothing is
            // added.
            HandleSetup(); // setup banner data if it's not already
        }
        
        if (_allUpdateBannerData.Count > 0)
        {
            for (int i = 0; i < _allUpdateBannerData.Count; i++)
            {
                ProtoGameNews motd = _allUpdateBannerData[i];
                // Once the available count reaches MaxUpdateBannersToShow the loop keeps going but
                // adds nothing more; the cap is read again on every iteration.
                if (motd.showRequirements.EvaluateOrDefault(true) && _availableUpdateBannerData.Count < MaxUpdateBannersToShow)
                {
                    _availableUpdateBannerData.Add(motd);
                }
            }
        }
    }
    
    /// <summary>
    /// Filter hints from the game news
    /// </summary>
    private void FilterHintBannerData()
    {
        if (_allHintBannerData.Count == 0)
        {
            HandleSetup();
        }
        
        if (_allHintBannerData.Count > 0)
        {
            for (int i = 0; i < _allHintBannerData.Count; i++)
            {
                ProtoGameNews hint = _allHintBannerData[i];
                // Hints are not capped here; GetCurrentHintBannerData limits them by its max
                // argument.
                if (hint.showRequirements.EvaluateOrDefault(true))
                {
                    _availableHintBannerData.Add(hint);
                }
            }
        }
    }

    /// <summary>
    /// Filter out the yellowbox news items that match the eos config
    /// </summary>
    private void FilterYellowboxData()
    {
        // Ids from the first alert setting are taken before the second, and both share one cap.
        // Empty ids and ids absent from the yellowbox dictionary are skipped. Example: with a cap
        // of 2 and three valid ids in the first setting, the first two are added and the second
        // setting adds none.
        int count = 0;
        int max = MaxYellowboxBannersToShow;
        
        if (ShowYellowBoxAlert1 && YellowBoxAlert1 != null)
        {
            for (int i = 0; i < YellowBoxAlert1.Length; i++)
            {
                if (YellowBoxAlert1[i].IsNotNullOrEmpty() && _allYellowboxBannerData.ContainsKey(YellowBoxAlert1[i]) && count < max)
                {
                    _availableYellowboxBannerData.Add(_allYellowboxBannerData[YellowBoxAlert1[i]]);
                    count++;
                }
            }
        }

        if (ShowYellowBoxAlert2 && YellowBoxAlert2 != null)
        {
            for (int i = 0; i < YellowBoxAlert2.Length; i++)
            {
                if (YellowBoxAlert2[i].IsNotNullOrEmpty() && _allYellowboxBannerData.ContainsKey(YellowBoxAlert2[i]) && count < max)
                {
                    _availableYellowboxBannerData.Add(_allYellowboxBannerData[YellowBoxAlert2[i]]);
                    count++;
                }
            }
        }
    }
    
    /// <summary>
    /// Handles updating the list of available banners to show when the settings panel is opened
    /// </summary>
    public int GetCurrentUpdateBannerData(ref List<ProtoGameNews> newsList, int max = -1)
    {
        if (_availableUpdateBannerData.Count == 0)
        {
            FilterUpdateBannerData();
        }

        int count = 0;
        string externalSource = (string)SVProtoDatabase.GetSetting("UpdateBannerURLOverrides");
        if(externalSource != SHOW_NONE_CHECK)
        {
            // max limits the result only when at least max banners are available: 5 available with
            // max 3 adds 3, with max -1 adds 5, and 2 available with max 3 adds 2.
            int maxToShow = max > -1 && _availableUpdateBannerData.Count >= max ? max : _availableUpdateBannerData.Count;
            for (int i = 0; i < maxToShow; i++)
            {
                newsList.Add(_availableUpdateBannerData[i]);
                count++;
            }
        }

        return count;
    }
    
    /// <summary>
    /// Handles updating the list of available banners to show when the settings panel is opened
    /// </summary>
    public int GetCurrentMOTDBannerData(ref List<ProtoGameNews> newsList, int max = -1)
    {
        // Adds at most one banner; max only gates the lookup, which needs a value above 0. The
        // first active MOTD card's id picks the banner, with the default entry as fallback; with
        // no active cards or neither entry, 0 is returned and nothing is added.
        if (_allMOTDBannerData.Count == 0)
        {
            HandleSetup();
        }

        int count = 0;
        if (max > 0 && MotdManager.Instance.ActiveCards.Count > 0 && count == 0)
        {
            ProtoMotd motd = MotdManager.Instance.ActiveCards[0];
            if (_allMOTDBannerData.ContainsKey(motd.id))
            {
                newsList.Add(_allMOTDBannerData[motd.id]);
            }
            else if (_allMOTDBannerData.ContainsKey(DEFAULT_MOTD_NAME))
            {
                // add the default banner image
                newsList.Add(_allMOTDBannerData[DEFAULT_MOTD_NAME]);
            }
            else
            {
                return count;
            }

            count = 1;
        }
        
        return count;
    }
    
    /// <summary>
    /// Handles updating the list of available banners to show when the settings panel is opened
    /// </summary>
    public int GetCurrentHintBannerData(ref List<ProtoGameNews> newsList, int max = -1)
    {
        if (_availableHintBannerData.Count == 0)
        {
            FilterHintBannerData();
        }
        // The stored list is shuffled in place on every call, so when max is below the available
        // count, successive calls can return a different selection.
        Shuffle.InPlaceShuffle(_availableHintBannerData);
        int count = 0;
        int maxToShow = max > -1 && _availableHintBannerData.Count >= max ? max : _availableHintBannerData.Count;
        for (int i = 0; i < maxToShow; i++)
        {
            newsList.Add(_availableHintBannerData[i]);
            count++;
        }
        
        return count;
    }

    /// <summary>
    /// Returns a list of banners within the max banner limits
    /// </summary>
    public int GetCurrentYellowboxData(ref List<ProtoGameNews> newsList, int max = -1)
    {
        if (_availableYellowboxBannerData.Count == 0)
        {
            FilterYellowboxData();
        }

        int count = 0;
        // Same cap rule as the update banners: max applies only when at least max entries are
        // available.
        int maxToShow = max > -1 && _availableYellowboxBannerData.Count >= max ? max : _availableYellowboxBannerData.Count;
        for (int i = 0; i < maxToShow; i++)
        {
            newsList.Add(_availableYellowboxBannerData[i]);
            count++;
        }

        return count;
    }

    /// <summary>
    /// Returns a list of yellowbox configurations that are available to the current user
    /// </summary>
    public List<YellowboxConfiguration> GetDownloadedYellowboxData()
    {
        // Keeps configs whose Eos experiment variant is above 0; a new list is returned each call,
        // empty when nothing was downloaded.
        List<YellowboxConfiguration> returnConfigs = new List<YellowboxConfiguration>();
        if (_downloadedYellowboxConfigs != null)
        {
            for (int i = 0; i < _downloadedYellowboxConfigs.Count; i++)
            {
                if (EosManager.Instance != null && EosManager.Instance.GetExperimentVariantAsInt(_downloadedYellowboxConfigs[i].Eos) > 0)
                {
                    returnConfigs.Add(_downloadedYellowboxConfigs[i]);
                }
            }
        }
        return returnConfigs;
    }
    
    /// <summary>
    /// Add Yellowbox Alerts
    /// </summary>
    public void CheckAlerts()
    {
        // Runs at most until banner alerts have been added, and only while in-game messaging is
        // enabled; all alerts go under the "inboxMessages" category.
        if (InGameMessagingAvailable() && !_addedYellowboxAlerts)
        {
            List<YellowboxConfiguration> yellowBoxConfigs = GetDownloadedYellowboxData();
            if (yellowBoxConfigs.Count > 0)
            {
                for (int i = 0; i < yellowBoxConfigs.Count; i++)
                {
                    SVAlertManager.AddAlert(yellowBoxConfigs[i].Id, "inboxMessages");
                }
            }

            if (_availableYellowboxBannerData.Count == 0)
            {
                FilterYellowboxData();
            }
            
            if (_availableYellowboxBannerData.Count > 0)
            {
                for (int i = 0; i < _availableYellowboxBannerData.Count; i++)
                {
                    SVAlertManager.AddAlert(_availableYellowboxBannerData[i].id, "inboxMessages");
                }
                _addedYellowboxAlerts = true;
            }
        }
    }
    
    /// <summary>
    /// Remove Yellowbox Alerts
    /// </summary>
    public void RemoveAlerts()
    {
        // Removes alerts for downloaded configs that currently pass their experiment check and for
        // every available banner; _addedYellowboxAlerts is left set, so a later CheckAlerts does
        // not add them again.
        List<YellowboxConfiguration> yellowBoxConfigs = GetDownloadedYellowboxData();
        for (int i = 0; i < yellowBoxConfigs.Count; i++)
        {
            SVAlertManager.RemoveAlertById(yellowBoxConfigs[i].Id);
        }
        if ( _availableYellowboxBannerData.Count > 0)
        {
            for (int i = 0; i < _availableYellowboxBannerData.Count; i++)
            {
                SVAlertManager.RemoveAlertById(_availableYellowboxBannerData[i].id);
            }
        }
    }

    #endregion
}
