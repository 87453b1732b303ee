/// <summary>
/// The spending tier a targeted offer is meant for.
/// </summary>
public enum PlayerPurchaseTier
{
	PAYER_TIER_ANY,
	PAYER_TIER_ONE,
	PAYER_TIER_TWO,
	PAYER_TIER_THREE
}
