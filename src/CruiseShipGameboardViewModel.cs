/*
 * Drives the cruise ship object on the gameboard from the cruise state machine and related data
 * events, through property-change notifications. Initialize subscribes to static DAO, alliance,
 * state-machine, intro-animation and debug-theme events, and OnDestroy removes the same handlers.
 * Most of these events route into ShowCruiseShip, which re-raises every state-dependent property
 * and re-registers the object with the manager. The bool properties compare the manager's current
 * state name against state type names, and DialogToOpen walks an ordered list of checks to pick
 * the dialog to open. A small theme model at the end wraps a theme proto and loads the ship visual
 * from a path.
 */
using System.Collections.Generic;
using UnityEngine;


public class CruiseShipGameboardViewModel : CruiseShipViewModelBase 
{
    //--------------------------------------------------
    #region Initialization

    public override void Initialize( ViewModelBase parent, params object[] models )
    {
        // The base call must run first, so that ShowCruiseShip below can read the base state when
        // it notifies.
        base.Initialize( parent, models );

        // events which cause 'NotifyPropertyChanged' should all go to 'ShowCruiseShip'
        // at any example when something happens with the new proto value it needs to be updated in this function.
        CruiseShipDAO.DAOInitialized += ShowCruiseShip;
        // These events are static and reached through their types, so each handler stays attached
        // beyond this object's lifetime until OnDestroy detaches it.
        CruiseShipDAO.DAOUpdate += ShowCruiseShip;
        AllianceManager.CurrentAllianceChanged += ShowCruiseShip;
        CruiseShipManager.OnCruiseShipStateMachineTransition += Transition;
        CruiseShipManager.OnCruiseShipStateMachineSessionStart += Transition;
        CruiseShipIntroState.OnAnimationStarted += CruiseShipIntroState_OnAnimationStarted;
        CruiseShipManager.DebugUpdateTheme += CruiseShipManager_DebugUpdateTheme;
        
        // Refreshes bindings right away rather than waiting for the first event.
        ShowCruiseShip();

        if( parent != null )
        {
            CruiseShipManager.Log( parent.GetType().ToString() );
        }
    }
    
    public void Awake()
    {
        // With a null parent the type-name log below is skipped.
        Initialize( null, null );
    }

    protected override void OnDestroy()
    {
        AllianceManager.CurrentAllianceChanged -= ShowCruiseShip;
        CruiseShipDAO.DAOInitialized -= ShowCruiseShip;
        CruiseShipDAO.DAOUpdate -= ShowCruiseShip;
        CruiseShipManager.OnCruiseShipStateMachineTransition -= Transition;
        CruiseShipManager.OnCruiseShipStateMachineSessionStart -= Transition;
        CruiseShipIntroState.OnAnimationStarted -= CruiseShipIntroState_OnAnimationStarted;
        CruiseShipManager.DebugUpdateTheme -= CruiseShipManager_DebugUpdateTheme;

        // Detaching comes before the base teardown, so no static event can call back into a
        // destroyed object.
        base.OnDestroy();
    }
    #endregion
    //--------------------------------------------------
    #region Transitions

    public void Transition( CruiseShipContext c, Solid.State.ISolidState s )
    {
        // Both arguments are ignored; the signature only has to match the manager's state-machine
        // events, and every transition triggers a full refresh.
        ShowCruiseShip();
    }

    public void ShowCruiseShip( )
    {
        NotifyPropertyChanged( "IsCruiseActive" );
        NotifyPropertyChanged( "ShouldShowShipObject" );
        NotifyPropertyChanged( "ShouldEnableDockCollider" );
        NotifyPropertyChanged( "GetManagerState" );
        NotifyPropertyChanged( "ShipVisual" );
        NotifyPropertyChanged( "InCooldown" );

        // Runs on every refresh, not only the first, so the manager is re-handed this gameObject
        // after each event.
        CruiseShipManager.Instance.RegisterShipObject( gameObject );
    }

    private void CruiseShipIntroState_OnAnimationStarted()
    {
        ShowCruiseShip();
    }

