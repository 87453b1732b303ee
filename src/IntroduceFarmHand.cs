using UnityEngine;

/// <summary>
/// Introduces a farm hand that arrives from outside the farm: opens the introduction dialog,
/// whose animation reports through PlayAnimationAction when it is over.
/// </summary>
public static class IntroduceFarmHand
{
	/// <summary>Where the arriving farm hand comes from.</summary>
	public enum HeroSource
	{
		SOCIAL
	}

	private const string kDialogName = "IntroduceFarmHand";

	/// <summary>Starts the introduction of the hero; false when the hero is unknown or no dialog opened.</summary>
	public static bool StartIntroduceFarmHand(string heroProtoId, HeroSource source)
	{
		if (SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroProtoId) == null || SVUIManager.Instance == null)
		{
			return false;
		}
		StatManager.Instance.TrackCount("game_actions", "farm_hand_intro", source.ToString(), heroProtoId, 1);
		GameObject dialog = SVUIManager.Instance.OpenDialogByName(kDialogName);
		return dialog != null;
	}
}
