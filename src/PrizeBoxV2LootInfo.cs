using System.Collections.Generic;

/// <summary>
/// One prize of a queued prize box as kept in the blob: an item and its amount.
/// </summary>
public class PrizeBoxV2LootInfo
{
	private const string kItemIdKey = "i";
	private const string kAmountKey = "a";

	public string ItemId { get; private set; }
	public int Amount { get; private set; }

	public PrizeBoxV2LootInfo(string itemId, int amount)
	{
		ItemId = itemId;
		Amount = amount;
	}

	public BlobSaveDictionary GetBlobSaveData()
	{
		BlobSaveDictionary blobSave = new BlobSaveDictionary();
		blobSave.Add(kItemIdKey, ItemId ?? string.Empty);
		blobSave.Add(kAmountKey, Amount);
		return blobSave;
	}

	public static PrizeBoxV2LootInfo RestoreFromBlob(Dictionary<string, object> blobSave)
	{
		return new PrizeBoxV2LootInfo(blobSave.GetOrDefault(kItemIdKey, string.Empty), blobSave.GetOrDefault(kAmountKey, 0));
	}
}
