/*
 * Replaces the base view stat with a single count under social_center, gifting, gift_requests,
 * carrying the current number of sendGifts alerts.
 */
using UnityEngine;

public class SunshineSocialGiftRequestsPanel : SocialGiftRequestsPanel
{
	protected override void StatOpen()
	{
		int alertCount = SVAlertManager.NumAlertsForCategory("sendGifts");
		
		StatManager.Instance.TrackCount("hud_clicks",
		                                "social_center",
		                                "gifting",
		                                "gift_requests",
		                                "view",
		                                WellezoConvert.ToStringInvariant(alertCount));
	}
}
