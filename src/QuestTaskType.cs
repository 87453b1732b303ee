/// <summary>
/// The game event a quest task listens for.
/// </summary>
public enum QuestTaskType
{
	ResourceChanged,
	BuildingConstructionComplete,
	LandExpansion,
	JoinAlliance,
	CompleteWhenTimeIsUp
}
