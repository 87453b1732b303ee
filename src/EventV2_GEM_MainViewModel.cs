using UnityEngine;
using System.Linq;


/// <summary>
/// View model for an  Event GEM Dialog. Contains tab swapping state logic
/// </summary>
public class EventV2_GEM_MainViewModel : ViewModelBase, ITabController {
	
	protected IEventTypeV2Context _eventContext;
	public int defaultTabIndex = 0;
	//bool to track whether or not we should show the tab's speech/story bubble.
	private bool showFtueBubble = false;
	
	//Hide character while the Dialog is animating shut, then reveal it when the dialog is closed
	//Should reset back to false when the dialog is closed
	private bool _CharacterActive = false;
	
	//Character bool and index for the selected tab
	private int _selectedTabIndex;

	//Optional stat phylum to use instead of the default one when tracking tab views
	public string CustomStatPhylum = string.Empty;
	
	public EventV2_GEM_MainViewModel(){
	
	}


	public void Start(){
		SubscribeToEvents();
	}

	public override void SubscribeToEvents(){
		//On network connectivity updates, update the state of requests and close dialogs if we are offline
		NetStatus.ConnectionEvent += OnConnectionEvent;
	}

	public override void UnsubscribeFromEvents(){
		NetStatus.ConnectionEvent -= OnConnectionEvent;
	}

	protected override void OnDestroy(){
		base.OnDestroy();
		UnsubscribeFromEvents();
	}

	private void OnConnectionEvent(bool online){
		NotifyPropertyChanged("isEventOnline");
		// We can be online but FTUE isn't done, so also check FTUEManager.IsFTUEActive()
		if(!isEventOnline && !FTUEManager.IsFTUEActive()){
			//Close the whole dialog if not online
			SVDialog diag = GetComponent<SVDialog>();
			if(diag == null){
				SVDebugLog.SplunkLogError("EventV2_GEM_MainViewModel.OnConnectionEvent name="+this.name+" no SVDialog component!", string.Empty, string.Empty);
			}else{
				diag.CloseDialog(false, false);
			}
		}
	}

	/// <summary>
	/// Tabs are reset and the default chosen only when exactly one context model is given.
	/// </summary>
	public override void Initialize(ViewModelBase parent, params object[] models){
		base.Initialize(parent, models);
		//The only model param allowed is the active context
		if(models.Length != 1 || !(models[0] is IEventTypeV2Context)){
			return;
		}
		_eventContext = models[0] as IEventTypeV2Context;
		if(uiTabs == null){
			return;
		}

		//Disable all of the selected tabs
		for(int i=0;i<uiTabs.Length;i++){
			uiTabs[i].tabSelected = false;
		}
		//Highlight the default tab, making sure it is valid
		if(filteredUiTabs.Length > 0){
			int index = defaultTabIndex;
			// A default index past the end of the filtered tabs falls back to the first one, e.g.
			// defaultTabIndex 3 with 2 unlocked tabs gives 0.
			if(filteredUiTabs.Length <= index){
				index = 0;
			}
			filteredUiTabs[index].tabSelected = true;
			// SelectedTabIndex is stored as a position in the unfiltered uiTabs, not in
			// filteredUiTabs.
			SelectedTabIndex = System.Array.IndexOf(uiTabs, filteredUiTabs[index]);
			TrackSelectedTab(filteredUiTabs[index]);
		}
	}
	
	/// <summary>
	/// Returns the tabs that are being filtered based on the unlockExpression
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public ProtoEventV2GemTab[] filteredUiTabs{
		get{
			if(_eventContext != null && _eventContext.ProtoEventV2 != null){
				// A tab shows when it has no unlock expression or its expression evaluates true;
				// EvaluateOrDefault(true) keeps it visible when evaluation gives no result.
				return _eventContext.ProtoEventV2.gemTabs.Where(x => x.unlockExpression.IsNullOrEmpty() || x.unlockExpression.EvaluateOrDefault(true)).ToArray();
			}
			return null;
		}
	}
	
	/// <summary>
	/// Returns the prefabs of the tabs that are being filtered based on the unlockExpression
	/// </summary>
	public string[] filteredUiTabPrefabNames{
		get{
			ProtoEventV2GemTab[] filtered = filteredUiTabs;
			if(filtered!=null){
				return filtered.Select(x => x.prefab).ToArray();
			}
			return null;
		}
	}
	
	/// <summary>
	/// Returns the tabs that are not being filtered based on the unlockExpression
	/// </summary>
	public string[] uiTabPrefabNames{
		get{
			ProtoEventV2GemTab[] tabs = uiTabs;
			if(tabs!=null){
				return tabs.Select(x => x.prefab).ToArray();
			}
			return null;
		}
	}
	
