using UnityEngine;

/// <summary>
/// View model for EventBoard.prefab.  Will display dialog blocking the player from planting new events
/// if there is a currently enqueued event pool that isn't currently planted.
/// </summary>
public class EventBoardViewModel : ViewModelBase {
	
	/// <summary>
	/// Initialize is called with no models only when nothing else has set this model up.
	/// </summary>
	public void Start(){
		
		if(!IsInitialized){
			Initialize(null, null);
		}
		
		// Raised once at start so bindings read the current pool state before any pool change
		// arrives.
		NotifyPropertyChanged("HasWouldBeActivePool");
		
		EventBoardManager.NewWouldBeActivePool += OnNewWouldBeActivePool;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		EventBoardManager.NewWouldBeActivePool -= OnNewWouldBeActivePool;
	}
	
	
	/// <summary>
	/// The new pool argument is ignored; the property reads the manager again.
	/// </summary>
	public void OnNewWouldBeActivePool(EventBoardEventPool newWouldBeActivePool){
		NotifyPropertyChanged("HasWouldBeActivePool");
	}
	
	public bool HasWouldBeActivePool{
		get {
			return EventBoardManager.Instance.WouldBeActivePool;
		}
	}
	
}
