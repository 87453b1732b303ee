/// <summary>
/// Goods the player packed to send to their web farm: which item and how many.
/// </summary>
public class BackFortyPackage
{
	public string itemId;
	public int amount;

	public BackFortyPackage(string itemId, int amount)
	{
		this.itemId = itemId;
		this.amount = amount;
	}
}
