using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// In-app purchase pack with derived-data tag 214; fields and properties are mixed, but every
/// member number must stay unique and stable.
/// </summary>
[ProtoContract()]
[ProtoDerivedFromData(214, typeof(ProtoData))]
[ProtoInAppPurchaseValidator]
public class ProtoInAppPurchase : ProtoData
{
	/// <summary>
    /// Reward granted when player buys package using Facebook social buy promo.
    /// </summary>
    [ProtoMember(29, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoLootTable), false, typeof(ProtoDeckOfCards))]
    public string socialBuyReward;

    /// <summary>
    /// This market item can have three variants (A, B, C). In this case this is the market item for variant A.
    /// </summary>
    [ProtoMember(30, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
    public string twiceIsNiceVariant1;

    /// <summary>
    /// This market item can have three variants (A, B, C). In this case this is the market item for variant B.
    /// </summary>
    [ProtoMember(31, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
    public string twiceIsNiceVariant2;

    /// <summary>
    /// This market item can have three variants (A, B, C). In this case this is the market item for variant C.
    /// </summary>
    [ProtoMember(32, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
    public string twiceIsNiceVariant3;

    /// <summary>
    /// This member exists to distinguish the zero-value member in a market item variant group.
    /// </summary>
    [ProtoMember(33, IsRequired = false)]
    public bool twiceIsNiceSelect;

    /// <summary>
    /// This member shouldn't be used except to dynamically switch variant groups with backend data. This name should always
    /// point to the zero-value member of a variant group.
    /// </summary>
    [ProtoMember(34, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInAppPurchase), false)]
    public string twiceIsNiceVariant3Reference;

    [ProtoMember(35, IsRequired = false)]
    public int maxPurchasePerMonth;

    [ProtoMember(36, IsRequired = false)]
    public string iapThankYouDialog;

    [ProtoMember(42, IsRequired = false)]
    public string dynamicGroup;

    [ProtoMember(43, IsRequired = false)]
    public int dynamicPricing;
    
    [ProtoMember(44, IsRequired = false)]
    public int dynamicDiscount;

    public ProtoInAppPurchase() : base() { }
    
    [ProtoMember(2, IsRequired = false)]
    public string itemCode { get; set; }

    [ProtoMember(11, IsRequired = false)]
    [ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem), true, typeof(IProtoMarketItem))]
    public KeyValuePair<string, int>[] currencyAmounts { get; set; }

    [ProtoMember(9, IsRequired = false)]
    public string icon { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public bool showToUser { get; set; }   
    
    [ProtoMember(12, IsRequired = false)]
    public int percentOff { get; set; }

    [ProtoMember(21, IsRequired = false)]
    public int value { get; set; }
    
    [ProtoMember(22, IsRequired = false)]
    public bool trackAsStarterPack { get; set; }

    [ProtoMember(23, IsRequired = false)]
    public string repeatBuyerReplacement { get; set; }

    [ProtoMember(24, IsRequired = false)]
    public bool recommend { get; set; }

    [ProtoMember(25, IsRequired = false)]
    public ProtoExpression customRequirement { get; set; }

    [ProtoMember(26, IsRequired = false)]
    public IAPCardType cardType { get; set; }

    [ProtoMember(27, IsRequired = false)]
    public bool isSaleItem { get; set; }

    [ProtoMember(28, IsRequired = false)]
    public int levelUnlock { get; set; }
    
    [ProtoMember(37, IsRequired = false)]    
    [IconReferenceValidator]
    public string newIcon { get; set; }

    /// <summary>
    /// Sums the amounts of all currency entries, for example gold 100 and cash 20 give 120; a null
    /// or empty list gives 0.
    /// </summary>
    public int GetTotalCurrencyValue()
    {
        int result = 0;
        // currencyAmounts is optional in the data, so it can be null and must be checked before
        // iterating.
        if (currencyAmounts != null && currencyAmounts.Length > 0)
        {
            for (int i = 0; i < currencyAmounts.Length; i++)
            {
                result += currencyAmounts[i].Value;
            }
        }
        return result;
    }

    /// <summary>
    /// The level gate is checked first, so a player below levelUnlock is rejected without
    /// evaluating the custom expression.
    /// </summary>
    public bool MeetsRequirements()
    {
        if ( SVLevelManager.Instance.Level < levelUnlock )
        {
            return false;
        }
        
        // A missing customRequirement counts as met, because the default passed in is true.
        return ProtoExpressionExtensions.EvaluateOrDefault(customRequirement, true, new ProtoExpressionAutoEvalContext(this, false, null));
    }

    /// <summary>
    /// Only packs shown to the user, flagged as recommended and outside any dynamic group count as
    /// recommended.
    /// </summary>
    public bool IsRecommended()
    {
        return showToUser && recommend && string.IsNullOrEmpty(dynamicGroup);
    }
}
