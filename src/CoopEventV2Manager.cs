using System.Collections.Generic;

/// <summary>
/// A co-op event: open to players in a co-op between its start and end times. The player's event
/// points count towards the running challenge, whose rewards are paid once the player's part
/// (up to a member's most) reaches its goal. When the event ends, a co-op that met the event's win
/// condition earns each member the mega reward.
/// </summary>
public class CoopEventV2Manager : EventTypeV2MachineManager<CoopEventV2Manager.Trigger, CoopEventV2Manager.EventContext>
{
	public enum Trigger
	{
		Reset,
		ActivateForAll,
		EndEvent,
	}

	protected override void ConfigureStates()
	{
		_machine.State<NotStartedState>().IsInitialState()
			.On(Trigger.Reset).GoesTo<NotStartedState>()
			.On(Trigger.ActivateForAll).GoesTo<ActiveState>();
		_machine.State<ActiveState>()
			.On(Trigger.Reset).GoesTo<NotStartedState>()
			.On(Trigger.EndEvent).GoesTo<EndState>();
		_machine.State<EndState>()
			.On(Trigger.Reset).GoesTo<NotStartedState>();
	}

	public class EventContext : EventTypeV2Context
	{
		public override object Machine { get; set; }

		public bool MegaRewardGranted { get; set; }

		private readonly HashSet<string> _rewardedChallenges = new HashSet<string>();

		public ProtoCoopEventV2 MyData
		{
			get { return ProtoEventV2 as ProtoCoopEventV2; }
		}

		/// <summary>
		/// The challenge running now: the first whose start time (the event's start when it has
		/// none) has come and whose duration (to the event's end when none) has not run out.
		/// </summary>
		public ProtoCoopChallenge CurrentChallenge
		{
			get
			{
				if (MyData == null || MyData.challenges == null)
				{
					return null;
				}
				long now = SVTime.CurrentUnix();
				foreach (ProtoCoopChallenge challenge in MyData.challenges)
				{
					long start = challenge.startTime.EvaluateOrDefault(StartTimestamp);
					long duration = challenge.duration.EvaluateOrDefault(EndTimestamp - start);
					if (now >= start && now < start + duration)
					{
						return challenge;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// What the player gives to a challenge: the event's points, up to a member's most.
		/// </summary>
		public int Contribution(ProtoCoopChallenge challenge)
		{
			int points = string.IsNullOrEmpty(MyData.eventPointItemId) ? 0 : InventoryHelper.Currency.GetCount(MyData.eventPointItemId);
			return challenge.maxContribution > 0 ? System.Math.Min(points, challenge.maxContribution) : points;
		}

		/// <summary>
		/// Pays the running challenge's rewards, once, when the player's contribution reaches its goal.
		/// </summary>
		public void GrantChallengeRewardIfReached()
		{
			ProtoCoopChallenge challenge = CurrentChallenge;
			if (challenge == null || _rewardedChallenges.Contains(challenge.challengeId) || Contribution(challenge) < challenge.baseGoal)
			{
				return;
			}
			_rewardedChallenges.Add(challenge.challengeId);
			GrantLootTableRewards(challenge.rewardsLootTableId);
			SVGameManager.RequestSaveUserBlob();
		}

		/// <summary>
		/// Grants the mega reward once, when the co-op met the win condition.
		/// </summary>
		public void GrantMegaRewardIfWon()
		{
			if (MegaRewardGranted || MyData == null || string.IsNullOrEmpty(MyData.megaRewardLootTableId)
				|| MyData.megaRewardWinCondition == null || !MyData.megaRewardWinCondition.EvaluateOrDefault(false))
			{
				return;
			}
			MegaRewardGranted = true;
			GrantLootTableRewards(MyData.megaRewardLootTableId);
			SVGameManager.RequestSaveUserBlob();
		}

		public override BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary data = new BlobSaveDictionary();
			data.Add("mega", MegaRewardGranted);
			data.Add("rewarded", new BlobSaveList(_rewardedChallenges.GetEnumerator(), false));
			return data;
		}

		public override void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
			if (savedData != null)
			{
				MegaRewardGranted = savedData.GetOrDefault("mega", false);
				_rewardedChallenges.Clear();
				List<object> rewarded = savedData.GetOrDefault<List<object>>("rewarded", null);
				if (rewarded != null)
				{
					foreach (object challengeId in rewarded)
					{
						_rewardedChallenges.Add(challengeId as string);
					}
				}
			}
		}
	}

	private class NotStartedState : EventV2NotStartedState<Trigger, EventContext>
	{
		protected override void ActivateForAll()
		{
			_machine.Trigger(Trigger.ActivateForAll);
		}
	}

	private class ActiveState : EventV2ActiveForAllState<Trigger, EventContext>
	{
		public override bool IsActiveForMeState
		{
			get { return _manager != null && _manager.IsEligibleForMe() && AllianceManager.CurrentAlliance != null; }
		}

		protected override void RegisterHandlers()
		{
			base.RegisterHandlers();
			SVGameNotifications.PeriodicUpdate9Sec += Tick;
			SVEngineNotifications.ResourceChanged += OnResourceChanged;
		}

		protected override void UnregisterHandlers()
		{
			SVGameNotifications.PeriodicUpdate9Sec -= Tick;
			SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		}

		private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud)
		{
			if (IsActiveForMeState && _context.MyData != null && itemName == _context.MyData.eventPointItemId)
			{
				_context.GrantChallengeRewardIfReached();
			}
		}

		private void Tick()
		{
			if (SVTime.CurrentUnix() >= _context.EndTimestamp)
			{
				_context.GrantMegaRewardIfWon();
				_machine.Trigger(Trigger.EndEvent);
			}
		}
	}

	private class EndState : EventV2EndState<Trigger, EventContext>
	{
		public override bool IsEventOver
		{
			get { return true; }
		}
	}
}
