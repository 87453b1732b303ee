/// <summary>
/// One trade offer: a seller puts up an amount of an item at a price per unit in costItem.
/// status is "available" until it is "sold"; buyer is "0" while unsold, "NPC" when the game
/// bought it itself, else the buying player's id.
/// </summary>
public class SeafarerOffer
{
	public const string STATUS_AVAILABLE = "available";
	public const string STATUS_SOLD = "sold";

	public string id;
	public string seller;
	public string buyer = "0";
	public string itemId;
	public int amount;
	public int price;
	public string costItem;
	public string status = STATUS_AVAILABLE;
	public bool allianceOnly;
	public bool autoBuy;
}
