//--------------------------------------------------------------------------
// GenericMOTDViewModel  
//
// Simple ViewModel that plugs into the MotdMainDialog.  This is used as
// sort of an all-purpose placeholder to show MOTD messaging before the game 
// transitions to game actions, that plan on overriding as needed.
//--------------------------------------------------------------------------
using UnityEngine;

/// <summary>
/// Card view model hosted by MotdMainDialog; subclasses are expected to override the actions as
/// needed.
/// </summary>
public class GenericMOTDViewModel : ViewModelBase, IMotdData
{
    // === Accessors ===
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    // === Functions ===

    public GenericMOTDViewModel()
    {
    }

    public virtual void Start()
    {
        // Now initialize the view model
        this.Initialize(null, null);
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Guard keeps a second Initialize call from re-running base setup, while still re-checking
        // the limited-time expiration below.
        if (this.IsInitialized == false)
            base.Initialize(parent, models);

        if (this.MotdData != null)
        {
            // A non-empty expression takes precedence over the fixed limitedTimeSeconds; if it
            // cannot be evaluated it falls back to 0, which means no expiration.
            int expireSeconds = (MotdData.limitedTimeSecondsExpression.IsNullOrEmpty() ? MotdData.limitedTimeSeconds : ProtoExpressionExtensions.EvaluateOrDefault(MotdData.limitedTimeSecondsExpression, 0));

            // Only a positive duration starts the countdown; zero or negative leaves the card
            // without a timer.
            if (expireSeconds > 0)
            {
                MotdManager.Instance.StartLimitedTimeExpiration(this.MotdData);
            }
        }
    }

    // Helper function that returns the timeleft until the motd expires on limited time MOTDs
    [Observe(ObserveFrequency.Second)]
    public float getTimeLeft
    {
        get
        {
            if (this.MotdData == null)
                return 0;

            // Clamped at 0 so an expired card shows zero instead of a negative countdown.
            return Mathf.Max(0, MotdManager.SecondsUntil(this.MotdData.runtimeLimitedTimeExpiration));
        }
    }

    // Provides data for expandable card type MOTD's, this will just parse the explicit card data proto ids
    // into a string array that can be used to populate data on CardPagerMotd
    public string[] getCardData 
    {
        get
        {
            // Returns null rather than an empty array when no card data id is set, so callers must
            // null-check.
            if (this.MotdData != null && string.IsNullOrEmpty(this.MotdData.cardDataProtoId) == false)
                return this.MotdData.getCardDataProtoIds();

            return null;
        }
    }

    // GenericMotdData
    public string getGenericTitle
    {
        get
        {
            if (this.MotdData != null && string.IsNullOrEmpty(this.MotdData.genericMotdDataProtoId) == false)
            {
                // Title and subtitle are looked up again on every read rather than cached.
                ProtoGenericMotdData genericData = SVProtoDatabase.GetDataByTypeAndId<ProtoGenericMotdData>(this.MotdData.genericMotdDataProtoId);
                if (genericData != null)
                    return genericData.title_locKey;
            }

            return string.Empty;
        }
    }

    // GenericMotdData
    public string getGenericSubTitle
    {
        get
        {
            if (this.MotdData != null && string.IsNullOrEmpty(this.MotdData.genericMotdDataProtoId) == false)
            {
                ProtoGenericMotdData genericData = SVProtoDatabase.GetDataByTypeAndId<ProtoGenericMotdData>(this.MotdData.genericMotdDataProtoId);
                if (genericData != null)
                    return genericData.subtitle_locKey;
            }

            return string.Empty;
        }
    }

    public void OnCloseClick()
    {
        SVDialog dialog = GetComponent<SVDialog>();
        // A card without its own SVDialog lives inside MotdMainDialog, so only this card is
        // dismissed and the other cards stay.
        if (dialog == null)
        {
            // if player clicks the close button on the generic card, allow them to dismiss
            // the MotdMainDialog now
            if (this.MotdMainDialog != null)
                this.MotdMainDialog.DismissCardNow(this);
            else
                SVDebugLog.SplunkLog("PurchaseMOTDViewModel.OnCloseClick dialog=null && MotdMainDialog=null");
        }
        else
        {
            dialog.CloseDialog();
        }
    }

    // Function call to directly close the MOTD UI.
    public void CloseMainDialog()
    {
        SVDialog dialog = GetComponent<SVDialog>();
        if (dialog == null)
        {
            // if player clicks the close button on the generic card, allow them to dismiss
            // the MotdMainDialog now
            if (this.MotdMainDialog != null)
            {
                // The below two lines will play the fade animation and remove MOTD card first.
                this.MotdMainDialog.DismissCardNow(this);
                // The card is dismissed first so its fade plays before the whole dialog closes.
                this.MotdMainDialog.CloseDialog();
            }
            else
                SVDebugLog.SplunkLog("PurchaseMOTDViewModel.OnCloseClick dialog=null && MotdMainDialog=null");
        }
        else
        {
            dialog.CloseDialog();
        }
    }

    public void CloseAndOpenMarket()
    {
        if (this.MotdData != null)
        {
            // marketItemId is a comma-separated list, for example "a,b,c"; a single id skips the
            // availability scan.
            string[] itemIds = this.MotdData.marketItemId.Split(new char[] { ',' });

            // default to the first item
            string targetTabId = itemIds[0];

            // If every listed item is at its cap, the first item stays the target.
            if (itemIds.Length > 1)
            {
                // go down the list of available items, and show the first one that is still available
                foreach (var itemId in itemIds)
                {
                    IProtoMarketItem myMarketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
                    int ownership = SVEntitiesManager.GetWorldEntitiesByProtoId(itemId).Count;
                    int storedCount = BackPorchManager.Instance.GetStoredCount(itemId);
                    if (HeroManager.Instance.GetHero(itemId) != null)
                    {
                        // A hero counts as exactly one owned instance no matter how many world
                        // entities match the id.
                        ownership = 1;
                    }
                    // World count plus stored count must be under maxInstances; for example 1
                    // placed + 1 stored with a cap of 3 is still available.
                    if (ownership + storedCount < myMarketItem.maxInstances)
                    {
                        // found an available tab to show
                        targetTabId = itemId;
                        break;
                    }
                }
            }
    
            // The MOTD UI is closed before the market opens so the market is not stacked under it.
            CloseMainDialog();
            Market.OpenDialog( targetTabId );
        }
    }
}
