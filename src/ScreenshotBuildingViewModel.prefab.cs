/*
 * Shows the screenshot intro while an inventory flag is below 1; viewing it sets the flag to 1 and
 * notifies showIntro bindings.
 */
using UnityEngine;

public class ScreenshotBuildingViewModel : ViewModelBase {

	private const string SCREENSHOT_INTRO_FLAG = "ScreenshotIntroFlag";

	public ScreenshotBuildingViewModel()
	{
		
	}

	private void Start(){
		// Initializes itself with no parent or models.
		Initialize(null, null);
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
	}

	public bool showIntro{
		get{ 
			return InventoryHelper.GetFlag(SCREENSHOT_INTRO_FLAG) < 1;
		}
	}

	public void OnIntroView(){
		InventoryHelper.SetFlag(SCREENSHOT_INTRO_FLAG, 1);
		NotifyPropertyChanged("showIntro");
	}
}
