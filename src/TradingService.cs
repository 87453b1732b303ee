/*
 * Keeps a local cache of trading offers and mirrors the player's actions on them to a trading
 * server over HTTP. Public methods such as PostOffer, CollectOffer, BuyOffer, FetchOffersByZids
 * and Search build a URL from a template with the app and player ids. Many of them change the
 * cached offers or send notifications before the reply arrives, then hand success and failure
 * closures to ZgCallHelper. ZgCallHelper adds session headers and sends the request either through
 * the injected IServiceClient or through a per-request WellezoHttpCall component, chosen by a
 * setting. Replies are parsed from JSON into TradingOffer objects by LoadOrCreateOffer, which
 * keeps allOffers and the per-player lists in TradingCache consistent. Initialize should run
 * first, since it creates the cache that many methods read without a null check.
 */
using System.Globalization;
using System.Net;
using Wellezo.Core.Net;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wellezo.Core.Tasks;
using Wellezo.Zdk.Services.Common;
using Wellezo.Core.Util;

// This class handles the actual communication with the trading server.  The client will
//  fetch data from and send data to the server here.
public class TradingService
{
    #region AuctionServiceResponseCodes
    /// <summary>
    /// Wraps the error_data object of a failed reply; any key that is absent leaves Code at 0 and
    /// Message or Category null.
    /// </summary>
    public class AuctionError
    {
        public const string KEY_CODE = "code";
        public const string KEY_MESSAGE = "msg";
        public const string KEY_CATEGORY = "category";

        public AuctionError(Dictionary<string, object> rawData)
        {
            if (rawData.ContainsKey(KEY_CODE))
            {
                // The cast requires the value to be boxed as a long; any other boxed type, such as
                // int or double, throws InvalidCastException.
                this.Code = (long)rawData[KEY_CODE];
            }

            if (rawData.ContainsKey(KEY_MESSAGE))
            {
                // A value that is not a string throws InvalidCastException here, while a JSON null
                // simply stays null.
                this.Message = (string)rawData[KEY_MESSAGE];
            }
            
            if (rawData.ContainsKey(KEY_CATEGORY))
            {
                this.Category = (string)rawData[KEY_CATEGORY];
            }
        }

        public long Code
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }

