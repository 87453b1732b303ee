/*
 * Receive panel that logs only the social gifting view stat and always uses speedseed as the gift
 * item, ignoring the bound property and the override.
 */
using Legacy.Wellezo.Zdk.MarketV2Entity;
using Legacy.Wellezo.Zdk.ZLocalization;

public class SunshineSocialReceiveGiftsPanel : SocialReceiveGiftsPanel
{
	protected override void StatOpen()
	{
		int alertCount = SVAlertManager.NumAlertsForCategory("sendGifts");
		
		StatManager.Instance.TrackSocialGifting("gift_accept", "view", WellezoConvert.ToStringInvariant(alertCount));
	}
	
	protected override void OnBind()
	{
		_socialGiftId = "speedseed";
	}
}
