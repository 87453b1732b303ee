/*
 * Registers pairings of this game's view-model and component types with DelegateSupport: function
 * entries pair a declaring type with a result type, and action entries name a type alone. The work
 * is a chain of numbered methods, 44 through 54. Each one leaves a Crittercism breadcrumb, makes
 * its registrations and then calls the next, so entering at 44 runs every later method in order on
 * one call stack. Every method except the last holds exactly twenty registrations, so one type's
 * entries can be split across two methods. The class keeps no state of its own here; every
 * registration goes to DelegateSupport.
 */
using Wellezo.Core.Util;
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using Wellezo.Core;
using Facebook.Unity;

public partial class ViewModelCacheManager : MonoBehaviour
{
	/// <summary>
	/// Running this method also runs 45 through 54, because each method ends by calling the next
	/// one. It does not return until all later methods have finished.
	/// </summary>
	void RegisterFunctionTypes44 ()
	{
		// The breadcrumb is left before any registration. If one of the calls below throws, the
		// latest breadcrumb names this method as the one that was running.
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 44");
		// A function registration takes two generic arguments: the declaring type and the result
		// type. Here UpdateableOrderDetailViewModel gets float and string result entries, and its
		// action entry follows two lines down.
		DelegateSupport.RegisterFunctionType<UpdateableOrderDetailViewModel, float> ();
		DelegateSupport.RegisterFunctionType<UpdateableOrderDetailViewModel, string> ();
		// An action registration takes only the declaring type, with no result type.
		DelegateSupport.RegisterActionType<UpdateableOrderDetailViewModel> ();
		DelegateSupport.RegisterFunctionType<VisitorExcursionCellViewModel, bool> ();
		// A constructed generic result type such as List<OrderTask> is written out in full. It
		// counts as its own entry, apart from any OrderTask or OrderTask[] entry elsewhere.
		DelegateSupport.RegisterFunctionType<VisitorExcursionCellViewModel, System.Collections.Generic.List<OrderTask>> ();
		DelegateSupport.RegisterFunctionType<VisitorExcursionCellViewModel, int> ();
		DelegateSupport.RegisterFunctionType<VisitorExcursionCellViewModel, string> ();
		DelegateSupport.RegisterActionType<VisitorExcursionCellViewModel> ();
		DelegateSupport.RegisterFunctionType<VisitorExcursionCellViewModel, UnityEngine.GameObject> ();
		// A nested type, VisitorSlotModel.VisitorSlotState, is used as a result type in the same
		// way as the primitives above.
		DelegateSupport.RegisterFunctionType<VisitorExcursionCellViewModel, VisitorSlotModel.VisitorSlotState> ();
		DelegateSupport.RegisterFunctionType<VisitorGameboardViewModel, Order> ();
		DelegateSupport.RegisterFunctionType<VisitorGameboardViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<VisitorGameboardViewModel, int> ();
		DelegateSupport.RegisterFunctionType<VisitorGameboardViewModel, string> ();
		DelegateSupport.RegisterActionType<VisitorGameboardViewModel> ();
		DelegateSupport.RegisterFunctionType<VisitorGameboardViewModel, UnityEngine.GameObject> ();
		DelegateSupport.RegisterFunctionType<VisitorGameboardViewModel, VisitorSlotModel> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestItemCellViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestItemCellViewModel, int> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestItemCellViewModel, string> ();
		// This call comes after the twentieth registration, so VisitorRequestItemCellViewModel is
		// split: its bool, int and string entries stay here, and its action entry opens method 45.
		// If a call above throws, the chain stops here and 45 through 54 never run.
		RegisterFunctionTypes45 ();
	}

