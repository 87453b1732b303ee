using System.Collections.Generic;
using Solid.State;

/// <summary>
/// A co-op event: open to players in a co-op between its start and end times. When it ends, a
/// co-op that met the event's win condition earns each member the mega reward.
/// </summary>
public class CoopEventV2Manager : EventTypeV2Manager
{
	public enum Trigger
	{
		Reset,
		ActivateForAll,
		EndEvent,
	}

	private SolidMachine<Trigger> _machine;

	public override IEventTypeV2Context Context { get; protected set; }

	public EventContext GetContext()
	{
		return Context as EventContext;
	}

	public override EventV2StateBase GetState()
	{
		return _machine != null ? _machine.CurrentState as EventV2StateBase : null;
	}

	public override string GetStateName()
	{
		return _machine != null && _machine.CurrentState != null ? _machine.CurrentState.GetType().Name : string.Empty;
	}

	public override void Awake()
	{
		EventContext context = new EventContext();
		_machine = new SolidMachine<Trigger>(context);
		context.Machine = _machine;
		Context = context;

		_machine.State<NotStartedState>().IsInitialState()
			.On(Trigger.Reset).GoesTo<NotStartedState>()
			.On(Trigger.ActivateForAll).GoesTo<ActiveState>();
		_machine.State<ActiveState>()
			.On(Trigger.Reset).GoesTo<NotStartedState>()
			.On(Trigger.EndEvent).GoesTo<EndState>();
		_machine.State<EndState>()
			.On(Trigger.Reset).GoesTo<NotStartedState>();

		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		if (_machine != null)
		{
			_machine.Stop();
		}
	}

	public override void Initialize(ProtoEventV2 protoData)
	{
		base.Initialize(protoData);
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnEntitiesLoaded()
	{
		if (SVGameManager.VisitMode || _machine == null)
		{
			return;
		}
		_machine.Start();
		EventV2Manager.Instance.RaiseEventSessionStart(Context, _machine.CurrentState as EventV2StateBase);
	}

	public override BlobSaveDictionary GetBlobDataToSave()
	{
		EventContext context = GetContext();
		if (context == null || _machine == null || _machine.CurrentState == null)
		{
			return null;
		}
		return new BlobSaveDictionary
		{
			{ "st", _machine.CurrentState.GetType().ToString() },
			{ "data", context.GetBlobDataToSave() },
		};
	}

	public override void RestoreFromBlobData(Dictionary<string, object> savedData)
	{
		EventContext context = GetContext();
		if (context == null || savedData == null)
		{
			return;
		}
		context.RestoreFromBlobData(savedData.GetDictionary("data"));
		string state = savedData.GetOrDefault<string>("st", string.Empty);
		if (!string.IsNullOrEmpty(state))
		{
			_machine.SetStateFromStorage(state);
		}
	}

	public class EventContext : EventTypeV2Context
	{
		public override object Machine { get; set; }

		public bool MegaRewardGranted { get; set; }

		public ProtoCoopEventV2 MyData
		{
			get { return ProtoEventV2 as ProtoCoopEventV2; }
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
			foreach (BaseReward reward in LootTableManager.Instance.RollRewards(MyData.megaRewardLootTableId))
			{
				IGrantableReward grantable = reward as IGrantableReward;
				if (grantable != null)
				{
					grantable.Grant();
				}
			}
			SVGameManager.RequestSaveUserBlob();
		}

		public override BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary data = new BlobSaveDictionary();
			data.Add("mega", MegaRewardGranted);
			return data;
		}

		public override void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
			if (savedData != null)
			{
				MegaRewardGranted = savedData.GetOrDefault("mega", false);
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
		}

		protected override void UnregisterHandlers()
		{
			SVGameNotifications.PeriodicUpdate9Sec -= Tick;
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
