/*
 * Turns gameplay events into Facebook story posts. Start subscribes handlers to hero, achievement,
 * trading, merchant, mill, market, adventure, chest and alliance events, and OnDestroy removes
 * them. Each handler builds an object path such as "Mill_tend_corn" and passes it to PostStory.
 * PostStory looks that path up as a ProtoFacebookObject, checks the daily cap in PostAllowed,
 * counts the post, requests a user-blob save and then sends the story. The daily counter and the
 * time it was started are saved through the user-blob callbacks, and RestoreFromBlobData resets
 * them when the saved day is not today.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacebookStoryManager : MonoBehaviour, IUserBlobCallbacks2
{
    /// <summary>
    /// Sets the static instance only when the exact type is FacebookStoryManager, so a subclass
    /// instance does not replace Instance.
    /// </summary>
    public FacebookStoryManager() : base()
    {
        if (this.GetType() == typeof(FacebookStoryManager))
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Unix time from SVTime.CurrentUnix that marks the day _postCountToday belongs to. Zero means
    /// unset, and RestoreFromBlobData replaces it with the current time.
    /// </summary>
    private long _lastSessionStartTime = 0;
    /// <summary>
    /// Number of stories counted since the day of _lastSessionStartTime. PostAllowed compares it
    /// with the COGSDailyLimit setting.
    /// </summary>
    private int _postCountToday = 0;
		
    private static FacebookStoryManager _instance = null;
    public static FacebookStoryManager Instance { get { return _instance; } }
	
    /// <summary>
    /// Registering here makes the game manager call GetBlobDataToSave and RestoreFromBlobData on
    /// this component.
    /// </summary>
    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }
	
    /// <summary>
    /// Defaults only. PostStory uses the runtime values FacebookCogsUrl and FacebookAppNamespace
    /// instead when they are set.
    /// </summary>
    private string FacebookCogsUrl       = "http://cogs.example/mobile/mobile_cogs.php";
    private string FacebookAppNamespace  = "YOUR_FACEBOOK_APP_NAMESPACE";
	
    /// <summary>
    /// Default app id. PostStory uses the runtime key FacebookAppId in preference to it.
    /// </summary>
    private string FacebookAppId
    {
        get { return Legacy.Wellezo.Zdk.WellezoConstants.FacebookAppId; }
    }
    
    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy. A handler added here needs its
    /// removal there too, or the static event keeps calling a destroyed component.
    /// </summary>
    void Start()
    {
        SVGameNotifications.UnlockHero += UnlockHeroCallback;
        SVEngineNotifications.AchievementCompleted += AchievementCompletedCallback;
        SVGameNotifications.TradingBuyItem += TradingBuyCallback;
        SVGameNotifications.TradingSellItem += TradingSellCallback;
        SVGameNotifications.TradingCollectSale += TradingCollectSaleCallback;
        SVGameNotifications.DragonMerchantComplete += DragonMerchantCompleteCallback;
        MillStage.Collect += MillCollectHandler;
        SVGameNotifications.MarketBuyComplete += MarketBuyCompleteHandler;
        SVGameNotifications.AdventureEvent += AdventureEventCallback;
        RuinBehavior.AdventureAwardCollected += AdventureAwardCollectedCallback;
        TreasureChestController.OnRewardsApplied += TreasureChestRewardsCallback;
        AllianceManager.AllianceJoin += AllianceJoinCallback;
        AllianceManager.AllianceRequestHero += AllianceRequestHeroCallback;
        AllianceManager.AllianceLendHero += AllianceLendHeroCallback;
    }

    void OnDestroy()
    {
        SVGameNotifications.UnlockHero -= UnlockHeroCallback;
        SVEngineNotifications.AchievementCompleted -= AchievementCompletedCallback;
        SVGameNotifications.TradingBuyItem -= TradingBuyCallback;
        SVGameNotifications.TradingSellItem -= TradingSellCallback;
        SVGameNotifications.TradingCollectSale -= TradingCollectSaleCallback;
        SVGameNotifications.DragonMerchantComplete -= DragonMerchantCompleteCallback;
        MillStage.Collect -= MillCollectHandler;
        SVGameNotifications.MarketBuyComplete -= MarketBuyCompleteHandler;
        SVGameNotifications.AdventureEvent -= AdventureEventCallback;
        RuinBehavior.AdventureAwardCollected -= AdventureAwardCollectedCallback;
        TreasureChestController.OnRewardsApplied -= TreasureChestRewardsCallback;
        AllianceManager.AllianceJoin -= AllianceJoinCallback;
        AllianceManager.AllianceRequestHero -= AllianceRequestHeroCallback;
        AllianceManager.AllianceLendHero -= AllianceLendHeroCallback;
        // Clears the singleton after every handler has been detached.
        _instance = null;
    }

    /// <summary>
    /// Builds "&lt;action&gt;_&lt;id&gt;", plus "_at_&lt;poi&gt;" when a poi is given. For example,
    /// ("corn", "tend") gives "tend_corn", and with poi "lake" it gives "tend_corn_at_lake". A null
    /// id is concatenated as empty, giving "tend_".
    /// </summary>
    private string GetObjectPath(string id, string action, string poi = null)
    {
        string poiPrefix = (poi != null) ? "_at_" + poi : "";
        return action + "_" + id + poiPrefix;
    }

    private void UnlockHeroCallback(ProtoHero hero, int total)
    {
        string objectPath = "FarmHand_" + GetObjectPath(hero.id, "unlock");
        PostStory(objectPath);
    }

    private void AchievementCompletedCallback(string id)
    {
        string objectPath = "Achievement_" + GetObjectPath(id, "complete");
        PostStory(objectPath);
    }

    private void PrizeWheelRewardCallback(string itemId, int amount)
    {
        string objectPath = "PrizeWheel_" + GetObjectPath(itemId, "win");
        PostStory(objectPath);
    }

    /// <summary>
    /// Null item ids are ignored. Otherwise the path is "TradingBuy_buy_&lt;itemId&gt;".
    /// </summary>
    private void TradingBuyCallback(string tab, string itemId, bool allianceOnly)
    {
        if (itemId == null)
        {
            return;
        }
        
        string objectPath = "TradingBuy_" + GetObjectPath(itemId, "buy");
        PostStory(objectPath);

    }

    private void TradingSellCallback(string itemId, int amount, bool allianceOnly)
    {
        if (itemId == null)
        {
            return;
        }
        
        string objectPath = "TradingSell_" + GetObjectPath(itemId, "sell");
        // Only selling adds an expires_in argument, which is passed on to the social post call.
        var extraArgs = new Dictionary<string,string>();
        extraArgs.Add("expires_in", "999999");
        PostStory(objectPath, extraArgs);

    }

    private void TradingCollectSaleCallback(string itemId, int amount, bool allianceOnly)
    {
        if (itemId == null)
        {
            return;
        }

        // Collecting a sale posts the same "TradingSell_sell_<itemId>" path as selling, but
        // without the expires_in argument.
        string objectPath = "TradingSell_" + GetObjectPath(itemId, "sell");
        PostStory(objectPath);

    }

    private void DragonMerchantCompleteCallback(string bonusPearl, int bonusXP, string merchantId)
    {
        // The path is keyed by the bonusPearl value, not by merchantId.
        string objectPath = "Merchant_" + GetObjectPath(bonusPearl, "complete");
        PostStory(objectPath);
    }

    private void MillCollectHandler(string itemId, Dictionary<string, int> lootItems)
    {
        string objectPath = "Mill_" + GetObjectPath(itemId, "tend");
        PostStory(objectPath);
    }

    /// <summary>
    /// A story is posted only when itemId is also a ProtoRuin of type PrizedAnimal. Any other
    /// purchase returns without posting.
    /// </summary>
    private void MarketBuyCompleteHandler(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
    {
        // use object type to figure out what type of ITEM was purchase
        ProtoRuin buyableRuin = SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(itemId);
        if (buyableRuin == null)
        {
            return;
        }

        if (buyableRuin.ruinType == RuinType.PrizedAnimal)
        {
            string objectPath = "PrizedAnimal_" + GetObjectPath(itemId, "buy");
            PostStory(objectPath);
        }
    }

    private void AdventureEventCallback(string adventureId, string eventId, List<string> heroes, Dictionary<string,int> rewards, string soundID)
    {
        // Only the "completed" event counts, and only for PrizedAnimal ruins, which post
        // "PrizedAnimal_tend_<adventureId>".
        if (eventId == "completed")
        {
            ProtoRuin buyableRuin = SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId);
            if (buyableRuin != null)
            {
                if (buyableRuin.ruinType == RuinType.PrizedAnimal)
                {
                    string objectPath = "PrizedAnimal_" + GetObjectPath(adventureId, "tend");
                    PostStory(objectPath);
                }
            }
        }
    }

    /// <summary>
    /// Takes the key of the first pair the items dictionary enumerates, or an empty string if items
    /// is empty. With adventure "a1" and item "fish" it posts "FarmScene_catch_fish_at_a1" and then
    /// "FarmScene_discover_fish_at_a1". Each of the two posts is checked and counted against the
    /// daily cap separately.
    /// </summary>
    private void AdventureAwardCollectedCallback(string adventureId, Dictionary<string, int> items, int heroCount)
    {
        ProtoRuin foundRuin = SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId);
        if (foundRuin != null && foundRuin.ruinType == RuinType.Adventure)
        {
            string foundItem = string.Empty;
            foreach (KeyValuePair<string, int> item in items)
            {
                foundItem = item.Key;
                break;
            }

            string objectPath = "FarmScene_" + GetObjectPath(foundItem, "catch", adventureId);
            PostStory(objectPath);
            
            objectPath = "FarmScene_" + GetObjectPath(foundItem, "discover", adventureId);
            PostStory(objectPath);
        }     
    }

    private void TreasureChestRewardsCallback(Dictionary<string, int> rewardMap, string mapChunkName)
    {
        // The chest and alliance handlers use fixed ids, so the event arguments do not affect the
        // path.
        string objectPath = "Misc_" + GetObjectPath("familychest", "unlock");
        PostStory(objectPath);
    }

    private void AllianceJoinCallback(string allianceId, bool isOwner)
    {
        string objectPath = "Misc_" + GetObjectPath("farmclub", "join");
        PostStory(objectPath);
    }

    private void AllianceRequestHeroCallback()
    {
        string objectPath = "Misc_" + GetObjectPath("farmclub", "request");
        PostStory(objectPath);
    }

    private void AllianceLendHeroCallback(string lendToPlayerId)
    {
        string objectPath = "Misc_" + GetObjectPath("farmclub", "gift");
        PostStory(objectPath);
    }

    /// <summary>
    /// The keys "last" and "count" must match the ones RestoreFromBlobData reads.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary()
        {
            { "last", this._lastSessionStartTime }, 
            {"count", _postCountToday}
        };
    }
	
    /// <summary>
    /// Compares local calendar dates. For example, a save from yesterday with count 5 restores as
    /// last = now and count = 0, while a save from earlier today keeps its count.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> dataTable)
    {
        _lastSessionStartTime = dataTable.GetOrDefault("last", (long)0);
        _postCountToday = dataTable.GetOrDefault("count", (int)0);
        if (_lastSessionStartTime == 0 || SVDateTime.Now.Date != SVTime.ToLocalDateTime(_lastSessionStartTime).Date)
        {
            _lastSessionStartTime = SVTime.CurrentUnix();
            _postCountToday = 0;
        }
    }
	
    /// <summary>
    /// Paths with no ProtoFacebookObject entry return before any counting. The counter is
    /// incremented and a save is requested before the post result is known, so a post that fails
    /// still uses up one of the day's allowance.
    /// </summary>
    public void PostStory(string objectPath, Dictionary<string, string> optionalArgs = null)
    {
        ProtoFacebookObject fb = SVProtoDatabase.GetDataByTypeAndId<ProtoFacebookObject>(objectPath);
        if (fb == null)
        {
            return;
        }

        if (PostAllowed())
        {
            _postCountToday++;
            SVGameManager.RequestSaveUserBlob();
			
            string fbAppId = SVZRuntime.GetOrDefault("FacebookAppId", FacebookAppId);
            string fbNamespace = SVZRuntime.GetOrDefault("FacebookAppNamespace", FacebookAppNamespace);
            string fbCogsUrl = SVZRuntime.GetOrDefault("FacebookCogsUrl", FacebookCogsUrl);
			
            // Produces "<base>?object=<path>&type=<namespace>:<objtype>&image=<image>&appid=<id>",
            // and the whole string, base included, is then passed through HTTP.URL.Encode.
            string url =
                fbCogsUrl + "?object=" + objectPath +
                          "&type="    + fbNamespace + ":" + fb.objtype + 
                          "&image="   + fb.image +
                          "&appid="   + fbAppId;
            url = HTTP.URL.Encode(url);
				
            // The action is "me/<namespace>:<action>". StoryPosted is raised only when the
            // callback reports success.
            Legacy.Wellezo.Zdk.WellezoMiSocial.PostStory("me/" + fbNamespace + ":" + fb.action, fb.objtype, url, success =>
            {
                if (success)
                {
                    SVEngineNotifications.RaiseStoryPosted(fb.action, fb.objtype, objectPath);
                }
            }, optionalArgs);
        }
    }
	
    /// <summary>
    /// Requires Facebook authentication and a count below the limit. With a limit of 3, counts 0, 1
    /// and 2 are allowed and 3 is refused. The setting is unboxed directly as int.
    /// </summary>
    public bool PostAllowed()
    {
        return SocialManager.IsFacebookAuthenticated && (_postCountToday < ((int)SVProtoDatabase.GetSetting("COGSDailyLimit")));
    }
    
}
