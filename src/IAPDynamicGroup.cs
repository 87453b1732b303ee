/*
 * Groups visible in-app purchases of one card type by their dynamic group name, and picks a
 * purchase in a group by pricing and discount. FindPricing returns the first purchase whose
 * pricing matches or is 0 and whose discount matches exactly, or null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class IAPDynamicGroup
{

	public string groupName;
	public List<ProtoInAppPurchase> iaps;

    /// <summary>
    /// The list must be non-empty: the group name comes from its first item.
    /// </summary>
    public IAPDynamicGroup(List<ProtoInAppPurchase> list)
    {
        groupName = list.FirstOrDefault().dynamicGroup;
        iaps = list;
    }

	public ProtoInAppPurchase FindPricing(int pricing, int discount)
	{
		ProtoInAppPurchase returnValue = null;
		foreach (ProtoInAppPurchase iap in iaps)
		{
			// A purchase with pricing 0 matches any requested pricing.
			if ((iap.dynamicPricing == 0) || (iap.dynamicPricing == pricing))
			{
				if (iap.dynamicDiscount == discount)
				{
					returnValue = iap;
					break;
				}
			}
		}
		
		return returnValue;
	}

	public static List<IAPDynamicGroup> FindGroups(IAPCardType cardType)
	{
		SODictionary<List<ProtoInAppPurchase>> byGroup = new SODictionary<List<ProtoInAppPurchase>>();
		
		foreach (ProtoInAppPurchase iap in SVProtoDatabase.GetDataByType<ProtoInAppPurchase>().Values) 
		{
			if ((iap.cardType == cardType) && (!string.IsNullOrEmpty(iap.dynamicGroup)) && iap.showToUser) {
				List<ProtoInAppPurchase> group;
				if (!byGroup.TryGetValue(iap.dynamicGroup, out group)) {
					group = new List<ProtoInAppPurchase>();
					byGroup[iap.dynamicGroup] = group;
				}
				
				group.Add(iap);
			}
		}
		
		List<IAPDynamicGroup> returnValue = new List<IAPDynamicGroup>();
		
		foreach(object item in byGroup.Values)
		{	
			List<ProtoInAppPurchase> group = item as List<ProtoInAppPurchase>;
			returnValue.Add(new IAPDynamicGroup(group));
		}
		
		return returnValue;
	}
}