	/// <summary>
	/// Returns the tabs that are not being filtered based on the unlockExpression
	/// </summary>
	public ProtoEventV2GemTab[] uiTabs{
		get{
			if(_eventContext != null && _eventContext.ProtoEventV2 != null){
				return _eventContext.ProtoEventV2.gemTabs;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Should we show the current tab's speech-to-player bubble?
	/// </summary>
	public bool getSpeechBubbleActive
	{
		get {
			return showFtueBubble;
		}
		set {
			showFtueBubble = value;
			NotifyPropertyChanged("getSpeechBubbleActive");
		}
	}
	
	public bool CharacterActive
	{
		get { return _CharacterActive; }
		set { 
			_CharacterActive = value;
			NotifyPropertyChanged("CharacterActive");
		}
	}
	
	/// <summary>
	/// Every assignment records a view stat with a one-based tab label, e.g. index 0 is logged as
	/// tab_1.
	/// </summary>
	public int SelectedTabIndex 
	{
		get { return _selectedTabIndex; }
		set { 
			_selectedTabIndex = value;
			string phylum = "GEM_UI";
			if(!string.IsNullOrEmpty(CustomStatPhylum)){
				phylum = CustomStatPhylum;
			}
			StatManager.Instance.TrackCount("hud_clicks", "dialog", phylum, "view", "tab_" + (_selectedTabIndex + 1), 1);
			NotifyPropertyChanged("SelectedTabIndex");
		}
	}

	/// <summary>
	/// Returns the current event context
	/// </summary>
	public IEventTypeV2Context getEventContext{
		get{
			return _eventContext;
		}
	}

	/// <summary>
	/// Are we online?
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public bool isEventOnline{
		get{
			return (SocialManager.FastConnectivityCheck() || FTUEManager.IsFTUEActive());
		}
	}

	/// <summary>
	/// Retrieves a tab by a unique tab name
	/// </summary>
	public void SelectTab(string tabName){
		// Names are matched exactly; an unknown name selects nothing.
		foreach(ProtoEventV2GemTab tab in uiTabs){
			if(tab.name.Equals(tabName)){
				OnTabSelected(tab);
				break;
			}
		}
	}
	
	/// <summary>
	/// Disables all inputs for making only the character interactive
	/// Called for FTUE
	/// </summary>
	public void DisableInput(){
		//Disable inputs for all colliders
		Collider[] c = GetComponentsInChildren<Collider>(true);
		for(int i=0;i<c.Length;i++){
			c[i].enabled = false;
		}
		//Disable the scrim manually
		SVDialog diag = GetComponent<SVDialog>();
		if(diag==null || diag.dialogScrim == null){
			return;
		}
		SVDismissDialogOnTap dialogScrim = diag.dialogScrim.GetComponent<SVDismissDialogOnTap>();
		if(dialogScrim != null){
			dialogScrim.enabled = false;
		}
	}

	//After dialog is closed, reset the game state and remove dialog from mini hud
	private void OnDialogClosing(){
		// During FTUE the game state stack is left alone for the tutorial flow.
		if(!FTUEManager.IsFTUEActive()){
			SVGameStateManager gsManager = SVGameStateManager.Instance;
			if(gsManager!=null){
				gsManager.PopGameState(MiniHudState.Instance);
				HUDTween.RaiseReset(HUDTweenType.disperse);
				if(ForcedQuestFlowState.Instance!=null){
					gsManager.PopGameState(ForcedQuestFlowState.Instance);
				}
			}
		}
	} 

	/// <summary>
	/// Called when selecting a unique tab
	/// </summary>
	public void OnTabSelected(ProtoEventV2GemTab selectedTab){
		//Disable all the other tab buttons and enable the selected one
		foreach(ProtoEventV2GemTab tab in uiTabs){
			tab.tabSelected = (tab == selectedTab);
		}
		
		// The index comes from uiTabs, so a tab not in that array gives -1.
		SelectedTabIndex = System.Array.IndexOf(uiTabs, selectedTab);
		TrackSelectedTab(selectedTab);
	}
	
	public void TrackSelectedTab(ProtoEventV2GemTab selectedTab)
	{
		string phylum = "GEM_UI";
		if(!string.IsNullOrEmpty(CustomStatPhylum)){
			phylum = CustomStatPhylum;
		}
		StatManager.Instance.TrackCount("hud_clicks", "dialog", phylum, "view", selectedTab.name, 1);
	}
}
