using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class BoostIcon : MonoBehaviour
{
    public UILabel BoostLabel;
    public UILabel BoostButtonLabel;
    public UILabel BoostCountLabel;
    public UILabel BoostMaxCountLabel;
    public UISprite BoostSprite;

    public bool NoPrice = false;

    /// <summary>
    /// A null protoBoost leaves every label untouched. isFree hides the count labels and is passed
    /// on to the price text.
    /// </summary>
    public void Setup(ProtoBoost protoBoost, string locKey, bool isFree=false)
    {
        if (protoBoost == null)
        {
            return;
        }

        if (BoostLabel != null)
        {
            bool isValid = true;

            // Event points boosts show their modifier amount as the percent argument of locKey.
            // Consumable boosts show the item's description. Any other boost hides the label.
            if (protoBoost.HasModifierOfType(BoostModifierType.EventPoints))
            {
                BoostLabel.text = ZLoc.T2("Dialogs", locKey, new object[] { "percent", protoBoost.GetModifierAmountByType(BoostModifierType.EventPoints) });
            }

            else if (!string.IsNullOrEmpty(protoBoost.consumableItemId))
            {
                ProtoData itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(protoBoost.consumableItemId);
                BoostLabel.text = itemData.GetItemDescription();
            }
            else
            {
                isValid = false;
            }

            BoostLabel.gameObject.SetActive(isValid);
        }

		if(BoostButtonLabel!=null)
		{
			BoostButtonLabel.text = Boost.GetPriceText(protoBoost, isFree, NoPrice);
		}
		
        if(BoostSprite != null)
        {
            string icon = protoBoost.icon;
            bool showSprite = !string.IsNullOrEmpty(icon);
            BoostSprite.gameObject.SetActive(showSprite);
            if (showSprite)
            {
                // small icon
				BoostSprite.SetSprite(icon, true, true);
            }
        }

        // Count label may be set to not active during initializations.
        // Always doing a check here let us set the count properly after items are updated. Since consumable counts have nothing to do with
        // other initialization, doing a check here also improves code.
        int consumableCount = BoostManager.GetConsumableCount(protoBoost);

        if(BoostCountLabel != null)
        {
            // Item counts are supported on a few boosts like Food and Gas. Show count, if this boost has a valid consumable count > 0.
            if(BoostManager.CanActivateBoostWithConsumables(protoBoost) && !isFree && consumableCount > 0)
            {
                BoostCountLabel.text = ZLoc.T2("Dialogs", "Event_Boost_Count", new object[] { "count", consumableCount });
                BoostCountLabel.gameObject.SetActive(true);
            }
            else
            {
                BoostCountLabel.gameObject.SetActive(false);
            }
        }

        if(BoostMaxCountLabel != null)
        {
            // Item counts are supported on a few boosts like Food and Gas. Show count, if this boost has a valid consumable count > 0.
            if (BoostManager.CanActivateBoostWithConsumables(protoBoost) && !isFree && consumableCount > 0)
            {
                int maxBoostCount = BoostManager.GetConsumableMaxCount(protoBoost);
                BoostMaxCountLabel.text = ZLoc.T2("Dialogs", "Event_Boost_Total", new object[] {
                    "total", maxBoostCount
                });
                BoostMaxCountLabel.gameObject.SetActive(true);
            }
            else
            {
                BoostMaxCountLabel.gameObject.SetActive(false);
            }
        }
    }
}
