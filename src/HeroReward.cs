/// <summary>
/// A reward of a hero. A hero is owned through its count in the currency inventory like any item,
/// so granting adds it there; Remove takes the player's copies out first, so a following Grant gives
/// the hero from a clean state.
/// </summary>
public class HeroReward : ItemReward
{
	public HeroReward(string heroId, int quantity)
		: base(heroId, quantity)
	{
	}

	public void Remove()
	{
		int owned = InventoryHelper.Currency.GetCount(ItemId);
		if (owned > 0)
		{
			InventoryHelper.Currency.Remove(ItemId, owned, "HeroRewardRemove");
		}
	}
}
