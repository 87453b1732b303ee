/// <summary>
/// A reward that is a boost (its item id is the boost's id).
/// </summary>
public class BoostReward : BaseReward, IViewableReward
{
	public BoostReward(string boostId, int quantity) : base(boostId, quantity)
	{
	}

	/// <summary>
	/// How many times the boost multiplies event points: its percentage bonus over 100 plus one,
	/// so a +100% boost gives 2. A boost without an event point modifier gives 1.
	/// </summary>
	public static int GetBoostMultiplier(string boostId)
	{
		ProtoBoost boost = SVProtoDatabase.GetDataByTypeAndId<ProtoBoost>(boostId);
		if (boost == null)
		{
			return 1;
		}
		int percent = boost.GetAnyModifierAmountByType(BoostModifierType.EventPoints);
		return 1 + percent / 100;
	}
}
