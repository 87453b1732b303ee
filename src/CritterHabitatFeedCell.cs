/// <summary>
/// View model of one feed offered for a critter habitat. It is initialized with the feed's item id;
/// Count is how many of that feed the player holds.
/// </summary>
public class CritterHabitatFeedCell : ViewModelBase
{
	private string _feedId;

	public int Count
	{
		get { return string.IsNullOrEmpty(_feedId) ? 0 : InventoryHelper.Currency.GetCount(_feedId); }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models != null && models.Length > 0)
		{
			_feedId = models[0] as string;
		}
	}
}
