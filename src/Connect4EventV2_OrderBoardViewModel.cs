/// <summary>
/// View model of a Connect 4 event's order board. It is initialized with the event's context,
/// which its offers read through getEventContext; its offer cells bind getOffers, one by index.
/// </summary>
public class Connect4EventV2_OrderBoardViewModel : ViewModelBase
{
	private Connect4EventV2Manager.EventContext _eventContext;

	public Connect4EventV2Manager.EventContext getEventContext
	{
		get { return _eventContext; }
	}

	/// <summary>The offers of the board in play, in board order; none before the event starts.</summary>
	public Connect4Offer[] getOffers
	{
		get
		{
			Connect4OfferSet set = _eventContext != null && _eventContext.OfferSetManager != null ? _eventContext.OfferSetManager.ActiveOfferSet : null;
			return set != null ? set.Offers.ToArray() : new Connect4Offer[0];
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models != null && models.Length > 0)
		{
			_eventContext = models[0] as Connect4EventV2Manager.EventContext;
		}
	}
}
