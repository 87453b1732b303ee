/// <summary>
/// Social buy: a player in a co-op who buys a package may send its social-buy reward to the co-op,
/// announced in the co-op's notification chat. The feature is on where the runtime config turns it on.
/// </summary>
public static class SocialBuyManager
{
	private const string kSocialBuyActiveKey = "SocialBuyActive";

	public static bool IsSocialBuyActive()
	{
		return SVZRuntime.GetOrDefault(kSocialBuyActiveKey, false);
	}

	/// <summary>
	/// Posts the social-buy notice for the package bought in the given transaction; the message
	/// carries the package's reward item and the transaction id.
	/// </summary>
	public static void TriggerGift(ProtoInAppPurchase purchase, string transactionId)
	{
		if (string.IsNullOrEmpty(purchase.socialBuyReward) || AllianceManager.CurrentAlliance == null)
		{
			return;
		}
		AllianceChatMessage message = new AllianceChatMessage(AllianceChatMessage.kTypeNotifSocialBuy);
		message.Payload = purchase.socialBuyReward + "," + transactionId;
		AllianceManager.SendCustomMessageToChat(AllianceChatManager.NotifConversation, message, null);
	}
}