    private void CruiseShipManager_DebugUpdateTheme()
    {
        // A debug theme change only affects visual paths, so only the two visual properties are
        // raised.
        NotifyPropertyChanged( "ShipVisual" );
        NotifyPropertyChanged( "DockDressingVisual" );
    }
    #endregion
    //--------------------------------------------------
    #region Properties
    
    public bool ShouldShowShipObject
    {
        get
        {
            // if we're not in the intro state, show the ship
            // if we are, only show the ship after the animation has started
            CruiseShipIntroState introState = CruiseShipManager.Instance.GetState() as CruiseShipIntroState;
            // True when a cruise is active in any state other than intro, or when in intro once
            // its animation has begun; for example, intro with AnimationStarted false gives false
            // even if IsCruiseActive is true.
            return ( IsCruiseActive &&
                    CruiseShipManager.Instance.GetStateName() != typeof( CruiseShipIntroState ).Name ) ||
                    ( introState != null && introState.AnimationStarted );

        }
    }

    public bool InCooldown
    {
        get
        {
            return ( CruiseShipManager.Instance.GetStateName() == typeof( CruiseShipCooldownState ).Name );
        }
    }


    public bool ShouldEnableDockCollider
    {
        get
        {
            // The dock collider is on in cooldown, intro and not-started states, and off in all
            // others, such as active.
            return CruiseShipManager.Instance.GetStateName() == typeof( CruiseShipCooldownState ).Name ||
                CruiseShipManager.Instance.GetStateName() == typeof( CruiseShipIntroState ).Name ||
                CruiseShipManager.Instance.GetStateName() == typeof( CruiseShipNotStartedState ).Name;
                    
        }
    }

    public bool OpenDialog
    {
        get
        {
            // Compares type names as strings, so a state matches only when GetStateName returns
            // exactly the class name.
            return CruiseShipManager.Instance.GetStateName() == typeof( CruiseShipIntroFTUEState ).Name ||
                    CruiseShipManager.Instance.GetStateName() == typeof( CruiseShipActiveState ).Name;
        }
    }

    public string ShipVisual
    {
        get
        {
            // Any missing link in the chain gives an empty path instead of a null reference.
            if ( _context == null || _context.CurrentCruise == null || _context.CurrentCruise.Data == null )
            {
                return string.Empty;
            }
            return _context.CurrentCruise.ThemeData.shipVisualPath;
        }
    }

    public string DockDressingVisual
    {
        get
        {
            if( _context == null || _context.CurrentCruise == null || _context.CurrentCruise.Data == null )
            {
                return string.Empty;
            }
            return _context.CurrentCruise.ThemeData.dockDressingVisualPath;
        }
    }

    public bool IsOnline
    {
        get
        {
            // The intro FTUE state counts as online even when the connectivity check fails.
            return SocialManager.FastConnectivityCheck() || IsIntroFtueState;
        }
    }

