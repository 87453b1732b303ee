public class ButtonOpenLighthouse : SVButtonAction 
{
	protected override void PerformAction()
	{
		// if TH is off but LH Button is on, just do nothing here
		if(TreasureHuntingMode.Instance == null)
		{
			return;
		}

		// Counted before the unlock check, so both outcomes are tracked.
		StatManager.Instance.TrackCount ("lighthouse_HUD", "", "", "click", "");

		//If the Lighthouse is unlocked, go to it and start a TH round!
		if (TreasureHuntingManager.isUnlocked())
		{
			TreasureHuntingManager.GoThere(true);
		}
		else //Prompt the user to unlock the Lighthouse through this promo MOTD
		{
			MotdMainDialog.OpenCustomMotd(MotdCardType.GenericIntro, false, false, false, null, "MOTD_LighthouseEarlyAccess");
		}
	}

}
