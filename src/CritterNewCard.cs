/// <summary>
/// View model of the card shown when a new critter is rescued; it is initialized with the critter and its habitat.
/// The habitat waits while the card is up: closing it (Close) lets the habitat's run go on.
/// </summary>
public class CritterNewCard : ViewModelBase
{
	private ProtoCritter _critter;
	private ProtoCritterHabitat _habitat;

	public string CritterName
	{
		get { return _critter == null ? string.Empty : _critter.GetItemName(); }
	}

	public ProtoCritter.RARITY Rarity
	{
		get { return _critter == null ? ProtoCritter.RARITY.COMMON : _critter.rarity; }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models != null && models.Length > 1)
		{
			_critter = models[0] as ProtoCritter;
			_habitat = models[1] as ProtoCritterHabitat;
		}
	}

	public void Close()
	{
		CritterHabitat habitat = _habitat == null ? null : CritterHabitat.GetById(_habitat.id);
		if (habitat != null)
		{
			habitat.onCritterNewCardClosed();
		}
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