    public string DialogToOpen
    {
        get
        {
            // Reading this property is not side-effect free: some branches open a dialog or show a
            // toaster before returning empty. The checks run in order and the first match decides
            // the result.
            if ( PlayerPurchaseTracker.IsMarkedAsCheater() )
            {
                return string.Empty;
            }
            if ( _context == null )
            {
                return string.Empty;
            }

            // USER CAME LATE SO HE JOINED A CRUISE, THEN HE CANT PARTICIPATE ANYMORE
            if (CruiseShipManager.Instance.MyCruiseShipDAO.CurrentCruise != null )
            {
                // Applies when the player's DAO has a cruise but the context has none and the
                // manager rejects participation; the player gets a localized notice and no dialog
                // name.
                if ( _context.CurrentCruise == null && !CruiseShipManager.Instance.CanParticipateInCruise( CruiseShipManager.Instance.MyCruiseShipDAO.CurrentCruise ) )
                {
                    var adminDialog = SVGenericMultifunctionDialog.OpenLocalized( "CruiseShip_JoinedTooLate_Title", "CruiseShip_JoinedTooLate_Desc", "Okay" );
                    adminDialog.DismissOnAnyButton = true;
                    adminDialog.DismissOnFocusOutside = true;

                    return string.Empty;
                }
            }
            
            // if were not online, show toaster and maintenance message
            if ( !IsOnline )
            {
                // The connectivity check precedes the cooldown check, so offline in cooldown
                // yields a toaster and an empty string, not the main dialog.
                ToasterHelper.ShowMDSToaster( 5.0f, null );
                return string.Empty;
            }

            // if service is off, show toster
            if ( CruiseShipManager.IsServiceOff() )
            {
                ToasterHelper.ShowMDSToaster( 5.0f, "CruiseShip_ServerMaintenance_Message" );
                return string.Empty;
            }

            // if we successfully clicked and are in the cooldown state, return main
            if ( CruiseShipManager.Instance.GetState() is CruiseShipCooldownState )
            {
                // Returned before the CurrentCruise check, so cooldown opens the main dialog even
                // without a current cruise.
                return "CruiseShipMain";
            }

            // if there's no CurrentCruise or the data is VERY weirdly set up, then something is wrong, open nothing
            if ( _context.CurrentCruise == null || _context.CurrentCruise.Data == null )
            {
                return string.Empty;
            }

            // open the intro message
            if ( IsIntroFtueState && !IsIntroFtueInProgress )
            {
                // The intro prefab is used only when the proto lookup by the cruise's introMotd id
                // finds an entry; otherwise control falls through to the main dialog.
                ProtoMotd dialog = SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>( _context.CurrentCruise.Data.introMotd );
                if ( dialog != null )
                {
                    return dialog.prefab;
                }
            }

            // if nothing fit the above, then open the main message
            return _context.CurrentCruise.Data.mainDialog;
        }
    }

    public void NotifyStartIntro()
    {
        CruiseShipIntroState.RaiseHUDBUttonClicked();
    }

    public void OpenLockedDialog()
    {
        // Does nothing at all when the feature is enabled.
        bool lockedFeature = !CruiseShipManager.IsFeatureEnabled();
        if ( lockedFeature )
        {
            GenericLockedPanel.IconType icon = GenericLockedPanel.IconType.CruiseShip;
            // The holdout icon marks a player who has an alliance and meets the level; for
            // example, with an unlock level of 10, a level-12 player in an alliance gets
            // CruiseShipHoldout, but without an alliance gets the plain icon.
            if ( AllianceManager.CurrentAlliance != null && SVLevelManager.Instance.Level >= CruiseShipManager.UnlockLevel )
            {
                icon = GenericLockedPanel.IconType.CruiseShipHoldout;
            }
            int level = CruiseShipManager.UnlockLevel;
            string title = "CruiseShip_LockedPanel_Title";
            string message = "CruiseShip_LockedPanel_Description";
            GenericLockedPanel.IconType newIcon = icon;
            string benefactor = string.Empty;
            long benefactorId = -1L;
            bool unlockedByQuest = false;
            // The benefactor is empty with id -1, and quest unlock is false, so the panel shows no
            // benefactor or quest source.
            GenericLockedPanel.SpawnGenericLockedDialog( level, title, message, null, newIcon, false, false, benefactor, benefactorId, unlockedByQuest );
        }
    }
    #endregion
}
public class CruiseShipThemeModel
{
    public CruiseShipThemeModel( ProtoCruiseShipTheme protoTheme )
    {
        // Reads protoTheme.id directly, so a null proto throws a NullReferenceException here.
        ThemeId = protoTheme.id;
    }

    public string ThemeId { get; private set; }
    public string ShipVisualPath { get; private set; }
    public Dictionary<string, ProtoCruiseShipVisitor> VisitorsData { get; private set; }
    private int _visualIndex;

    public GameObject GetShipVisualObject()
    {
        // A null path returns null without going to the asset manager.
        if ( ShipVisualPath == null )
        {
            return null;
        }

        return SVAssetManager.Load<GameObject>( ShipVisualPath );
    }
}
