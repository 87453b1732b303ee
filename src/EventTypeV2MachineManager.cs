using System.Collections.Generic;
using Solid.State;

/// <summary>
/// Base for an event manager whose states run on a SolidMachine over its own context: makes the
/// context and the machine at Awake (the subclass configures the states), starts the machine once
/// the farm's entities are loaded, and saves and restores the machine's state with the context's data.
/// </summary>
public abstract class EventTypeV2MachineManager<TTrigger, TContext> : EventTypeV2Manager where TContext : EventTypeV2Context, new()
{
	protected SolidMachine<TTrigger> _machine;

	public override IEventTypeV2Context Context { get; protected set; }

	public TContext GetContext()
	{
		return Context as TContext;
	}

	public override EventV2StateBase GetState()
	{
		return _machine != null ? _machine.CurrentState as EventV2StateBase : null;
	}

	public override string GetStateName()
	{
		return _machine != null && _machine.CurrentState != null ? _machine.CurrentState.GetType().Name : string.Empty;
	}

	/// <summary>
	/// Configures the event's states and the triggers between them on the machine.
	/// </summary>
	protected abstract void ConfigureStates();

	public override void Awake()
	{
		TContext context = new TContext();
		_machine = new SolidMachine<TTrigger>(context);
		context.Machine = _machine;
		Context = context;

		ConfigureStates();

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
		TContext context = GetContext();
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
		TContext context = GetContext();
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

	/// <summary>
	/// Rolls the loot table and grants each of its rewards that can be granted.
	/// </summary>
	protected static void GrantLootTableRewards(string lootTableId)
	{
		foreach (BaseReward reward in LootTableManager.Instance.RollRewards(lootTableId))
		{
			IGrantableReward grantable = reward as IGrantableReward;
			if (grantable != null)
			{
				grantable.Grant();
			}
		}
	}
}
