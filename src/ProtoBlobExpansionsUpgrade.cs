/*
 * Unlocks land expansions from already purchased ones. For each mapping whose key expansion is
 * purchased, the value is passed to UnlockExpansionsForPOI, and the counts it returns are summed.
 */
using System.Collections.Generic;

[global::ProtoBuf.ProtoContract]
public class ProtoBlobExpansionsUpgrade
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
	public Dictionary<string, string> mappings;

	public void perform()
	{
		int expansionsGranted = 0;
		foreach (KeyValuePair<string, string> current in this.mappings)
		{
			if (LandExpansionManager.Instance.IsPurchased(current.Key))
			{
				SVDebugLog.SplunkLog("ProtoBlobExpansionsUpgrade.perform mapping.Key=" + current.Key + " mapping.Value=" + current.Value, string.Empty, string.Empty, false);
				expansionsGranted += LandExpansionManager.Instance.UnlockExpansionsForPOI(current.Value);
			}
		}
		// The sum is reported once per run, even when it is zero.
		StatManager.Instance.TrackCount("performance", "gameboard_change", "expansions_granted", expansionsGranted);
	}
}
