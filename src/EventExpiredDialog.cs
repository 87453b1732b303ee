/*
 * Shows the end-of-event dialog for themed content. Setup fills the item icons, shows the coin
 * reward only when it is nonzero, and picks the message. Destroying the dialog grants the stored
 * coins and refreshes the art schedule.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class EventExpiredDialog: MonoBehaviour
{
    public UISprite[] _itemSprites;
    public UISprite _coinSprite;
    public UILabel _coinCountLabel;
    public UILabel _eventMessageLabel;

    private int _coinsToAward;
    
    public void Setup(int numCoinsGranted, ProtoThemedContent protoTheme)
    {
        if (protoTheme == null)
        {
            return;
        }
        
        _coinsToAward = numCoinsGranted;

        string spriteName = protoTheme.iconName;

        foreach (UISprite currentItemSprite in _itemSprites)
        {
            if (null != currentItemSprite)
            {
                UIHelper.SetIcon(spriteName, currentItemSprite);
            }
        }

        if (null != _coinSprite)
        {
            _coinSprite.gameObject.SetActive(_coinsToAward != 0);
        }

        if (null != _coinCountLabel)
        {
            _coinCountLabel.gameObject.SetActive(_coinsToAward != 0);
            _coinCountLabel.text = numCoinsGranted.ToStringInvariant();
        }

        if (null != _eventMessageLabel)
        {
            // Zero coins append "_NoReward" to the theme's key, which selects the no-reward
            // message.
            string eventOverMessageKey = protoTheme.eventOverLocKey + ((_coinsToAward == 0) ? "_NoReward" : "");
            _eventMessageLabel.text = ZLoc.T2("Dialogs", eventOverMessageKey);
        }
    }

    public void OnDestroy()
    {
        // Coins are granted on destroy, whichever way the dialog closes. The amount stays 0 if
        // Setup returned early.
        InventoryHelper.Currency.Add("coin", _coinsToAward, "Themed Content Event Over",false,null,true);
        ArtScheduleManager.Instance.UpdateNow();
        
    }
}
