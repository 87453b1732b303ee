/*
 * Holds a reward's item id and quantity. ProtoItem and NameToken look up their data from the
 * current id each time they are read. Saving writes the id and quantity under the keys "id" and
 * "qty", and restoring reads them back. Subclasses can override both methods.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// A reward of some quantity of one item, saved and restored with the things that hold it.
/// </summary>
public class BaseReward
{
	private const string PERSISTENCE_ITEM_KEY = "id";
	private const string PERSISTENCE_QUANTITY_KEY = "qty";

	public BaseReward()
	{
	}

	public BaseReward(string itemId, int quantity)
	{
		ItemId = itemId;
		Quantity = quantity;
	}

	public string ItemId { get; set; }
	public int Quantity { get; set; }

	public ProtoInventoryItem ProtoItem
	{
		get { return SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(ItemId); }
	}

	public ILocalizerToken NameToken
	{
		get { return ZLoc.TK("Item", ItemId + "_name", string.Empty, Quantity); }
	}

	public virtual BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary serialData = new BlobSaveDictionary();
		serialData.Add(PERSISTENCE_ITEM_KEY, ItemId);
		serialData.Add(PERSISTENCE_QUANTITY_KEY, Quantity);
		return serialData;
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// A missing key restores a null id or a zero quantity.
		ItemId = membersAndValues.GetOrDefault<string>(PERSISTENCE_ITEM_KEY, null);
		Quantity = membersAndValues.GetOrDefault(PERSISTENCE_QUANTITY_KEY, 0);
	}
}
