/// <summary>
/// Implemented by components of art that an art schedule spawns: told when the art is activated
/// (with the art's parameters) and when it is cleaned up.
/// </summary>
public interface IArtScheduleCallbacks
{
	void ArtScheduleActivate(ArtSchedule artSchedule, params object[] parameters);
	void ArtScheduleCleanup();
}
