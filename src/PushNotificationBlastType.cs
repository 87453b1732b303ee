/// <summary>Push notification event ids of the gift blasts sent to friends.</summary>
public enum PushNotificationBlastType
{
	GiftsSent = 1403900900,
	WelcomeWagonFriendGift = 1403900901
}
