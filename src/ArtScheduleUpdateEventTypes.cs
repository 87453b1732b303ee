/// <summary>
/// The game events on which an art schedule is checked again (ProtoArtSchedule.updateTypes); a
/// schedule that lists none is checked on the periodic tick.
/// </summary>
public enum ArtScheduleUpdateEventTypes
{
	Periodic,
	QuestComplete,
	ExperimentsPulled
}
