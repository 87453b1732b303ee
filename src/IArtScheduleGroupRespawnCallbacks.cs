/// <summary>
/// Implemented by art of a respawn group that may refuse to be removed when its schedule ends
/// (for example while it still holds rewards).
/// </summary>
public interface IArtScheduleGroupRespawnCallbacks
{
	bool AllowDespawn();
}
