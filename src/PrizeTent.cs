/*
 * Handles taps on the prize tent. When the player's level is below the workshop's unlock level, it
 * shows the generic locked dialog and consumes the touch. Static helpers read the first-time quest
 * id and loot trigger list from proto settings.
 */
using UnityEngine;

public class PrizeTent : SVTouchBehavior
{
	public const string kFirstTimePrizeTent = "prizeTentFTUE";
	public const string WorkshopId = "CountyFair_01";
	
	public static string FirstTimeQuestId { get { return (string)SVProtoDatabase.GetSetting("PrizeTentFirstTimeQuestId"); } }
	public static string[] FirstTimeLootTriggers { get {
		string loots = (string)SVProtoDatabase.GetSetting("PrizeTentFirstTimeLootTriggers");
		// Spaces are removed before splitting, so "a, b" gives ["a","b"].
		return loots.Replace(" ", "").Split(',');
	} }

	public override bool OnTouch(SVGestureEvent gesture) {
		if (gesture is SVTapEvent)
		{
			ProtoWorkshop pw = SVProtoDatabase.GetDataByTypeAndId<ProtoWorkshop>(WorkshopId);
			if (pw != null)
			{
				int level = SVLevelManager.Instance.Level;
				if (level < pw.levelUnlock)
				{
					GenericLockedPanel.SpawnGenericLockedDialog(pw.levelUnlock, "PrizeTent_Title",
					                                            "PrizeTent_Locked_UnlockLevel",
					                                            "PrizeTent_Locked_Message", GenericLockedPanel.IconType.PrizeTent);
					return true;
				}
			}
		}
		return false;
	}
}
