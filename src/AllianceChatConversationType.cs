/// <summary>
/// Kinds of chat conversation; the default value, zero, is Invalid.
/// </summary>
public enum AllianceChatConversationType
{
	Invalid,
	Chat,
	Notif,
}
