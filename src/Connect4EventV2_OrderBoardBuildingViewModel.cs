/// <summary>
/// Building view model exposing a Connect4 event's order board dialog name, or null when the
/// inherited context is not a Connect4 context or lacks its Connect4 proto.
/// </summary>
[Unbindable]
public class Connect4EventV2_OrderBoardBuildingViewModel : EventV2BuildingViewModel
{
    public Connect4EventV2_OrderBoardBuildingViewModel() : base() { }

	public string getOrderBoardDialogName
    {
		get
        {
			Connect4EventV2Manager.EventContext eventContext = _eventContext as Connect4EventV2Manager.EventContext;
			if (eventContext == null || eventContext.ProtoConnect4Event == null) {
				return null;
			}
			
			return eventContext.ProtoConnect4Event.OrderBoardDialog;
		}
	}
}
