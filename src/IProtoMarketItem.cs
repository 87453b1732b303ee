using System.Collections.Generic;

/// <summary>
/// A record that is sold in the market (see ProtoMarketItem).
/// </summary>
public interface IProtoMarketItem
{
	string marketIcon { get; }
	KeyValuePair<string, int>[] purchaseCosts { get; }
	KeyValuePair<string, int>[] currentPurchaseCosts { get; set; }
	int levelUnlock { get; }
	int maxInstances { get; }
	string groupName { get; }
	int groupLimit { get; }
	string buildItem { get; }
	int buildAmount { get; }
	int marketCategory { get; }
	bool isGranted { get; }
	string cardDataProtoId { get; }
	string expiringTimeKey { get; }
}
