using UnityEngine;

/// <summary>
/// Introduces a farm hand that arrives from outside the farm: opens the introduction dialog and
/// plays its animation.
/// </summary>
public static class IntroduceFarmHand
{
	/// <summary>Where the arriving farm hand comes from.</summary>
	public enum HeroSource
	{
		SOCIAL
	}

	private const string kDialogName = "IntroduceFarmHand";

	/// <summary>
	/// Starts the introduction of the hero: the dialog opens and plays its animation through a
	/// PlayAnimationAction, which raises PlayAnimationAction.AnimationComplete when it is over, and
	/// the dialog then closes. False when the hero is unknown or no dialog opened.
	/// </summary>
	public static bool StartIntroduceFarmHand(string heroProtoId, HeroSource source)
	{
		if (SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroProtoId) == null || SVUIManager.Instance == null || SVActionManager.Instance == null)
		{
			return false;
		}
		StatManager.Instance.TrackCount("game_actions", "farm_hand_intro", source.ToString(), heroProtoId, 1);
		GameObject dialog = SVUIManager.Instance.OpenDialogByName(kDialogName);
		if (dialog == null)
		{
			return false;
		}
		dialog.name = kDialogName;
		PlayAnimationAction.AnimationActionCompleteHandler closeDialog = null;
		closeDialog = delegate(string animId)
		{
			PlayAnimationAction.AnimationComplete -= closeDialog;
			if (dialog != null)
			{
				SVUIManager.Instance.CloseDialog(dialog, false);
			}
		};
		PlayAnimationAction.AnimationComplete += closeDialog;
		SVActionManager.Instance.StartSequence(new[] { new SVProtoAction { actionType = typeof(PlayAnimationAction).Name, param1 = kDialogName } });
		return true;
	}
}
