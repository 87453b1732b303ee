/// <summary>
/// Notifications that are gathered into one: every entry added under a batch id (with its
/// kind, unique id, item and time) is shown as a single notification when the first of them is due.
/// </summary>
public static class LocalNotifBatch
{
	public enum NotifBatchId
	{
		resource_ready,
		building_ready,
		edict_ready,
		event_obstacle_ready
	}

	public enum tag
	{
		obstacle = 1
	}

	/// <summary>Kinds of batched entries given as plain numbers.</summary>
	public static class BatchedNotifType
	{
		public const int CritterHabitat = 2;
	}
}
