/// <summary>
/// Whether a seller's trade offers can still be bought.
/// </summary>
public enum SeafarerOfferStatus
{
	Valid,
	Unavailable,
	Stale
}