        public string Category
        {
            get;
            private set;
        }
    }
    #endregion

    #region CallbackDefinitions
    /// <summary>
    /// Success callback for multi-player fetches: maps each player id that came back with offers to
    /// that player's cached offer list.
    /// </summary>
    public delegate void UsersProc(Dictionary<string, List<TradingOffer>> users);
    /// <summary>
    /// Success callback for single-offer actions and single-player fetches; the offer actions pass
    /// the current PlayerId and a one-element list.
    /// </summary>
    public delegate void UserProc(string userZid, List<TradingOffer> offers);
    /// <summary>
    /// Return true to mark the failure as handled, which HandleOfferFailureCallback passes on to
    /// LogFailedResponse as silent; error is null when the reply held no error_data.
    /// </summary>
    public delegate bool HandleOfferFailure(TradingOffer offer, AuctionError error);
    /// <summary>
    /// Same contract as HandleOfferFailure for failures that are not tied to one offer, such as a
    /// fetch of players.
    /// </summary>
    public delegate bool HandleGenericFailure(AuctionError error);
    #endregion

    #region HTTPMethods
    /// <summary>
    /// ZgCallHelper matches these exact strings when mapping to WebMethod, and any other string
    /// falls back to Get on that path.
    /// </summary>
    public const string VERB_GET = "GET";
    public const string VERB_PUT = "PUT";
    public const string VERB_DELETE = "DELETE";
    public const string VERB_POST = "POST";
    #endregion

    // TradingCreateUrl and TradingBuyUrl are defined with server,port,appPrefix as well as appId
    private const string TRADING_CREATE_URL = "TradingCreateUrl";
    /// <summary>
    /// Name of a settings entry whose stringValue is a format string taking app id, player id and
    /// offer id, used the same way as the TRADING_CREATE_URL setting.
    /// </summary>
    private const string BUY_URL_SETTING = "TradingBuyUrl";
    private const string URL_PREFIX = "auctions/app/{0}/";
    /// <summary>
    /// Templates are relative paths: {0} is the app id, {1} the player id, and {2} an offer id or,
    /// for FOLLOW_PLAYER_URL, a member id. Only one send path in ZgCallHelper prefixes a base
    /// address.
    /// </summary>
    private const string REWARD_OFFER_URL = "auctions/app/{0}/player/{1}/market/{2}/reward";
    private const string PROMOTE_OFFER_URL = "auctions/app/{0}/player/{1}/rank/market/{2}";
    private const string CLOSE_OFFER_URL = "auctions/app/{0}/player/{1}/market/{2}/close";
    private const string CANCEL_OFFER_URL = "auctions/app/{0}/player/{1}/market/{2}/cancel";
    private const string CLAIM_OFFER_URL = "auctions/app/{0}/player/{1}/market/{2}/claim";
    private const string FOLLOW_PLAYER_URL = "auctions/app/{0}/player/{1}/follow/market/member/{2}";
    private const string FOLLOW_PLAYERS_URL = "auctions/app/{0}/player/{1}/follow/market/members";
    /// <summary>
    /// Same path as FOLLOW_PLAYERS_URL; UnFollowAll tells them apart by sending DELETE instead of
    /// PUT.
    /// </summary>
    private const string UNFOLLOW_ALL_URL = "auctions/app/{0}/player/{1}/follow/market/members";
    private const string SEARCH_URL = "auctions/app/{0}/market/search";
    private const string RANDOM_USERS_OFFERS_URL = "auctions/app/{0}/market/search/players";
    private const string USERS_OFFERS_URL = "auctions/app/{0}/market/select/player";
    private const string WATCH_OFFER_URL = "auctions/app/{0}/player/{1}/watch/market/{2}";
    /// <summary>
    /// Same path as WATCH_OFFER_URL; the two differ only in the verb sent with them.
    /// </summary>
    private const string UNWATCH_OFFER_URL = "auctions/app/{0}/player/{1}/watch/market/{2}";
    private const string VIEW_MARKET_MAPPINGS_URL = "auctions/app/{0}/market/mappings";
    // PayloadKeys
    private const string DATA_KEY = "data";

    /// <summary>
    /// Style sent with each create request: PostOffer takes it from its caller, while
    /// RePostPendingCreateOffers always sends STYLE_VALUE_NORMAL.
    /// </summary>
    public const string STYLE_KEY = "style";
    public const string STYLE_VALUE_NORMAL = "simple";
    public const string STYLE_VALUE_HELICOPTER_HELPS = "quick_trade";
    /// <summary>
    /// Key under which Search and SearchRandomOffers send the search's QueryId.
    /// </summary>
    public static string SEARCH_QUERY_KEY = "queryId";
    /// <summary>
    /// Key of the offer array inside the data object of a Search reply.
    /// </summary>
    public static string SEARCH_RESPONSE_MARKETS_KEY = "markets";

    // NOTE Must call Initialize() to set up for ZOOM events
    public TradingService() { }

    //
    // Public members
    //

    // Pass along the playerId so clients can access myOffers
    public static string PlayerId
    {
        // Returns an empty string when there is no client, no session or an empty id, so URLs and
        // offer ids built from it then hold an empty segment.
        get
        {
            if (DapiClientV2.Singleton != null && DapiClientV2.Singleton.CurrentSessionObject != null && 
                DapiClientV2.Singleton.CurrentSessionObject.PlayerId.IsNotNullOrEmpty())
            {
                return DapiClientV2.Singleton.CurrentSessionObject.PlayerId.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Returns a live view of the pending-create dictionary, so later additions and removals show
    /// through it; changing the dictionary while enumerating the view throws
    /// InvalidOperationException.
    /// </summary>
    public Dictionary<string, TradingOffer>.ValueCollection GetPendingCreateOffers()
    {
        return _cacheData.pendingCreateOffers.Values;
    }

    // Data accesor
    public TradingCache CacheData
    {
        get { return _cacheData; }
    }

    // Accessor for the ZoomClient
    public SVZoomClient ZoomClient
    {
        get { return _zoomWrapper; }
    }

    // Call to initialize the Zoom client, set to listen to E-Trading client events
    public void Initialize(IServiceClient serviceClient = null)
    {
        // Prepare to recieve Zoom events regarding e-trading
        _zoomWrapper = SVZoomClient.Instance;
        // Registers under the ZOOM_CLIENT name; Destroy removes the same name.
        _zoomWrapper.AddFriend(ZOOM_CLIENT, false);
        // An existing cache survives a second Initialize, so cached offers, pending work and the
        // id counter carry over.
        if (_cacheData == null)
        {
            _cacheData = new TradingCache();
        }
        // This client is used only on the UseUnityWebForAuction path of ZgCallHelper; if it is
        // null, ZDKCallHelper catches the resulting exception and reports a failure with null
        // text.
        _serviceClient = serviceClient;
    }

    public void Destroy()
    {
        if (_zoomWrapper != null)
        {
            _zoomWrapper.RemoveFriend(ZOOM_CLIENT);
        }

        // Removing a handler that was never added has no effect, so Destroy works whether or not
        // the Schedule methods ran.
        SVEngineNotifications.GameDidLoad -= this.RePostPendingCreateOffers;
        SVEngineNotifications.GameDidLoad -= this.ReCollectPendingOffers;

        TradingNotifications.Clear();
    }

    // Generates the next unique id for offers.  Counter is kept so that the index will
    //  be locally unique even in multiple adds per second.  Time index will only be accurate to
    //  second, so id will not overlap with ids from other seconds.
    //  PlayerId is added so that external clients will not interfere with these unique ids.
    //  Results in uniqueIdCounter_timeSinceEpoch_PlayerId   counter <  2^30
    public string GetNextOfferID()
    {
        // The mask keeps the counter in 0..2^30-1: from 0x3FFFFFFF, adding one gives 0x40000000,
        // which the mask turns into 0. The counter lives in the cache, so it persists across
        // Initialize calls.
        _cacheData.uniqueOfferCounter = (_cacheData.uniqueOfferCounter + 1) & 0x3FFFFFFF;
        // Example: counter 4 becomes 5, and at Unix time 1000 with PlayerId p1 the id is
        // 5_1000_p1. With no session PlayerId is empty and the id ends in an underscore.
        var offerId = new StringBuilder();
        offerId.Append(Convert.ToString(_cacheData.uniqueOfferCounter, CultureInfo.InvariantCulture));
        offerId.Append("_");
        offerId.Append(SVTime.CurrentUnix());
        offerId.Append("_");
        offerId.Append(PlayerId);
        return offerId.ToString();
    }


    //
    // Non-tradeserver interactions
    //

    private void AddOffer(TradingOffer newOffer)
    {
        // Appends to the seller's list without a duplicate check and indexes by id in allOffers,
        // replacing any earlier offer stored under that id.
        List<TradingOffer> offerList = GetOffersListOrCreate(newOffer.sellerZid);
        offerList.Add(newOffer);
        _cacheData.allOffers[newOffer.id] = newOffer;
    }


    //
    // Tradeserver interactions
    //

    // onSuccess (userZid, TradingOffer[]) will be called if processing is finished successfully
    // onFailure (TradingOffer, reason) is called when processing did not successfully finish
    public TradingOffer PostOffer(TradingOffer newOffer, TradingService.UserProc onSuccess, TradingService.HandleOfferFailure onFailure, string style)
    {
        // Returns null without touching the cache when there is no offer or id; otherwise the same
        // offer is returned at once, before the server replies.
        if (newOffer == null || newOffer.id.IsNullOrEmpty())
        {
            return null;
        }

        string offerId = newOffer.id;
        if (_cacheData != null && _cacheData.pendingCreateOffers != null)
        {
            // The offer is marked pending before the request so that a fetch running meanwhile can
            // match it, and so that RePostPendingCreateOffers can resend it.
            _cacheData.pendingCreateOffers[offerId] = newOffer;
        }

        // The URL template comes from the TRADING_CREATE_URL setting; an empty setting makes
        // ZgCallHelper return without calling either callback, and the offer stays pending.
        string url = string.Format(SVProtoDatabase.GetSetting(TRADING_CREATE_URL).stringValue, WellezoConstants.AppId, TradingService.PlayerId, offerId);
        string method = VERB_PUT;
        // Save serialises the offer, and the style key is added on top of that dictionary.
        Dictionary<string, object> payload = newOffer.Save();
        payload[STYLE_KEY] = style;

        Action<string> successCallback = delegate(string response)
        {
            // Acts only while the offer is still pending. If FetchOffersByZids already saw it on
            // the server and cleared the entry, this does nothing, and onSuccess is not called
            // either.
            if (_cacheData != null && _cacheData.pendingCreateOffers != null && _cacheData.pendingCreateOffers.ContainsKey(offerId))
            {
                _cacheData.pendingCreateOffers.Remove(offerId);

                // The offer enters the seller's list and allOffers only after the server has
                // accepted it.
                AddOffer(newOffer);

                if (onSuccess != null)
                {
                    List<TradingOffer> list = new List<TradingOffer>(0);
                    list.Add(newOffer);
                    onSuccess(TradingService.PlayerId, list);
                }
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            // The failure handler runs first; then the pending entry is dropped and a
            // create-failure notification is sent for the offer.
            HandleOfferFailureCallback(onFailure, newOffer, response, "CreateOffer");

            if (_cacheData != null && _cacheData.pendingCreateOffers != null && _cacheData.pendingCreateOffers.ContainsKey(newOffer.id))
            {
                _cacheData.pendingCreateOffers.Remove(newOffer.id);
            }

            TradingNotifications.SendCreateFailureNotification(newOffer);
        };

        ZgCallHelper(url, method, payload, successCallback, failureCallback);

        return newOffer;
    }

    // Collect a reward, which is axed off of the client and server independently.  It is not crucial
    //  that the server also has been updated, since it will be resolved the next time the item is fetched.
    // Since the server always resolves itself there is no need for OFFER_CHANGED push for collect.
    public void CollectOffer(TradingOffer offer, TradingService.UserProc onSuccess, TradingService.HandleOfferFailure onFailure)
    {
        // Nothing is sent for a null offer or an empty id.
        if (offer == null || offer.id.IsNullOrEmpty())
        {
            return;
        }

        string url = string.Format(REWARD_OFFER_URL, WellezoConstants.AppId, TradingService.PlayerId, offer.id);
        string method = VERB_POST;
        Dictionary<string, object> payload = null;

        // The id is recorded as pending before the local delete, so a fetch arriving in between
        // leaves the offer out of the player's list instead of keeping it.
        if (_cacheData != null && _cacheData.pendingCollectOffers != null && !_cacheData.pendingCollectOffers.Contains(offer.id))
        {
            _cacheData.pendingCollectOffers.Add(offer.id);
        }

        // The offer leaves the cache and a delete notification is sent at once, without waiting
        // for the reply.
        LocallyDeleteOffer(offer);

        Action<string> successCallback = delegate(string response)
        {
            // On success the pending id is cleared and a collect notification follows. On failure
            // the id stays in pendingCollectOffers, where ReCollectPendingOffers can send it
            // again.
            if (_cacheData != null && _cacheData.pendingCollectOffers != null && _cacheData.pendingCollectOffers.Contains(offer.id))
            {
                _cacheData.pendingCollectOffers.Remove(offer.id);
            }

            TradingNotifications.SendCollectNotification(offer);
            if (onSuccess != null)
            {
                List<TradingOffer> list = new List<TradingOffer>(0);
                list.Add(offer);
                onSuccess(TradingService.PlayerId, list);
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            HandleOfferFailureCallback(onFailure, offer, response, "CollectOffer");
        };

        ZgCallHelper(url, method, payload, successCallback, failureCallback);

    }

    /// <summary>
    /// Marks the offer CLOSED for the current player and sends the buy notification before the
    /// request; the failure callback reports through onFailure and does not change the offer's
    /// state.
    /// </summary>
    public void BuyOffer(TradingOffer offer, TradingService.HandleOfferFailure onFailure, TradingService.UserProc onSuccess = null)
    {
        if (offer == null || offer.id.IsNullOrEmpty())
        {
            return;
        }

        // The buy URL template comes from the BUY_URL_SETTING setting and takes app id, player id
        // and offer id.
        string url = string.Format(SVProtoDatabase.GetSetting(BUY_URL_SETTING).stringValue, WellezoConstants.AppId, PlayerId, offer.id);

        offer.UpdateState(PlayerId, TradingOffer.State.CLOSED);
        TradingNotifications.SendBuyNotification(offer);

        Action<string> failureCallback = delegate(string response)
        {
            HandleOfferFailureCallback(onFailure, offer, response, "BuyOffer");
        };

        Action<string> successCallback = delegate(string response)
        {
            if (onSuccess != null)
            {
                List<TradingOffer> list = new List<TradingOffer>(0);
                list.Add(offer);
                onSuccess(TradingService.PlayerId, list);
            }
        };

        // Always buys one unit, and the count is sent as the string "1".
        ZgCallHelper(url, VERB_PUT, new Dictionary<string, object>{{"buyCount", "1"}}, successCallback, failureCallback);
    }

    // Call to advertice the offer, to make it much more likely to show in the local trading search
    public void AdvertiseOffer(TradingOffer offer, bool advertise, int duration, TradingService.HandleOfferFailure onFailure)
    {
        if (offer == null)
        {
            return;
        }

        // Sends nothing when the offer is already in the requested advertising state.
        if (offer.IsAdvertised != advertise)
        {
            string url = string.Format(PROMOTE_OFFER_URL, WellezoConstants.AppId, PlayerId, offer.id);
            string method;
            Dictionary<string, object> payload = null;
            // Turning advertising on PUTs rank 1 for duration seconds; turning it off DELETEs the
            // same path with no body.
            if (advertise)
            {
                payload = new Dictionary<string, object>();
                payload["rank"] = 1;
                payload["span"] = duration;
                method = VERB_PUT;
            }
            else
            {
                method = VERB_DELETE;
            }

            // Don't wait the full round trip to update the value
            long originalAdTime = offer.advertiseEndTime;
            // If we got here, the advertising is in a different state, so update the offer accordingly.
            if (advertise)
            {
                // Example: at Unix time 1000 with duration 3600 the end time becomes 4600; a
                // failed reply restores the value saved above.
                offer.advertiseEndTime = SVTime.CurrentUnix() + duration;
            }
            else
            {
                offer.advertiseEndTime = 0;
            }

            // No work is needed on success because the local end time was already set.
            Action<string> successCallback = delegate(string response)
            {
                // Nothing special
            };

            Action<string> failureCallback = delegate(string response)
            {
                offer.advertiseEndTime = originalAdTime;
                HandleOfferFailureCallback(onFailure, offer, response, "AdvertiseOffer");
            };

            ZgCallHelper(url, method, payload, successCallback, failureCallback);
        }
    }

    public void CloseOffer(TradingOffer offer, TradingService.UserProc onSuccess, TradingService.HandleOfferFailure onFailure)
    {
        if (offer == null)
        {
            return;
        }

        // Only the seller may close the offer; for any other player the call returns without a
        // request or callback.
        if (offer.sellerZid != PlayerId)
        {
            return;
        }

        string url = string.Format(CLOSE_OFFER_URL, WellezoConstants.AppId, PlayerId, offer.id);
        string method = VERB_POST;

        // Removed locally before the request, as in CancelOffer; the failure callback only reports
        // and leaves the cache as it is.
        LocallyDeleteOffer(offer);

        Action<string> successCallback = delegate(string response)
        {
            if (onSuccess != null)
            {
                List<TradingOffer> list = new List<TradingOffer>(0);
                list.Add(offer);
                onSuccess(TradingService.PlayerId, list);
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            HandleOfferFailureCallback(onFailure, offer, response, "CloseOffer");
        };

        ZgCallHelper(url, method, null, successCallback, failureCallback);
    }

    /// <summary>
    /// Unlike CloseOffer, this method has no seller check, and it removes the offer locally before
    /// the request.
    /// </summary>
    public void CancelOffer(TradingOffer offer, TradingService.UserProc onSuccess, TradingService.HandleOfferFailure onFailure)
    {
        if (offer == null)
        {
            return;
        }

        string url = string.Format(CANCEL_OFFER_URL, WellezoConstants.AppId, PlayerId, offer.id);
        string method = VERB_POST;

        LocallyDeleteOffer(offer);

        Action<string> successCallback = delegate(string response)
        {
            if (onSuccess != null)
            {
                List<TradingOffer> list = new List<TradingOffer>(0);
                list.Add(offer);
                onSuccess(TradingService.PlayerId, list);
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            HandleOfferFailureCallback(onFailure, offer, response, "CancelOffer");
        };

        ZgCallHelper(url, method, null, successCallback, failureCallback);
    }

    /// <summary>
    /// Leaves the cache untouched; only the callbacks report the outcome.
    /// </summary>
    public void ClaimOffer(TradingOffer offer, TradingService.UserProc onSuccess,
        TradingService.HandleOfferFailure onFailure)
    {
        if(offer == null)
        {
            return;
        }

        string url = string.Format(CLAIM_OFFER_URL, WellezoConstants.AppId, PlayerId, offer.id);
        string method = VERB_POST;

        Action<string> successCallback = delegate(string response)
        {
            if (onSuccess != null)
            {
                List<TradingOffer> list = new List<TradingOffer>(0);
                list.Add(offer);
                onSuccess(TradingService.PlayerId, list);
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            HandleOfferFailureCallback(onFailure, offer, response, "CancelOffer");
        };

        ZgCallHelper(url, method, null, successCallback, failureCallback);
    }

    // Updates existing trading offer, or creates one and caches it if not previously locally known
    //  Also helps remove offers from the search results list, since it may cause them to be out of the current matching criteria
    private TradingOffer LoadOrCreateOffer(Dictionary<string, object> offerDict, List<TradingOffer> offers = null)
    {
        TradingOffer offer = null;
        string offerId = null;

        // Without a string under ZOOM_MARKET_ID_KEY nothing is cached and null is returned.
        if (offerDict.TryGetValueOfType<string>(ZOOM_MARKET_ID_KEY, out offerId))
        {
            // A known id is reloaded in place, so every list already holding that object sees the
            // new data and no list gains a second copy.
            if (!_cacheData.allOffers.TryGetValue(offerId, out offer))
            {
                offer = TradingOffer.CreateOffer(offerId, offerDict);

                // If caller is already storing offers, let them do the storing
                if (offers == null)
                {
                    AddOffer(offer);
                }
                else
                {
                    // This is a minor optimization, AddOffer(offer) would also work, it just does a few
                    //  extra unnecessary dictionary lookups
                    offers.Add(offer);
                    _cacheData.allOffers[offer.id] = offer;
                }
            }
            else
            {
                offer.Load(offerDict);
            }
        }

        return offer;
    }

    // Returns the cached offer list for the zid, creating an empty one if none is known yet
    private List<TradingOffer> GetOffersListOrCreate(string zid)
    {
        List<TradingOffer> offerList = null;
        // The new list is stored before returning, so later callers share the same instance and
        // additions to it are visible through the cache.
        if (!_cacheData.zidToOfferList.TryGetValue(zid, out offerList))
        {
            offerList = new List<TradingOffer>(0);
            _cacheData.zidToOfferList[zid] = offerList;
        }

        return offerList;
    }

    // Locally removes offers that have been rewarded or deleted
    private void RemoveClosedOffers(List<TradingOffer> offers)
    {
        // Walks backwards because LocallyDeleteOffer removes from this same list; a forward walk
        // would skip the element after each removal.
        for (int i = offers.Count - 1; i >= 0; i--)
        {
            TradingOffer offer = offers[i];
            if (offer.IsRewarded || offer.IsDeleted)
            {
                LocallyDeleteOffer(offer, false, offers);
            }
        }
    }

    // Returns offers for the specified zid, and if the client does not have them will contact tradeserver to get them
    //   Checks local data if allowed and returns locally copy, else a sync will return the newest version
    //  After results are read and Player model / local Offer model is updated to the new state, 
    //  the results are also read to the callback
    public void FetchOffersByZids(List<string> zids, bool forceRefresh, TradingService.UsersProc onSuccess, TradingService.HandleGenericFailure onFailure = null, bool watchOffers = false)
    {
        string url = string.Format(USERS_OFFERS_URL, WellezoConstants.AppId);
        string method = VERB_POST;

        // Every call is counted. When the current time passes the window end, the count so far is
        // compared with the TradingFetchOffersLimit setting and logged if it reached it. Then a
        // new window of TradingFetchOffersCooldown seconds starts with the counter reset to 0.
        _fetchOffersByZidsCounter++;

        long currentTime = SVTime.CurrentUnix();
        // Example: with limit 10 and cooldown 60, the first call at time 100 opens a window ending
        // at 160. Ten more calls before 160 bring the counter to 10, the call at 165 makes it 11,
        // which is logged, and a window ending at 225 starts.
        if (currentTime >= _endFetchOffersByZidsCooldown)
        {
            int limit = (int) SVProtoDatabase.GetSetting("TradingFetchOffersLimit");
            int cooldown = (int) SVProtoDatabase.GetSetting("TradingFetchOffersCooldown");
            if (_fetchOffersByZidsCounter >= limit)
            {
                string message = "Too many calls to FetchOffersByZids - " + _fetchOffersByZidsCounter + " calls in " + cooldown + " seconds";
                SVDebugLog.SplunkLog(message, string.Empty, string.Empty);
            }

            _endFetchOffersByZidsCooldown = currentTime + cooldown;
            _fetchOffersByZidsCounter = 0;
        }

        Dictionary<string, List<TradingOffer>> users = new Dictionary<string, List<TradingOffer>>();

        // Without forceRefresh, players that already have a cached list are answered from the
        // cache and dropped from zids, which is the caller's list and is changed in place.
        if (!forceRefresh)
        {
            for (int i = zids.Count - 1; i >= 0; i--)
            {
                string zid = zids[i];

                List<TradingOffer> offers = null;
                bool cache = false;
                if (_cacheData.zidToOfferList.TryGetValue(zid, out offers))
                {
                    cache = true;

                    // Special case - this is a hack so that the advertised offers page will force updates to existing players
                    if (offers.Count == 1 && _cacheData.advertisedOffers.Contains(offers[0]))
                    {
                        cache = false;
                    }
                    else
                    {
                        // Remove any data we have for offers that are expired since we're assuming we're going to get it updated in a moment.
                        RemoveClosedOffers(offers);
                    }
                }

                if (cache)
                {
                    users[zid] = offers;
                    // Playerzids doesn't seem to accept 0 length lists (so don't just set it to an empty list if empty)
                    if (i < zids.Count-1)
                    {
                        // Removal swaps the last entry into slot i and deletes the end; walking
                        // backwards, that entry was already examined. Example: zids [a,b,c] with
                        // only b cached: c stays at i=2, then at i=1 c is copied over b and the
                        // tail is removed, leaving [a,c].
                        zids[i] = zids[zids.Count -1];
                        zids.RemoveAt(zids.Count-1);
                    }
                    else
                    {
                        zids.RemoveAt(zids.Count-1);
                    }
                }
            }
        }

        // Only players still missing after the cache pass are requested; if none remain, onSuccess
        // gets the cached results directly.
        if (zids.Count > 0)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload["playerIds"] = zids;
			List<string> filters = new List<string>();
			payload["filters"] = filters;
			
			// Only get open offers
			filters.Add("range,rank,0," + DEFAULT_MAX_TRADING_RANK);
		    // Filters are comma-separated strings: a range on rank from 0 to
		    // DEFAULT_MAX_TRADING_RANK, and a range on state from the integer value of OPEN to
		    // that of EXPIRED.
		    filters.Add("range,state," + ((int)TradingOffer.State.OPEN) + "," + ((int)TradingOffer.State.EXPIRED));

            Action<string> successCallback = delegate(string responseText)
            {
                // The reply's data array holds one entry per player, each with its own data array
                // of offer dictionaries.
                List<object> dataArray = ExtractListDataFromResponse(responseText);

                List<TradingOffer> watchList = new List<TradingOffer>();
                List<TradingOffer> unWatchList = new List<TradingOffer>();

				// Reused for each player: it collects the ids the server returned for that player,
				// for the sweep after the inner loop.
				HashSet<string> offerIds = new HashSet<string>();

                for (int zidIndex = 0, count = dataArray.Count; zidIndex < count; zidIndex++)
                {
                    Dictionary<string, object> user = dataArray[zidIndex] as Dictionary<string, object>;

                    List<object> offersArray = user.GetList<object>(DATA_KEY);
                    offerIds.Clear();
                    List<TradingOffer> offerList = null;

					// The owner is taken from the first offer's ownerId, so a player whose reply
					// holds no offers leaves offerList null and is absent from the result passed
					// to onSuccess.
					string ownerId = null;
                    for (int index = 0, length = offersArray.Count; index < length; index++)
                    {
                        Dictionary<string, object> offerDict = offersArray[index] as Dictionary<string, object>;

                        // Create an initialize the offer since we're not storing converted offers in the Fetch function (the offer list call on users is raw data)
                        if (offerList == null)
                        {
                            ownerId = offerDict["ownerId"] as string;
                            offerList = GetOffersListOrCreate(ownerId);
                        }

                        // Passing offerList makes new offers go straight into that list and
                        // allOffers, while offers already known are reloaded in place.
                        TradingOffer offer = LoadOrCreateOffer(offerDict, offerList);

                        // Collected here and sent to WatchOffers only when watchOffers is set.
                        if (!offer.watched)
                        {
                            watchList.Add(offer);
                        }

                        // Only care if it is my offer - if it is, and it doesn't exist on the server until later (ie pending create),
                        //  then must keep it in the list until it is removed from the pendingCreateOffers list (else it shows up blank in My Market)
                        if (ownerId == PlayerId)
                        {
                            // An own offer waiting for collection is left out of offerIds, so the
                            // sweep below removes it from the cache again.
                            if (_cacheData.pendingCollectOffers.Contains(offer.id))
                            {
                                continue;
                            }

                            // The server now has this offer, so it no longer counts as pending
                            // creation; PostOffer's success callback will then find no entry and
                            // do nothing.
                            if (_cacheData.pendingCreateOffers.ContainsKey(offer.id))
                            {
                                _cacheData.pendingCreateOffers.Remove(offer.id);
                            }
                        }

                        offerIds.Add(offer.id);

                        // Always add here, since there is no reason to assume the cache already has it (due to caching semantics, we need to force update of the cache - this
                        //   prevents duplicates and such as well as having the cache contain any new data we've read)
                        if (!offerList.Contains(offer))
                        {
                            offerList.Add(offer);
                        }
                    }

                    // As offers are read in, if I see values that exist in the cache, and not in OfferIds, those were not updated from the server
                    // and thus must be removed and destroyed
                    if (offerList != null)
                    {
                        // Walks backwards because LocallyDeleteOffer removes from offerList; each
                        // removed offer also sends a delete notification.
                        for (int i = offerList.Count - 1; i >= 0; i--)
                        {
                            TradingOffer offer = offerList[i];
                            if (!offerIds.Contains(offer.id))
                            {
								unWatchList.Add(offer);
                                // We're removing this item from the list, and as such we're going to unwatch it as well.
                                LocallyDeleteOffer(offer, false, offerList);
                            }
                        }
                    }

					// Update the user dictionary with those found from the server
					if (!string.IsNullOrEmpty(ownerId) && offerList != null)
					{
						// The server's list replaces any list the cache pass stored for the same
						// owner.
						if (users.ContainsKey(ownerId))
						{
							users[ownerId] = offerList;
						}
						else
						{
							users.Add(ownerId, offerList);
						}
					}
                }

                // Unwatch requests go out before watch requests, and neither is sent unless
                // watchOffers is set.
                if (watchOffers)
                {
                    UnWatchOffers(unWatchList);
                    WatchOffers(watchList);
                }

                if (onSuccess != null)
                {
                    onSuccess(users);
                }
            };

            Action<string> failureCallback = delegate(string response)
            {
                HandleGenericFailureCallback(onFailure, response, "FetchUser");
            };

            ZgCallHelper(url, method, payload, successCallback, failureCallback);
        }
        else
        {
            // Even if we don't have to update we still need to invoke onSuccess, 
            //  since there may be other loops that are waiting for one to finish before going to the next
            if (onSuccess != null)
            {
                onSuccess(users);
            }
        }
    }

    /// <summary>
    /// Wraps FetchOffersByZids with a one-element list; forceRefresh and onFailure pass through and
    /// watching stays off. onSuccess gets a null list when the result dictionary is empty.
    /// </summary>
    public void FetchOffersByZid(string zid, bool forceRefresh, TradingService.UserProc onSuccess, TradingService.HandleGenericFailure onFailure = null)
    {
        List<string> zids = new List<string>();
        zids.Add(zid);
        FetchOffersByZids(zids, forceRefresh, delegate(Dictionary<string, List<TradingOffer>> users)
        {
            List<TradingOffer> user = null;
            if (users != null && users.Count > 0 && users.Count >= 1)
            {
                user = users[zid];
            }

            onSuccess(zid, user);
        }, onFailure);
    }

	/**
	**  Call with a polymorphic ITradingSearch object.  This will query the server for the parameters specified
	**  and onSuccess the search result is updated with resulting TradingOffer objects.
	** **/
    public void Search(ITradingSearch search, System.Action<ITradingSearch> onFailure, bool watchOffers = false)
    {
		if(search == null)
        {
			return;
        }

        string url = string.Format(SEARCH_URL, WellezoConstants.AppId);
        string method = VERB_POST;
        Dictionary<string, object> payload = new Dictionary<string, object>();
        // The payload carries the search's QueryId and the parameter dictionary returned by
        // GetParams.
        payload[SEARCH_QUERY_KEY] = search.QueryId;

        Dictionary<string, object> queryParams = search.GetParams();
        payload["params"] = queryParams;

        // Done!
        Action<string> successCallback = delegate(string responseText)
        {
            Dictionary<string, object> data = ExtractDataFromResponse(responseText);
            if (data != null)
            {
                List<Dictionary<string, object>> offers = data.GetList(SEARCH_RESPONSE_MARKETS_KEY);
                if (offers != null)
                {
                    // Stops taking offers as soon as the search reports it is complete, even if
                    // the reply holds more.
                    for (int i = 0, length = offers.Count; i < length; i++)
                    {
                        if (search.IsComplete())
						{
							break;
						}

						Dictionary<string, object> responseOffer = offers[i];

						// Without a list argument, new offers go through AddOffer into their
						// seller's cached list.
						TradingOffer offer = LoadOrCreateOffer(responseOffer);
						search.ProcessResult(offer);
                    }
                }
            }

            // The same search object is sent again until IsComplete is true or Next returns null;
            // only then are results watched and OnSuccess called.
            ITradingSearch next = search.Next();
            if (search.IsComplete() || next == null)
            {
                List<TradingOffer> offers = search.GetResults();
                if (watchOffers && offers != null)
                {
                    WatchOffers(offers);
                }

                // Notify the search it has completed
                search.OnSuccess();
            }
            else
            {
                Search(search, onFailure);
            }
        };

        // Failure calls onFailure before the search's own OnFailure.
        Action<string> failureCallback = delegate(string response)
        {
            if (onFailure != null)
            {
                onFailure(search);
            }

            search.OnFailure();
            LogFailedResponse(response, "Search");
        };

        ZgCallHelper(url, method, payload, successCallback, failureCallback);
    }

    public void SearchRandomOffers(ITradingSearch search, System.Action<ITradingSearch> onFailure, bool watchOffers = false)
    {
        if (search == null)
        {
            return;
        }

        string url = string.Format(RANDOM_USERS_OFFERS_URL, WellezoConstants.AppId);
        string method = VERB_POST;
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload[SEARCH_QUERY_KEY] = search.QueryId;

        Dictionary<string, object> queryParams = search.GetParams();
        payload["params"] = queryParams;

        // Unlike FetchOffersByZids, the state filter here is a term match on OPEN only.
        List<string> filters = new List<string>();
        payload["filters"] = filters;

        filters.Add("range,rank,0," + DEFAULT_MAX_TRADING_RANK);
        filters.Add("term,state," + ((int)TradingOffer.State.OPEN));

        Action<string> successCallback = delegate(string responseText)
        {
            Dictionary<string, object> response = Json.Deserialize(responseText) as Dictionary<string, object>;
            // Counts players whose entry in the reply carried no offers.
            int failsResultsCount = 0;

            if (response != null)
            {
                List<Dictionary<string, object>> dataArray = response.GetList("data");
                if (dataArray != null)
                {
                    for (int i = 0, length = dataArray.Count; i < length; i++)
                    {
                        Dictionary<string, object> user = dataArray[i];

                        List<Dictionary<string, object>> offersArray = user.GetList("data");

                        if (offersArray.Count == 0)
                        {
                            failsResultsCount++;
                        }

                        for (int index = 0; index < offersArray.Count; index++)
                        {
                            Dictionary<string, object> offerDict = offersArray[index];
                            TradingOffer offer = LoadOrCreateOffer(offerDict);
                            search.ProcessResult(offer);
                        }
                    }
                }
            }

            ITradingSearch next = search.Next();
            // The search finishes only when it is complete or has no next step and no player came
            // back empty. Otherwise SetNewNumSearch gets the number of empty players and the
            // search is sent again. Example: three players, one of them empty, gives
            // failsResultsCount 1, so the search repeats even when complete.
            if (search.IsComplete() || next == null)
            {
                if (failsResultsCount == 0)
                {
                    List<TradingOffer> offers = search.GetResults();
                    if (watchOffers && offers != null)
                    {
                        WatchOffers(offers);
                    }

                    // Notify the search it has completed
                    search.OnSuccess();
                    return;
                }
            }

            if (failsResultsCount > 0)
            {
                search.SetNewNumSearch(failsResultsCount);
            }

            SearchRandomOffers(search, onFailure);
        };

        Action<string> failureCallback = delegate(string responseText)
        {
            if (onFailure != null)
            {
                onFailure(search);
            }

            search.OnFailure();
            LogFailedResponse(responseText, "Search");
        };

        ZgCallHelper(url, method, payload, successCallback, failureCallback);

    }

    // Fires off to mark offers as watched - no need to reply on response
    private void WatchOffers(List<TradingOffer> offersToWatch)
    {
        // Sends one low-priority PUT per offer not yet watched; watched is set only when a reply
        // succeeds, so an offer passed again before then is requested again.
        for (int i = 0, count = offersToWatch.Count; i < count; i++)
        {
            TradingOffer offer = offersToWatch[i];
            if (offer.watched)
            {
                continue;
            }

            string url = string.Format(WATCH_OFFER_URL, WellezoConstants.AppId, TradingService.PlayerId, offer.id);
            string method = VERB_PUT;
            Action<string> successCallback = delegate(string response)
            {
                offer.watched = true;
            };

            Action<string> failureCallback = delegate(string response)
            {
                LogFailedResponse(response, "Watch");
            };

            ZgCallHelper(url, method, null, successCallback, failureCallback, true);
        }
    }

    // Fires off to mark offers as unwatched - no need to reply on response
    private void UnWatchOffer(TradingOffer offer)
    {
        // Uses the watch path with DELETE, and watched is cleared only on success.
        string url = string.Format(WATCH_OFFER_URL, WellezoConstants.AppId, TradingService.PlayerId, offer.id);
        string method = VERB_DELETE;
        Action<string> successCallback = delegate(string response)
        {
            offer.watched = false;
        };

        Action<string> failureCallback = delegate(string response)
        {
            LogFailedResponse(response, "UnWatch");
        };

        ZgCallHelper(url, method, null, successCallback, failureCallback, true);
    }

    public void FollowPlayer(string MemberId, System.Action callback = null)
    {
        // The callback runs on success and on failure alike, so it only signals that the request
        // finished; FollowPlayers and UnFollowAll behave the same way.
        string url = string.Format(FOLLOW_PLAYER_URL, WellezoConstants.AppId, TradingService.PlayerId, MemberId);
        string method = VERB_PUT;
        Action<string> successCallback = delegate(string response)
        {
            if (callback != null)
            {
                callback();
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            LogFailedResponse(response, "Auction Market Follow");
            if (callback != null)
            {
                callback();
            }
        };

        ZgCallHelper(url, method, null, successCallback, failureCallback, true);
    }

    public void FollowPlayers(HashSet<string> memberIds, System.Action callback = null)
    {
        string url = string.Format(FOLLOW_PLAYERS_URL, WellezoConstants.AppId, TradingService.PlayerId);
        string method = VERB_PUT;
        Action<string> successCallback = delegate(string response)
        {
            if (callback != null)
            {
                callback();
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            LogFailedResponse(response, "Auction Market Follow Players");
            if (callback != null)
            {
                callback();
            }
        };

        Dictionary<string, object> payload = new Dictionary<string, object>();
        // The set is copied into a list for the JSON body under memberIds.
        payload.Add("memberIds", memberIds.ToList<string>());

        ZgCallHelper(url, method, payload, successCallback, failureCallback, true);
    }

    public void UnFollowAll(System.Action callback = null)
    {
        string url = string.Format(UNFOLLOW_ALL_URL, WellezoConstants.AppId, TradingService.PlayerId);
        string method = VERB_DELETE;
        Action<string> successCallback = delegate(string response)
        {
            if (callback != null)
            {
                callback();
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            LogFailedResponse(response, "Auction Market UnFollow");
            if (callback != null)
            {
                callback();
            }
        };

        // Unlike the follow calls, this request is not sent as low priority.
        ZgCallHelper(url, method, null, successCallback, failureCallback);
    }

    public void ViewMarketMapping(System.Action<string> callback = null)
    {
        string url = string.Format(VIEW_MARKET_MAPPINGS_URL, WellezoConstants.AppId);
        string verb = VERB_GET;
        // The callback receives the raw reply text on success and on failure alike; the text is
        // null when no reply was available.
        Action<string> successCallback = delegate(string response)
        {
            if (callback != null)
            {
                callback(response);
            }
        };

        Action<string> failureCallback = delegate(string response)
        {
            LogFailedResponse(response, "Auction Market UnFollow");
            if (callback != null)
            {
                callback(response);
            }
        };

        ZgCallHelper(url, verb, null, successCallback, failureCallback);
    }

    public void UnWatchOffers(List<TradingOffer> offersToWatch)
    {
        // A null list is ignored, and each offer is unwatched by its own request.
        if (offersToWatch == null)
        {
            return;
        }

        for (int i = 0, count = offersToWatch.Count; i < count; i++)
        {
            UnWatchOffer(offersToWatch[i]);
        }
    }

    //
    // Private members
    //

    private void SchedulePendingCreations()
    {
        // These can be HUGE, always delay until the game is loaded to create new items
        // to make sure local assets are in place and dependencies exist.
        SVEngineNotifications.GameDidLoad += this.RePostPendingCreateOffers;
    }

    private void SchedulePendingCollections()
    {
        // Since pending items are stored on device, should be no overhead to
        // doing these sync.  However, to make sure they succeed, make sure we have a connection
        // to the game first.
        SVEngineNotifications.GameDidLoad += this.ReCollectPendingOffers;
    }

    /// <summary>
    /// Runs on GameDidLoad once SchedulePendingCreations has subscribed it; every entry leaves
    /// pending on its reply, whether success or failure.
    /// </summary>
    private void RePostPendingCreateOffers()
    {
        // Requests go out while the loop runs; their callbacks remove entries, so the loop walks
        // over a copy of the pending offers.
        foreach(var entry in _cacheData.pendingCreateOffers.ToList())
        {
            TradingOffer offer = entry.Value;

            // Resent with STYLE_VALUE_NORMAL, whatever style the offer was first posted with.
            string url = string.Format(SVProtoDatabase.GetSetting(TRADING_CREATE_URL).stringValue, WellezoConstants.AppId, TradingService.PlayerId, offer.id);
            string method = VERB_PUT;
            Dictionary<string, object> payload = offer.Save();
            payload[STYLE_KEY] = STYLE_VALUE_NORMAL;

            Action<string> successCallback = delegate(string responseText)
            {
                _cacheData.pendingCreateOffers.Remove(offer.id);
                AddOffer(offer);
            };

            // A failed resend drops the offer from pending without the create-failure notification
            // that PostOffer sends.
            Action<string> failureCallback = delegate(string responseText)
            {
                LogFailedResponse(responseText, "CreateOffer");
                _cacheData.pendingCreateOffers.Remove(offer.id);
            };

            ZgCallHelper(url, method, payload, successCallback, failureCallback);
        }
    }

    private void ReCollectPendingOffers()
    {
        // Sends one reward POST per pending id; an id is removed only on success, so a failed one
        // stays for a later pass.
        foreach(string offerId in _cacheData.pendingCollectOffers)
        {
            string url = string.Format(REWARD_OFFER_URL, WellezoConstants.AppId, TradingService.PlayerId, offerId);
            string method = VERB_POST;

            // FYI These take ownership of the members and remove it when done.
            Action<string> successCallback = delegate(string responseText)
            {
                _cacheData.pendingCollectOffers.Remove(offerId);
            };

            Action<string> failureCallback = delegate(string responseText)
            {
                LogFailedResponse(responseText, "ReCollectPendingOffers");
            };

            ZgCallHelper(url, method, null, successCallback, failureCallback);
        }
    }

    /// <summary>
    /// Sends through the injected IServiceClient. An exception while starting the request calls
    /// failureCallback with null, and a completed task is passed to HandleAuctionResult.
    /// </summary>
    private void ZDKCallHelper(string url, WebMethod methodType, Dictionary<string, object> payload, Dictionary<string, string> headers,
        System.Action<string> successCallback, System.Action<string> failureCallback)
    {
        try
        {
            _serviceClient.SimpleRequestString(url, methodType, payload, headers).Callback((task) =>
            {
                // The success action delivers the reply text, and the second callback acts only
                // when success is false, so a successful reply is not reported twice.
                HandleAuctionResult(task, "AuctionRequest", (result) =>
                {
                    if (successCallback != null)
                    {
                        successCallback(result.Response.Text);
                    }
                },
                (success, Result) =>
                {
                    if (!success && failureCallback != null)
                    {
                        failureCallback(Result != null && Result.Response != null ? Result.Response.Text : null);
                    }
                });
            });
        }
        catch (System.Exception)
        {
            if (failureCallback != null)
            {
                failureCallback(null);
            }
        }
    }

    /// <summary>
    /// A faulted or canceled task gives callback(false, null); a successful Result calls
    /// successAction and then callback(true, result); an unsuccessful one gives callback(false,
    /// result). The return value matches the flag.
    /// </summary>
    bool HandleAuctionResult<T>(System.Threading.Tasks.Task<T> task, string traceInfo, Action<T> successAction = null, Action<bool, T> callback = null) where T : Result
    {
        if (task.IsFaulted)
        {
            if (callback != null)
            {
                callback(false, null);
            }
            return false;
        }
        if (task.IsCanceled)
        {
            if (callback != null)
            {
                callback(false, null);
            }
            return false;
        }
        if (task.Result.IsSuccessful)
        {
            if (successAction != null)
            {
                successAction(task.Result);
            }
            if (callback != null)
            {
                callback(true, task.Result);
            }

            return true;
        }
        if (callback != null)
        {
            callback(false, task.Result);
        }
        return false;
    }

    private void ZgCallHelper(string url, string methodType, Dictionary<string, object> payload, System.Action<string> successCallback, System.Action<string> failureCallback, bool lowPriority = false)
    {
        // An empty URL returns without calling either callback, so the caller hears nothing back.
        if (url.IsNullOrEmpty())
        {
            return;
        }

        DapiClientV2 dapi = DapiClientV2.Singleton;

        // Without a session there are no credentials for the headers, so failure is reported with
        // null text.
        if (dapi.CurrentSessionObject == null)
        {
            if (failureCallback != null)
            {
                failureCallback(null);
            }
            return;
        }

        // SnId is sent as its integer value in decimal.
        string snType = string.Format("{0}", (int)dapi.CurrentSessionObject.SnId);
        // The session token goes out twice: in x-authorization-token and as a Token value in the
        // Authorization header.
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["x-authorization-appid"] = WellezoConstants.AppId;
        headers["x-authorization-zid"] = dapi.CurrentSessionObject.Zid.ToString();
        headers["x-authorization-token"] = dapi.CurrentSessionObject.SessionToken;
        headers["x-authorization-snid"] = snType;
        headers["Authorization"] = "Token " + dapi.CurrentSessionObject.SessionToken;
        headers["Accept"] = "application/json";

        // The UseUnityWebForAuction setting picks the path: 1 sends the relative URL through
        // ZDKCallHelper, while any other value prefixes a fixed base address and uses a
        // WellezoHttpCall component.
        if ((int)SVProtoDatabase.GetSetting("UseUnityWebForAuction") == 1)
        {
            WebMethod methodTypeZDK = WebMethod.Get;
            // Verb strings other than the four constants fall back to WebMethod.Get.
            switch(methodType)
            {
                case VERB_GET:
                    methodTypeZDK = WebMethod.Get;
                    break;
                case VERB_POST:
                    methodTypeZDK = WebMethod.Post;
                    break;
                case VERB_PUT:
                    methodTypeZDK = WebMethod.Put;
                    break;
                case VERB_DELETE:
                    methodTypeZDK = WebMethod.Delete;
                    break;
            }
            ZDKCallHelper(url, methodTypeZDK, payload, headers, successCallback, failureCallback);
        }
        else
        {
            url = "https://api.trading.example/" + url;

            // Each request adds its own component to the ZDKComponent singleton's GameObject; it
            // is destroyed after the reply callback, or when ZGCall throws.
            WellezoHttpCall request = ZDKComponent.Singleton.gameObject.AddComponent<WellezoHttpCall>();
            // lowPriority only takes effect on this path; the service-client path has no such
            // option.
            request.lowPriority = lowPriority;

            try
            {
                request.ZGCall(
                    url,
                    payload,
                    headers,
                    methodType,
                    delegate(HTTP.Request r)
                    {
                        // A null request counts as a failure with no text.
                        if (r == null)
                        {
                            if (failureCallback != null)
                            {
                                failureCallback(null);
                            }
                        }
                        else
                        {
                            HTTP.Response posted = r.response;
                            // A status counts as success from SUCCESS_CODE_MIN to SUCCESS_CODE_MAX
                            // inclusive: 204 and 300 succeed, while 301 and 404 fail.
                            if (posted == null || posted.status < SUCCESS_CODE_MIN || posted.status > SUCCESS_CODE_MAX)
                            {
                                if (failureCallback != null)
                                {
                                    failureCallback(posted != null ? posted.Text : null);
                                }
                            }
                            else
                            {
                                if (successCallback != null)
                                {
                                    successCallback(posted.Text);
                                }
                            }
                        }
                        // Destroy runs after the callbacks, whatever the outcome.
                        UnityEngine.Object.Destroy(request);
                    }
                );
            }
            catch (Exception)
            {
                if (request != null)
                {
                    UnityEngine.Object.Destroy(request);
                }
                if (failureCallback != null)
                {
                    failureCallback(null);
                }
            }
        }
    }

    /// <summary>
    /// Returns the object under data, or null when the text is null, is not a JSON object, or holds
    /// something other than an object under data.
    /// </summary>
    private Dictionary<string, object> ExtractDataFromResponse(string responseText)
    {
        Dictionary<string, object> data = null;
        if (responseText != null)
        {
            Dictionary<string, object> response = Json.Deserialize(responseText) as Dictionary<string, object>;
            if (response != null)
            {
                data = response[DATA_KEY] as Dictionary<string, object>;
            }
        }

        return data;
    }

    /// <summary>
    /// Same as ExtractDataFromResponse, but expects a JSON array under data.
    /// </summary>
    private List<object> ExtractListDataFromResponse(string responseText)
    {
        List<object> data = null;
        if (responseText != null)
        {
            Dictionary<string, object> response = Json.Deserialize(responseText) as Dictionary<string, object>;
            if (response != null)
            {
                data = response[DATA_KEY] as List<object>;
            }
        }

        return data;
    }

    /// <summary>
    /// Reads only error_data; replies without it give null, and the failure handlers then pass a
    /// null AuctionError.
    /// </summary>
    private Dictionary<string, object> ExtractErrorDataFromResponse(string responseText)
    {
        Dictionary<string, object> data = null;
        if (responseText != null)
        {
            Dictionary<string, object> response = Json.Deserialize(responseText) as Dictionary<string, object>;
            if (response != null)
            {
                // Reads "error_data"; if the key is missing the data stays null.
                object errorData;
                if (response.TryGetValue("error_data", out errorData))
                {
                    data = errorData as Dictionary<string, object>;
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Builds an AuctionError when error_data is present, lets onFailure decide whether the failure
    /// is silent, and passes that flag on to LogFailedResponse.
    /// </summary>
    private void HandleOfferFailureCallback(HandleOfferFailure onFailure, TradingOffer offer, string responseText, string method)
    {
        Dictionary<string, object> data = ExtractErrorDataFromResponse(responseText);
        AuctionError error = null;
        if (data != null)
        {
            error = new AuctionError(data);
        }

        bool silent = (onFailure != null && onFailure(offer, error));
        LogFailedResponse(responseText, method, silent);
    }

    /// <summary>
    /// Same steps as HandleOfferFailureCallback, for failures not tied to one offer.
    /// </summary>
    private void HandleGenericFailureCallback(HandleGenericFailure onFailure, string responseText, string method)
    {
        Dictionary<string, object> data = ExtractErrorDataFromResponse(responseText);
        AuctionError error = null;
        if (data != null)
        {
            error = new AuctionError(data);
        }

        bool silent = (onFailure != null && onFailure(error));
        LogFailedResponse(responseText, method, silent);
    }

    // For now all errors are silent
    private void LogFailedResponse(string responseText, string callingMethod, bool silent = false)
    {
    }

    /// <summary>
    /// Drops the cached offers of a player who is neither reserved nor the current player, and
    /// removes that player's mapping directly.
    /// </summary>
    public void ReleaseUnreservedUser(string zid)
    {
        if (!_cacheData.reservedUserList.Contains(zid) &&
            zid != PlayerId)
        {
            List<TradingOffer> offerList = null;
            if (_cacheData.zidToOfferList.TryGetValue(zid, out offerList))
            {
                // Walks backwards because each delete removes from offerList, and each one also
                // sends a delete notification.
                for (int i = offerList.Count - 1; i >= 0; i--)
                {
                    TradingOffer offer = offerList[i];
                    LocallyDeleteOffer(offer, false, offerList);
                }

                _cacheData.zidToOfferList.Remove(zid);
                // The list is cleared as well, so anyone still holding this instance sees it
                // empty.
                offerList.Clear();
            }
        }
    }

    /// <summary>
    /// Removes an offer from allOffers and from a list: the one passed in, or the seller's cached
    /// list when none is given. A delete notification goes out on every call with an id, and the
    /// offer is unwatched on the server only when unWatch is set and it is watched.
    /// </summary>
    private void LocallyDeleteOffer(TradingOffer offer, bool unWatch = false, List<TradingOffer> offers = null)
    {
        if (offer == null || offer.id.IsNullOrEmpty())
        {
            return;
        }

        if (_cacheData != null)
        {
            if (_cacheData.allOffers != null && offer.id.IsNotNullOrEmpty() && _cacheData.allOffers.ContainsKey(offer.id))
            {
                _cacheData.allOffers.Remove(offer.id);

            }

            if (offers == null && offer.sellerZid.IsNotNullOrEmpty() && _cacheData.zidToOfferList != null && _cacheData.zidToOfferList.ContainsKey(offer.sellerZid))
            {
                offers = _cacheData.zidToOfferList[offer.sellerZid];
            }

            // This emptiness check runs before the offer is removed below, so the mapping is
            // dropped only when the list was already empty on entry.
            if (offers != null && offers.Count == 0 && _cacheData.zidToOfferList != null && offer.sellerZid.IsNotNullOrEmpty() && _cacheData.zidToOfferList.ContainsKey(offer.sellerZid))
            {
                _cacheData.zidToOfferList.Remove(offer.sellerZid);
            }
        }

        if (offers != null && offers.Contains(offer))
        {
            offers.Remove(offer);
        }

        TradingNotifications.SendDeleteNotification(offer);

        if (unWatch && offer.watched)
        {
            UnWatchOffer(offer);
        }
    }
    
    /// <summary>
    /// ConditionalAttribute with the symbol UNDEFINED means calls to this method, and the
    /// evaluation of their arguments, are left out wherever that symbol is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNDEFINED")]
    public static void AggressiveValidate(bool condition, string message) {}

    //
    // Private Variables
    //
    public class TradingCache
    {
        /// <summary>
        /// Last value used by GetNextOfferID, kept within 30 bits by its mask.
        /// </summary>
        public int uniqueOfferCounter = 0;
        /// <summary>
        /// Every cached offer by id; AddOffer and LoadOrCreateOffer add entries and
        /// LocallyDeleteOffer removes them.
        /// </summary>
        public Dictionary<string, TradingOffer> allOffers = new Dictionary<string, TradingOffer>();
        /// <summary>
        /// Each player's offers; these lists are the ones handed to FetchOffersByZids callers, so
        /// later edits here show up in their results.
        /// </summary>
        public Dictionary<string, List<TradingOffer>> zidToOfferList = new Dictionary<string, List<TradingOffer>>();
        /// <summary>
        /// Offers sent for creation but not yet confirmed, by id; entries are cleared by
        /// PostOffer's callbacks, RePostPendingCreateOffers and FetchOffersByZids.
        /// </summary>
        public Dictionary<string, TradingOffer> pendingCreateOffers = new Dictionary<string, TradingOffer>();
        /// <summary>
        /// Offer ids whose reward request has not yet succeeded; FetchOffersByZids keeps these
        /// offers out of the current player's list.
        /// </summary>
        public HashSet<string> pendingCollectOffers = new HashSet<string>();
        public long lastAdvertisedListSyncTime = 0L;
        /// <summary>
        /// Compared by reference in FetchOffersByZids to force a refetch of a player whose only
        /// cached offer is in this list.
        /// </summary>
        public List<TradingOffer> advertisedOffers = new List<TradingOffer>();
        public long nextAdvertisePostTime = 0L;
        /// <summary>
        /// Players whose cached offers ReleaseUnreservedUser keeps.
        /// </summary>
        public HashSet<string> reservedUserList = new HashSet<string>();
    }

    private TradingCache _cacheData = null;
    /// <summary>
    /// Calls to FetchOffersByZids in the current window; reset to 0 when a window ends.
    /// </summary>
    private int _fetchOffersByZidsCounter = 0;
    /// <summary>
    /// Unix time at which the current FetchOffersByZids window ends; the starting value 0 makes the
    /// first call open a window.
    /// </summary>
    private long _endFetchOffersByZidsCooldown = 0L;

    // Zoom values
    public const string ZOOM_SOURCE_KEY = "source";
    public const string ZOOM_TYPE_KEY = "type";
    public const string ZOOM_SOURCE_VALUE = "auction";

    public const string ZOOM_DATA_KEY = "data";
    /// <summary>
    /// Key of the offer id in offer dictionaries from the server, read by LoadOrCreateOffer.
    /// </summary>
    public const string ZOOM_MARKET_ID_KEY = "marketId";
    public const string ZOOM_STATE_KEY = "state";
    public const string ZOOM_BUYER_ID_KEY = "buyerId";
    public const string ZOOM_PRICE_ID_KEY = "price";

    // The ZDK that is used to communicate to zoom
    private SVZoomClient _zoomWrapper = null;

    // Buisness logic debugging values
    public static bool DebugCheatPostAmountActive = false;
    public static bool DebugCheatPostPriceActive = false;

    // Class used for sending stats
    private const string STATS_CLASS = "auction";

    /// <summary>
    /// Name passed to AddFriend in Initialize and RemoveFriend in Destroy.
    /// </summary>
    private const string ZOOM_CLIENT = "AuctionService";
    /// <summary>
    /// Upper bound of the rank range filter in FetchOffersByZids and SearchRandomOffers.
    /// </summary>
    private const int DEFAULT_MAX_TRADING_RANK = 1;
    private const int SUCCESS_CODE_MIN = 200;
    private const int SUCCESS_CODE_MAX = 300;

    // Wellezo client API variables
    private IServiceClient _serviceClient;
}
