/*
 * Registers, through DelegateSupport, a fixed list of type pairings for classes whose names run
 * roughly from L to U. Each RegisterFunctionType call pairs one class with a second type argument,
 * and each RegisterActionType call names a single class. The work is split into
 * RegisterFunctionTypes29 through RegisterFunctionTypes43. Each of these leaves a numbered
 * breadcrumb with CrittercismAndroid, makes exactly twenty registration calls, then calls the next
 * method in the chain. Calling RegisterFunctionTypes29 therefore runs every block in order and
 * ends by calling RegisterFunctionTypes44. No fields are read or written, and the only value
 * passed anywhere is the breadcrumb text.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ViewModelCacheManager : MonoBehaviour
{
	/// <summary>
	/// Start of this file's chain. Because each method ends by calling the next, one call here
	/// performs blocks 29 through 43 and then hands off to RegisterFunctionTypes44. All the methods
	/// are private, so only code inside ViewModelCacheManager can start the chain.
	/// </summary>
	private void RegisterFunctionTypes29()
	{
		// The breadcrumb comes before any registration. If a call below throws or crashes, the
		// crash log's last breadcrumb reads "Start of function 29" and points at this block rather
		// than the previous one.
		CrittercismAndroid.LeaveBreadcrumb("Start of function 29");
		// A class is registered once for each distinct second type argument. This class gets three
		// function pairings (bool, long, string) and then one action registration.
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_PaidFrenzy_HUDButton_ViewModel,bool>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_PaidFrenzy_HUDButton_ViewModel,long>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_PaidFrenzy_HUDButton_ViewModel,string>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_PaidFrenzy_HUDButton_ViewModel>();
		// Second type arguments can be dialog or data classes, not just primitives. This class is
		// paired with MotdMainDialog, two ProtoLoginSeriesReward types and ProtoMotd.
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_PaidFrenzy_ViewModel,MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_PaidFrenzy_ViewModel,ProtoLoginSeriesReward_Date>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_PaidFrenzy_ViewModel,ProtoLoginSeriesReward_Reward>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_PaidFrenzy_ViewModel,ProtoMotd>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_PaidFrenzy_ViewModel,bool>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_Series_PaidFrenzy_ViewModel>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_ViewModel,ProtoLoginSeriesReward_Date>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_ViewModel,ProtoLoginSeriesReward_Reward>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_ViewModel,bool>();
		// A constructed generic such as List<ProtoLoginSeriesReward_Date> is a different type from
		// ProtoLoginSeriesReward_Date. That is why this class has both pairings, the plain Date
		// one above and this List one.
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_ViewModel,List<ProtoLoginSeriesReward_Date>>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_ViewModel,int>();
		DelegateSupport.RegisterFunctionType<LoginSeriesReward_Series_ViewModel,string>();
		DelegateSupport.RegisterActionType<LoginSeriesReward_Series_ViewModel>();
		// Not every class gets both kinds of registration. MarketBoostPurchaseConfirm has only
		// function pairings here, and MarketDecoLimit, next, has only an action registration.
		DelegateSupport.RegisterFunctionType<MarketBoostPurchaseConfirm,int>();
		DelegateSupport.RegisterFunctionType<MarketBoostPurchaseConfirm,string>();
		DelegateSupport.RegisterActionType<MarketDecoLimit>();
		// Chaining call. The breadcrumb for block 30 is left only after all twenty registrations
		// above have returned, so the last breadcrumb shows how far the chain got.
		RegisterFunctionTypes30();
	}
	/// <summary>
	/// Second block of the chain, reached only from RegisterFunctionTypes29. It has the same shape:
	/// breadcrumb, twenty registrations, then a call to the next block.
	/// </summary>
	private void RegisterFunctionTypes30()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 30");
		DelegateSupport.RegisterFunctionType<MillRecipeCell,bool>();
		DelegateSupport.RegisterFunctionType<MillRecipeCell,int>();
		DelegateSupport.RegisterFunctionType<MillRecipeCell,string>();
		// MillStage is paired with game-data types (FastFinishParams, MillStageState, ProtoMill,
		// ProtoMillRecipe) and with Dictionary<string,int>. That dictionary is its own type
		// argument, distinct from string or int.
		DelegateSupport.RegisterFunctionType<MillStage,FastFinishParams>();
		DelegateSupport.RegisterFunctionType<MillStage,MillStageState>();
		DelegateSupport.RegisterFunctionType<MillStage,ProtoMill>();
		DelegateSupport.RegisterFunctionType<MillStage,ProtoMillRecipe>();
		DelegateSupport.RegisterFunctionType<MillStage,bool>();
		DelegateSupport.RegisterFunctionType<MillStage,Dictionary<string,int>>();
		DelegateSupport.RegisterFunctionType<MillStage,int>();
		DelegateSupport.RegisterFunctionType<MillStage,string>();
		DelegateSupport.RegisterActionType<MillStage>();
		DelegateSupport.RegisterFunctionType<MotdRepopButton,bool>();
		DelegateSupport.RegisterFunctionType<MotdRepopButton,float>();
		DelegateSupport.RegisterActionType<MotdRepopButton>();
		// An array type such as LabelModel[] is a separate type argument too. MultilineViewModel
		// gets only this one pairing and no action registration.
		DelegateSupport.RegisterFunctionType<MultilineViewModel,LabelModel[]>();
		DelegateSupport.RegisterActionType<NameIslandDialog>();
		DelegateSupport.RegisterFunctionType<ObstacleClearCell,bool>();
		DelegateSupport.RegisterFunctionType<ObstacleClearCell,int>();
		DelegateSupport.RegisterFunctionType<ObstacleClearCell,string>();
		// Passes control to block 31 once this block's twenty calls are done.
		RegisterFunctionTypes31();
	}
	/// <summary>
	/// Third block. Its last three calls start the OrderDetailViewModel group, which carries on
	/// into the next block.
	/// </summary>
	private void RegisterFunctionTypes31()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 31");
		DelegateSupport.RegisterFunctionType<ObstacleClearWindow,ProtoObstacleClearingPart[]>();
		DelegateSupport.RegisterFunctionType<ObstacleClearWindow,bool>();
		// HashSet<GameObject> and GameObject, two calls down, are separate pairings for
		// ObstacleClearWindow. GameObject is the UnityEngine type imported at the top.
		DelegateSupport.RegisterFunctionType<ObstacleClearWindow,HashSet<GameObject>>();
		DelegateSupport.RegisterFunctionType<ObstacleClearWindow,int>();
		DelegateSupport.RegisterFunctionType<ObstacleClearWindow,GameObject>();
		DelegateSupport.RegisterFunctionType<OrderboardPhysicalViewModel,bool>();
		DelegateSupport.RegisterFunctionType<OrderboardPhysicalViewModel,string>();
		DelegateSupport.RegisterActionType<OrderboardPhysicalViewModel>();
		DelegateSupport.RegisterFunctionType<OrderboardViewModel,Orderboard>();
		DelegateSupport.RegisterFunctionType<OrderboardViewModel,OrderModel[]>();
		DelegateSupport.RegisterFunctionType<OrderboardViewModel,string>();
		DelegateSupport.RegisterActionType<OrderboardViewModel>();
		DelegateSupport.RegisterFunctionType<OrderCellPhysicalViewModel,bool>();
		DelegateSupport.RegisterActionType<OrderCellPhysicalViewModel>();
		DelegateSupport.RegisterFunctionType<OrderCellViewModel,bool>();
		DelegateSupport.RegisterFunctionType<OrderCellViewModel,int>();
		DelegateSupport.RegisterActionType<OrderCellViewModel>();
		DelegateSupport.RegisterFunctionType<OrderDetailViewModel,ItemReward[]>();
		DelegateSupport.RegisterFunctionType<OrderDetailViewModel,OrderTask[]>();
		DelegateSupport.RegisterFunctionType<OrderDetailViewModel,bool>();
		// Blocks are cut after twenty calls regardless of where a class's group ends.
		// OrderDetailViewModel's registrations continue at the start of RegisterFunctionTypes32.
		RegisterFunctionTypes32();
	}
	/// <summary>
	/// Fourth block. It begins partway through the OrderDetailViewModel group and ends partway
	/// through the RemovableObstacle group.
	/// </summary>
	private void RegisterFunctionTypes32()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 32");
		// Continues the OrderDetailViewModel group from the previous block. bool[] here is a
		// separate pairing from the bool one made there.
		DelegateSupport.RegisterFunctionType<OrderDetailViewModel,bool[]>();
		DelegateSupport.RegisterFunctionType<OrderDetailViewModel,int>();
		DelegateSupport.RegisterFunctionType<OrderDetailViewModel,float>();
		DelegateSupport.RegisterActionType<OrderDetailViewModel>();
		DelegateSupport.RegisterFunctionType<OrderTaskCellViewModel,bool>();
		DelegateSupport.RegisterFunctionType<OrderTaskCellViewModel,int>();
		DelegateSupport.RegisterFunctionType<OrderTaskCellViewModel,string>();
		// PurchaseMOTDSlotViewModel gets both int[] and string[] pairings, plus string on its own.
		// Each array counts apart from its element type.
		DelegateSupport.RegisterFunctionType<PurchaseMOTDSlotViewModel,ProtoData[]>();
		DelegateSupport.RegisterFunctionType<PurchaseMOTDSlotViewModel,bool>();
		DelegateSupport.RegisterFunctionType<PurchaseMOTDSlotViewModel,int[]>();
		DelegateSupport.RegisterFunctionType<PurchaseMOTDSlotViewModel,string>();
		DelegateSupport.RegisterFunctionType<PurchaseMOTDSlotViewModel,string[]>();
		DelegateSupport.RegisterActionType<PurchaseMOTDSlotViewModel>();
		DelegateSupport.RegisterFunctionType<PurchaseMOTDViewModel,ProtoInAppPurchase[]>();
		DelegateSupport.RegisterFunctionType<PurchaseMOTDViewModel,bool>();
		DelegateSupport.RegisterActionType<PurchaseMOTDViewModel>();
		// RecommendedCoOpsGemMOTD gets only an action registration in this file.
		DelegateSupport.RegisterActionType<RecommendedCoOpsGemMOTD>();
		DelegateSupport.RegisterFunctionType<RecommendedCoOpsMOTD,string>();
		DelegateSupport.RegisterActionType<RecommendedCoOpsMOTD>();
		// First of RemovableObstacle's eight registrations. The other seven open
		// RegisterFunctionTypes33.
		DelegateSupport.RegisterFunctionType<RemovableObstacle,BlobSaveDictionary>();
		RegisterFunctionTypes33();
	}
	/// <summary>
	/// Fifth block. It finishes RemovableObstacle, registers the RepeatBuyerMOTD and
	/// RewardWheelDialogViewModel groups, and starts RichProfileDialog.
	/// </summary>
	private void RegisterFunctionTypes33()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 33");
		DelegateSupport.RegisterFunctionType<RemovableObstacle,FastFinishParams>();
		// Nested types are written through their outer class. RemovableObstacle is paired with its
		// own GeodeState and GeodeVisualState.
		DelegateSupport.RegisterFunctionType<RemovableObstacle,RemovableObstacle.GeodeState>();
		DelegateSupport.RegisterFunctionType<RemovableObstacle,RemovableObstacle.GeodeVisualState>();
		DelegateSupport.RegisterFunctionType<RemovableObstacle,bool>();
		DelegateSupport.RegisterFunctionType<RemovableObstacle,int>();
		DelegateSupport.RegisterFunctionType<RemovableObstacle,string>();
		DelegateSupport.RegisterActionType<RemovableObstacle>();
		DelegateSupport.RegisterFunctionType<RepeatBuyerMOTD,MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<RepeatBuyerMOTD,ProtoMotd>();
		DelegateSupport.RegisterActionType<RepeatBuyerMOTD>();
		// The second type argument need not belong to the registered class. Here
		// RewardWheelDialogViewModel is paired with types nested in RewardWheelModel.
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,RewardWheelModel.GameState>();
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,RewardWheelModel.WheelType>();
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,bool>();
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,int>();
		// RewardWheelDialogViewModel has nine registrations in all: eight function pairings,
		// including this object one, and one action.
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,object>();
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,float>();
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,string>();
		DelegateSupport.RegisterFunctionType<RewardWheelDialogViewModel,string[]>();
		DelegateSupport.RegisterActionType<RewardWheelDialogViewModel>();
		// RichProfileDialog's Friend pairing closes this block. Its remaining four calls open
		// RegisterFunctionTypes34.
		DelegateSupport.RegisterFunctionType<RichProfileDialog,Friend>();
		RegisterFunctionTypes34();
	}
	/// <summary>
	/// Sixth block. It runs from the rest of RichProfileDialog to the ScreenshotBuildingViewModel
	/// bool pairing.
	/// </summary>
	private void RegisterFunctionTypes34()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 34");
		// LastSeenTime is nested inside RichProfileDialog itself and is registered as a second
		// type argument of its own outer class.
		DelegateSupport.RegisterFunctionType<RichProfileDialog,RichProfileDialog.LastSeenTime>();
		DelegateSupport.RegisterFunctionType<RichProfileDialog,bool>();
		DelegateSupport.RegisterFunctionType<RichProfileDialog,int>();
		DelegateSupport.RegisterFunctionType<RichProfileDialog,string>();
		DelegateSupport.RegisterActionType<RichProfileDialog>();
		// RuinViewModel is paired with bool only and gets no action registration in this file.
		DelegateSupport.RegisterFunctionType<RuinViewModel,bool>();
		DelegateSupport.RegisterFunctionType<RUXMOTDRepopButton,bool>();
		DelegateSupport.RegisterFunctionType<RUXMOTDRepopButton,int>();
		DelegateSupport.RegisterActionType<RUXMOTDRepopButton>();
		DelegateSupport.RegisterFunctionType<RUXMOTDRewardCellViewModel,string>();
		DelegateSupport.RegisterFunctionType<RUXMOTDRewardCellViewModel,string[]>();
		// RUXMOTDViewModel is one of several MOTD classes in this file paired with both
		// MotdMainDialog and ProtoMotd before its action registration.
		DelegateSupport.RegisterFunctionType<RUXMOTDViewModel,MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<RUXMOTDViewModel,ProtoMotd>();
		DelegateSupport.RegisterFunctionType<RUXMOTDViewModel,bool>();
		DelegateSupport.RegisterFunctionType<RUXMOTDViewModel,int>();
		DelegateSupport.RegisterFunctionType<RUXMOTDViewModel,int[]>();
		DelegateSupport.RegisterFunctionType<RUXMOTDViewModel,string>();
		DelegateSupport.RegisterFunctionType<RUXMOTDViewModel,string[]>();
		DelegateSupport.RegisterActionType<RUXMOTDViewModel>();
		// ScreenshotBuildingViewModel's bool pairing is the last call of this block. Its action
		// registration is the first call of the next one.
		DelegateSupport.RegisterFunctionType<ScreenshotBuildingViewModel,bool>();
		RegisterFunctionTypes35();
	}
	/// <summary>
	/// Seventh block. It finishes ScreenshotBuildingViewModel and covers the selling, single-task
	/// and social-boost bar classes.
	/// </summary>
	private void RegisterFunctionTypes35()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 35");
		DelegateSupport.RegisterActionType<ScreenshotBuildingViewModel>();
		DelegateSupport.RegisterActionType<ScreenShotShareViewModel>();
		DelegateSupport.RegisterFunctionType<SellingFlowViewModel,int>();
		// SingleTaskCellViewModel is paired with CellContentState, Friend and
		// SocialHelpButtonState, and with three primitives below.
		DelegateSupport.RegisterFunctionType<SingleTaskCellViewModel,CellContentState>();
		DelegateSupport.RegisterFunctionType<SingleTaskCellViewModel,Friend>();
		DelegateSupport.RegisterFunctionType<SingleTaskCellViewModel,SocialHelpButtonState>();
		DelegateSupport.RegisterFunctionType<SingleTaskCellViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SingleTaskCellViewModel,int>();
		DelegateSupport.RegisterFunctionType<SingleTaskCellViewModel,string>();
		DelegateSupport.RegisterActionType<SingleTaskCellViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBoostActivationViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SocialBoostActivationViewModel,int>();
		DelegateSupport.RegisterFunctionType<SocialBoostActivationViewModel,string>();
		DelegateSupport.RegisterActionType<SocialBoostActivationViewModel>();
		DelegateSupport.RegisterActionType<SocialBoostBarCellViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBoostBarViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SocialBoostBarViewModel,List<SocialBoostBarCellModel>>();
		// Here the action registration comes before the Vector2 pairing rather than last in the
		// group. The calls pass no values to one another, so nothing in this file depends on that
		// position.
		DelegateSupport.RegisterActionType<SocialBoostBarViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBoostBarViewModel,Vector2>();
		// SocialBoostBuyCardViewModel starts here with ProtoBoostConfig.Rarity. Its other four
		// registrations open the next block.
		DelegateSupport.RegisterFunctionType<SocialBoostBuyCardViewModel,ProtoBoostConfig.Rarity>();
		RegisterFunctionTypes36();
	}
	/// <summary>
	/// Eighth block. It covers the social-boost buy, item and collect-bottle classes.
	/// </summary>
	private void RegisterFunctionTypes36()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 36");
		DelegateSupport.RegisterFunctionType<SocialBoostBuyCardViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SocialBoostBuyCardViewModel,int>();
		DelegateSupport.RegisterFunctionType<SocialBoostBuyCardViewModel,string>();
		DelegateSupport.RegisterActionType<SocialBoostBuyCardViewModel>();
		// The global:: qualifier makes the compiler resolve Legacy from the root namespace. A
		// nested namespace or type named Legacy visible from this class therefore cannot capture
		// the name.
		DelegateSupport.RegisterFunctionType<SocialBoostBuyConfirmViewModel,global::Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<SocialBoostBuyConfirmViewModel,ProtoBoostConfig.Rarity>();
		DelegateSupport.RegisterFunctionType<SocialBoostBuyConfirmViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SocialBoostBuyConfirmViewModel,int>();
		DelegateSupport.RegisterFunctionType<SocialBoostBuyConfirmViewModel,string>();
		DelegateSupport.RegisterActionType<SocialBoostBuyConfirmViewModel>();
		// SocialBoostBuyViewModel is paired only with the SocialBoostBuyOffer[] array, plus its
		// action registration.
		DelegateSupport.RegisterFunctionType<SocialBoostBuyViewModel,SocialBoostBuyOffer[]>();
		DelegateSupport.RegisterActionType<SocialBoostBuyViewModel>();
		// SocialBoostItemViewModel gets four function pairings and no action registration in this
		// file.
		DelegateSupport.RegisterFunctionType<SocialBoostItemViewModel,BoostConfig>();
		DelegateSupport.RegisterFunctionType<SocialBoostItemViewModel,ProtoBoostConfig.Rarity>();
		DelegateSupport.RegisterFunctionType<SocialBoostItemViewModel,int>();
		DelegateSupport.RegisterFunctionType<SocialBoostItemViewModel,string>();
		// SocialBoostsCollectBottleViewModel, unlike SocialBoostsCollectViewModel in the next
		// block, gets no action registration here. Its group is the four calls ending this block.
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectBottleViewModel,ProtoBoostConfig.Rarity>();
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectBottleViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectBottleViewModel,bool[]>();
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectBottleViewModel,int>();
		RegisterFunctionTypes37();
	}
	/// <summary>
	/// Ninth block. It covers the collect summary, the two boost MOTD classes and the slot view,
	/// and starts SocialBoostsViewModel.
	/// </summary>
	private void RegisterFunctionTypes37()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 37");
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectViewModel,global::Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken>();
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectViewModel,ProtoBoostConfig.Rarity>();
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectViewModel,bool>();
		// List<SocialBoostCollectSummaryCardModel> is paired separately from any non-list form of
		// that model.
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectViewModel,List<SocialBoostCollectSummaryCardModel>>();
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectViewModel,int>();
		DelegateSupport.RegisterFunctionType<SocialBoostsCollectViewModel,string>();
		DelegateSupport.RegisterActionType<SocialBoostsCollectViewModel>();
		// Another MOTD pairing: MotdMainDialog and ProtoMotd, then an action registration. The
		// same three-call pattern follows for SocialBoostsMOTDViewModel below.
		DelegateSupport.RegisterFunctionType<SocialBoostsEpicMOTDViewModel,MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<SocialBoostsEpicMOTDViewModel,ProtoMotd>();
		DelegateSupport.RegisterActionType<SocialBoostsEpicMOTDViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBoostSlotViewModel,Friend>();
		DelegateSupport.RegisterFunctionType<SocialBoostSlotViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SocialBoostSlotViewModel,float>();
		DelegateSupport.RegisterFunctionType<SocialBoostSlotViewModel,string>();
		DelegateSupport.RegisterActionType<SocialBoostSlotViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBoostsMOTDViewModel,MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<SocialBoostsMOTDViewModel,ProtoMotd>();
		DelegateSupport.RegisterActionType<SocialBoostsMOTDViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBoostsViewModel,bool>();
		// SocialBoostsViewModel's group spans two blocks. Its list of SocialBoostSlotModel, string
		// and action registrations open RegisterFunctionTypes38.
		DelegateSupport.RegisterFunctionType<SocialBoostsViewModel,List<BoostConfig>>();
		RegisterFunctionTypes38();
	}
	/// <summary>
	/// Tenth block. It runs from the rest of SocialBoostsViewModel to SocialCenterBuddiesContent's
	/// function pairings.
	/// </summary>
	private void RegisterFunctionTypes38()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 38");
		DelegateSupport.RegisterFunctionType<SocialBoostsViewModel,List<SocialBoostSlotModel>>();
		DelegateSupport.RegisterFunctionType<SocialBoostsViewModel,string>();
		DelegateSupport.RegisterActionType<SocialBoostsViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBoostTooltipViewModel,int>();
		// SocialBoostTopContributorCell gets four function pairings and no action registration in
		// this file.
		DelegateSupport.RegisterFunctionType<SocialBoostTopContributorCell,Friend>();
		DelegateSupport.RegisterFunctionType<SocialBoostTopContributorCell,bool>();
		DelegateSupport.RegisterFunctionType<SocialBoostTopContributorCell,int>();
		DelegateSupport.RegisterFunctionType<SocialBoostTopContributorCell,string>();
		DelegateSupport.RegisterFunctionType<SocialBoostTopContributorsViewModel,List<SocialBoostTopContributorModel>>();
		DelegateSupport.RegisterFunctionType<SocialBoostTopContributorsViewModel,int>();
		DelegateSupport.RegisterActionType<SocialBoostTopContributorsViewModel>();
		DelegateSupport.RegisterFunctionType<SocialBuyOfferMOTD,MotdMainDialog>();
		DelegateSupport.RegisterFunctionType<SocialBuyOfferMOTD,ProtoMotd>();
		DelegateSupport.RegisterActionType<SocialBuyOfferMOTD>();
		// SocialCenterBaseCard gets only an action registration.
		DelegateSupport.RegisterActionType<SocialCenterBaseCard>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddiesContent,GraphFriend[]>();
		// FriendSortType is nested in SocialCenterCacheManager, a different class from the one
		// being registered.
		DelegateSupport.RegisterFunctionType<SocialCenterBuddiesContent,SocialCenterCacheManager.FriendSortType>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddiesContent,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddiesContent,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddiesContent,string>();
		RegisterFunctionTypes39();
	}
	/// <summary>
	/// Eleventh block. It opens with the SocialCenterBuddiesContent action whose function pairings
	/// ended the previous block.
	/// </summary>
	private void RegisterFunctionTypes39()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 39");
		DelegateSupport.RegisterActionType<SocialCenterBuddiesContent>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddyCell,Friend>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddyCell,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddyCell,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterBuddyCell,string>();
		DelegateSupport.RegisterActionType<SocialCenterBuddyCell>();
		DelegateSupport.RegisterFunctionType<SocialCenterClubInviteCard,Friend>();
		DelegateSupport.RegisterFunctionType<SocialCenterClubInviteCard,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterClubInviteCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterClubInviteCard>();
		DelegateSupport.RegisterFunctionType<SocialCenterClubRequesterCard,Friend>();
		DelegateSupport.RegisterFunctionType<SocialCenterClubRequesterCard,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterClubRequesterCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterClubRequesterCard>();
		// SocialCenterDialog gets three function pairings and no action registration in this file.
		DelegateSupport.RegisterFunctionType<SocialCenterDialog,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterDialog,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterDialog,string>();
		// SocialCenterGiftCard begins here. Its string pairing and action registration open
		// RegisterFunctionTypes40.
		DelegateSupport.RegisterFunctionType<SocialCenterGiftCard,Friend>();
		DelegateSupport.RegisterFunctionType<SocialCenterGiftCard,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterGiftCard,int>();
		RegisterFunctionTypes40();
	}
	/// <summary>
	/// Twelfth block. It covers the gift card tail, the inbox and invite views, and the news card
	/// classes.
	/// </summary>
	private void RegisterFunctionTypes40()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 40");
		DelegateSupport.RegisterFunctionType<SocialCenterGiftCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterGiftCard>();
		DelegateSupport.RegisterFunctionType<SocialCenterInboxContent,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterInboxContent,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterInboxContent,string[]>();
		DelegateSupport.RegisterActionType<SocialCenterInboxContent>();
		DelegateSupport.RegisterFunctionType<SocialCenterInviteFriendsViewModel,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterInviteFriendsViewModel,string>();
		DelegateSupport.RegisterActionType<SocialCenterInviteFriendsViewModel>();
		DelegateSupport.RegisterFunctionType<SocialCenterNewsAlertCard,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterNewsAlertCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterNewsAlertCard>();
		// SocialCenterNewsBaseCard and SocialCenterNewsCard, next, each get the same two calls: a
		// string pairing and an action registration.
		DelegateSupport.RegisterFunctionType<SocialCenterNewsBaseCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterNewsBaseCard>();
		DelegateSupport.RegisterFunctionType<SocialCenterNewsCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterNewsCard>();
		DelegateSupport.RegisterFunctionType<SocialCenterNewsIAPCard,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterNewsIAPCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterNewsIAPCard>();
		// SocialCenterNewsMOTDCard, and SocialCenterNewsUpdateCard at the start of the next block,
		// get only action registrations.
		DelegateSupport.RegisterActionType<SocialCenterNewsMOTDCard>();
		RegisterFunctionTypes41();
	}
	/// <summary>
	/// Thirteenth block. It covers the recommended and request cards, special purchase classes and
	/// the speech bubble, and starts StoryMomentDialog.
	/// </summary>
	private void RegisterFunctionTypes41()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 41");
		DelegateSupport.RegisterActionType<SocialCenterNewsUpdateCard>();
		DelegateSupport.RegisterFunctionType<SocialCenterRecommendedCard,Friend>();
		DelegateSupport.RegisterFunctionType<SocialCenterRecommendedCard,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterRecommendedCard,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterRecommendedCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterRecommendedCard>();
		// SocialCenterRecommendedContent gets three function pairings and no action registration
		// in this file.
		DelegateSupport.RegisterFunctionType<SocialCenterRecommendedContent,bool>();
		DelegateSupport.RegisterFunctionType<SocialCenterRecommendedContent,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterRecommendedContent,string>();
		DelegateSupport.RegisterFunctionType<SocialCenterRequestCard,Friend>();
		DelegateSupport.RegisterFunctionType<SocialCenterRequestCard,int>();
		DelegateSupport.RegisterFunctionType<SocialCenterRequestCard,string>();
		DelegateSupport.RegisterActionType<SocialCenterRequestCard>();
		DelegateSupport.RegisterFunctionType<SpecialAnimalPurchaseConfirm,int>();
		DelegateSupport.RegisterFunctionType<SpecialAnimalPurchaseConfirm,string>();
		DelegateSupport.RegisterFunctionType<SpecialAnimalPurchaseConfirm,string[]>();
		// SpecialPurchaseCleanupViewModel gets only an action registration.
		DelegateSupport.RegisterActionType<SpecialPurchaseCleanupViewModel>();
		DelegateSupport.RegisterFunctionType<SpeechBubbleViewModel,string>();
		DelegateSupport.RegisterActionType<SpeechBubbleViewModel>();
		// StoryMomentDialog is paired with the fully qualified localizer token type here. Its
		// action registration opens the next block.
		DelegateSupport.RegisterFunctionType<StoryMomentDialog,global::Legacy.Wellezo.Zdk.ZLocalization.ILocalizerToken>();
		RegisterFunctionTypes42();
	}
	/// <summary>
	/// Fourteenth block. It covers tabs, screenshots, the test view and the main
	/// themed-content-phase views.
	/// </summary>
	private void RegisterFunctionTypes42()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 42");
		DelegateSupport.RegisterActionType<StoryMomentDialog>();
		DelegateSupport.RegisterFunctionType<TabViewModel,bool>();
		DelegateSupport.RegisterFunctionType<TabViewModel,string>();
		DelegateSupport.RegisterFunctionType<TabViewModel,GameObject>();
		DelegateSupport.RegisterActionType<TakeScreenshotDialog>();
		// TestViewModel gets int, float and string pairings and no action registration in this
		// file.
		DelegateSupport.RegisterFunctionType<TestViewModel,int>();
		DelegateSupport.RegisterFunctionType<TestViewModel,float>();
		DelegateSupport.RegisterFunctionType<TestViewModel,string>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_MainViewModel,bool>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_MainViewModel,long>();
		DelegateSupport.RegisterActionType<ThemedContentPhases_MainViewModel>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_PhaseCardViewModel,bool>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_PhaseCardViewModel,string>();
		DelegateSupport.RegisterActionType<ThemedContentPhases_PhaseCardViewModel>();
		// ProtoThemedContentPhase and ProtoThemedContentPhase[] are separate pairings. This
		// class's group runs on into RegisterFunctionTypes43 with string and its action.
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_ProgressViewModel,ProtoQuestTask[]>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_ProgressViewModel,ProtoThemedContentPhase>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_ProgressViewModel,ProtoThemedContentPhase[]>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_ProgressViewModel,bool>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_ProgressViewModel,int>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_ProgressViewModel,long>();
		RegisterFunctionTypes43();
	}
	/// <summary>
	/// Fifteenth and last block of this file. It finishes the themed-content classes and covers the
	/// HUD, toaster, tab base and order detail update classes.
	/// </summary>
	private void RegisterFunctionTypes43()
	{
		CrittercismAndroid.LeaveBreadcrumb("Start of function 43");
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_ProgressViewModel,string>();
		DelegateSupport.RegisterActionType<ThemedContentPhases_ProgressViewModel>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_Social_Milestone_ViewModel,bool>();
		DelegateSupport.RegisterActionType<ThemedContentPhases_Social_Milestone_ViewModel>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_TaskCardViewModel,bool>();
		DelegateSupport.RegisterFunctionType<ThemedContentPhases_TaskCardViewModel,string>();
		DelegateSupport.RegisterFunctionType<ThemedContentSocial_ProgressViewModel,int>();
		// An object[] array is paired as its own type argument, apart from any object pairing.
		DelegateSupport.RegisterFunctionType<ThemedContentSocial_ProgressViewModel,object[]>();
		DelegateSupport.RegisterFunctionType<ThemedContentSocial_ProgressViewModel,float>();
		DelegateSupport.RegisterFunctionType<ThemedContentSocial_ProgressViewModel,string>();
		DelegateSupport.RegisterActionType<ThemedContentSocial_ProgressViewModel>();
		DelegateSupport.RegisterFunctionType<TwiceIsNiceHUD,bool>();
		DelegateSupport.RegisterFunctionType<TwiceIsNiceHUD,float>();
		DelegateSupport.RegisterActionType<TwiceIsNiceHUD>();
		DelegateSupport.RegisterFunctionType<TwoIconToasterViewModel,string>();
		DelegateSupport.RegisterActionType<TwoIconToasterViewModel>();
		// UITabViewModelBase is registered under its own name, separately from TabViewModel in the
		// previous block.
		DelegateSupport.RegisterFunctionType<UITabViewModelBase,bool>();
		DelegateSupport.RegisterFunctionType<UITabViewModelBase,string>();
		DelegateSupport.RegisterActionType<UITabViewModelBase>();
		DelegateSupport.RegisterFunctionType<UpdateableOrderDetailViewModel,bool>();
		// Final call of this file's chain, made after block 43's twenty registrations. A crash log
		// whose last breadcrumb is "Start of function 43" places the failure among the calls
		// above.
		RegisterFunctionTypes44();
	}
}
