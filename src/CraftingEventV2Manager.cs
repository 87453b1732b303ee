using System.Collections.Generic;

/// <summary>
/// A crafting event: once the event is open to the player, its phases run one after another, each
/// as a quest of crafting tasks whose completion pays the phase's rewards; a phase may wait behind
/// a time gate (its unlock expression) that can be bought through. The event ends at its end time.
/// </summary>
public class CraftingEventV2Manager : EventTypeV2MachineManager<CraftingEventV2Manager.Trigger, CraftingEventV2Manager.EventContext>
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
		private readonly HashSet<string> _boughtPhases = new HashSet<string>();

		public override object Machine { get; set; }

		public int PhaseIndex { get; set; }

		public ProtoCraftingEventV2 MyData
		{
			get { return ProtoEventV2 as ProtoCraftingEventV2; }
		}

		public ProtoCraftingEventV2Phase CurrentPhase
		{
			get
			{
				ProtoCraftingEventV2Phase[] phases = MyData != null ? MyData.phases : null;
				return phases != null && PhaseIndex >= 0 && PhaseIndex < phases.Length ? phases[PhaseIndex] : null;
			}
		}

		public bool IsPhaseUnlocked(ProtoCraftingEventV2Phase phase)
		{
			return phase.unlockExpression == null || _boughtPhases.Contains(phase.phaseId) || phase.unlockExpression.EvaluateOrDefault(false);
		}

		/// <summary>
		/// Starts the current phase's quest when its gate is open; moves past a phase whose quest
		/// is complete, paying its rewards.
		/// </summary>
		public void AdvancePhases()
		{
			ProtoCraftingEventV2Phase phase;
			while ((phase = CurrentPhase) != null)
			{
				ProtoQuest quest = SVQuestManager.Instance.GetQuest(phase.phaseQuestId);
				if (quest == null || quest.runtimeState == ProtoQuestState.Complete)
				{
					PhaseIndex++;
					// A finished phase pays its rewards.
					if (quest != null && !string.IsNullOrEmpty(phase.rewardsLootTableId))
					{
						GrantLootTableRewards(phase.rewardsLootTableId);
					}
					SVGameManager.RequestSaveUserBlob();
					continue;
				}
				if (quest.runtimeState != ProtoQuestState.Active && IsPhaseUnlocked(phase))
				{
					SVQuestManager.Instance.StartQuest(quest, false);
				}
				return;
			}
		}

		public override BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary data = new BlobSaveDictionary();
			data.Add("phase", PhaseIndex);
			data.Add("bought", new BlobSaveList(_boughtPhases.GetEnumerator(), false));
			return data;
		}

		public override void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
			if (savedData == null)
			{
				return;
			}
			PhaseIndex = savedData.GetOrDefault("phase", 0);
			_boughtPhases.Clear();
			List<object> bought = savedData.GetOrDefault<List<object>>("bought", null);
			if (bought != null)
			{
				foreach (object phaseId in bought)
				{
					_boughtPhases.Add(phaseId as string);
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
			get { return _manager != null && _manager.IsEligibleForMe(); }
		}

		protected override void RegisterHandlers()
		{
			base.RegisterHandlers();
			SVGameNotifications.PeriodicUpdate9Sec += Tick;
		}

		protected override void UnregisterHandlers()
		{
			SVGameNotifications.PeriodicUpdate9Sec -= Tick;
		}

		private void Tick()
		{
			if (SVTime.CurrentUnix() >= _context.EndTimestamp)
			{
				_machine.Trigger(Trigger.EndEvent);
				return;
			}
			StartEventIfEligible();
		}

		protected override void OnStartEvent()
		{
			_context.AdvancePhases();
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
