/*
 * Drives a prize-wheel dialog. It builds the wheel's slots from a prefab, exposes bindable
 * properties that the UI binders read, and watches the physics wheel's spin to move the model from
 * spinning, to finding the prize, to collect. The action button hands out slot and bonus rewards.
 * All game data comes from the RewardWheelManager singleton and its current wheel model. The
 * model's static state-change event runs HandleChangeStateEvent, which refreshes every binding; on
 * PREPARE_NEWGAME it also regenerates the rewards and resets the game two seconds later.
 * Initialize subscribes to that event and OnDestroy unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using Wellezo.Core.Util;
using UnityEngine;

public class RewardWheelDialogViewModel : ViewModelBase, IHardwareBackButtonHandler {

	private const string SND_COLLECT_PRIZE = "sndCollectPrize";
	private const string SND_WHEEL_STOP = "sndWheelStop";
	private const string SND_WHEEL_CLAPPER = "sndWheelClapper";
	
	private const string JACKPOT_ICON = "Emerald";
	private const string ANCHOR_NAME_PREFIX = "Anchor";
	private const string REWARD_WHEEL_INFO_DIALOG_NAME = "WatchToEarnInfoGuide";
	private const string WINNING_SLOT_BINDER_PROPERTY = "winningSlot";
	private const string BONUS_DOOBER_OBJECT_NAME = "SpriteWon (gem)";
	
	/// <summary>
	/// Passed to ChangeState as the delay before PREPARE_NEWGAME is entered after a collect.
	/// </summary>
	private const int SETUPNEW_STATE_DELAY = 1000;

	private RewardWheelManager _rewardWheelManager;
	private RewardWheelModel _rewardWheelModel;
	/// <summary>
	/// Indexed by model slot: entry i-1 holds the icon for model slot i, not for the wheel position
	/// where that slot is shown.
	/// </summary>
	private List<string> _rewardIconsList;
	private List<int> _rewardsAmountsList;
	
	public GameObject prizeWheel; 
	public GameObject spinWheel;  
	public GameObject slotPrefab;
	private Rigidbody2D	_spinWheelRb;	
	
	/// <summary>
	/// Non-null while a new game is pending, so repeated PREPARE_NEWGAME events don't regenerate
	/// rewards twice.
	/// </summary>
	private SchedulerProcess _prepareNewGameProc;

	/// <summary>
	/// Bonus points seen when the current game began; bonusPointsChanged compares against it.
	/// </summary>
	private int _lastBonusPoints; 
	/// <summary>
	/// Button lock. It is set when the action button fires and cleared two seconds later by
	/// DoUpdateEverySecond.
	/// </summary>
	private bool _buttonSpammerBool;
	private bool _bonusTimerInitialized;

	public static event Action DialogViewModelError;
	
	/// <summary>
	/// Copies nothing; the null check keeps the raise from throwing when no one has subscribed.
	/// </summary>
	private static void RaiseDialogError()
	{
		if(DialogViewModelError != null)
		{
			DialogViewModelError();
		}
	}
	
	#region Basic functionality

	/// <summary>
	/// Runs before Start, so the slot objects and their binders exist before Initialize pushes any
	/// bindings.
	/// </summary>
	private void Awake() 
	{
		SetupPrizeWheel();
	}

	private void Start() 
	{
		// If nothing initialized this view model before Start, it initializes itself with no
		// parent and no models.
		if (!IsInitialized)
		{
			SVDialog dialog = base.gameObject.GetComponent<SVDialog>();
			dialog.CloseDelegate = (Action)Delegate.Combine(dialog.CloseDelegate, new Action(delegate
			{
			}));
			Initialize(null);
		}
	}
	
	private void SetupPrizeWheel() 
	{
		// Slots are numbered from 1 to match the child names "Anchor1", "Anchor2" and so on under
		// prizeWheel.
		for (int i = 1; i <= RewardWheelModel.NUM_POTENTIAL_REWARDS; i++) 
		{
			Transform anchor = prizeWheel.transform.FindChild(ANCHOR_NAME_PREFIX + i);
			GameObject slot = Instantiate(slotPrefab, anchor);
			// Resets the local transform so each slot sits exactly on its anchor, whatever offset
			// or scale the prefab carries.
			slot.transform.localPosition = new Vector3(0,0,0);
			slot.transform.localScale = new Vector3(1,1,1);
			
			UISpriteBinder[] spriteBinders = slot.GetComponentsInChildren<UISpriteBinder>(true);
			foreach(UISpriteBinder spriteBinder in spriteBinders) 
			{
				// Zero-based, because rewardIcons and rewardAmounts are arrays indexed from 0 by
				// wheel position.
				spriteBinder.bindIndex = i - 1;
			}
			
			UILabelBinder[] labelBinders = slot.GetComponentsInChildren<UILabelBinder>(true);
			foreach (UILabelBinder labelBinder in labelBinders)
			{
				foreach (BindPropertyIndexPair bindPair in labelBinder.bindProperties)  
				{
					bindPair.bindIndex = i - 1;
				}	
			}
			
			UIStateSwitchBinder[] stateSwitchBinders = slot.GetComponentsInChildren<UIStateSwitchBinder>(true);
			foreach (UIStateSwitchBinder stateSwitchBinder in stateSwitchBinders)
			{
				if (stateSwitchBinder.stateProperty == WINNING_SLOT_BINDER_PROPERTY ||
				    stateSwitchBinder.stateProperty == "jackpotSlot")
				{
					foreach (StateObjectPair statePair in stateSwitchBinder.sprites)  
					{
						// Each slot's state sprites are keyed to its own 1-based number as a
						// string, which matches the 1-based values that winningSlot and
						// jackpotSlot return.
						statePair.state = i.ToString();
					}	
				}
			}
		}
	}
	
	// Unity: Finds the index of the slot the wheel stopped in
	private int getCurrentSlot(){
		Quaternion rot	= Quaternion.Inverse(spinWheel.transform.rotation);
		rot				*= Quaternion.Euler(0,0,-15);
		// Undo the wheel's rotation, then shift by -15 degrees so slot edges fall on whole
		// multiples of the slot width. 360/NUM_POTENTIAL_REWARDS is integer division.
		int div			= (int) Math.Floor(rot.eulerAngles.z / (360/RewardWheelModel.NUM_POTENTIAL_REWARDS) ) + 1;
		// Worked example with 30-degree slots: z = 45 gives floor(1.5) + 1 = 2, then 2 % 12 + 1 =
		// 3. A z of 345 gives 12, then 0 + 1 = 1. The result is therefore always in the range 1 to
		// 12.
		div				= div % 12 + 1;
		
		return div;
	}

	/// <summary>
	/// Like x % m, but the result lies in 1..m instead of 0..m-1. For example, mod(12, 12) = 12,
	/// mod(-1, 12) = 11 and mod(5, 12) = 5.
	/// </summary>
	private int mod(int x, int m) 
	{
	    int r = x%m;
	    if(r==0)
	    {
	    	return m;
	    }
	    return r<0 ? r+m : r;
	}
	
	/// <summary>
	/// Starts at -1 so the first slot reading always differs and triggers a clapper sound.
	/// </summary>
	int _lastSlot					=-1;
	
	Color _darkTint					= new Color( (120f/255f), (120f/255f), (120f/255f) );
	/// <summary>
	/// Each component is the integer division 255/255 = 1, so this is opaque white.
	/// </summary>
	Color _normalTint				= new Color( (255/255),(255/255),(255/255) );

	void Update()
	{
		if(_rewardWheelModel != null)
		{
			int currentSlot = getCurrentSlot();

			//Finish spin condition
			if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.SPINNING && _spinWheelRb != null)
			{
				// The nonzero test stops a wheel at rest (velocity 0) from counting as slowed
				// down. Once the speed drops to 200 or less, the model moves to prize
				// determination while the wheel keeps coasting.
				if( _spinWheelRb.angularVelocity != 0 && Math.Abs(_spinWheelRb.angularVelocity) <= 200.0f ){
					_rewardWheelModel.ChangeState( RewardWheelModel.GameState.DETERMINING_PRIZE );
				}
				// Plays one clapper tick each time the pointer crosses into a new slot.
				if( _lastSlot != currentSlot ){
					_lastSlot = currentSlot;
					SVEngineNotifications.RaiseSound(SND_WHEEL_CLAPPER);
				}
			}
			if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.DETERMINING_PRIZE)
			{
				if( _rewardWheelModel.LastSlotWon != -1 ) //The game is ready to determine the prize, we're now figuring out which
				{
					// COLLECT is entered only after LastSlotWon has been set and the wheel has
					// nearly stopped (below 8). Until then the clapper keeps ticking on slot
					// changes.
					if( _spinWheelRb != null && Math.Abs(_spinWheelRb.angularVelocity) < 8.0f ){	//End condition check for this state
						_rewardWheelModel.ChangeState( RewardWheelModel.GameState.COLLECT );
						SVEngineNotifications.RaiseSound(SND_WHEEL_STOP);
					}
					else if( _lastSlot != currentSlot ){
						_lastSlot = currentSlot;
						SVEngineNotifications.RaiseSound(SND_WHEEL_CLAPPER);
					}
				}
			}
		}
	}
	#endregion

	#region Dialog Setup
	
	public override void Initialize(ViewModelBase parent, params object[] models) 
	{
		// Hides the HUD while the dialog is open; OnDestroy reverses this.
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		HUDTween.MomentarilyPreventOtherTweens = true;
		
		base.Initialize(parent, models);
		
		// Without a manager and a current wheel there is no model to bind to, so the dialog closes
		// itself and raises DialogViewModelError.
		if (RewardWheelManager.Instance != null && RewardWheelManager.Instance.CurrentGameWheel != null)
		{
			if (spinWheel != null)
			{
				_spinWheelRb = spinWheel.GetComponent<Rigidbody2D>();
			}
			
			_rewardWheelManager = RewardWheelManager.Instance;
			
			_lastBonusPoints = _rewardWheelManager.BonusPoints;
			_rewardWheelModel = RewardWheelManager.Instance.CurrentGameWheel;
			// A wheel left waiting for a new game is reset right away, so reopening the dialog
			// doesn't wait for the scheduled reset.
			if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.PREPARE_NEWGAME)
			{
				_rewardWheelModel.ResetGame(); 
			}
			
			GenerateNewRewardsLists();
			
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
			RaiseDialogError();
		}
		
		// Subscribed in both branches; because the event is static, OnDestroy must remove the
		// handler.
		RewardWheelModel.ChangeStateEvent += HandleChangeStateEvent;
	}
	
	/// <summary>
	/// Looks in inventory items first and then in market items. Returns an empty string if neither
	/// knows the id.
	/// </summary>
	private string GetIconFromItemId(string itemId)
	{
		string icon = string.Empty;
		
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemId);
		
		if(item != null)
		{
			icon =  item.icon;
		}
		else
		{
			IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(itemId);
			if(marketItem != null)
			{
				icon =  marketItem.marketIcon;
			}
		}
		
		return icon;
	}
	
	private void GenerateNewRewardsLists()
	{
		_rewardIconsList = new List<string>(RewardWheelModel.NUM_POTENTIAL_REWARDS);
		_rewardsAmountsList = new List<int>(RewardWheelModel.NUM_POTENTIAL_REWARDS);
		
		for (int i = 1; i <= RewardWheelModel.NUM_POTENTIAL_REWARDS; i++)
		{			
			KeyValuePair<string,int> firstSlotLoot = _rewardWheelModel.GetSlotFirstLoot(i);
			string icon;
						
			// The last model slot always shows the jackpot icon, whatever its loot is.
			if (i == RewardWheelModel.NUM_POTENTIAL_REWARDS)
			{
				icon = JACKPOT_ICON;
			}
			else
			{
				icon = GetIconFromItemId(firstSlotLoot.Key);
			}
			
			if(icon != string.Empty)
			{
				_rewardIconsList.Add(icon);
			}
			else
			{
				SVDebugLog.SplunkLog("GenerateNewRewardsLists() " + firstSlotLoot.Key + " icon was not found.", "Ads RewardWheel");			
				// A missing icon is logged and replaced with the coin icon, so the list always
				// keeps one entry per slot.
				_rewardIconsList.Add(GetIconFromItemId("coin"));
			}
			
			// Only the first loot entry's amount is shown, even when a slot grants several items.
			_rewardsAmountsList.Add(firstSlotLoot.Value);
			
		}
	}
	#endregion

	private void HandleChangeStateEvent(RewardWheelModel.GameState state)
	{
		// Checks the model's current state rather than the state argument. PREPARE_NEWGAME starts
		// the delayed reset; any other state refreshes the jackpot placement and the background
		// rotation.
		if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.PREPARE_NEWGAME)
		{
			PrepareNewGame();
		}		
		else
		{
			NotifyPropertyChanged("jackpotSlot");
			NotifyPropertyChanged("bgRotation");
		}
		
		//Reinitialize the rigidbody for spinning.
		if (spinWheel != null && _spinWheelRb == null )
		{
			// Fetches the rigidbody again in case it was missing at Initialize time.
			_spinWheelRb = spinWheel.GetComponent<Rigidbody2D>();
		}
		
		NotifyPropertyChanged(WINNING_SLOT_BINDER_PROPERTY);
		NotifyPropertyChanged("rewardAmounts");
		NotifyPropertyChanged("getIconColor");
		NotifyPropertyChanged("gameState");
		NotifyPropertyChanged("totalViews");
		NotifyPropertyChanged("bonusWon");
		NotifyPropertyChanged("bonusMeterActive");
		NotifyPropertyChanged("BonusMeterTotals");
		NotifyPropertyChanged("BonusMeterValue");
		NotifyPropertyChanged("bonusPointsChanged");
		NotifyPropertyChanged("DescriptionText");
		NotifyPropertyChanged("MainButtonText");
		NotifyPropertyChanged("showPointer");
		
		// On COLLECT, every active AttachAndAnimate child below the dialog plays its "celebrate"
		// animation.
		if (state == RewardWheelModel.GameState.COLLECT) 
		{
			AttachAndAnimate[] attachAndAnimateChildren;
			attachAndAnimateChildren = transform.GetComponentsInChildren<AttachAndAnimate>();
			foreach (var attachAndAnimateChild in attachAndAnimateChildren)
			{
				if (attachAndAnimateChild.gameObject.activeSelf)
				{
					attachAndAnimateChild.forcePlay("celebrate");
				}
			}
		}
	}
	
	#region Button Callbacks
	private void OnWatchVideoClicked()
	{
		RewardWheelManager.Instance.WatchVideoForCurrentGame();
	}
	
	private void PrepareNewGame()
	{
		// Runs only when no new game is pending. It regenerates the rewards, rebuilds the icon and
		// amount lists, and schedules the reset for 2000 later.
		if (_prepareNewGameProc == null)
		{
			_rewardWheelModel.GenerateRewards();
			GenerateNewRewardsLists();
			
			Scheduler mainScheduler = SchedulerManager.Instance.Scheduler();
			_prepareNewGameProc = mainScheduler.CancellableOneTimeCallbackRelative(2000L, OnNewGamePrepared);
		}	
	}
	
	private void OnNewGamePrepared(SchedulerProcess process)
	{
		// Takes a new bonus baseline, so bonusPointsChanged reads false for the new game.
		_lastBonusPoints = _rewardWheelManager.BonusPoints;
		_rewardWheelModel.ResetGame();
		KillPrepareNewGameProc();
		// Refreshes every binding directly after the reset and the clearing of the pending handle.
		HandleChangeStateEvent(_rewardWheelModel.CurrentState);
	}

	private void KillPrepareNewGameProc()
	{
		if (_prepareNewGameProc != null)
		{
			_prepareNewGameProc.Kill();
			_prepareNewGameProc = null;
		}
	}
	#endregion

	#region Hardware backbutton callback
	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
		// Blocks the back button and shows a toast instead, so the dialog can't be closed
		// mid-game.
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
	}
	#endregion

	#region OnDestroy

	protected override void OnDestroy()
	{
		KillPrepareNewGameProc();
		HUDTween.MomentarilyPreventOtherTweens = false;
		HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
		base.OnDestroy();
		RewardWheelModel.ChangeStateEvent -= HandleChangeStateEvent;
	}

	private Vector3 GetBonusDooberPosition()
	{
		// Falls back to the pointer's screen position, turned into a world point on the main
		// camera's near clip plane.
		Vector3 dooberPosition = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
		
		Transform bonusDoober = prizeWheel.transform.FindChild(BONUS_DOOBER_OBJECT_NAME);
		if (bonusDoober != null  )
		{
			dooberPosition = bonusDoober.position;
		}
		return dooberPosition;
	}
	
	private Vector3 GetWinningDooberPosition()
	{
		Vector3 dooberPosition = UICamera.mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
		
		// PlacementLastSlotWon is a wheel position, which matches the anchor names created in
		// SetupPrizeWheel.
		Transform winningSlot = prizeWheel.transform.FindChild(ANCHOR_NAME_PREFIX + _rewardWheelModel.PlacementLastSlotWon);
		if (winningSlot != null  )
		{
			dooberPosition = winningSlot.position;
		}
		return dooberPosition;
	}
	
	#endregion	

	
	#region ButtonCallbacks

	public void OnCollectBonus() 
	{
		// With zero bonus points there is nothing to grant, so the game moves to PREPARE_NEWGAME
		// with no delay.
		if (_rewardWheelManager.BonusPoints != 0) 
		{
			string resourceId = RewardWheelManager.Instance.BONUS_REWARD_ITEM;
			int amount = RewardWheelManager.Instance.BONUS_REWARD_AMOUNT;
			if (_rewardWheelModel.CollectRewardLoot(resourceId, amount))
			{
				Vector3 dooberPosition = GetBonusDooberPosition();
				
				SVUIManager.Instance.SprayUIDoobersForResource(resourceId, amount, 1, dooberPosition, 0, false, 0, default(Color), true, true, 0f, 0f);
				
				String dooberText = ZLoc.T2("App", "doober_positive",
					"count", amount, 
					"thing", ZLoc.TK( "Item", resourceId + "_name", "", amount));
				
				SVFlyOffTextManager.Instance.SpawnText(dooberText, dooberPosition, 2.5f, 0, null);
				_rewardWheelManager.ResetBonusPoints();
				SVEngineNotifications.RaiseSound(SND_COLLECT_PRIZE);
			}
			else
			{
				SVDebugLog.SplunkLog("RewardWheelDialogViewModel.OnCollectBonus function failed for " + resourceId + ", " + amount, "Ads RewardWheel");
			}

			// Reached whether or not the grant succeeded, so the wheel always moves on to a new
			// game.
			_rewardWheelModel.ChangeState(RewardWheelModel.GameState.PREPARE_NEWGAME, SETUPNEW_STATE_DELAY);
		}
		else
		{
			_rewardWheelModel.ChangeState(RewardWheelModel.GameState.PREPARE_NEWGAME);
		}
	}

	public void OnCollectWinningSlot()
	{
		if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.COLLECT)
		{
			if (_rewardWheelModel.LastSlotWon != -1) 
			{
				Dictionary<string,int> lootRewards = _rewardWheelModel.GetSlotLootRewards(_rewardWheelModel.LastSlotWon);
				int counter = 0;
				Vector3 dooberPosition = GetWinningDooberPosition();
				
				foreach (KeyValuePair<string, int> lootReward in lootRewards) 
				{
					if (_rewardWheelModel.CollectRewardLoot(lootReward.Key, lootReward.Value))
					{
						// User has claimed the win, capture count, they may or may not have actually watched
						StatManager.Instance.TrackCount("game_actions", "w2e", lootReward.Key,  WellezoConvert.ToStringInvariant(lootReward.Value), "true", "wheel_result", 1);
						// Hard currency sprays one flyer; any other resource sprays one flyer per
						// unit awarded.
						int hardCount = lootReward.Key == (string)SVProtoDatabase.GetSetting("HardCostCurrency") ? 1: lootReward.Value;	//Hard currency should issue a flyer count of 1
						SVUIManager.Instance.SprayUIDoobersForResource(lootReward.Key, lootReward.Value, hardCount, dooberPosition, 0, false, counter, default(Color), true, true, 0f, 0f);
						
						String dooberText = ZLoc.T2("App", "doober_positive",
							"count", lootReward.Value, 
							"thing", ZLoc.TK( "Item", lootReward.Key + "_name", "", lootReward.Value));
						
						// counter counts only successful grants, so three granted items show their
						// texts at delays of 0, 0.5 and 1.0.
						SVFlyOffTextManager.Instance.SpawnText(dooberText, dooberPosition, 2.5f, (counter * 0.5f), null);
						counter++;
					}
					else
					{
						SVDebugLog.SplunkLog("RewardWheelDialogViewModel.OnCollectWinningSlot function failed for " + lootReward.Key + ", " + lootReward.Value, "Ads RewardWheel");
					}
				}
				
				SVEngineNotifications.RaiseSound(SND_COLLECT_PRIZE);
				
				// Runs once the slot has been handled, even if some loot entries failed to grant.
				_rewardWheelManager.IncrementBonusPoints();
			}
			else
			{
				//there was an error that the collect button appeared meaning a slot was won but last won slot wasn't set
				SVDebugLog.SplunkLog("RewardWheelDialogViewModel.OnCollectWinningSlot function failed.  Last slot won not set", "Ads RewardWheel");			
			}

			// bonusWon is read after IncrementBonusPoints. A win that fills the meter therefore
			// keeps the state at COLLECT, and the next action button press goes to OnCollectBonus.
			if (bonusWon && RewardWheelManager.IS_BONUS_EXPERIMENT_ON) 
			{
				//should refresh the bonus UI if you won it this round.
				HandleChangeStateEvent(_rewardWheelModel.CurrentState);
			} 
			else 
			{
				//posts SetupNew state after the delay passed as the Argument. It works as a DelayTime.
				_rewardWheelModel.ChangeState(RewardWheelModel.GameState.PREPARE_NEWGAME, SETUPNEW_STATE_DELAY);
			}
			
			// When called from OnActionButtonClicked the lock is still clear here, so this also
			// starts a two-second lock; the caller then sets it again.
			if (!_buttonSpammerBool) 
			{
				_buttonSpammerBool = true;
				StartCoroutine(DoUpdateEverySecond());
			}
			
			NotifyPropertyChanged("buttonSpammerBool");
			NotifyPropertyChanged("MainButtonText");
			NotifyPropertyChanged(WINNING_SLOT_BINDER_PROPERTY);
			SVGameManager.RequestSaveUserBlob();
		}
	}
	
	public void OnActionButtonClicked()
	{
		// Presses are ignored while the two-second lock is on; the bindings are still refreshed
		// below.
		if (!_buttonSpammerBool) 
		{
			if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.COLLECT)
			{
				if (bonusWon && RewardWheelManager.IS_BONUS_EXPERIMENT_ON) 
				{
					OnCollectBonus();
				} 
				else 
				{
					OnCollectWinningSlot();
				}
			}
			else 
			{
				OnWatchVideoClicked();
			}
			
			_buttonSpammerBool = true;
			StartCoroutine(DoUpdateEverySecond());
		}	
		
		NotifyPropertyChanged("buttonSpammerBool");
		NotifyPropertyChanged("MainButtonText");
	}

	IEnumerator DoUpdateEverySecond() {
	    // wait for 2 seconds
        yield return new WaitForSeconds(2f);
        _buttonSpammerBool = false;
        // Bindings are refreshed only in COLLECT or WATCHVIDEO, the states in which the button is
        // shown as usable.
        if( _rewardWheelModel.CurrentState == RewardWheelModel.GameState.COLLECT || _rewardWheelModel.CurrentState == RewardWheelModel.GameState.WATCHVIDEO ) {
			NotifyPropertyChanged("buttonSpammerBool");
			NotifyPropertyChanged("MainButtonText");
		}
	}
	
	public void OnMoreButtonClicked()
	{
		RewardWheelManager.Instance.OnMoreButtonClicked();
	}


	public void OnInfoButtonClicked()
	{
		SVUIManager.Instance.OpenDialogByName(REWARD_WHEEL_INFO_DIALOG_NAME);
	}
	
	#endregion
	
	#region Bindings
	public string MainButtonText
	{
		get
		{
			string textState;
			// A GAMEBOARD wheel uses the "game_board" ad slot; any other wheel type uses "quest".
			string platformSlot = (_rewardWheelModel.Type == RewardWheelModel.WheelType.GAMEBOARD) ? "game_board" : "quest";
			// The disabled text applies only in WATCHVIDEO when no video ad can be shown. In
			// COLLECT the text depends on bonusWon; every other case uses the default key.
			if (!AdsPlatformManager.Instance.CanShowVideoAd(AdsPlatformManager.GetSlotIDForType(platformSlot), AdsPlatformManager.CURRENT_PLATFORM) && _rewardWheelModel.CurrentState == RewardWheelModel.GameState.WATCHVIDEO)
			{
				textState = "WatchToEarn_Button_Disabled";
			}
			else if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.COLLECT)
			{
				if (bonusWon)
				{
					textState = "WatchToEarnDialog_Collect_Bonus";
				}
				else 
				{
					textState = "WatchToEarnDialog_Collect_Prize";
				}
			}

			//Default to "WANT ANOTHER SPIN?" button text only applicable for ads that are on.
			else
			{
				textState = "WatchToEarn_Button";
			}
			
			return ZLoc.T("Dialogs", textState, null);
		}

	}
	
	public string DescriptionText
	{
		get
		{
			// Any state not listed below keeps this default key.
			string textState = "WatchToEarnDialog_Desc";
			switch (_rewardWheelModel.CurrentState)
			{
				case RewardWheelModel.GameState.INITIALIZE: 
				case RewardWheelModel.GameState.WATCHVIDEO: 
					textState = "WatchToEarnDialog_Desc";
					break;
				case RewardWheelModel.GameState.SPIN: 
					textState = "WatchToEarnDialog_Desc_Spin";
					break;
				case RewardWheelModel.GameState.SPINNING: 
				case RewardWheelModel.GameState.DETERMINING_PRIZE:
					textState = "WatchToEarnDialog_Desc_Spinning";
					break;
				case RewardWheelModel.GameState.COLLECT: 
					textState = "WatchToEarnDialog_Desc_Collect";
					break;
				case RewardWheelModel.GameState.PREPARE_NEWGAME: 
					textState = "WatchToEarnDialog_Desc_Won";
					break;
				case RewardWheelModel.GameState.GETMORESPINS: 
					// With the meter inactive the plain more-spins text is used. Otherwise a
					// GAMEBOARD wheel gets the "_Q" key and any other wheel the "_GB" key.
					if (!bonusMeterActive)
					{
						textState = "WatchToEarnDialog_Desc_MoreSpins";
					}
					else if (_rewardWheelModel.Type == RewardWheelModel.WheelType.GAMEBOARD)
					{
						textState = "WatchToEarnDialog_Desc_MoreSpins_Q";
					}
					else 
					{
						textState = "WatchToEarnDialog_Desc_MoreSpins_GB";
					}
					break;
			}
			return ZLoc.T("Dialogs", textState, null);
		}
	}

	public RewardWheelModel.WheelType WheelType
	{
		get
		{
			return _rewardWheelModel.Type;
		}
	}

	
	public float BonusMeterValue
	{
		get
		{
			// The float casts avoid integer division: 3 of 5 points gives 0.6. If BonusPointsMax
			// is 0, float division gives Infinity or NaN.
			return ((float)RewardWheelManager.Instance.BonusPoints)/((float)RewardWheelManager.Instance.BonusPointsMax);
		}
	}
	
	public string BonusMeterTotals
	{
		get
		{
			// Formats the points as "points/max", for example "3/5".
			return RewardWheelManager.Instance.BonusPoints.ToString() + "/" + RewardWheelManager.Instance.BonusPointsMax.ToString();
		}
	}

	[Observe(ObserveFrequency.Second)]
	public float BonusMeterRefreshTimeLeft
	{
		get
		{
			float secondsUntilTomorrow = SVTime.SecondsUntilTomorrow();
			// Near the end of the day, a timer that has already been read is switched off. On the
			// very first read the model is put back to initialize and a new game is scheduled
			// instead.
			if (secondsUntilTomorrow <= 1) {
				if (_bonusTimerInitialized) {
					_bonusTimerOn = false;
					NotifyPropertyChanged("bonusTimerOn");
				} else {
					//update schedule in PrepareNewGame
					_rewardWheelModel.SetToInitialize();
					_rewardWheelModel.ChangeState(RewardWheelModel.GameState.PREPARE_NEWGAME, SETUPNEW_STATE_DELAY);
				}
			}
			// Set after the first read, so later end-of-day reads only turn the timer off.
			_bonusTimerInitialized = true;
			return secondsUntilTomorrow;
		}
	}
	
	private bool _bonusTimerOn = true;
	public bool bonusTimerOn
	{
		get
		{
			return _bonusTimerOn;
		}
	}
	
	public RewardWheelModel.WheelType wheelType
	{
		get
		{
			return _rewardWheelModel.Type;
		}
	}
	
	public int totalViews
	{
		get
		{
			return _rewardWheelManager.TotalViews;
		}
	}
	
	public bool bonusMeterActive
	{
		get
		{
			return _rewardWheelManager.BonusMeterActive;
		}
	}

	public bool bonusExperimentOn
	{
		get
		{
			return RewardWheelManager.IS_BONUS_EXPERIMENT_ON;
		}
	}

	public bool bonusWon
	{
		get
		{
			// True only while collecting with a full meter. Outside COLLECT it is false even if
			// the meter is full.
			return _rewardWheelManager.BonusPoints == _rewardWheelManager.BonusPointsMax && _rewardWheelModel.CurrentState == RewardWheelModel.GameState.COLLECT;
		}
	}
	
	public bool bonusPointsChanged
	{
		get
		{
			return !(_lastBonusPoints == _rewardWheelManager.BonusPoints);
		}
	}

	public bool buttonSpammerBool
	{
		get
		{
			return _buttonSpammerBool;
		}
	}
	
	public string [] rewardIcons
	{
		get
		{
			string [] icons = new string[RewardWheelModel.NUM_POTENTIAL_REWARDS];
			for (int i = 0; i < icons.Length; i++) 
			{
				// RandRewardsPlacements[i] is the 1-based model slot shown at wheel position i+1.
				// If placements[0] is 12, position 1 shows the jackpot icon.
				icons[i] = _rewardIconsList[_rewardWheelModel.RandRewardsPlacements[i]-1];
			}
			return icons;
		}
	}

	public string bonusIcon
	{
		get
		{
			return GetIconFromItemId(RewardWheelManager.Instance.BONUS_REWARD_ITEM);
		}
	}
	
	public string [] rewardAmounts
	{
		get
		{
			string [] amounts = new string[RewardWheelModel.NUM_POTENTIAL_REWARDS];
			for (int i = 0; i < amounts.Length; i++) 
			{
				// Uses the same placement lookup as rewardIcons, so each icon and its amount
				// always stay together.
				amounts[i] = _rewardsAmountsList[_rewardWheelModel.RandRewardsPlacements[i]-1].ToString();
			}
			return amounts;
		}
	}
	
	public object getIconColor
	{
		get
		{
			// The tint is dark while idle, waiting or preparing, or whenever the bonus meter is
			// inactive; otherwise it is normal.
			if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.INITIALIZE ||
				_rewardWheelModel.CurrentState == RewardWheelModel.GameState.WATCHVIDEO ||
				_rewardWheelModel.CurrentState == RewardWheelModel.GameState.PREPARE_NEWGAME ||
				_rewardWheelModel.CurrentState == RewardWheelModel.GameState.GETMORESPINS ||
				!bonusMeterActive) 
			{
				return _darkTint;
			}
			else
			{
				return _normalTint;
			}
		}
	}
	
	public RewardWheelModel.GameState gameState
	{
		get
		{
			return _rewardWheelModel.CurrentState;
		}
	}

	public int jackpotSlot
	{
		get
		{
			//returns 1 based index of a potential jackpot
			return _rewardWheelModel.RandRewardsPlacements.IndexOf(RewardWheelModel.NUM_POTENTIAL_REWARDS)+1;
		}
	}

	public int winningSlot
	{
		get
		{
			//returns 1 based index of a potential winning slot within the 12 slots that make up the wheel
			int result = -1;
			// It is -1 outside COLLECT, and also while a bonus win with the experiment on takes
			// over the collect step.
			if (!bonusWon || !RewardWheelManager.IS_BONUS_EXPERIMENT_ON) {
				if (_rewardWheelModel.CurrentState == RewardWheelModel.GameState.COLLECT)
				{
					result = _rewardWheelModel.PlacementLastSlotWon;
				}
			}
			return result;
		}
	}

	//determines source bg rotation in order to target jackpot when tweening
	public float bgRotation
	{
		get{
			float result = 0f;
			// Each slot is 30 degrees counted back from slot 12: slot 10 gives 2 × 30 = 60, slot 7
			// gives 150 and slot 4 gives 240. Any other slot leaves 0.
			switch (jackpotSlot) {
				case 4:
				result = 240f;
				break;
				case 7:
				result = 150f;
				break;
				case 10:
				result = 60f;
				break;
				case 12:
				result = 0f;
				break;
			}
			return result;
		}
	}
	
	public bool canShowVideo
	{
		get
		{
			string platformSlot = (_rewardWheelModel.Type == RewardWheelModel.WheelType.GAMEBOARD) ? "game_board" : "quest";
			// Uses the same ad-slot choice as MainButtonText, but ignores the game state.
			return AdsPlatformManager.Instance.CanShowVideoAd(AdsPlatformManager.GetSlotIDForType(platformSlot), AdsPlatformManager.CURRENT_PLATFORM);
		}
	}

	public bool showPointer
	{
		get
		{
			// The pointer shows only on the model's first spin, while it waits for the player to
			// spin.
			return _rewardWheelModel.FirstSpin && _rewardWheelModel.CurrentState == RewardWheelModel.GameState.SPIN;
		}
	}

	#endregion
}
