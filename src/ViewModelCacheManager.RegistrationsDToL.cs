/*
 * Registers pairs of types with DelegateSupport, one call at a time. RegisterFunctionType takes
 * two type arguments: a class and a result type. RegisterActionType takes the class alone. The
 * methods form a chain. Each one leaves a Crittercism breadcrumb carrying its own number, makes
 * exactly twenty registration calls, and then calls the next method as its last statement.
 * Starting at RegisterFunctionTypes15 therefore runs every method in numeric order. Nothing here
 * returns a value or touches a field, and an exception in any call ends the chain at that point.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using System.Collections.Generic;
using UnityEngine;

public partial class ViewModelCacheManager : MonoBehaviour
{
    /// <summary>
    /// Has no access modifier, so it is private and can only be started from inside
    /// ViewModelCacheManager. Running it runs every method below, because each one ends by calling
    /// the next. Its twenty calls cover DynamicBoostConfigViewModel through the function
    /// registrations of EventBoardEventViewModel.
    /// </summary>
    void RegisterFunctionTypes15()
    { 
		// Recorded before any registration. If a call below throws, the newest breadcrumb in a
		// crash report names the method that was running. The number in the text matches the
		// method's own suffix, here 15, and each later method keeps the two in step.
		CrittercismAndroid.LeaveBreadcrumb("Start of function 15"); 
		// DynamicBoostConfigViewModel gets five function registrations and no action registration
		// anywhere in these methods.
		DelegateSupport.RegisterFunctionType<DynamicBoostConfigViewModel, BoostConfig>();
		DelegateSupport.RegisterFunctionType<DynamicBoostConfigViewModel, ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<DynamicBoostConfigViewModel, ProtoBoostConfig.Rarity>();
		DelegateSupport.RegisterFunctionType<DynamicBoostConfigViewModel, int>();
		DelegateSupport.RegisterFunctionType<DynamicBoostConfigViewModel, string>();
		DelegateSupport.RegisterFunctionType<EACritterHUD, bool>();
		DelegateSupport.RegisterFunctionType<EACritterHUD, float>();
		// A single type argument pairs the class with no result type. Here, as with nearly every
		// class, the action call follows that class's function calls.
		DelegateSupport.RegisterActionType<EACritterHUD>();
		DelegateSupport.RegisterFunctionType<EnterFriendCodeViewModel, bool>();
		DelegateSupport.RegisterFunctionType<EventBoardEventMilestoneStatusViewModel, bool>();
		DelegateSupport.RegisterFunctionType<EventBoardEventMilestoneStatusViewModel, int>();
		DelegateSupport.RegisterFunctionType<EventBoardEventMilestoneStatusViewModel, string>();
		// EventBoardEventViewModel has eight function registrations in this method. Its action
		// registration waits until the top of RegisterFunctionTypes16, because this method's
		// twenty calls run out first.
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, EventBoardEvent>();
		// An array type is a different closed generic from its element type. Registering
		// EventBoardEventMilestoneStatusModel[] does not register
		// EventBoardEventMilestoneStatusModel, and the reverse holds as well.
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, EventBoardEventMilestoneStatusModel[]>();
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, EventBoardEventPool>();
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, ProtoMotd>();
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, bool>();
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, float>();
		DelegateSupport.RegisterFunctionType<EventBoardEventViewModel, string>();

		// Called only after every registration above has finished. Each method adds one stack
		// frame rather than returning to a loop, and a throw above skips this call and every later
		// method.
		RegisterFunctionTypes16();
    }

    /// <summary>
    /// Covers the rest of EventBoardEventViewModel, then EventBoardViewModel and the EventV2_
    /// context and GEM classes. It ends on the first call for EventV2_OfferSlotViewModel.
    /// </summary>
    void RegisterFunctionTypes16()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 16"); 
		// Completes EventBoardEventViewModel, whose function calls end the previous method. The
		// split falls after a fixed count of calls, not at a class boundary, so one class can span
		// two methods.
		DelegateSupport.RegisterActionType<EventBoardEventViewModel>();
		DelegateSupport.RegisterFunctionType<EventBoardViewModel, bool>();
		DelegateSupport.RegisterActionType<EventBoardViewModel>();
		// IEventTypeV2Context is a result type for several EventV2 and LeaderboardEventV2 classes.
		// Each pairing is its own call, so another class returning it takes another line.
		DelegateSupport.RegisterFunctionType<EventV2_ContextViewModel, IEventTypeV2Context>();
		DelegateSupport.RegisterFunctionType<EventV2_ContextViewModel, string>();
		DelegateSupport.RegisterActionType<EventV2_ContextViewModel>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_MainViewModel, IEventTypeV2Context>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_MainViewModel, ProtoEventV2GemTab[]>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_MainViewModel, bool>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_MainViewModel, int>();
		// string[] and string are distinct result types. EventV2_GEM_MainViewModel gets only the
		// array here and has no plain string registration in these methods.
		DelegateSupport.RegisterFunctionType<EventV2_GEM_MainViewModel, string[]>();
		DelegateSupport.RegisterActionType<EventV2_GEM_MainViewModel>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_ProgressTaskViewModel, int>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_ProgressTaskViewModel, string>();
		DelegateSupport.RegisterActionType<EventV2_GEM_ProgressTaskViewModel>();
		// TaskState comes after this class's action registration. Everywhere else in these
		// methods, a class's action call follows all of its function calls.
		DelegateSupport.RegisterFunctionType<EventV2_GEM_ProgressTaskViewModel, TaskState>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_ProgressViewModel, long>();
		DelegateSupport.RegisterFunctionType<EventV2_GEM_ProgressViewModel, string>();
		DelegateSupport.RegisterActionType<EventV2_GEM_ProgressViewModel>();
		// Only the bool registration of EventV2_OfferSlotViewModel fits in this method. Its int,
		// long and string registrations and its action open RegisterFunctionTypes17.
		DelegateSupport.RegisterFunctionType<EventV2_OfferSlotViewModel, bool>();

		RegisterFunctionTypes17();
    }

    /// <summary>
    /// Finishes EventV2_OfferSlotViewModel, then covers EventV2BuildingViewModel, ExpiredDialog,
    /// ExplorerIntroDialog, FarmSceneDialog and all but one call for FarmSceneRewardCell.
    /// </summary>
    void RegisterFunctionTypes17()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 17"); 
		DelegateSupport.RegisterFunctionType<EventV2_OfferSlotViewModel, int>();
		DelegateSupport.RegisterFunctionType<EventV2_OfferSlotViewModel, long>();
		DelegateSupport.RegisterFunctionType<EventV2_OfferSlotViewModel, string>();
		DelegateSupport.RegisterActionType<EventV2_OfferSlotViewModel>();
		// Classes follow case-insensitive name order. That puts EventV2BuildingViewModel after
		// every EventV2_ class, because a lowercase b sorts after the underscore. The same order
		// shows where a new class belongs.
		DelegateSupport.RegisterFunctionType<EventV2BuildingViewModel, IEventTypeV2Context>();
		DelegateSupport.RegisterFunctionType<EventV2BuildingViewModel, bool>();
		DelegateSupport.RegisterFunctionType<EventV2BuildingViewModel, string>();
		DelegateSupport.RegisterActionType<EventV2BuildingViewModel>();
		DelegateSupport.RegisterFunctionType<ExpiredDialog, bool>();
		DelegateSupport.RegisterFunctionType<ExpiredDialog, int>();
		DelegateSupport.RegisterFunctionType<ExpiredDialog, string>();
		DelegateSupport.RegisterActionType<ExpiredDialog>();
		DelegateSupport.RegisterFunctionType<ExplorerIntroDialog, string>();
		DelegateSupport.RegisterActionType<ExplorerIntroDialog>();
		// The result here is an array of FarmSceneRewardCell. Right below, that same class appears
		// as a first type argument, and the two roles are separate registrations.
		DelegateSupport.RegisterFunctionType<FarmSceneDialog, FarmSceneRewardCell[]>();
		DelegateSupport.RegisterFunctionType<FarmSceneDialog, bool>();
		DelegateSupport.RegisterActionType<FarmSceneDialog>();
		DelegateSupport.RegisterFunctionType<FarmSceneRewardCell, ProtoInventoryItem>();
		DelegateSupport.RegisterFunctionType<FarmSceneRewardCell, bool>();
		DelegateSupport.RegisterFunctionType<FarmSceneRewardCell, int>();

		// Continues into RegisterFunctionTypes18 only after this method's twenty calls succeed.
		RegisterFunctionTypes18();
    }

    /// <summary>
    /// Opens with the last FarmSceneRewardCell call. It then runs through the MOTD and panel
    /// classes, FriendProfileImageViewModel, FTUEItemCount and the credit cell, and ends on the
    /// first two GameOfChanceDialogViewModel calls.
    /// </summary>
    void RegisterFunctionTypes18()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 18"); 
		DelegateSupport.RegisterFunctionType<FarmSceneRewardCell, string>();
		// MotdMainDialog and ProtoMotd appear together as result types for
		// EventBoardEventViewModel, FlashSaleMOTD, FreeGiftWithPurchasePanel and
		// GenericMOTDViewModel. Each class has its own pair of lines.
		DelegateSupport.RegisterFunctionType<FlashSaleMOTD, MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<FlashSaleMOTD, ProtoMotd>();
		DelegateSupport.RegisterActionType<FlashSaleMOTD>();
		DelegateSupport.RegisterFunctionType<FreeGiftWithPurchasePanel, MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<FreeGiftWithPurchasePanel, ProtoMotd>();
		DelegateSupport.RegisterFunctionType<FreeGiftWithPurchasePanel, float>();
		DelegateSupport.RegisterActionType<FreeGiftWithPurchasePanel>();
		DelegateSupport.RegisterFunctionType<FriendProfileImageViewModel, Friend>();
		DelegateSupport.RegisterFunctionType<FriendProfileImageViewModel, bool>();
		DelegateSupport.RegisterFunctionType<FriendProfileImageViewModel, int>();
		DelegateSupport.RegisterFunctionType<FriendProfileImageViewModel, string>();
		// FTUEItemCount follows FriendProfileImageViewModel because the class order ignores case:
		// fr comes before ft. An ordinal comparison would have put uppercase T ahead of lowercase
		// r.
		DelegateSupport.RegisterFunctionType<FTUEItemCount, int>();
		DelegateSupport.RegisterActionType<FTUEItemCount>();
		DelegateSupport.RegisterFunctionType<GameOfChanceCreditCellViewModel, bool>();
		DelegateSupport.RegisterFunctionType<GameOfChanceCreditCellViewModel, int>();
		DelegateSupport.RegisterFunctionType<GameOfChanceCreditCellViewModel, string>();
		DelegateSupport.RegisterActionType<GameOfChanceCreditCellViewModel>();
		// GameOfChanceDialogViewModel's int and string registrations open RegisterFunctionTypes19.
		// Within these methods it never gets an action registration.
		DelegateSupport.RegisterFunctionType<GameOfChanceDialogViewModel, ProtoGameOfChance[]>();
		DelegateSupport.RegisterFunctionType<GameOfChanceDialogViewModel, bool>();

		RegisterFunctionTypes19();
    }

    /// <summary>
    /// Finishes GameOfChanceDialogViewModel, then covers the game slot, redeem dialog and reward
    /// classes, and most of GameOfChanceSlotMachineViewModel.
    /// </summary>
    void RegisterFunctionTypes19()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 19"); 
		DelegateSupport.RegisterFunctionType<GameOfChanceDialogViewModel, int>();
		DelegateSupport.RegisterFunctionType<GameOfChanceDialogViewModel, string>();
		// ProtoGameOfChance here and ProtoGameOfChance[] in the dialog's registration are separate
		// closed types. The slot class and the dialog class each get their own.
		DelegateSupport.RegisterFunctionType<GameOfChanceGameSlotViewModel, ProtoGameOfChance>();
		DelegateSupport.RegisterFunctionType<GameOfChanceGameSlotViewModel, bool>();
		DelegateSupport.RegisterFunctionType<GameOfChanceGameSlotViewModel, int>();
		DelegateSupport.RegisterFunctionType<GameOfChanceGameSlotViewModel, long>();
		DelegateSupport.RegisterFunctionType<GameOfChanceGameSlotViewModel, string>();
		DelegateSupport.RegisterActionType<GameOfChanceGameSlotViewModel>();
		// GameOfChanceRedeemDialogViewModel has two function registrations and no action
		// registration in these methods.
		DelegateSupport.RegisterFunctionType<GameOfChanceRedeemDialogViewModel, ProtoGameOfChanceGlobalSettings.CreditPackage[]>();
		DelegateSupport.RegisterFunctionType<GameOfChanceRedeemDialogViewModel, int>();
		// GameOfChanceModel.GameState is a result for both the reward and the slot machine
		// classes. Pairings are made per first type argument, so a shared result type still takes
		// one line per class.
		DelegateSupport.RegisterFunctionType<GameOfChanceRewardViewModel, GameOfChanceModel.GameState>();
		DelegateSupport.RegisterFunctionType<GameOfChanceRewardViewModel, bool>();
		DelegateSupport.RegisterFunctionType<GameOfChanceRewardViewModel, int>();
		DelegateSupport.RegisterFunctionType<GameOfChanceRewardViewModel, string>();
		DelegateSupport.RegisterActionType<GameOfChanceRewardViewModel>();
		DelegateSupport.RegisterFunctionType<GameOfChanceSlotMachineViewModel, GameOfChanceModel>();
		DelegateSupport.RegisterFunctionType<GameOfChanceSlotMachineViewModel, GameOfChanceModel.GameState>();
		DelegateSupport.RegisterFunctionType<GameOfChanceSlotMachineViewModel, GameOfChanceModel.Reward[]>();
		DelegateSupport.RegisterFunctionType<GameOfChanceSlotMachineViewModel, bool>();
		DelegateSupport.RegisterFunctionType<GameOfChanceSlotMachineViewModel, int>();

		// The throw-stops-the-chain rule applies here too: RegisterFunctionTypes20 runs only if
		// nothing above threw.
		RegisterFunctionTypes20();
    }

    /// <summary>
    /// Finishes GameOfChanceSlotMachineViewModel, then covers GemSpendConfirmMOTD, GenericCropStage
    /// and the GenericLockedPanel family, ending partway through GenericLockedPanelPOI.
    /// </summary>
    void RegisterFunctionTypes20()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 20"); 
		DelegateSupport.RegisterFunctionType<GameOfChanceSlotMachineViewModel, string>();
		DelegateSupport.RegisterActionType<GameOfChanceSlotMachineViewModel>();
		// GemSpendConfirmMOTD has only an action registration. No function registration names it
		// in these methods.
		DelegateSupport.RegisterActionType<GemSpendConfirmMOTD>();
		DelegateSupport.RegisterFunctionType<GenericCropStage, FastFinishParams>();
		DelegateSupport.RegisterFunctionType<GenericCropStage, GenericCropState>();
		DelegateSupport.RegisterFunctionType<GenericCropStage, bool>();
		// Result types within a class run in the order of their full .NET names. bool is
		// System.Boolean and Dictionary is System.Collections.Generic.Dictionary, so both come
		// before int (System.Int32) and string (System.String). Dictionary<string, int> is one
		// closed type.
		DelegateSupport.RegisterFunctionType<GenericCropStage, Dictionary<string, int>>();
		DelegateSupport.RegisterFunctionType<GenericCropStage, int>();
		DelegateSupport.RegisterFunctionType<GenericCropStage, string>();
		DelegateSupport.RegisterActionType<GenericCropStage>();
		// GenericLockedPanel and the longer-named GenericLockedPanel classes below are registered
		// independently. A call names one exact type and covers no other.
		DelegateSupport.RegisterFunctionType<GenericLockedPanel, bool>();
		DelegateSupport.RegisterActionType<GenericLockedPanel>();
		DelegateSupport.RegisterFunctionType<GenericLockedPanelComingSoon, string>();
		DelegateSupport.RegisterFunctionType<GenericLockedPanelCritterHabitat, bool>();
		DelegateSupport.RegisterFunctionType<GenericLockedPanelCritterHabitat, int>();
		DelegateSupport.RegisterFunctionType<GenericLockedPanelCritterHabitat, string>();
		DelegateSupport.RegisterFunctionType<GenericLockedPanelCritterHabitat, string[]>();
		DelegateSupport.RegisterActionType<GenericLockedPanelCritterHabitat>();
		DelegateSupport.RegisterFunctionType<GenericLockedPanelPOI, ILocalizerToken>();
		// GenericLockedPanelPOI starts with ILocalizerToken and bool here. Its int and string
		// registrations and its action sit at the top of RegisterFunctionTypes21.
		DelegateSupport.RegisterFunctionType<GenericLockedPanelPOI, bool>();

		RegisterFunctionTypes21();
    }

    /// <summary>
    /// Finishes GenericLockedPanelPOI, then covers the generic MOTD classes and
    /// GuildMemberExcursionCellViewModel, and opens HirableForagerDialog with its three array
    /// results.
    /// </summary>
    void RegisterFunctionTypes21()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 21"); 
		DelegateSupport.RegisterFunctionType<GenericLockedPanelPOI, int>();
		DelegateSupport.RegisterFunctionType<GenericLockedPanelPOI, string>();
		DelegateSupport.RegisterActionType<GenericLockedPanelPOI>();
		DelegateSupport.RegisterFunctionType<GenericMOTDItemCellViewModel, string>();
		DelegateSupport.RegisterFunctionType<GenericMOTDViewModel, MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<GenericMOTDViewModel, ProtoMotd>();
		DelegateSupport.RegisterFunctionType<GenericMOTDViewModel, float>();
		DelegateSupport.RegisterFunctionType<GenericMOTDViewModel, string>();
		DelegateSupport.RegisterFunctionType<GenericMOTDViewModel, string[]>();
		DelegateSupport.RegisterActionType<GenericMOTDViewModel>();
		// GuildMemberExcursionCellViewModel pairs with six result types plus an action. One of
		// them, List<CruiseShipOrderModel>, relies on the System.Collections.Generic using at the
		// top.
		DelegateSupport.RegisterFunctionType<GuildMemberExcursionCellViewModel, CruiseShipActiveMemberModel>();
		DelegateSupport.RegisterFunctionType<GuildMemberExcursionCellViewModel, Friend>();
		DelegateSupport.RegisterFunctionType<GuildMemberExcursionCellViewModel, bool>();
		DelegateSupport.RegisterFunctionType<GuildMemberExcursionCellViewModel, List<CruiseShipOrderModel>>();
		DelegateSupport.RegisterFunctionType<GuildMemberExcursionCellViewModel, int>();
		DelegateSupport.RegisterFunctionType<GuildMemberExcursionCellViewModel, string>();
		DelegateSupport.RegisterActionType<GuildMemberExcursionCellViewModel>();
		// HirableForagerDialog's other five result types and its action follow in
		// RegisterFunctionTypes22.
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, HirableForager>();
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, HirableForagerGatherOption[]>();
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, HirableForagerHireOption[]>();

		RegisterFunctionTypes22();
    }

    /// <summary>
    /// Finishes HirableForagerDialog, covers the gather, hire and search option slot classes, and
    /// ends on three of the four HirableForagerViewModel calls.
    /// </summary>
    void RegisterFunctionTypes22()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 22"); 
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, HirableForagerSearchOption[]>();
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, HirableForagerState>();
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, bool>();
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, float>();
		DelegateSupport.RegisterFunctionType<HirableForagerDialog, string>();
		DelegateSupport.RegisterActionType<HirableForagerDialog>();
		DelegateSupport.RegisterFunctionType<HirableForagerGatherOptionSlot, int>();
		DelegateSupport.RegisterFunctionType<HirableForagerGatherOptionSlot, string>();
		DelegateSupport.RegisterActionType<HirableForagerGatherOptionSlot>();
		DelegateSupport.RegisterFunctionType<HirableForagerHireOptionSlot, HirableForagerHireOptionState>();
		DelegateSupport.RegisterFunctionType<HirableForagerHireOptionSlot, int>();
		DelegateSupport.RegisterActionType<HirableForagerHireOptionSlot>();
		// The slot class takes HirableForagerSearchOption as a result, while the dialog takes the
		// array HirableForagerSearchOption[]. These are two separate pairings with different first
		// type arguments.
		DelegateSupport.RegisterFunctionType<HirableForagerSearchOptionSlot, HirableForagerSearchOption>();
		DelegateSupport.RegisterFunctionType<HirableForagerSearchOptionSlot, bool>();
		DelegateSupport.RegisterFunctionType<HirableForagerSearchOptionSlot, int>();
		DelegateSupport.RegisterFunctionType<HirableForagerSearchOptionSlot, string>();
		DelegateSupport.RegisterActionType<HirableForagerSearchOptionSlot>();
		DelegateSupport.RegisterFunctionType<HirableForagerViewModel, HirableForagerState>();
		DelegateSupport.RegisterFunctionType<HirableForagerViewModel, bool>();
		// HirableForagerViewModel's action registration is the one call that spills into
		// RegisterFunctionTypes23.
		DelegateSupport.RegisterFunctionType<HirableForagerViewModel, long>();

		RegisterFunctionTypes23();
    }

    /// <summary>
    /// Covers the remaining HirableForagerViewModel call, HudEventBoardButton,
    /// InAppPurchaseThankYouDialog, the three Invitesv2_ classes and ItemAmountCellViewModel, and
    /// opens ItemRewardCellViewModel.
    /// </summary>
    void RegisterFunctionTypes23()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 23"); 
		DelegateSupport.RegisterActionType<HirableForagerViewModel>();
		DelegateSupport.RegisterFunctionType<HudEventBoardButton, bool>();
		DelegateSupport.RegisterFunctionType<HudEventBoardButton, float>();
		DelegateSupport.RegisterActionType<HudEventBoardButton>();
		DelegateSupport.RegisterFunctionType<InAppPurchaseThankYouDialog, string>();
		// Invitesv2_ classes follow InAppPurchaseThankYouDialog because, ignoring case, inv sorts
		// after ina.
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteFriendsDialogViewModel, ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteFriendsDialogViewModel, int>();
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteFriendsDialogViewModel, string>();
		DelegateSupport.RegisterActionType<Invitesv2_InviteFriendsDialogViewModel>();
		// Invitesv2_InviteInfoDialogViewModel gets ILocalizerToken and int but no action
		// registration in these methods, unlike its two neighbours.
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteInfoDialogViewModel, ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteInfoDialogViewModel, int>();
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteThanksDialogViewModel, Friend>();
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteThanksDialogViewModel, ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteThanksDialogViewModel, int>();
		DelegateSupport.RegisterFunctionType<Invitesv2_InviteThanksDialogViewModel, string>();
		DelegateSupport.RegisterActionType<Invitesv2_InviteThanksDialogViewModel>();
		DelegateSupport.RegisterFunctionType<ItemAmountCellViewModel, bool>();
		DelegateSupport.RegisterFunctionType<ItemAmountCellViewModel, int>();
		DelegateSupport.RegisterFunctionType<ItemAmountCellViewModel, string>();
		DelegateSupport.RegisterFunctionType<ItemRewardCellViewModel, bool>();

		RegisterFunctionTypes24();
    }

    /// <summary>
    /// Finishes ItemRewardCellViewModel, covers the cleanup, join, label and land expansion
    /// classes, and ends on the first LeaderboardEventV2_BuildingViewModel call.
    /// </summary>
    void RegisterFunctionTypes24()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 24"); 
		DelegateSupport.RegisterFunctionType<ItemRewardCellViewModel, int>();
		DelegateSupport.RegisterFunctionType<ItemRewardCellViewModel, string>();
		DelegateSupport.RegisterFunctionType<ItemsCleanedUpViewModel, bool>();
		DelegateSupport.RegisterFunctionType<ItemsCleanedUpViewModel, int>();
		DelegateSupport.RegisterFunctionType<ItemsCleanedUpViewModel, string>();
		DelegateSupport.RegisterActionType<ItemsCleanedUpViewModel>();
		DelegateSupport.RegisterFunctionType<JoinSelectedCoopViewModel, int>();
		DelegateSupport.RegisterFunctionType<JoinSelectedCoopViewModel, long>();
		DelegateSupport.RegisterFunctionType<JoinSelectedCoopViewModel, string>();
		DelegateSupport.RegisterActionType<JoinSelectedCoopViewModel>();
		// LabelViewModel gets int and string results only, and no action registration appears for
		// it here.
		DelegateSupport.RegisterFunctionType<LabelViewModel, int>();
		DelegateSupport.RegisterFunctionType<LabelViewModel, string>();
		DelegateSupport.RegisterFunctionType<LandExpansionDialog, bool>();
		DelegateSupport.RegisterFunctionType<LandExpansionDialog, int>();
		DelegateSupport.RegisterFunctionType<LandExpansionDialog, string>();
		DelegateSupport.RegisterActionType<LandExpansionDialog>();
		DelegateSupport.RegisterFunctionType<LandExpansionDialogCell, bool>();
		DelegateSupport.RegisterFunctionType<LandExpansionDialogCell, int>();
		DelegateSupport.RegisterFunctionType<LandExpansionDialogCell, string>();
		// Its string result and its action open RegisterFunctionTypes25.
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_BuildingViewModel, bool>();

		RegisterFunctionTypes25();
    }

    /// <summary>
    /// Finishes LeaderboardEventV2_BuildingViewModel, then covers the HUD, info tab, intro MOTD and
    /// leaderboard cell classes.
    /// </summary>
    void RegisterFunctionTypes25()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 25"); 
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_BuildingViewModel, string>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_BuildingViewModel>();
		// HudState is reached through LeaderboardEventV2_HUDViewModel, which is also the first
		// type argument. The class is registered with a result type nested inside itself.
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_HUDViewModel, LeaderboardEventV2_HUDViewModel.HudState>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_HUDViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_HUDViewModel, int>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_HUDViewModel, long>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_HUDViewModel, string>();
		// LeaderboardEventV2_InfoTabViewModel pairs with both long and long[], two separate closed
		// types.
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_InfoTabViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_InfoTabViewModel, long>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_InfoTabViewModel, long[]>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_InfoTabViewModel>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_IntroMOTDViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_IntroMOTDViewModel, string>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_IntroMOTDViewModel>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardCellViewModel, Friend>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardCellViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardCellViewModel, int>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardCellViewModel, long>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardCellViewModel, string>();
		// This method ends on a whole class, so RegisterFunctionTypes26 starts a new class instead
		// of finishing one.
		DelegateSupport.RegisterActionType<LeaderboardEventV2_LeaderboardCellViewModel>();

		RegisterFunctionTypes26();
    }

    /// <summary>
    /// Covers the leaderboard, order and reward cell tab classes, the offer slot action, and the
    /// two LeaderboardEventV2_RewardCellViewModel calls.
    /// </summary>
    void RegisterFunctionTypes26()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 26"); 
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardTabViewModel, IEventTypeV2Context>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardTabViewModel, LeaderboardPlayerData[]>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardTabViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardTabViewModel, int>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardTabViewModel, long>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_LeaderboardTabViewModel, string>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_LeaderboardTabViewModel>();
		// LeaderboardEventV2_OfferSlotViewModel appears only as an action registration, the same
		// pattern as GemSpendConfirmMOTD.
		DelegateSupport.RegisterActionType<LeaderboardEventV2_OfferSlotViewModel>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_OrderTabViewModel, IEventTypeV2Context>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_OrderTabViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_OrderTabViewModel, int>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_OrderTabViewModel, long>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_OrderTabViewModel, string>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_OrderTabViewModel>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardCellTabViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardCellTabViewModel, int>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardCellTabViewModel, string>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_RewardCellTabViewModel>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardCellViewModel, int>();
		// LeaderboardEventV2_RewardCellViewModel ends the method with int and string and has no
		// action registration in these methods.
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardCellViewModel, string>();

		RegisterFunctionTypes27();
    }

    /// <summary>
    /// Covers the reward dialog, the reward tab and LoginSeriesReward_Cleanup_Reward_ViewModel,
    /// each complete within this method.
    /// </summary>
    void RegisterFunctionTypes27()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 27"); 
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardDialogViewModel, bool>();
		// KeyValuePair<string, int>[] is its own closed type. It is separate from
		// GenericCropStage's Dictionary<string, int>, even though both hold string keys and int
		// values.
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardDialogViewModel, KeyValuePair<string, int>[]>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardDialogViewModel, int>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardDialogViewModel, string>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardDialogViewModel, string[]>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_RewardDialogViewModel>();
		// LeaderboardEventV2_RewardTabViewModel has eight result types, the most of any class in
		// this method.
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, LeaderboardStage>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, ProtoLeaderboardRewardTier[]>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, int>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, long>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, long[]>();
		// float sits after long and long[] because its full name, System.Single, sorts after
		// System.Int64.
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, float>();
		DelegateSupport.RegisterFunctionType<LeaderboardEventV2_RewardTabViewModel, string>();
		DelegateSupport.RegisterActionType<LeaderboardEventV2_RewardTabViewModel>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Cleanup_Reward_ViewModel, ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Cleanup_Reward_ViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Cleanup_Reward_ViewModel, int>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Cleanup_Reward_ViewModel, string>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_Cleanup_Reward_ViewModel>();

		RegisterFunctionTypes28();
    }

    /// <summary>
    /// Covers the LoginSeriesReward cleanup, date and HUD button classes, and ends on one call for
    /// LoginSeriesReward_PaidFrenzy_HUDButton_ViewModel.
    /// </summary>
    void RegisterFunctionTypes28()
    { 
		CrittercismAndroid.LeaveBreadcrumb("Start of function 28"); 
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Cleanup_ViewModel, ILocalizerToken>();
		// The array of ProtoLoginSeriesReward_Date here and ProtoLoginSeriesReward_Date.State,
		// nested inside that type, are unrelated closed types, so each takes its own line.
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Cleanup_ViewModel, ProtoLoginSeriesReward_Date[]>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Cleanup_ViewModel, string>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_Cleanup_ViewModel>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_PaidFrenzy_ViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_PaidFrenzy_ViewModel, int>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_PaidFrenzy_ViewModel, long>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_PaidFrenzy_ViewModel, string>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_Date_PaidFrenzy_ViewModel>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_ViewModel, ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_ViewModel, ProtoLoginSeriesReward_Date.State>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_ViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_ViewModel, int>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_ViewModel, long>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Date_ViewModel, string>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_Date_ViewModel>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_HUDButton_ViewModel, bool>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_HUDButton_ViewModel, long>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_HUDButton_ViewModel>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_PaidFrenzy_HUDButton_ViewModel, ProtoLoginSeriesReward_Reward>();

		// Hands control on as the final step. The breadcrumb for 28 stays the newest one until
		// RegisterFunctionTypes29 leaves its own.
		RegisterFunctionTypes29();
    }
}
