/// <summary>
/// View model of the dialog shown when a critter habitat levels up; it is initialized with the habitat's data, the level reached and its number.
/// </summary>
public class CritterHabitatLevelupDialog : ViewModelBase
{
	private ProtoCritterHabitat _habitat;
	private ProtoCritterHabitatLevel _level;

	public int Level { get; private set; }

	public string HabitatName
	{
		get { return _habitat == null ? string.Empty : _habitat.GetItemName(); }
	}

	public string RewardLocKey
	{
		get { return _level == null ? string.Empty : _level.rewardLocKey; }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models != null && models.Length > 2)
		{
			_habitat = models[0] as ProtoCritterHabitat;
			_level = models[1] as ProtoCritterHabitatLevel;
			Level = System.Convert.ToInt32(models[2]);
		}
	}
}
