/*
 * Opens a custom message-of-the-day card with the configured requirement, experiment and level
 * checks. When checkOnline is set and there is no network, it shows a toaster instead.
 */
using UnityEngine;

public class ButtonOpenMOTD : SVButtonAction
{
	public bool checkRequirements = false;
	public bool checkExperiment = false;
	public bool checkLevel = false;
	public MotdCardType motdCardType = MotdCardType.SiloIntro;
	public string optionalCardProtoDataId = null;
	public string optionalMotdId = null;
	public bool checkOnline = false;

	protected override void PerformAction()
	{
		if (checkOnline && !NetStatus.IsOnline()) 
		{
			ToasterHelper.ShowMDSToaster (5f);
		}
		else
		{
			// Empty ids are passed as null, so an empty inspector field counts as not set.
			MotdMainDialog.OpenCustomMotd(motdCardType,
				checkRequirements,
				checkExperiment,
				checkLevel,
				string.IsNullOrEmpty(optionalCardProtoDataId) ? null : optionalCardProtoDataId,
				string.IsNullOrEmpty(optionalMotdId) ? null : optionalMotdId);
		}
	}
}
