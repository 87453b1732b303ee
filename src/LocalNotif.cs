/// <summary>
/// A local notification: shown by the device at FireTimestamp (unix seconds) with Text, under a
/// unique id that replaces or removes it; the Track* fields say where it came from for the stats.
/// </summary>
public class LocalNotif
{
	/// <summary>Notification types for the type argument.</summary>
	public static class NotifPriority
	{
		public const int low = 1;
	}

	public readonly string UniqueId;
	public readonly int Type;
	public readonly string Text;
	public readonly long FireTimestamp;
	public readonly string TrackCategory;
	public readonly string TrackSubCategory;
	public readonly string TrackFamily;
	public readonly string CreativeId;
	public readonly string Sound;

	public LocalNotif(string uniqueId, int type, string text, long fireTimestamp, string trackCategory, string trackSubCategory,
		string trackFamily = null, string creativeId = null, string sound = null)
	{
		UniqueId = uniqueId;
		Type = type;
		Text = text;
		FireTimestamp = fireTimestamp;
		TrackCategory = trackCategory;
		TrackSubCategory = trackSubCategory;
		TrackFamily = trackFamily;
		CreativeId = creativeId;
		Sound = sound;
	}
}
