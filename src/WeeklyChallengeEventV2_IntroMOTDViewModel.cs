/*
 * Intro message of the day: StartEvent looks up the event's current state, asks it to start if
 * eligible when it is the weekly challenge active-for-me state, and then closes in every case;
 * FarmName comes from SocialManager.
 */
using UnityEngine;

public class WeeklyChallengeEventV2_IntroMOTDViewModel : EventV2_MOTDViewModel<WeeklyChallengeEventV2Manager.EventContext>
{
	public WeeklyChallengeEventV2_IntroMOTDViewModel()
	{
	}

	public void StartEvent()
	{
		if(_eventContext != null && EventV2Manager.Instance != null)
		{
			var state = EventV2Manager.Instance.GetEventState(_eventContext.ID);
			if(state != null && state is WeeklyChallengeEventV2ActiveForMeState)
			{
				(state as WeeklyChallengeEventV2ActiveForMeState).StartEventIfEligible();
			}
		}

		Close();
	}

	public string FarmName
	{
		get
		{
			return SocialManager.Instance.FarmName;
		}
	}
}
