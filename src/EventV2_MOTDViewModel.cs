using UnityEngine;

public abstract class EventV2_MOTDViewModel<ContextType> : ViewModelBase, IMotdData where ContextType : EventTypeV2Context {

	/// <summary>
	/// Context
	/// </summary>
	protected ContextType _eventContext;
	
	/// <summary>
	/// MOTD data
	/// </summary>
	private bool _isMotdInitialized = false;
	public ProtoMotd _MotdData;

	protected EventV2_MOTDViewModel(){}

	public MotdMainDialog MotdMainDialog
	{
		get;
		set;
	}

	/// <summary>
	/// Message of the day data
	/// </summary>
	public ProtoMotd MotdData
	{
		get
		{
			return _MotdData;
		}

		set
		{
			_MotdData = value;
			// This is called twice, and the first call doesn't have a valid ProtoMotd :(
			// We initialize in both cases to guarantee we've got the right proto (Specifically cardDataProtoId)
			// but then don't run through the initialization twice because that leads to some strange bugs
			if(!string.IsNullOrEmpty(_MotdData.cardDataProtoId))
			{
				ContextType newContext = EventV2Manager.GetEventContextStatic(_MotdData.cardDataProtoId) as ContextType;

                //We want to make sure to not reinitialize the viewModel since that can reset the event's animation in the ArtSchedule
				if(!_isMotdInitialized && newContext != null){
					// Skipped if no context of ContextType exists for the card's proto ID.
					Initialize(null, new object[]{newContext.ID});
					MotdInitialize();
					_isMotdInitialized = true;
				}
			}
		}
	}

	/// <summary>
	/// In case the service needs to be updated after it's been initialized
	/// </summary>
	protected virtual void MotdInitialize() {}
	
	public bool hasStartedEvent{
		get {
			return EventV2Manager.IsEventActiveForMeStatic(_eventContext.ID);  
		}
	}


	/// <summary>
	/// Gets the event context.
	/// </summary>
	/// <value>The event context.</value>
	public ContextType getEventContext
	{
		get
		{
			return (_eventContext != null) ? _eventContext : null;
		}
	}

	public string getGEMDialogName{
		get{
			return (_eventContext != null) ? _eventContext.ProtoEventV2.GemDialog : string.Empty;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		//The only model param allowed is an event ID
		if(models.Length != 1 || !(models[0] is string)) {
			return;
		}
		_eventContext = EventV2Manager.GetEventContextStatic(models[0] as string) as ContextType;
	}

	public virtual void Start()
	{
		SubscribeToEvents();
	}

	public override void SubscribeToEvents()
	{

	}

	public override void UnsubscribeFromEvents()
	{
		
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UnsubscribeFromEvents();
	}


	public virtual void OnCloseClick()
	{
		Close();
	}

	public void Close()
	{
		// A model without its own dialog closes the main MOTD dialog when one is set, and does
		// nothing otherwise.
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
			}
		}
		else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject, false);
		}
	}

}
