/// <summary>
/// A building that goes through a timed construction stage before it works.
/// </summary>
public interface IProtoMultiStageBuilding
{
	int constructionTimeSeconds { get; }
	int constructionAccelerationCashCost { get; }
	string constructionLoot { get; }
	int levelUnlock { get; }
}
