/*
 * Registers a long list of view-model type pairs with DelegateSupport during Awake, then starts
 * BuildMethodInfoCache on a separate thread during Start, and offers two lookups that pass a
 * caller and a member name to a ViewModelMethodCache. Awake first publishes the component through
 * the static Instance and then runs a chain of RegisterFunctionTypesN methods. Each stage in that
 * chain leaves a crash-reporting breadcrumb, makes its registrations and calls the next stage as
 * its final statement. Unity runs Awake before Start on the same object, so every registration in
 * the chain has been issued before the caching thread is created. GetFunctionInfo and
 * GetPropertyInfo forward their arguments unchanged to the one methodCache instance held by the
 * component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public partial class ViewModelCacheManager : MonoBehaviour
{
	/// <summary>
	/// Static handle to the manager. It starts null and is written only in Awake, and only by an
	/// instance whose runtime type is exactly ViewModelCacheManager. Code that reads it before that
	/// Awake, or in a scene that holds only subclasses, sees null. If several exact instances
	/// awake, the last one to run Awake is the one left here.
	/// </summary>
	public static ViewModelCacheManager Instance = null;
	
	/// <summary>
	/// One cache object per manager, created by the field initializer so it already exists when
	/// Awake runs. Both public lookups forward to it, and the caller view model plus a member name
	/// make up the whole query.
	/// </summary>
	ViewModelMethodCache methodCache = new ViewModelMethodCache();
	Action _cachingCompleteCallback;
	
	/// <summary>
	/// Runs once per component when Unity wakes it. Instance is assigned before the registration
	/// chain starts, so if a registration stage throws, Instance has already been set even though
	/// the remaining registrations never run.
	/// </summary>
	void Awake()
	{
		// Compares the exact runtime type rather than using an 'is' test, so a subclass of
		// ViewModelCacheManager does not claim the static Instance but still runs the registration
		// chain below. Example: a derived manager component awakes, GetType() returns the derived
		// type, the comparison fails, Instance keeps its previous value and RegisterFunctionTypes
		// still executes.
		if (this.GetType() == typeof(ViewModelCacheManager))
		{
			Instance = this;
		}
		// Starts the chain RegisterFunctionTypes, RegisterFunctionTypes1 and onward to
		// RegisterFunctionTypes14, which then calls RegisterFunctionTypes15. Each stage calls the
		// next as its last statement, so the whole chain runs synchronously on the main thread
		// inside Awake. An exception thrown in one stage prevents every later stage from running.
		RegisterFunctionTypes();
	}
	
	/// <summary>
	/// Unity calls Start after Awake and before the first Update, so by this point the registration
	/// chain has already completed for this component.
	/// </summary>
	void Start()
	{
		// The thread uses BuildMethodInfoCache as its entry point and is held only in a local
		// variable, so nothing in this class can later join, inspect or stop it. A thread built
		// this way is a foreground thread by default. Start does not wait for it, so Start returns
		// at once while BuildMethodInfoCache keeps running alongside the main thread.
		System.Threading.Thread cachingThread = new System.Threading.Thread(BuildMethodInfoCache);
		cachingThread.Start();
	}
	
	/// <summary>
	/// Returns a method for the given view model and function name by handing both straight to
	/// methodCache. No null check or default value is applied here, so a null caller or an unknown
	/// name yields whatever ViewModelMethodCache.GetFunctionInfo returns or throws.
	/// </summary>
	public MethodInfo GetFunctionInfo(ViewModelBase caller, string functionName)
	{
		return methodCache.GetFunctionInfo(caller, functionName);
	}

	/// <summary>
	/// Property counterpart of GetFunctionInfo. It also returns a MethodInfo rather than a
	/// PropertyInfo, and the result comes unchanged from methodCache.GetPropertyInfo. The caller
	/// instance and the property name are its only inputs.
	/// </summary>
	public MethodInfo GetPropertyInfo(ViewModelBase caller, string propertyName)
	{
		return methodCache.GetPropertyInfo(caller, propertyName);
	}

	/// <summary>
	/// First stage of the registration chain. Each DelegateSupport call names types only through
	/// generic arguments and passes no values, so the registered set is exactly these type lists.
	/// RegisterActionType takes one type; RegisterFunctionType takes an owner type followed by a
	/// second type such as bool, int, string, an array, a list or a type nested in another class.
	/// Calls run roughly in alphabetical order of the first type. Stage 0 holds nineteen calls and
	/// each later stage twenty, so one type's registrations can continue into the next stage.
	/// </summary>
	void RegisterFunctionTypes()
	{
		// The breadcrumb number matches the stage: this method is stage 0, RegisterFunctionTypes1
		// is stage 1, and so on. It is left before any of the stage's registrations. If a crash
		// report's last breadcrumb is 'Start of function 7', the failure happened after stage 7
		// began and before stage 8 left its own breadcrumb.
		CrittercismAndroid.LeaveBreadcrumb("Start of function 0");
        // Single-type form: only the type is given, with no second type argument. AddFriendsMOTD
        // appears only in this form in the chain.
        DelegateSupport.RegisterActionType<AddFriendsMOTD>();
        // Two-type form: the owner AvatarCardViewModel is paired with the nested type
        // CustomAvatar.AVATARSTATE. AvatarCardViewModel gets five such pairs (AVATARSTATE, Friend,
        // bool, int and string) plus one single-type call.
        DelegateSupport.RegisterFunctionType<AvatarCardViewModel, CustomAvatar.AVATARSTATE>();
        DelegateSupport.RegisterFunctionType<AvatarCardViewModel, Friend>();
        DelegateSupport.RegisterFunctionType<AvatarCardViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<AvatarCardViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<AvatarCardViewModel, System.String>();
        DelegateSupport.RegisterActionType<AvatarCardViewModel>();
        // A string array is its own second type, separate from string.
        // AvatarCustomizationViewModel is registered only with string[] and the single-type form.
        DelegateSupport.RegisterFunctionType<AvatarCustomizationViewModel, System.String[]>();
        DelegateSupport.RegisterActionType<AvatarCustomizationViewModel>();
        DelegateSupport.RegisterFunctionType<AvatarMOTDViewModel, Friend>();
        DelegateSupport.RegisterFunctionType<AvatarMOTDViewModel, MotdMainDialog>();
        DelegateSupport.RegisterFunctionType<AvatarMOTDViewModel, ProtoMotd>();
        DelegateSupport.RegisterFunctionType<AvatarMOTDViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<AvatarMOTDViewModel, System.String>();
        DelegateSupport.RegisterActionType<AvatarMOTDViewModel>();
        // BeachClubBaseChatTile gets only two-type calls and no RegisterActionType call, while
        // BeachClubBaseContents gets only the single-type form. The two forms are independent, so
        // a type may appear with either form or with both.
        DelegateSupport.RegisterFunctionType<BeachClubBaseChatTile, AllianceChatMessage>();
        DelegateSupport.RegisterFunctionType<BeachClubBaseChatTile, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubBaseChatTile, System.String>();
        DelegateSupport.RegisterActionType<BeachClubBaseContents>();
		// Last statement of the stage, handing off to the next one. The only call to each stage in
		// this chain is the one at the end of the stage before it, so removing or reordering such
		// a call silently drops every registration from the skipped stage onward.
		RegisterFunctionTypes1();
	}

	/// <summary>
	/// Stage 1 has twenty registrations, running from BeachClubChatContents through the first part
	/// of BeachClubFeaturedContents.
	/// </summary>
	void RegisterFunctionTypes1()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 1");
        DelegateSupport.RegisterFunctionType<BeachClubChatContents, Friend>();
        DelegateSupport.RegisterFunctionType<BeachClubChatContents, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubChatContents, System.String>();
        DelegateSupport.RegisterActionType<BeachClubChatContents>();
        DelegateSupport.RegisterActionType<BeachClubChatInputDialogUnity>();
        DelegateSupport.RegisterFunctionType<BeachClubChatJoin, System.String>();
        DelegateSupport.RegisterActionType<BeachClubChatJoin>();
        DelegateSupport.RegisterFunctionType<BeachClubChatTile, Friend>();
        DelegateSupport.RegisterFunctionType<BeachClubChatTile, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubChatTile, System.String>();
        DelegateSupport.RegisterActionType<BeachClubChatTile>();
        DelegateSupport.RegisterFunctionType<BeachClubCreateContents, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubCreateContents, System.String>();
        DelegateSupport.RegisterActionType<BeachClubCreateContents>();
        DelegateSupport.RegisterFunctionType<BeachClubDialog, AllianceInfo>();
        // A nested type is written with its qualified name, here BeachClubDialog.ViewState, so the
        // owner's own nested type becomes the second type argument.
        DelegateSupport.RegisterFunctionType<BeachClubDialog, BeachClubDialog.ViewState>();
        DelegateSupport.RegisterFunctionType<BeachClubDialog, System.Boolean>();
        DelegateSupport.RegisterActionType<BeachClubDialog>();
        DelegateSupport.RegisterFunctionType<BeachClubFeaturedContents, AllianceInfo[]>();
        DelegateSupport.RegisterFunctionType<BeachClubFeaturedContents, BeachClubFeaturedContents.ViewState>();
		// BeachClubFeaturedContents is split across stages: its AllianceInfo[] and ViewState pairs
		// are registered here, and its single-type call is the first statement of the next stage.
		// Moving a stage boundary must keep all three calls somewhere in the chain.
		RegisterFunctionTypes2();
	}

	void RegisterFunctionTypes2()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 2");
        // Completes BeachClubFeaturedContents, whose two-type pairs ended stage 1.
        DelegateSupport.RegisterActionType<BeachClubFeaturedContents>();
        DelegateSupport.RegisterFunctionType<BeachClubHelpChatTile, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubHelpChatTile, System.String>();
        DelegateSupport.RegisterActionType<BeachClubHelpChatTile>();
        DelegateSupport.RegisterFunctionType<BeachClubInfoCell, AllianceInfo>();
        DelegateSupport.RegisterFunctionType<BeachClubInfoCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubInfoCell, System.String>();
        DelegateSupport.RegisterActionType<BeachClubInfoCell>();
        DelegateSupport.RegisterFunctionType<BeachClubInfoContents, AllianceInfo>();
        DelegateSupport.RegisterFunctionType<BeachClubInfoContents, BeachClubInfoContents.ViewState>();
        DelegateSupport.RegisterFunctionType<BeachClubInfoContents, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubInfoContents, System.String>();
        DelegateSupport.RegisterActionType<BeachClubInfoContents>();
        DelegateSupport.RegisterFunctionType<BeachClubJoinContents, AllianceInfo[]>();
        DelegateSupport.RegisterFunctionType<BeachClubJoinContents, BeachClubJoinContents.ViewState>();
        DelegateSupport.RegisterFunctionType<BeachClubJoinContents, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubJoinContents, System.String>();
        DelegateSupport.RegisterActionType<BeachClubJoinContents>();
        DelegateSupport.RegisterFunctionType<BeachClubMemberInfoCell, Friend>();
        DelegateSupport.RegisterFunctionType<BeachClubMemberInfoCell, System.Boolean>();
		RegisterFunctionTypes3();
	}

	void RegisterFunctionTypes3()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 3");
        // Continues BeachClubMemberInfoCell, whose Friend and bool pairs ended stage 2. Stage
        // boundaries fall wherever the twenty calls run out, not at type boundaries.
        DelegateSupport.RegisterFunctionType<BeachClubMemberInfoCell, System.Int32>();
        DelegateSupport.RegisterFunctionType<BeachClubMemberInfoCell, System.String>();
        DelegateSupport.RegisterActionType<BeachClubMemberInfoCell>();
        DelegateSupport.RegisterFunctionType<BeachClubSearchFiltersDialog, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubSearchFiltersDialog, System.String>();
        DelegateSupport.RegisterActionType<BeachClubSearchFiltersDialog>();
        DelegateSupport.RegisterFunctionType<BeachClubSelectFlagCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BeachClubSelectFlagCell, System.String>();
        DelegateSupport.RegisterActionType<BeachClubSelectFlagCell>();
        DelegateSupport.RegisterFunctionType<BeachClubSelectFlagDialog, System.Int32>();
        // Arrays count as distinct second arguments, so BeachClubSelectFlagDialog gets two
        // separate pairs: one with int and one with int[].
        DelegateSupport.RegisterFunctionType<BeachClubSelectFlagDialog, System.Int32[]>();
        DelegateSupport.RegisterActionType<BeachClubSelectFlagDialog>();
        DelegateSupport.RegisterFunctionType<BeachClubSystemChatTile, System.String>();
        DelegateSupport.RegisterFunctionType<BoostMOTDViewModel, MotdMainDialog>();
        // Most message-of-the-day view models in the chain follow one shape: pairs with
        // MotdMainDialog and ProtoMotd plus a single-type call, as BoostMOTDViewModel does here.
        // AddFriendsMOTD is the exception, with only the single-type call.
        DelegateSupport.RegisterFunctionType<BoostMOTDViewModel, ProtoMotd>();
        DelegateSupport.RegisterActionType<BoostMOTDViewModel>();
        // BoostRewardListViewModel gets a single ProtoBoost[] pair and no single-type call.
        // BoostRewardViewModel below likewise has only two-type calls.
        DelegateSupport.RegisterFunctionType<BoostRewardListViewModel, ProtoBoost[]>();
        DelegateSupport.RegisterFunctionType<BoostRewardViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BoostRewardViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<BoostRewardViewModel, System.String>();
		RegisterFunctionTypes4();
	}

	void RegisterFunctionTypes4()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 4");
        DelegateSupport.RegisterFunctionType<BoostSlotViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BoostSlotViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<BoostSlotViewModel, System.String>();
        DelegateSupport.RegisterActionType<BoostSlotViewModel>();
        DelegateSupport.RegisterFunctionType<BoostViewModel, Boost>();
        DelegateSupport.RegisterFunctionType<BoostViewModel, ProtoBoost[]>();
        DelegateSupport.RegisterFunctionType<BoostViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BoostViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<BoostViewModel, System.String>();
        DelegateSupport.RegisterFunctionType<BoostViewModel, System.String[]>();
        DelegateSupport.RegisterActionType<BoostViewModel>();
        // BuyPageTab.PageType, nested in BuyPageTab, is paired here with BuyPageCard and in stage
        // 5 with BuyPageDialog, so the second type need not belong to the owner.
        DelegateSupport.RegisterFunctionType<BuyPageCard, BuyPageTab.PageType>();
        DelegateSupport.RegisterFunctionType<BuyPageCard, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BuyPageCard, System.Int32>();
        DelegateSupport.RegisterFunctionType<BuyPageCard, System.String>();
        DelegateSupport.RegisterFunctionType<BuyPageCard, System.String[]>();
        DelegateSupport.RegisterActionType<BuyPageCard>();
        // Engine types can also be the second argument, as UnityEngine.Color is here. It comes
        // after BuyPageCard's single-type call rather than before it.
        DelegateSupport.RegisterFunctionType<BuyPageCard, UnityEngine.Color>();
        DelegateSupport.RegisterFunctionType<BuyPageCardMOTD, MotdMainDialog>();
        DelegateSupport.RegisterFunctionType<BuyPageCardMOTD, ProtoMotd>();
		RegisterFunctionTypes5();
	}

	void RegisterFunctionTypes5()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 5");
        DelegateSupport.RegisterActionType<BuyPageCardMOTD>();
        DelegateSupport.RegisterFunctionType<BuyPageDialog, BuyPageTab.PageType>();
        DelegateSupport.RegisterFunctionType<BuyPageDialog, System.Boolean>();
        DelegateSupport.RegisterFunctionType<BuyPageDialog, System.String>();
        // BuyPagePanel is given only ProtoInAppPurchase[] and bool pairs, with no single-type
        // call.
        DelegateSupport.RegisterFunctionType<BuyPagePanel, ProtoInAppPurchase[]>();
        DelegateSupport.RegisterFunctionType<BuyPagePanel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<ConsumablesMOTD, MotdMainDialog>();
        DelegateSupport.RegisterFunctionType<ConsumablesMOTD, ProtoMotd>();
        DelegateSupport.RegisterFunctionType<ConsumablesMOTD, System.Int32[]>();
        DelegateSupport.RegisterFunctionType<ConsumablesMOTD, System.String>();
        DelegateSupport.RegisterFunctionType<ConsumablesMOTD, System.String[]>();
        DelegateSupport.RegisterActionType<ConsumablesMOTD>();
        // CraftingDialog's second types mix an array (CraftingQueueSlotModel[]), primitives and a
        // plain class (WorkshopCollect). WorkshopCollect is registered after the single-type call.
        DelegateSupport.RegisterFunctionType<CraftingDialog, CraftingQueueSlotModel[]>();
        DelegateSupport.RegisterFunctionType<CraftingDialog, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CraftingDialog, System.Int32>();
        DelegateSupport.RegisterFunctionType<CraftingDialog, System.String>();
        DelegateSupport.RegisterActionType<CraftingDialog>();
        DelegateSupport.RegisterFunctionType<CraftingDialog, WorkshopCollect>();
        DelegateSupport.RegisterFunctionType<CraftingQueueSlotViewModel, CraftingQueueSlotModel>();
        // CraftingQueueSlotModel.STATE, nested in the model, is paired with the slot view model
        // rather than with the model itself.
        DelegateSupport.RegisterFunctionType<CraftingQueueSlotViewModel, CraftingQueueSlotModel.STATE>();
		RegisterFunctionTypes6();
	}

	void RegisterFunctionTypes6()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 6");
        DelegateSupport.RegisterFunctionType<CraftingQueueSlotViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CraftingQueueSlotViewModel, System.Single>();
        DelegateSupport.RegisterFunctionType<CraftingQueueSlotViewModel, System.String>();
        DelegateSupport.RegisterActionType<CraftingQueueSlotViewModel>();
        // ProtoCritterHabitat.UI_BACKGROUND is used as the second type for several critter cells
        // and dialogs in this stage and the next. Each pairing is a separate call, one per owner
        // type.
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsAttractsCell, ProtoCritterHabitat.UI_BACKGROUND>();
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsAttractsCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsAttractsCell, System.String>();
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsCell, ProtoCritter[]>();
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsCell, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsCell, System.String>();
        DelegateSupport.RegisterActionType<CritterBuyTreatsCell>();
        DelegateSupport.RegisterFunctionType<CritterBuyTreatsDialog, System.String[]>();
        DelegateSupport.RegisterActionType<CritterBuyTreatsDialog>();
        DelegateSupport.RegisterFunctionType<CritterCenterDialog, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterCenterDialog, System.Int32>();
        DelegateSupport.RegisterActionType<CritterCenterDialog>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCard, ProtoCritter.RARITY>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCard, ProtoCritterHabitat.UI_BACKGROUND>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCard, System.Boolean>();
		RegisterFunctionTypes7();
	}

	void RegisterFunctionTypes7()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 7");
        DelegateSupport.RegisterFunctionType<CritterCollectionCard, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCard, System.String>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCard, System.String[]>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCell, ProtoCritter.RARITY>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCell, ProtoCritterHabitat.UI_BACKGROUND>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterCollectionCell, System.String>();
        DelegateSupport.RegisterActionType<CritterCollectionCell>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, CritterCollectionCellModel[]>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, CritterHabitatCellModel[]>();
        // Second types may come from an outside namespace. Here a localizer token interface is
        // paired with CritterCollectionDialog, and the same interface is paired with three more
        // owners in later stages.
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, ProtoCritter>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, ProtoCritterHabitat.UI_BACKGROUND>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, System.String>();
        DelegateSupport.RegisterFunctionType<CritterCollectionDialog, System.String[]>();
        DelegateSupport.RegisterActionType<CritterCollectionDialog>();
        DelegateSupport.RegisterFunctionType<CritterDropCell, System.String>();
        DelegateSupport.RegisterFunctionType<CritterHabitatCell, System.Boolean>();
		RegisterFunctionTypes8();
	}

	void RegisterFunctionTypes8()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 8");
        DelegateSupport.RegisterFunctionType<CritterHabitatCell, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterHabitatCell, System.String>();
        DelegateSupport.RegisterActionType<CritterHabitatCell>();
        DelegateSupport.RegisterFunctionType<CritterHabitatFeedCell, ProtoCritterHabitat>();
        DelegateSupport.RegisterFunctionType<CritterHabitatFeedCell, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterHabitatFeedCell, System.String>();
        DelegateSupport.RegisterFunctionType<CritterHabitatFeedWindow, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterHabitatFeedWindow, System.Int32>();
        DelegateSupport.RegisterActionType<CritterHabitatFeedWindow>();
        // System.Object[] is accepted as a second argument just like typed arrays. Both
        // CritterHabitatLevelCell and CritterHabitatLevelupDialog use it.
        DelegateSupport.RegisterFunctionType<CritterHabitatLevelCell, System.Object[]>();
        DelegateSupport.RegisterFunctionType<CritterHabitatLevelCell, System.String>();
        DelegateSupport.RegisterFunctionType<CritterHabitatLevelupDialog, Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken>();
        DelegateSupport.RegisterFunctionType<CritterHabitatLevelupDialog, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterHabitatLevelupDialog, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterHabitatLevelupDialog, System.Object[]>();
        DelegateSupport.RegisterFunctionType<CritterHabitatLevelupDialog, System.String>();
        // CritterHabitatVisualController has four pairs in this stage, and its string pair and
        // single-type call open stage 9.
        DelegateSupport.RegisterFunctionType<CritterHabitatVisualController, CritterHabitatState>();
        DelegateSupport.RegisterFunctionType<CritterHabitatVisualController, CritterHabitatVisualController.VisualState>();
        DelegateSupport.RegisterFunctionType<CritterHabitatVisualController, FastFinishParams>();
        DelegateSupport.RegisterFunctionType<CritterHabitatVisualController, System.Boolean>();
		RegisterFunctionTypes9();
	}

	void RegisterFunctionTypes9()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 9");
        DelegateSupport.RegisterFunctionType<CritterHabitatVisualController, System.String>();
        DelegateSupport.RegisterActionType<CritterHabitatVisualController>();
        DelegateSupport.RegisterFunctionType<CritterLevelupHeartCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterMissionTaskCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CritterMissionTaskCell, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterMissionTaskCell, System.String>();
        DelegateSupport.RegisterActionType<CritterMissionTaskCell>();
        DelegateSupport.RegisterFunctionType<CritterNewCard, ProtoCritter.RARITY>();
        DelegateSupport.RegisterFunctionType<CritterNewCard, System.String>();
        DelegateSupport.RegisterActionType<CritterNewCard>();
        DelegateSupport.RegisterFunctionType<CritterPhotoViewModel, Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken>();
        DelegateSupport.RegisterFunctionType<CritterPhotoViewModel, System.String>();
        DelegateSupport.RegisterActionType<CritterPhotoViewModel>();
        DelegateSupport.RegisterFunctionType<CritterRewardCell, System.Int32>();
        DelegateSupport.RegisterFunctionType<CritterRewardCell, System.String>();
        DelegateSupport.RegisterFunctionType<CrittersActiveOrderboardViewModel, ItemReward[]>();
        // CrittersEUMOTD spans a stage boundary. Its CritterCenter, MotdMainDialog, ProtoMotd and
        // bool pairs are here, and its int, float and single-type calls open stage 10, for seven
        // calls in all.
        DelegateSupport.RegisterFunctionType<CrittersEUMOTD, CritterCenter>();
        DelegateSupport.RegisterFunctionType<CrittersEUMOTD, MotdMainDialog>();
        DelegateSupport.RegisterFunctionType<CrittersEUMOTD, ProtoMotd>();
        DelegateSupport.RegisterFunctionType<CrittersEUMOTD, System.Boolean>();
		RegisterFunctionTypes10();
	}

	void RegisterFunctionTypes10()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 10");
        DelegateSupport.RegisterFunctionType<CrittersEUMOTD, System.Int32>();
        DelegateSupport.RegisterFunctionType<CrittersEUMOTD, System.Single>();
        DelegateSupport.RegisterActionType<CrittersEUMOTD>();
        DelegateSupport.RegisterFunctionType<CrittersOrderboardViewModel, ItemReward[]>();
        DelegateSupport.RegisterFunctionType<CrittersOrderboardViewModel, System.Boolean>();
        DelegateSupport.RegisterActionType<CrittersOrderboardViewModel>();
        // The nested CritterHabitatVisualController.VisualState is also paired with a different
        // owner, CritterVisualController.
        DelegateSupport.RegisterFunctionType<CritterVisualController, CritterHabitatVisualController.VisualState>();
        DelegateSupport.RegisterFunctionType<CritterVisualController, ProtoCritter>();
        DelegateSupport.RegisterFunctionType<CritterVisualController, System.String>();
        DelegateSupport.RegisterFunctionType<CropHarvestCell, System.String>();
        DelegateSupport.RegisterFunctionType<CropSeedCell, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CropSeedCell, System.Int32>();
        DelegateSupport.RegisterFunctionType<CropSeedCell, System.String>();
        DelegateSupport.RegisterFunctionType<CropSeedWindow, System.Boolean>();
        DelegateSupport.RegisterActionType<CropSeedWindow>();
        DelegateSupport.RegisterFunctionType<CruiseShipClubGoalViewModel, System.Boolean>();
        // Constructed generic types are written out in full, such as this List of leaderboard
        // player data. Each distinct constructed type is its own second argument, so List<X> and
        // X[] would be separate registrations.
        DelegateSupport.RegisterFunctionType<CruiseShipClubGoalViewModel, System.Collections.Generic.List<Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData>>();
        DelegateSupport.RegisterFunctionType<CruiseShipClubGoalViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipClubGoalViewModel, System.Single>();
        DelegateSupport.RegisterFunctionType<CruiseShipClubGoalViewModel, System.String>();
		RegisterFunctionTypes11();
	}

	void RegisterFunctionTypes11()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 11");
        DelegateSupport.RegisterActionType<CruiseShipClubGoalViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipExcursionRewardViewModel, BaseReward[]>();
        DelegateSupport.RegisterActionType<CruiseShipExcursionRewardViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipExcursionViewModel, System.Boolean>();
        // CruiseShipExcursionViewModel is registered with two different List types plus int and
        // long. The int pair and the long pair are separate registrations, and neither covers the
        // other.
        DelegateSupport.RegisterFunctionType<CruiseShipExcursionViewModel, System.Collections.Generic.List<CruiseShipActiveMemberModel>>();
        DelegateSupport.RegisterFunctionType<CruiseShipExcursionViewModel, System.Collections.Generic.List<VisitorSlotModel>>();
        DelegateSupport.RegisterFunctionType<CruiseShipExcursionViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipExcursionViewModel, System.Int64>();
        DelegateSupport.RegisterFunctionType<CruiseShipExcursionViewModel, System.String>();
        DelegateSupport.RegisterFunctionType<CruiseShipFinalStatCellViewModel, Friend>();
        DelegateSupport.RegisterFunctionType<CruiseShipFinalStatCellViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipFinalStatCellViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipGameboardViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipGameboardViewModel, System.String>();
        DelegateSupport.RegisterActionType<CruiseShipGameboardViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipHUDButtonViewModel, System.Boolean>();
        DelegateSupport.RegisterActionType<CruiseShipHUDButtonViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipIntroMotdViewModel, MotdMainDialog>();
        DelegateSupport.RegisterFunctionType<CruiseShipIntroMotdViewModel, ProtoMotd>();
        DelegateSupport.RegisterActionType<CruiseShipIntroMotdViewModel>();
		RegisterFunctionTypes12();
	}

	void RegisterFunctionTypes12()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 12");
        DelegateSupport.RegisterFunctionType<CruiseShipMainViewModel, System.Boolean>();
        DelegateSupport.RegisterActionType<CruiseShipMainViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipMeterRewardCellViewModel, Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken>();
        DelegateSupport.RegisterFunctionType<CruiseShipMeterRewardCellViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipMeterRewardCellViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipMeterRewardCellViewModel, System.String>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderboardDialogViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderboardDialogViewModel, System.Collections.Generic.List<CruiseShipOrderModel>>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderboardDialogViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderboardDialogViewModel, System.String>();
        DelegateSupport.RegisterActionType<CruiseShipOrderboardDialogViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderCellViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderCellViewModel, System.Collections.Generic.List<OrderTask>>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderCellViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderCellViewModel, System.Int64>();
        DelegateSupport.RegisterFunctionType<CruiseShipOrderCellViewModel, System.String>();
        DelegateSupport.RegisterActionType<CruiseShipOrderCellViewModel>();
        DelegateSupport.RegisterActionType<CruiseShipRewardCellViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsPhase1ViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsPhase1ViewModel, System.Int32>();
		RegisterFunctionTypes13();
	}

	void RegisterFunctionTypes13()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 13");
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsPhase1ViewModel, System.Single>();
        DelegateSupport.RegisterActionType<CruiseShipRewardsPhase1ViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsPhase2ViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsPhase2ViewModel, System.Collections.Generic.List<Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData>>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsPhase2ViewModel, System.Int32>();
        DelegateSupport.RegisterActionType<CruiseShipRewardsPhase2ViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsViewModel, System.Boolean>();
        // Nested generics work the same way: a Dictionary from string to int here, and in stage 14
        // a List of KeyValuePair of ItemReward and bool.
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsViewModel, System.Collections.Generic.Dictionary<System.String, System.Int32>>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsViewModel, System.Collections.Generic.List<Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData>>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipRewardsViewModel, System.Single>();
        DelegateSupport.RegisterActionType<CruiseShipRewardsViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipStatsViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipStatsViewModel, System.Collections.Generic.List<CruiseShipActiveMemberModel>>();
        DelegateSupport.RegisterFunctionType<CruiseShipStatsViewModel, System.Collections.Generic.List<CruiseShipOrderModel>>();
        DelegateSupport.RegisterActionType<CruiseShipStatsViewModel>();
        DelegateSupport.RegisterFunctionType<CruiseShipTopContributorDialogViewModel, System.Collections.Generic.List<Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData>>();
        DelegateSupport.RegisterFunctionType<CruiseShipTopContributorViewModel, Friend>();
        DelegateSupport.RegisterFunctionType<CruiseShipTopContributorViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipTopContributorViewModel, System.Int32>();
		RegisterFunctionTypes14();
	}

	void RegisterFunctionTypes14()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 14");
        DelegateSupport.RegisterFunctionType<CruiseShipTopContributorViewModel, System.String>();
        DelegateSupport.RegisterFunctionType<CruiseShipUpdateableOrderViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipUpdateableOrderViewModel, System.Collections.Generic.List<ItemReward>>();
        DelegateSupport.RegisterFunctionType<CruiseShipUpdateableOrderViewModel, System.Collections.Generic.List<OrderTask>>();
        DelegateSupport.RegisterFunctionType<CruiseShipUpdateableOrderViewModel, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipUpdateableOrderViewModel, System.Int64>();
        DelegateSupport.RegisterFunctionType<CruiseShipUpdateableOrderViewModel, System.String>();
        DelegateSupport.RegisterActionType<CruiseShipUpdateableOrderViewModel>();
        // CruiseShipViewModelBase is paired here with eight second types, from CruiseShip through
        // string, and gets no single-type call in the chain.
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, CruiseShip>();
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, System.Boolean>();
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, System.Collections.Generic.List<ItemReward>>();
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<ItemReward, System.Boolean>>>();
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, System.Int32>();
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, System.Int64>();
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, System.Single>();
        DelegateSupport.RegisterFunctionType<CruiseShipViewModelBase, System.String>();
        DelegateSupport.RegisterFunctionType<DragonMerchantCompleteViewModel, System.Boolean>();
        DelegateSupport.RegisterFunctionType<DragonMerchantCompleteViewModel, System.Collections.Generic.List<Friend>>();
        DelegateSupport.RegisterActionType<DragonMerchantCompleteViewModel>();
        DelegateSupport.RegisterFunctionType<DragonMerchantHelpCard, Friend>();
		// Hands off to RegisterFunctionTypes15. The remaining stages still run inside the same
		// Awake call, before Start creates the caching thread.
		RegisterFunctionTypes15();
	}
}
