/// <summary>Kinds of local notification entries.</summary>
public static class LocalNotification
{
	public enum Type
	{
		OTHER = 0
	}
}
