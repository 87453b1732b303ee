/// <summary>
/// Tracks whether one social-gift milestone of the active theme is reached, where the milestone is
/// chosen by the integer at models[1]. Initialize walks the theme's socialGiftLoots to that
/// position and stores its socialGiftsNeeded. isComplete compares the player's count of the theme's
/// gift item against that number. Between Start and Destroy, resource changes to that item
/// re-notify isComplete. If the index matches no entry, pointsRequired keeps its default of 0.
/// </summary>
public class ThemedContentPhases_Social_Milestone_ViewModel : ViewModelBase {

	private ProtoThemedContent _theme;
	private int index;
	private int pointsRequired;

	public ThemedContentPhases_Social_Milestone_ViewModel () {
	}

	public override void Initialize (ViewModelBase parent, params object[] models){
		base.Initialize(parent, models);

		if (models.Length < 2) { return; }
		index = (int)models[1];   
		string theme_id = ThemedContentManager.GetActiveThemeId();

		if(string.IsNullOrEmpty(theme_id)) {
			return;
		}

		_theme = SVProtoDatabase.GetDataByTypeAndId<ProtoThemedContent>(theme_id);

		if(_theme == null) {
			return;
		}

		int goalIndex = 0;
		foreach(ProtoThemedContentSocialGiftLoots tmp in _theme.socialGiftLoots){
			if(goalIndex == index){
				pointsRequired = tmp.socialGiftsNeeded;
				break;
			}
			goalIndex++;
		}
	}

	public void Start(){
		SVEngineNotifications.ResourceChanged += OnResourceChanged;
	}

	public void Destroy(){
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
	}


	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true) {
		if(itemName.Equals(_theme.socialGiftItemId)){
			NotifyPropertyChanged("isComplete");
		}
	}

	public bool isComplete {
		get {
			int itemCount = InventoryHelper.Currency.GetCount(_theme.socialGiftItemId);
			return itemCount >= pointsRequired;
		}
	}
}
