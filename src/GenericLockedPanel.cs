/*
 * A dialog tells the player a feature is locked by level, by social connection, or both, and can
 * count down to an expiry time. SpawnGenericLockedDialog opens it, runs Setup, then hides the POI,
 * coming-soon and land-expansion sub-panels. Awake disperses the HUD and, outside the FTUE, shows
 * the mini HUD, pushing its state only when it is not already current. OnDestroy pops that state
 * only if Awake pushed it. Update refreshes the countdown each frame and closes the dialog once a
 * social-gated lock is satisfied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

public class GenericLockedPanel : ViewModelBase
{
	/// <summary>
	/// Values index IconObjects, so that list must follow this order; Length means no specific icon
	/// and is the spawn default.
	/// </summary>
	public enum IconType
	{
		FarmHands,
		SalesmanNed,
		PrizeTent,
		GameOfChance,
		Sophia,
		EagleEyeEddie,
		Pike,
		Farmstand,
		Lighthouse,
		WebConnect,
		CaliforniaMilk,
		SpecialEvent,
		Mastery,
		POI,
		Workshop,
		ShellyTheMermaid,
		Events,
		ComingSoon,
		CrittersComingSoon,
		CritterCenter,
		CritterHabitat,
		LandExpansion,
		CruiseShip,
		CruiseShipHoldout,
		Length
	}
	
	public List<GameObject> IconObjects;
	public GameObject LockIcon;
	public GameObject SocialLockedContainer;
	public GameObject GameCenterConnect;
	public GameObject GooglePlusConnect;
	public GameObject SocialConnectContainer;
	public ButtonConnectToFacebook FacebookConnectIncentive;
	public ButtonConnectToFacebook FacebookConnect;
	public UILabel Title;
	public UILabel LevelLockedLabel;
	public UILabel LevelLockDescription;
	public UISprite Icon;
	public GameObject ExpiringContainer;
	public UILabel ExpiringLabel;
	public GenericLockedPanelPOI POIScript;
	public GenericLockedPanelComingSoon ComingSoonScript;
	public LandExpansionDialog LandExpansionScript;
	public GenericLockedPanelComingSoon CrittersComingSoonScript;
	public GenericLockedPanelComingSoon CritterCenter;
	public GenericLockedPanelCritterHabitat CritterHabitatScript;

	private bool _isSocialGated;
	private bool _isFacebookOnly;
	private int _unlockLevel;
	private long _expireTime;
	private bool _pushedMiniHud;
	
	public static event Action DialogClose;

	/// <summary>
	/// POI and ComingSoon show their own level text, so Setup hides the generic description for
	/// them.
	/// </summary>
	public static bool IconTypeHasCustomLevelLocked(IconType iconType)
	{
		switch (iconType)
		{
			case IconType.POI:
			case IconType.ComingSoon:
				return true;
			default:
				return false;
		}
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}
	
	/// <summary>
	/// Runs when the dialog is instantiated, before SpawnGenericLockedDialog calls Setup.
	/// </summary>
	private void Awake()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);

		SVGameState currentGameState = SVGameStateManager.Instance.CurrentState();
		MiniHudState miniHudState = MiniHudState.Instance;

		// During the FTUE the mini HUD is left alone.
		if (!FTUEManager.IsFTUEActive())
		{
			// We have to check if the mini hud panel that we just opened is the game state
			// we are in the case of hitting the locked panel from the holdout resources dialog.
			if (currentGameState == miniHudState)
			{
				miniHudState.SetPosition(MiniHudState.MiniHudPosition.Left, true);
			}
			else
			{
				SVGameStateManager.Instance.PushGameState(miniHudState);
				_pushedMiniHud = true;
			}
		}

		Initialize(null, null);
	}
	
	protected override void OnDestroy()
	{
		SVGameStateManager svGameStateManager = SVGameStateManager.Instance;
		MiniHudState miniHudState = MiniHudState.Instance;
		if (_pushedMiniHud && svGameStateManager != null && miniHudState != null)
		{
			svGameStateManager.PopGameState(miniHudState);
		}
		HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
		base.OnDestroy();
	}
	
	public void SetIconsInactive()
	{
		if (IconObjects != null && IconObjects.Count > 0)
		{
			foreach (GameObject icon in IconObjects)
			{
				if (icon != null)
				{
					icon.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Three cases: below the unlock level the level lock shows; at level but social-gated and not
	/// connected, the connect buttons show; otherwise all lock visuals are hidden.
	/// </summary>
	public void Setup(int levelLock, string titleId, string unlockId, string descriptionId, IconType iconName,
	                  bool isSocialGated, bool isFacebookOnly, string statsData, long expireTime, bool titleIsTranslated)
	{
		SVLevelManager svLevelManager = SVLevelManager.Instance;
		_isSocialGated = isSocialGated;
		_isFacebookOnly = isFacebookOnly;
		_unlockLevel = levelLock;
		_expireTime = expireTime;
		
		SetIconsInactive();
		
		if (svLevelManager.Level < levelLock)
		{
			ToggleSocialNetworkButtons(false);
		}
		else if (isSocialGated && !IsConnected())
		{
			ToggleSocialNetworkButtons(true);
			if (isFacebookOnly)
			{
				SocialConnectContainer.SetActive(false);
				if (FacebookConnect != null)
				{
					FacebookConnect.StatsKingdom = statsData;
				}
				if (FacebookConnectIncentive != null)
				{
					FacebookConnectIncentive.StatsKingdom = statsData;
				}
				GooglePlusConnect.SetActive(false);
				GameCenterConnect.SetActive(false);
			}
			else
			{
				// Google Plus is offered on every client except Kindle; Game Center is hidden
				// either way.
				GooglePlusConnect.SetActive(!(WellezoConstants.ClientId == ZDKClientID.Kindle));
				GameCenterConnect.SetActive(false);
				
			}
		} 
		else
		{	
			SocialLockedContainer.SetActive(false);
			LevelLockedLabel.gameObject.SetActive(false);
			LockIcon.SetActive(false);
		}
		
		// When titleIsTranslated is true, titleId is already display text.
		Title.text = (titleIsTranslated) ? titleId : ZLoc.T2("Dialogs", titleId);

		if (LevelLockDescription != null)
		{
			if (!string.IsNullOrEmpty(descriptionId) && !IconTypeHasCustomLevelLocked(iconName))
			{
				LevelLockDescription.gameObject.SetActive(true);
				LevelLockDescription.text = ZLoc.T2("Dialogs", descriptionId, "level", levelLock);
			}
			else
			{
				LevelLockDescription.gameObject.SetActive(false);
			}
		}
		
		// && binds before ||, so this reads (level manager present and level reached) or no
		// unlockId; either hides the level label and lock icon even when the first branch showed
		// them.
		if (svLevelManager != null && svLevelManager.Level >= levelLock || string.IsNullOrEmpty(unlockId))
		{
			LevelLockedLabel.gameObject.SetActive(false);
			LockIcon.SetActive(false);
		} 
		else
		{
			LevelLockedLabel.text = ZLoc.T2("Dialogs", unlockId, "level", levelLock);
		}
		
		// Length falls back to the generic Icon sprite; any other value needs IconObjects to hold
		// an entry at that index.
		if (iconName != IconType.Length && IconObjects[(int)iconName] != null)
		{
			IconObjects[(int)iconName].SetActive(true);
		} 
		else
		{
			Icon.gameObject.SetActive(true);
		}

		if (ExpiringContainer != null)
		{
			bool isActive = false;

			// The default of -1, or any time already past, leaves the countdown hidden.
			if (expireTime > 0)
			{
				long current = SVTime.CurrentUnix();

				long seconds = expireTime - current;

				if (seconds > 0)
				{
					isActive = true;

					// UpdateExpiringText writes only while the container is active; if it starts
					// inactive, the label is filled on the next Update after the line below
					// enables it.
					UpdateExpiringText();
				}
			}

			ExpiringContainer.SetActive(isActive);
		}


		// The icon type's name is logged as the dialog id for this view.
		StatManager.Instance.TrackCount("hud_clicks", "dialog", WellezoConvert.ToStringInvariant(iconName), "view", statsData, 1);
	}

	private void UpdateExpiringText()
	{
		if (ExpiringContainer != null && ExpiringLabel != null &&
		    ExpiringContainer.activeSelf)
		{
			long current = SVTime.CurrentUnix();

			// Remaining seconds never go below zero, and an empty formatted string becomes "0s".
			long delta = Math.Max(0, _expireTime-current);

			string diff = SVTime.SecondsAsFormattedString((int)delta, 2, "dhms%");

			if (string.IsNullOrEmpty(diff))
			{
				diff = "0s";
			}

			diff = diff.Trim();

			ExpiringLabel.text = ZLoc.T2("Dialogs", "Generic_Locked_Dialog_ExpiresIn", "time", diff);
		}
	}

	public void OpenAllianceDialog()
	{
		SVUIManager.Instance.CloseAllDialogs();
		AllianceManager.OpenManagerOrLockedDialog(false, null, BeachClubDialog.ViewState.Join);
	}

	private void Update()
	{
		// It is robust to check if we are done every frame because IsConnected may change over time without 
		// encountering an event.
		UpdateExpiringText();
		// Only social-gated panels close themselves, once the level is reached and IsConnected
		// holds.
		if (SVLevelManager.Instance.Level >= _unlockLevel && _isSocialGated && IsConnected())
		{
			if (DialogClose != null)
			{
				DialogClose();
			}
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}

	private bool IsConnected()
	{
		// Facebook-only locks need Facebook authentication; others need the connectivity check and
		// at least one social channel.
		return (_isFacebookOnly) ? SocialManager.IsFacebookAuthenticated : (SocialManager.FastConnectivityCheck() && WellezoMiSocial.AnyChannels());
	}

	private void ToggleSocialNetworkButtons(bool show)
	{
		// The connect container and the level-lock visuals are shown as opposites.
		SocialLockedContainer.SetActive(show);
		LevelLockedLabel.gameObject.SetActive(!show);
		LockIcon.SetActive(!show);
	}

	public static SVDialog SpawnGenericLockedDialog(int unlockLevel, string titleId, string unlockId, 
	                                                string descriptionId = null,
	                                                IconType iconName = IconType.Length, bool isSocialGated = false,
	                                                bool isFacebookOnly = false, string statsData = "",
	                                                long expireTime = -1, bool titleIsTranslated = false)
	{
		GenericLockedPanel panel = SVUIManager.Instance.OpenCustomDialog<GenericLockedPanel>();
		panel.Setup(unlockLevel, titleId, unlockId, descriptionId, iconName, isSocialGated, isFacebookOnly,
		            statsData, expireTime, titleIsTranslated);
		// Sub-panels start hidden after Setup; a caller can then enable one, as
		// GenericLockedPanelComingSoon.Setup does for itself.
		panel.POIScript.gameObject.SetActive(false);
		panel.ComingSoonScript.gameObject.SetActive(false);
		panel.LandExpansionScript.gameObject.SetActive(false);
		return panel.GetComponent<SVDialog>();
	}

	public bool IsInAlliance
	{
		get { return AllianceManager.CurrentAlliance != null; }
	}
	
}
