/*
 * Holds one queued prize box: its proto, the prize list, how many boxes were stacked into it, and
 * whether it is open. StackPrizes merges another box's loot into this one. GetBlobSaveData and
 * RestoreFromBlob convert it to and from a saved id plus loot list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrizeBoxV2Info
{
	private ProtoPrizeBox _prizeBox;
	private List<KeyValuePair<string, int>> _prizes;
    public bool IsOpen;
    private int _stackCount;

	public PrizeBoxV2Info(ProtoPrizeBox prizeBox)
	{
        _stackCount = 1;
        IsOpen = false;
		_prizeBox = prizeBox;
		// Prizes come from PrizeBoxUtilities at construction time, not when the box is opened.
		_prizes = PrizeBoxUtilities.GetNonStackedNextPrizes(prizeBox);
	}
	
	public PrizeBoxV2Info(ProtoPrizeBox prizeBox, List<KeyValuePair<string, int>> prizes)
	{
        _stackCount = 1;
        IsOpen = false;
		_prizeBox = prizeBox;
		_prizes = prizes;
	}

	public ProtoPrizeBox PrizeBox { get { return _prizeBox; } }
	public List<KeyValuePair<string, int>> Prizes { get { return _prizes; } }
    public int StackCount { get { return _stackCount; } }

    public event Action OnPrizeBoxV2Stacked;
    public void StackPrizes(List<KeyValuePair<string, int>> prizes)
    {
        // Appends to the existing list in place, so the list returned by Prizes grows; a box with
        // one prize that is stacked twice with one-prize boxes holds three entries and has
        // StackCount 3.
        _prizes.AddRange(prizes);
        _stackCount++;

        if (OnPrizeBoxV2Stacked != null)
        {
            OnPrizeBoxV2Stacked();
        }
    }

	public BlobSaveDictionary GetBlobSaveData()
	{
		BlobSaveDictionary blobSave = new BlobSaveDictionary();
		if (_prizeBox == null || _prizes == null)
		{
			return blobSave;
		}

		// Only the id and loot are written, so a restored box starts with StackCount 1 and IsOpen
		// false.
		blobSave.Add("id", _prizeBox.id);
		BlobSaveList list = new BlobSaveList();
		foreach (KeyValuePair<string, int> kvp in _prizes)
		{
			PrizeBoxV2LootInfo lootInfo = new PrizeBoxV2LootInfo(kvp.Key, kvp.Value);
			list.Add(lootInfo.GetBlobSaveData());
		}
		blobSave.Add("loot", list);
		return blobSave;
	}
	
	public static PrizeBoxV2Info RestoreFromBlob(Dictionary<string, object> blobSave)
	{
		string id;
		List<Dictionary<string, object>> list;
		
		id = blobSave["id"] as string;
		ProtoPrizeBox prizeBox = SVProtoDatabase.GetDataByTypeAndId<ProtoPrizeBox>(id);
		list = WellezoUtil.GetList(blobSave, "loot");
		if (prizeBox == null || list == null)
		{
			return null;
		}
		
		List<KeyValuePair<string, int>> prizes = new List<KeyValuePair<string, int>>();
		foreach (Dictionary<string, object> dict in list)
		{
			PrizeBoxV2LootInfo lootInfo = PrizeBoxV2LootInfo.RestoreFromBlob(dict);
			int amount = lootInfo.Amount;
			// Loot entries with no item id or an amount below 1 are dropped instead of failing the
			// whole box.
			if (string.IsNullOrEmpty(lootInfo.ItemId) || amount < 1) continue;
			
			prizes.Add(new KeyValuePair<string, int>(lootInfo.ItemId, amount));
		}
		
		PrizeBoxV2Info result = new PrizeBoxV2Info(prizeBox, prizes);
		return result;
	}
}
