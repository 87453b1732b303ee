/*
 * Represents one rewarded item that can be granted straight into inventory or with on-screen
 * doobers, after resolving two kinds of indirection. A special-currency item is swapped for a card
 * drawn from the special currency deck: it is only peeked when displaying and actually drawn when
 * granting. A prize box item is expanded into _prizeBoxRewards by peeking its next non-stacked
 * prizes. Only GrantSilently advances the prize tables, and it does so after granting the peeked
 * list. Grant methods set _granted. Boost flags and the pack size are saved and restored with the
 * base reward data.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemReward : BaseReward, IDooberableReward, IGrantableReward, IViewableReward
{
	private const int DEFAULT_SPECIAL_REWARD_AMOUNT = 1;

	private List<KeyValuePair<string, int>> _prizeBoxRewards;
	private bool _granted;
	private const string PERSISTENCE_WAS_BOOSTED_KEY = "wasBoosted";
	private const string PERSISTENCE_BOOST_KEY = "boost";
	private const string PERSISTENCE_DOOBER_AMT_KEY = "dbamt";

	public ItemReward()
	{
	}

	public ItemReward(string itemId, int quantity, int packSize = 0)
		: base(itemId, quantity)
	{
		DooberPackSize = packSize;
	}

	public int DooberPackSize { get; set; }
	public bool WasBoosted { get; set; }
	public string BoostId { get; set; }
	public bool Granted { get { return _granted; } }

	/// <summary>The item's data record whatever its type (an inventory item, a boost ...); null when unknown.</summary>
	public ProtoData ProtoItemAsData { get { return SVProtoDatabase.GetDataByID(ItemId); } }

	/// <summary>
	/// When DooberPackSize is positive the quantity is sprayed as several packs; otherwise one
	/// doober carries the whole quantity. An active social boost matching BoostId swaps in an
	/// alternative doober texture.
	/// </summary>
	public void GrantWithDoobers(Vector3 spawnLocation, float uiOffset, int index = 0, bool allowMaxOverflow = false)
	{
		// For a special item this draws a deck card and rewrites ItemId to the card's item, so the
		// reward stays converted for any later call.
		CheckAndConvertSpecialGrant();
		string texturePath = null;
		if (!string.IsNullOrEmpty(BoostId))
		{
			Boost boost = BoostManager.GetActiveBoostById(BoostId);
			if (boost != null && boost.Data.groupId == ProtoBoostConfig.Group.SOCIAL_BOOST.ToStringInvariant())
			{
				texturePath = "UI-Prefabs-F2M/Misc/UpgradeDoober";
			}
		}
		if (DooberPackSize > 0)
		{
			SVUIManager.Instance.SprayDoobersForResource(ItemId, Quantity, DooberPackSize, spawnLocation, uiOffset,
				index, allowMaxOverflow, WasBoosted, texturePath);
		}
		else
		{
			SVUIManager.Instance.CreateDooberForResource(ItemId, Quantity, spawnLocation, uiOffset, false,
				index, allowMaxOverflow, 0, 0, WasBoosted, texturePath);
		}
		_granted = true;
	}

	public void GrantWithDoobers(Vector3 uiPosition, int index = 0)
	{
		CheckAndConvertSpecialGrant();
		UIHelper.DooberReward(ItemId, Quantity, uiPosition, index);
		_granted = true;
	}

	public void DooberWithoutGrant(Vector3 uiPosition, int index = 0, bool showInternalPrizeBoxReward = false,
		float delay = 0, float pauseTime = 0)
	{
		// The false argument only peeks the special deck, so displaying does not consume a card.
		CheckAndConvertSpecialGrant(false);

		PeekConvertPrizeBox();
		// Shows the box item itself unless the caller asked to see the contents and the peeked
		// list is non-empty. The list is null when the box has a dialog prefab.
		if (!IsPrizeBox || !showInternalPrizeBoxReward || _prizeBoxRewards == null || _prizeBoxRewards.Count == 0)
		{
			UIHelper.SimpleDooberReward(ItemId, Quantity, uiPosition, index, delay, false, true, pauseTime);
		}
		else
		{
			for (int i = 0; i < _prizeBoxRewards.Count; i++)
			{
				KeyValuePair<string, int> actualReward = _prizeBoxRewards[i];
				// Each prize uses index + i, so every prize doober gets its own slot index.
				UIHelper.SimpleDooberReward(actualReward.Key, actualReward.Value, uiPosition, index + i, delay, false, true, pauseTime);
			}
		}
	}

	public void GrantSilently(bool allowMaxOverflow = false, bool updateHud = true, bool unwrapPrizebox = false)
	{
		CheckAndConvertSpecialGrant();

		// Prize contents are added one by one only when unwrapping is requested and a prize list
		// exists; otherwise the item itself goes into inventory.
		if (!IsPrizeBox || !unwrapPrizebox || _prizeBoxRewards == null || _prizeBoxRewards.Count == 0)
		{
			InventoryHelper.Currency.Add(ItemId, Quantity, "RewardGrantNoDoober", allowMaxOverflow, null, updateHud);
		}
		else
		{
			for (int i = 0; i < _prizeBoxRewards.Count; i++)
			{
				KeyValuePair<string, int> actualReward = _prizeBoxRewards[i];
				InventoryHelper.Currency.Add(actualReward.Key, actualReward.Value, "PrizeBoxRewardGrantNoDoober", allowMaxOverflow, null, updateHud);
			}
			// The contents granted above came from a peek, so the prize tables are advanced only
			// after those exact prizes were added.
			AdvancePrizeTablesPostGrant();
		}
		_granted = true;
	}

	/// <summary>
	/// Always reports success; failures inside GrantSilently are not reflected in the result.
	/// </summary>
	public bool Grant(bool allowMaxOverflow = false)
	{
		GrantSilently(allowMaxOverflow);
		return true;
	}

	public List<KeyValuePair<string, int>> PeekConvertPrizeBox()
	{
		CheckAndConvertPrizeBoxGrant(false);
		return _prizeBoxRewards;
	}

	public void AdvancePrizeTablesPostGrant()
	{
		CheckAndConvertPrizeBoxGrant(true);
	}


	private void CheckAndConvertSpecialGrant(bool isGranting = true)
	{
		if (IsSpecial)
		{
			ProtoRandomCard roll = DecksOfCardsManager.Instance.PeekNextRoll(GameProtoDatabase.GetSpecialCurrencyDeckOfCardsKey());
			if (isGranting)
			{
				roll = DecksOfCardsManager.Instance.GetNextRoll(GameProtoDatabase.GetSpecialCurrencyDeckOfCardsKey());
			}
			if (roll != null)
			{
				ItemId = roll.item;
			}
		}

		// Once granted, a display-only call skips re-peeking the prize box. A granting call always
		// refreshes the list, and that refresh is still a peek.
		if (isGranting || !_granted)
		{
			CheckAndConvertPrizeBoxGrant(false);
		}
	}

	private void CheckAndConvertPrizeBoxGrant(bool isGranting = true)
	{
		if (IsPrizeBox)
		{
			ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(ItemId);
			if (itemData != null)
			{
				ProtoPrizeBox prizeBox = SVProtoDatabase.GetDataByTypeAndId<ProtoPrizeBox>(itemData.prizeBoxId);
				if (prizeBox.prizeBoxDialogPrefab.IsNotNullOrEmpty())
				{
					// A box that has a dialog prefab yields no prize list, so callers fall back to
					// handling the box item itself.
					_prizeBoxRewards = null;
				}
				else if (isGranting)
				{
					_prizeBoxRewards = PrizeBoxUtilities.GetNonStackedNextPrizes(prizeBox);
				}
				else
				{
					_prizeBoxRewards = PrizeBoxUtilities.PeekNonStackedNextPrizes(prizeBox);
				}
			}
		}
	}

	/// <summary>
	/// Returns a reward with the same quantity in the generic special currency, for either any raw
	/// special currency name or the generic one; otherwise returns null.
	/// </summary>
	public ItemReward GetGenericSpecial()
	{
		if (IsRawSpecial || IsSpecial)
		{
			return new ItemReward(GameProtoDatabase.GetSpecialCostCurrencyName(), Quantity);
		}
		return null;
	}

	public bool IsCoin { get { return ItemId == GameProtoDatabase.GetSoftCostCurrencyName(); } }
	public bool IsXp { get { return ItemId == "xp"; } }
	public bool IsPrizeBox
	{
		get
		{
			ProtoInventoryItem itemData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(ItemId);
			if (itemData != null)
			{
				return PrizeBoxUtilities.IsPrizeBoxV2(itemData);
			}
			return false;
		}
	}

	public bool IsSpecial
	{
		get
		{
			bool isSpecial = ItemId == GameProtoDatabase.GetSpecialCostCurrencyName();
			return isSpecial;
		}
	}

	public bool IsRawSpecial
	{
		get
		{
			bool isSpecial = false;
			foreach (string currencyName in GameProtoDatabase.GetSpecialCostCurrencyNames())
			{
				if (currencyName == ItemId)
				{
					isSpecial = true;
					break;
				}
			}
			return isSpecial;
		}
	}

	public static string PeekSpecial()
	{
		ProtoRandomCard roll = DecksOfCardsManager.Instance.PeekNextRoll(GameProtoDatabase.GetSpecialCurrencyDeckOfCardsKey());
		return roll == null ? null : roll.item;
	}

	public static string GetSpecial()
	{
		ProtoRandomCard roll = DecksOfCardsManager.Instance.GetNextRoll(GameProtoDatabase.GetSpecialCurrencyDeckOfCardsKey());
		return roll == null ? null : roll.item;
	}

	/// <summary>
	/// Only non-default values are written. RestoreFromBlobData falls back to false, null and 0 for
	/// missing keys, so the round trip is lossless.
	/// </summary>
	public override BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary serialData = base.GetBlobDataToSave();
		if (WasBoosted)
		{
			serialData.Add(PERSISTENCE_WAS_BOOSTED_KEY, WasBoosted);
		}
		if (!string.IsNullOrEmpty(BoostId))
		{
			serialData.Add(PERSISTENCE_BOOST_KEY, BoostId);
		}
		if (DooberPackSize != 0)
		{
			serialData.Add(PERSISTENCE_DOOBER_AMT_KEY, DooberPackSize);
		}
		return serialData;
	}

	public override void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);

		WasBoosted = membersAndValues.GetOrDefault(PERSISTENCE_WAS_BOOSTED_KEY, false);
		BoostId = membersAndValues.GetOrDefault<string>(PERSISTENCE_BOOST_KEY);
		DooberPackSize = membersAndValues.GetOrDefault(PERSISTENCE_DOOBER_AMT_KEY, 0);
	}
}
