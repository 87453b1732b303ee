/*
 * Shows social-gift progress against the active theme's milestones. Initialize records each
 * milestone's required gift count, takes the largest as the slider total, and derives each
 * milestone's ratio of that total. Changes to the gift item's inventory count, tracked between
 * Start and Destroy, refresh the point, next-milestone and slider properties. A successful request
 * from the child SendSocialGiftsPanel also sends each recipient a push notification.
 */
using System.Collections.Generic;

/// <summary>
/// Shows the progress of social gifting towards the milestones
/// of the current themed event, if any.
/// </summary>
public class ThemedContentSocial_ProgressViewModel : ViewModelBase {

	private ProtoThemedContent _theme;
	private float _sliderValue;
	private float _lastSliderValue;
	private int _pointsToReach;
	private int[] _milestonePoints;
	private float[] _milestoneRatios;

	SendSocialGiftsPanel _socialGiftsPanel;

	public ThemedContentSocial_ProgressViewModel () {
	}

	public void Start(){
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		_socialGiftsPanel = GetComponentInChildren<SendSocialGiftsPanel>();
		// Start expects a SendSocialGiftsPanel among the children, and Destroy unsubscribes from
		// the same instance.
		_socialGiftsPanel.OnRequestSent += SendSocialGiftsPanel_OnRequestSent;
	}

	public void Destroy(){
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		_socialGiftsPanel.OnRequestSent -= SendSocialGiftsPanel_OnRequestSent;
	}

	public override void Initialize (ViewModelBase parent, params object[] models){
		base.Initialize(parent, models);
		string theme_id = ThemedContentManager.GetActiveThemeId();

		if(string.IsNullOrEmpty(theme_id)) {
			return;
		}

		_theme = SVProtoDatabase.GetDataByTypeAndId<ProtoThemedContent>(theme_id);

		if(_theme == null) {
			return;
		}

		int index = 0;
		_milestonePoints = new int[_theme.socialGiftLoots.Count];
		_milestoneRatios = new float[_theme.socialGiftLoots.Count];

		foreach(ProtoThemedContentSocialGiftLoots milestoneRewards in _theme.socialGiftLoots){
			// _pointsToReach ends as the largest socialGiftsNeeded, whatever the order of the
			// milestones.
			if(_pointsToReach < milestoneRewards.socialGiftsNeeded){
				_pointsToReach = milestoneRewards.socialGiftsNeeded;	
			}
			_milestonePoints[index] = milestoneRewards.socialGiftsNeeded;
			index++;
		}

		for(int i = 0; i < _milestoneRatios.Length; i++){
			// For requirements [5, 10, 20] the total is 20, so the ratios are 0.25, 0.5 and 1.
			_milestoneRatios[i] = (float)_milestonePoints[i]/(float)_pointsToReach;
		}

		NotifyPropertyChanged("getSocialItemId");
		updateProgressSlider();
		// Right after initialization the last and current slider values match. Later updates
		// change only _sliderValue.
		_lastSliderValue = _sliderValue;
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true) {
		// Only changes to the theme's gift item refresh the bound properties.
		if ( _theme != null && itemName.Equals( _theme.socialGiftItemId ) )  {
			NotifyPropertyChanged("getCurrentEventPoints");
			NotifyPropertyChanged("getPointsToNextMilestone");
			updateProgressSlider();
			NotifyPropertyChanged("getPointsSlider");
		}
	}

	/// <summary>
	/// Handles callbacks for successfully sending a mailbox request
	/// </summary>
	/// <param name="succeeded">success of the request</param>
	/// <param name="friendsSentTo">the friends the request was sent to</param>
	public void SendSocialGiftsPanel_OnRequestSent(bool succeeded, List<Friend> friendsSentTo)
	{
		// A failed request sends no notifications.
		if (!succeeded)
		{
			return;
		}
		
		string itemName = getSocialItemId;
		
		ProtoInventoryItem protoInventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		if (protoInventoryItem == null)
		{
			SVDebugLog.SplunkLogError("ThemedContentSocial_ProgressViewModel.SendSocialGiftsPanel_OnRequestSent itemId="+itemName+" not found in protodb!", string.Empty, string.Empty);
			return;
		}
		
		// push notifs objects
		PushNotificationManager pushNotificationManager = PushNotificationManager.Instance;
		SocialManager socialManager = SocialManager.Instance;
		if (pushNotificationManager == null || socialManager == null)
		{
			return;
		}
		
		foreach (Friend friend in friendsSentTo)
		{
			// The notification id and template depend on whether the panel is in request mode or
			// gift mode.
			if (_socialGiftsPanel.RequestType == SocialGiftManager.RequestType.RequestGift)
			{
				PushNotificationManager.Instance.PushNotification(friend.PlayerID, 1403915014, friend.LanguageLocale, "App", "Event_Social_Currency_Request", new Dictionary<string, object>() { { "friendName", socialManager.FarmName }, { "itemName", protoInventoryItem.GetItemNameToken() } }, "event", "request");
			}
			
			if (_socialGiftsPanel.RequestType == SocialGiftManager.RequestType.Gift)
			{
				PushNotificationManager.Instance.PushNotification(friend.PlayerID, 1403915072, friend.LanguageLocale, "App", "Event_Social_Currency_Send", new Dictionary<string, object>() { { "friendName", socialManager.FarmName }, { "itemName", protoInventoryItem.GetItemNameToken() } }, "event", "send");
			}
		}
	}
	

	public void updateProgressSlider(){
		// The slider is the current points over the largest milestone, so 7 points against a total
		// of 20 gives 0.35.
		_sliderValue = (float)getCurrentEventPoints/(float)_pointsToReach;
	}

	public float getLastPointsSlider{
		get {
			return _lastSliderValue;
		}
	}

	public float getPointsSlider{
		get {
			return _sliderValue;
		}
	}

	public int getCurrentEventPointsTotal {
		get { 
			return _pointsToReach;
		}
	}

	public int getPointsToNextMilestone {
		get { 
			int currentPoints = getCurrentEventPoints;
			int index = 0; 
			// This returns the first milestone still above the current points. For [5, 10, 20] and
			// 7 points it returns 10. Once every milestone is reached, the index is clamped and
			// the last one, 20, is returned.
			while(_milestonePoints[index] <= getCurrentEventPoints){
				index++;
				if(index >= _milestonePoints.Length) { 
					index = _milestonePoints.Length - 1;
					break; 
				}
			}

			return _milestonePoints[index];
		}
	}

	public int getCurrentEventPoints {
		get { 
			return InventoryHelper.Currency.GetCount(getSocialItemId);
		}
	}

	public string getSocialItemId {
		get{
			return _theme.socialGiftItemId;
		}

	}

	public object[] getMilestones{
		get {
			List<object> list = new List<object>();

			// Each value is boxed into an object array for the binding layer.
			foreach(object obj in _milestonePoints){
				list.Add(obj);
			}

			return list.ToArray();
		}
	}

	public object[] getMilestoneRatios{
		get {
			List<object> list = new List<object>();

			foreach(object obj in _milestoneRatios){
				list.Add(obj);
			}

			return list.ToArray();
		}
	}
}
