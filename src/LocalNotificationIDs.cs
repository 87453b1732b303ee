/// <summary>Kinds of batched local notification entries, by the feature that adds them.</summary>
public enum LocalNotificationIDs
{
	MILLSTAGE_DONE = 3
}