	/// <summary>
	/// Second link in the chain. In this file it is reached only from 44, and it ends by continuing
	/// to 46.
	/// </summary>
	void RegisterFunctionTypes45 ()
	{
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 45");
		// Finishes VisitorRequestItemCellViewModel, whose function entries are at the end of
		// method 44.
		DelegateSupport.RegisterActionType<VisitorRequestItemCellViewModel> ();
		// VisitorRequestViewModel has two array result types, ItemReward[] and OrderTask[].
		// Together with bool, int, long, string and GameObject, that makes eight function entries
		// plus one action entry.
		DelegateSupport.RegisterFunctionType<VisitorRequestViewModel, ItemReward[]> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestViewModel, OrderTask[]> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestViewModel, int> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestViewModel, long> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestViewModel, string> ();
		DelegateSupport.RegisterActionType<VisitorRequestViewModel> ();
		DelegateSupport.RegisterFunctionType<VisitorRequestViewModel, UnityEngine.GameObject> ();
		DelegateSupport.RegisterFunctionType<VisitorRewardItemCellViewModel, int> ();
		DelegateSupport.RegisterFunctionType<VisitorRewardItemCellViewModel, string> ();
		// VisitorTrashOrderViewModel gets only an action entry and no function result types.
		DelegateSupport.RegisterActionType<VisitorTrashOrderViewModel> ();
		DelegateSupport.RegisterFunctionType<WatchToEarnGameBoardProp, bool> ();
		DelegateSupport.RegisterActionType<WatchToEarnGameBoardProp> ();
		DelegateSupport.RegisterFunctionType<WCTournament_BuffsViewModel, RewardReel[]> ();
		// WCTournament_LastWeekResultViewModel's five entries bring this method to twenty, so the
		// hand-off follows them directly.
		DelegateSupport.RegisterFunctionType<WCTournament_LastWeekResultViewModel, BaseLeaderboardMember[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LastWeekResultViewModel, ProtoLeague> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LastWeekResultViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LastWeekResultViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LastWeekResultViewModel, string> ();
		// Hands over to 46 after twenty registrations, the same size as every method except the
		// last.
		RegisterFunctionTypes46 ();
	}

	void RegisterFunctionTypes46 ()
	{
		// The breadcrumb is left before this method's twenty registrations, so a failure here can
		// be told apart from one in 45.
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 46");
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMember_RewardViewModel, bool> ();
		// object is registered as a result type like any other, as a generic argument distinct
		// from string or bool.
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMember_RewardViewModel, object> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMember_RewardViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, Friend> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, ProtoBoost[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, string[]> ();
		DelegateSupport.RegisterActionType<WCTournament_LeaderboardMemberViewModel> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, UnityEngine.GameObject> ();
		// The result type is an array of a type nested in another view model. The same
		// RewardInfo[] is registered again for WCTournament_MainViewModel and
		// WeeklyChallengeEventV2_ProgressViewModel, each time paired with a different declaring
		// type.
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardMemberViewModel, WCTournament_LeaderboardMemberViewModel.PlayerType> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, BaseLeaderboardMember[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, PeriodicLeaderboard> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, ProtoLeague> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, System.Collections.Generic.List<string>> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, string> ();
		// WCTournament_LeaderboardViewModel is split at this call: seven of its entries are above,
		// and its GameObject entry is the first line of 47.
		RegisterFunctionTypes47 ();
	}

	void RegisterFunctionTypes47 ()
	{
		// Breadcrumb for method 47, left before it finishes the leaderboard entries carried over
		// from 46.
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 47");
		DelegateSupport.RegisterFunctionType<WCTournament_LeaderboardViewModel, UnityEngine.GameObject> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueCellViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueCellViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaguePromoteViewModel, BaseReward[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaguePromoteViewModel, ProtoLeague> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaguePromoteViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaguePromoteViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeaguePromoteViewModel, string> ();
		DelegateSupport.RegisterActionType<WCTournament_LeaguePromoteViewModel> ();
		// ILocalizerToken is written with its full namespace even though that namespace is
		// imported above. Both forms name the same type.
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueRewardViewModel, Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueRewardViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueRewardViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueTabViewModel, BaseReward[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueTabViewModel, ProtoLeague> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueTabViewModel, ProtoRealLeague[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueTabViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueTabViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueTabViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WCTournament_LeagueTabViewModel, string[]> ();
		DelegateSupport.RegisterActionType<WCTournament_LeagueTabViewModel> ();
		// Moves on to 48 after twenty entries. WCTournament_LeagueTabViewModel ends exactly at the
		// boundary, so no type is split here.
		RegisterFunctionTypes48 ();
	}

	void RegisterFunctionTypes48 ()
	{
		// Breadcrumb for method 48, which opens with WCTournament_MainViewModel.
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 48");
		DelegateSupport.RegisterFunctionType<WCTournament_MainViewModel, ProtoLeague> ();
		DelegateSupport.RegisterFunctionType<WCTournament_MainViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_MainViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_MainViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WCTournament_MainViewModel, WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelSlotViewModel, Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelSlotViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelSlotViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelSlotViewModel, string> ();
		DelegateSupport.RegisterActionType<WCTournament_ReelSlotViewModel> ();
		// WCTournament_ReelViewModel registers both IViewableReward and IViewableReward[], and
		// both bool and bool[]. An element type and its array are different generic arguments, so
		// each pair is its own entry.
		DelegateSupport.RegisterFunctionType<WCTournament_ReelViewModel, IViewableReward> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelViewModel, IViewableReward[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelViewModel, bool[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_ReelViewModel, string> ();
		DelegateSupport.RegisterActionType<WCTournament_ReelViewModel> ();
		DelegateSupport.RegisterFunctionType<WCTournament_RewardViewModel, BaseLeaderboardMember[]> ();
		DelegateSupport.RegisterFunctionType<WCTournament_RewardViewModel, PeriodicLeaderboard> ();
		DelegateSupport.RegisterFunctionType<WCTournament_RewardViewModel, ProtoLeague> ();
		// WCTournament_RewardViewModel is split here, with three entries above and four more at
		// the start of 49.
		RegisterFunctionTypes49 ();
	}

	void RegisterFunctionTypes49 ()
	{
		// Breadcrumb for method 49, left before the rest of WCTournament_RewardViewModel's
		// entries.
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 49");
		DelegateSupport.RegisterFunctionType<WCTournament_RewardViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WCTournament_RewardViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WCTournament_RewardViewModel, float> ();
		DelegateSupport.RegisterFunctionType<WCTournament_RewardViewModel, string> ();
		// WCTournament_ScoreHistoryViewModel has a single int entry and no action entry.
		DelegateSupport.RegisterFunctionType<WCTournament_ScoreHistoryViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_GEM_MainViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_GEM_MainViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_GEM_MainViewModel, float> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_GEM_MainViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_GEM_MainViewModel> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_IntroMOTDViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_IntroMOTDViewModel> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_NewChallengeMOTDViewModel, bool> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_NewChallengeMOTDViewModel> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressMOTDViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressMOTDViewModel, int[]> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressMOTDViewModel, long> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressMOTDViewModel, float> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressMOTDViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_ProgressMOTDViewModel> ();
		// Continues to 50. WeeklyChallengeEventV2_ProgressMOTDViewModel ends at the boundary, so
		// nothing is split.
		RegisterFunctionTypes50 ();
	}

	void RegisterFunctionTypes50 ()
	{
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 50");
		// An interface, IEventTypeV2Context, is used as a result type in the same way as the
		// concrete types registered elsewhere.
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, IEventTypeV2Context> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, ProtoLeague> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, int[]> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, long> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, float> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_ProgressViewModel> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_ProgressViewModel, WCTournament_LeaderboardMember_RewardViewModel.RewardInfo[]> ();
		// ProtoData and ProtoInventoryItem are two separate result types for this cell view model,
		// and each has its own entry.
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardCellViewModel, ProtoData> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardCellViewModel, ProtoInventoryItem> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardCellViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardCellViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardCellViewModel, UnityEngine.GameObject> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardViewModel, float> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_RatingsRewardViewModel> ();
		// Continues to 51. WeeklyChallengeEventV2_RatingsRewardViewModel is split, and its
		// EventContext entry opens the next method.
		RegisterFunctionTypes51 ();
	}

	void RegisterFunctionTypes51 ()
	{
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 51");
		// Finishes WeeklyChallengeEventV2_RatingsRewardViewModel. The nested result type
		// WeeklyChallengeEventV2Manager.EventContext comes up again below for the reward-scroll
		// and reward-slot view models.
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RatingsRewardViewModel, WeeklyChallengeEventV2Manager.EventContext> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardScrollViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardScrollViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardScrollViewModel, int[]> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardScrollViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_RewardScrollViewModel> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardScrollViewModel, WeeklyChallengeEventV2Manager.EventContext> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardSlotViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardSlotViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardSlotViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2_RewardSlotViewModel> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2_RewardSlotViewModel, WeeklyChallengeEventV2Manager.EventContext> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2BuildingViewModel, LeagueCategory> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2BuildingViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WeeklyChallengeEventV2BuildingViewModel, string> ();
		DelegateSupport.RegisterActionType<WeeklyChallengeEventV2BuildingViewModel> ();
		DelegateSupport.RegisterFunctionType<WholesalerActiveViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WholesalerActiveViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WholesalerActiveViewModel, long> ();
		DelegateSupport.RegisterFunctionType<WholesalerActiveViewModel, float> ();
		// WholesalerActiveViewModel is split: its four function entries are above, and its action
		// entry is the first line of 52.
		RegisterFunctionTypes52 ();
	}

	void RegisterFunctionTypes52 ()
	{
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 52");
		// Finishes WholesalerActiveViewModel, carried over from 51.
		DelegateSupport.RegisterActionType<WholesalerActiveViewModel> ();
		DelegateSupport.RegisterFunctionType<WholesalerBaseViewModel, bool> ();
		// object[] is an entry of its own, separate from the plain object result type registered
		// in method 46.
		DelegateSupport.RegisterFunctionType<WholesalerBaseViewModel, object[]> ();
		DelegateSupport.RegisterFunctionType<WholesalerBaseViewModel, string> ();
		DelegateSupport.RegisterFunctionType<WholesalerPhysicalViewModel, bool> ();
		DelegateSupport.RegisterActionType<WholesalerPhysicalViewModel> ();
		// A nested type of the declaring view model,
		// WholesalerPhysicalViewModel.WholeSalerDialogState, is used as its result type.
		DelegateSupport.RegisterFunctionType<WholesalerPhysicalViewModel, WholesalerPhysicalViewModel.WholeSalerDialogState> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitCellViewModel, SocialHelpButtonState> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitCellViewModel, SocialHelpRequestType> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitCellViewModel, bool> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitCellViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitCellViewModel, string> ();
		DelegateSupport.RegisterActionType<WholesalerVisitCellViewModel> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitViewModel, SocialHelpRequest[]> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitViewModel, float> ();
		DelegateSupport.RegisterFunctionType<WholesalerVisitViewModel, string> ();
		DelegateSupport.RegisterActionType<WholesalerVisitViewModel> ();
		DelegateSupport.RegisterFunctionType<WholesalerWaitViewModel, OrderTask[]> ();
		DelegateSupport.RegisterFunctionType<WholesalerWaitViewModel, int> ();
		DelegateSupport.RegisterFunctionType<WholesalerWaitViewModel, float> ();
		// WholesalerWaitViewModel is split: its action entry is the first line of 53.
		RegisterFunctionTypes53 ();
	}

	void RegisterFunctionTypes53 ()
	{
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 53");
		// Finishes WholesalerWaitViewModel, whose function entries are at the end of 52.
		DelegateSupport.RegisterActionType<WholesalerWaitViewModel> ();
		// WorkshopCollect has more entries than any other type in this file: twelve function
		// result types plus one action entry.
		DelegateSupport.RegisterFunctionType<WorkshopCollect, BlobSaveDictionary> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, FastFinishParams> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, ProtoWorkshop> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, bool> ();
		// An array of KeyValuePair<string, int>, written with its full namespace, counts as one
		// result type. The generic and array parts together form a single argument.
		DelegateSupport.RegisterFunctionType<WorkshopCollect, System.Collections.Generic.KeyValuePair<string, int>[]> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, System.Collections.Generic.List<CraftingJob>> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, int> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, long> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, string> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, string[]> ();
		DelegateSupport.RegisterActionType<WorkshopCollect> ();
		// WorkshopCollect.WorkshopUnlockedCallback, a type nested in WorkshopCollect, is
		// registered as its own result type.
		DelegateSupport.RegisterFunctionType<WorkshopCollect, WorkshopCollect.WorkshopUnlockedCallback> ();
		DelegateSupport.RegisterFunctionType<WorkshopCollect, WorkshopCollectState> ();
		DelegateSupport.RegisterFunctionType<WorkshopLockedPanel, bool> ();
		DelegateSupport.RegisterFunctionType<WorkshopLockedPanel, int> ();
		DelegateSupport.RegisterFunctionType<WorkshopLockedPanel, string> ();
		DelegateSupport.RegisterActionType<WorkshopLockedPanel> ();
		DelegateSupport.RegisterFunctionType<XPromoRewardDialogViewModel, int> ();
		DelegateSupport.RegisterFunctionType<XPromoRewardDialogViewModel, string> ();
		// Last hand-over. XPromoRewardDialogViewModel is split, with two function entries here and
		// the rest in 54.
		RegisterFunctionTypes54 ();
	}

	/// <summary>
	/// End of the chain. It makes only two registrations and calls nothing after them, so control
	/// returns back up through 53 to 44.
	/// </summary>
	void RegisterFunctionTypes54 ()
	{
		CrittercismAndroid.LeaveBreadcrumb ("Start of function 54");
		DelegateSupport.RegisterActionType<XPromoRewardDialogViewModel> ();
		// The result type is an array of a type nested in the same view model,
		// XPromoRewardDialogViewModel.XPromoReward.
		DelegateSupport.RegisterFunctionType<XPromoRewardDialogViewModel, XPromoRewardDialogViewModel.XPromoReward[]> ();
	}


}
