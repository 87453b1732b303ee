/// <summary>
/// How recently a player has paid, as targeted offers and ads select players.
/// </summary>
public enum PlayerPurchaseCategory
{
	ANY,
	NON_ACTIVE_PAYER,
	ACTIVE_PAYER,
	MONTHLY_ACTIVE_PAYER,
	LAPSED_MONTHLY_ACTIVE_PAYER
}
