/// <summary>
/// The currency page a targeted in-app purchase belongs to.
/// </summary>
public enum TargetedIAPType
{
	InAppPurchaseCoins,
	InAppPurchaseCrowns,
	InAppPurchasePearls
}
