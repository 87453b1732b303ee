/// <summary>
/// Offer states; Fulfilled and Complete both count as done for lines.
/// </summary>
public enum Connect4OfferState
{
	Incomplete,
	Fulfilled,
	Complete,
	Disabled,
}
