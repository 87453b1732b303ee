/*
 * New-challenge message of the day: it keeps a weekly-typed copy of the base context after base
 * initialization. didWinRewards is true for any attained tier index of 0 or more and false for a
 * negative index, and the CTA closes the message and then collects rewards.
 */
using UnityEngine;

public class WeeklyChallengeEventV2_NewChallengeMOTDViewModel : EventV2_MOTDViewModel<WeeklyChallengeEventV2Manager.EventContext>
{
	private WeeklyChallengeEventV2Manager.EventContext _weeklyEventContext;
	
	public WeeklyChallengeEventV2_NewChallengeMOTDViewModel()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_weeklyEventContext = _eventContext;
	}

	public bool didWinRewards
	{
		get
		{
			if (_weeklyEventContext == null)
				return false;

			return (_weeklyEventContext.getTierAttained() >= 0);
		}
	}

	//CTA
	public void OnClickCTA()
	{
		Close();
		OpenGEM();
	}

	private void OpenGEM()
	{
		if (_eventContext == null)
			return;

		_eventContext.CollectRewards();
	}
}
