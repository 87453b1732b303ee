using System.Collections.Generic;

/// <summary>
/// Prize box (format 2) helpers: whether an item opens as one, and the prizes a box gives next,
/// each entry kept apart (not merged by item). A box lists decks of cards and loot tables, each
/// drawn or rolled its given number of times; a peek shows the same prizes without using them up.
/// </summary>
public static class PrizeBoxUtilities
{
	public static bool IsPrizeBoxV2(ProtoInventoryItem item)
	{
		return item != null && item.usePrizeBoxV2 && !string.IsNullOrEmpty(item.prizeBoxId);
	}

	public static List<KeyValuePair<string, int>> GetNonStackedNextPrizes(ProtoPrizeBox prizeBox)
	{
		return NextPrizes(prizeBox, true);
	}

	public static List<KeyValuePair<string, int>> PeekNonStackedNextPrizes(ProtoPrizeBox prizeBox)
	{
		return NextPrizes(prizeBox, false);
	}

	private static List<KeyValuePair<string, int>> NextPrizes(ProtoPrizeBox prizeBox, bool take)
	{
		List<KeyValuePair<string, int>> prizes = new List<KeyValuePair<string, int>>();
		if (prizeBox == null || prizeBox.lootOrDeckIds == null)
		{
			return prizes;
		}
		for (int i = 0; i < prizeBox.lootOrDeckIds.Length; i++)
		{
			string id = prizeBox.lootOrDeckIds[i];
			if (string.IsNullOrEmpty(id))
			{
				continue;
			}
			int count = (prizeBox.lootOrDeckAmounts != null && i < prizeBox.lootOrDeckAmounts.Length) ? prizeBox.lootOrDeckAmounts[i] : 1;
			bool isDeck = SVProtoDatabase.GetDataByTypeAndId<ProtoDeckOfCards>(id) != null;
			for (int n = 0; n < count; n++)
			{
				if (isDeck)
				{
					if (DecksOfCardsManager.Instance == null)
					{
						break;
					}
					// A peek looks further along the deck for each card, as the draws would go.
					ProtoRandomCard card = take ? DecksOfCardsManager.Instance.GetNextRoll(id) : DecksOfCardsManager.Instance.PeekNextRoll(id, n + 1);
					if (card != null && !string.IsNullOrEmpty(card.item))
					{
						prizes.Add(new KeyValuePair<string, int>(card.item, card.amount));
					}
				}
				else
				{
					if (LootTableManager.Instance == null)
					{
						break;
					}
					Dictionary<string, int> loot = take ? LootTableManager.Instance.RollDoobers(id) : LootTableManager.Instance.PeekDoobers(id);
					prizes.AddRange(loot);
				}
			}
		}
		return prizes;
	}
}
