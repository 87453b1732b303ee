/*
 * Drives the themed-event phase progress dialog by picking one phase of the active theme and
 * exposing data about that phase's quest to bound views. Initialize loads the theme and selects
 * the first phase whose quest is active. SelectPhase later swaps the selection and raises change
 * notifications so that dependent properties, and the task card view models that read this one,
 * refresh. Buying out a phase runs from OnBuyButtonClick through CompletePhaseGemCost into
 * BuythroughSelectedPhase. The currency is removed and the quest tasks finished only inside the
 * confirmation callback.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using System.Collections.Generic;

public class ThemedContentPhases_ProgressViewModel : ViewModelBase {
	public delegate void SelectionUpdateHandler();
	/// <summary>
	/// Raised by SelectPhase, and only when the selection actually changes.
	/// </summary>
	public event SelectionUpdateHandler OnPhaseSelected;

	private ProtoThemedContentPhase _selectedPhase;

	private ProtoThemedContent _theme;

	/// <summary>
	/// Stays 0 when Initialize returns early because there is no theme id or no theme record.
	/// </summary>
	private long _endtime;

	public ThemedContentPhases_ProgressViewModel () {
	}

	public override void Initialize (ViewModelBase parent, params object[] models) {
		base.Initialize(parent, models);
		string theme_id = ThemedContentManager.GetActiveThemeId();

		if(string.IsNullOrEmpty(theme_id)) {
			return;
		}

		_theme = SVProtoDatabase.GetDataByTypeAndId<ProtoThemedContent>(theme_id);

		if(_theme == null) {
			return;
		}

		// The selection starts at the first phase, and the loop replaces it with the first phase
		// whose quest is active. For phases [A completed, B active, C locked] it picks B. If no
		// quest is active, A stays selected.
		_selectedPhase = _theme.phases[0];

		foreach (ProtoThemedContentPhase phase in _theme.phases) {

			if(SVQuestManager.isQuestActive(phase.questId)) {

				_selectedPhase = phase;
				break;
			}
		}

		_endtime = _theme.endTimeExpression.EvaluateOrDefault(0);
	}

	public void OnEnable() {
		StatManager.Instance.TrackCount("hud_clicks", "dialog", "themed_content", "collection", "view", 1);
	}			

	[Observe(ObserveFrequency.Second)]
	public long GetTimeRemaining {
		// Unix seconds until the theme ends, recomputed on every read. It goes negative once the
		// end time has passed.
		get { return _endtime - SVTime.CurrentUnix(); }
	}

	public ProtoThemedContentPhase GetSelectedPhase() {
		return _selectedPhase;
	}

	public string GetSelectedPhaseTitle {
		get {
			if(_selectedPhase != null) {
				ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);
				return quest.GetQuestName();
			}
			return null;
		}
	}

	public string GetThemedContentEventName {
		get {
			if(_theme != null) {
				return ZLoc.T2("Dialogs", _theme.nameLocKey);
			}

			return null;
		}
	}

	public ProtoThemedContentPhase[] GetPhases {
		get {
			return _theme.phases != null ? _theme.phases.ToArray() : null;
		}
	}

	public ProtoQuestTask[] GetTasks {
		get {
			if(_selectedPhase != null) {
				ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);
				return quest.tasks; 
			}

			return null;
		}
	}

	public string GetSelectedPhaseRewardIcon {
		get {
			if(_selectedPhase != null) {
				ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);

				// An icon is resolved in this order: the quest's override, then the icon of the
				// first reward's item, then the icon of the first reward peeked from the first
				// reward's loot table. Only rewards[0] is examined, and its item wins over its
				// loot table.
				if (!string.IsNullOrEmpty(quest.rewardIconOverride)) {
					return quest.rewardIconOverride;
				}

				if(quest.rewards.Length > 0) {

					if (!string.IsNullOrEmpty(quest.rewards[0].item)) {
						ProtoInventoryItem protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(quest.rewards[0].item);
						if (protoData != null) {
							return protoData.icon;
						}
					}
					else if(!string.IsNullOrEmpty(quest.rewards[0].lootTable)) {
						List<BaseReward> rewards = LootTableManager.Instance.PeekRewards(quest.rewards[0].lootTable);

						if(rewards.Count > 0) {
							return rewards[0].ProtoItem.icon;
						}
					}
				}
			}

			return null;
		}
	}

	public string GetSelectedPhaseRewardTooltipTitleText {
		get {
			ProtoData firstReward = GetFirstRewardData();
			if (firstReward != null) {
				return firstReward.GetItemName();
			}
			return null;
		}
	}

	public string GetSelectedPhaseRewardTooltipBodyText {
		get {
			ProtoData firstReward = GetFirstRewardData();
			if (firstReward != null) {
				return firstReward.GetItemDescription();
			}
			return null;
		}
	}

	/// <summary>
	/// Follows the same first-reward path as the icon getter but has no override step. It returns
	/// the generic ProtoData record used by both tooltip getters, and the loot-table branch
	/// resolves it through the peeked reward's ItemId.
	/// </summary>
	private ProtoData GetFirstRewardData() {
		if (_selectedPhase != null) {
			ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);

			if (quest.rewards.Length > 0) {
				if (!string.IsNullOrEmpty(quest.rewards[0].item)) {
					return SVProtoDatabase.GetDataByTypeAndId<ProtoData>(quest.rewards[0].item);
				} else if (!string.IsNullOrEmpty(quest.rewards[0].lootTable)) {
					List<BaseReward> rewards = LootTableManager.Instance.PeekRewards(quest.rewards[0].lootTable);

					if (rewards.Count > 0) {
						return SVProtoDatabase.GetDataByTypeAndId<ProtoData>(rewards[0].ItemId);
					}
				}
			}
		}
		return null;
	}

	public bool IsSelectedPhaseComplete() {
		if(_selectedPhase != null) {
			return SVQuestManager.isQuestCompleted(_selectedPhase.questId);
		}
		return false;
	}

	public int CompletePhaseGemCost {
		get {
			if(_selectedPhase != null) {

				int cost = 0;

				// Each unfinished task costs its hardCash minus a share proportional to its
				// progress. A finished task costs nothing. With hardCash 100, amount 10 and
				// progress 3, the buy-through is 3*100/10 = 30, so the task adds 70.
				foreach (ProtoQuestTask task in GetTasks) {

					int tmp_cost = task.hardCash;

					int progress = UnityEngine.Mathf.Min(task.runtimeProgress, task.amount);

					bool isComplete = progress >= task.amount;

					if (isComplete == false) {

						// Integer division rounds the deducted share down, which rounds the
						// remaining cost up. With hardCash 5, amount 3 and progress 1, the share
						// is 5/3 = 1, so the task costs 4.
						int buyThroughCost = progress * tmp_cost / task.amount;

						tmp_cost -= buyThroughCost;
					}
					else {
						tmp_cost = 0;
					}

					cost += tmp_cost;
				}

				return cost;
			}

			return 0;
		}
	}

	public void OnBuyButtonClick(SVButtonCallDelegate dispatchingComponent) {

		StatManager.Instance.TrackCount("hud_clicks", "dialog", "themed_content", "collection", "complete_now", 1);

		// The click is still tracked, but no purchase happens while the FTUE is active.
		if(FTUEManager.IsFTUEActive()) {
			return;
		}

		int gemCost = CompletePhaseGemCost;

		string currencyType = (string)SVProtoDatabase.GetSetting("HardCostCurrency");

		SVInventory inventory = InventoryHelper.Currency;

		int count = inventory.GetCount(currencyType);

		// With enough currency the buy-through starts. Otherwise only the shortfall is computed
		// and reported along with the phase's quest id.
		if(count >= gemCost) {
			BuythroughSelectedPhase(currencyType, gemCost);
		}
		else {
			int missingPremium = InventoryHelper.GetRemainingItemCost(currencyType, gemCost, inventory);

			SVEngineNotifications.RaiseNeedMorePremiumCurrency("phase", _selectedPhase.questId, missingPremium);
		}
	}

	public void OnBuyButtonClicked() {
		OnBuyButtonClick(null);
	}

	private void BuythroughSelectedPhase(string currencyType, int currencyAmount) {

		// The economy outflow is recorded here, before the confirmation callback runs.
		StatManager.Instance.TrackEconomy(-currencyAmount, currencyType, "outflow", "buythrough_resources", _theme.id, _selectedPhase.questId+"_complete_buythrough");
		ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);

		SVInventory inventory = InventoryHelper.Currency;

		// The deduction, finishing every task and the notifications all happen only when
		// ConfirmCurrencyDeduction invokes this callback.
		InventoryHelper.ConfirmCurrencyDeduction(currencyType, currencyAmount, inventory, "QuestTaskBuyThrough", () => {

			inventory.Remove(currencyType, currencyAmount, "ThemedContentPhaseBuyThrough", "Theme id- " + _theme.id + ". Quest id- " + quest.id);

			//Quest
			foreach (ProtoQuestTask task in quest.tasks) {
				SVQuestManager.Instance.FastFinish(task);
			}

			NotifyPropertyChanged("GetTasks");
			NotifyPropertyChanged("GetPhases");
			NotifyPropertyChanged("CanCompleteSelectedPhase");

			SVUIManager.Instance.CloseAllDialogs();
		});
	}

	public bool CanCompleteSelectedPhase {
		get { 
			if(_selectedPhase != null) {

				ProtoQuest quest = SVQuestManager.Instance.GetQuest(_selectedPhase.questId);

				// A phase can be bought out only while its quest is active and not yet fully
				// complete.
				return SVQuestManager.isQuestActive(quest.id) && !quest.IsFullyComplete();

			}
			return false;
		}
	}

	public bool IsSelectedPhaseLocked {
		get {
			if(_selectedPhase != null) {
				// A phase counts as locked when its quest is neither completed nor active.
				return !SVQuestManager.isQuestCompleted(_selectedPhase.questId) &&  !SVQuestManager.isQuestActive(_selectedPhase.questId);
			}
			return false;
		}
	}

	public bool IsSelectedPhaseNextLocked {
		get {
			if (!IsSelectedPhaseLocked) {
				return false;
			}

			// For a locked phase at index 0 or 1 the result is true. Later phases are next-locked
			// unless the previous phase is itself locked. For [done, active, locked, locked],
			// index 2 gives true and index 3 gives false.
			int index = _theme.phases.IndexOf(_selectedPhase);

			if (index < 2) {
				return true;
			}

			ProtoThemedContentPhase previousPhase = _theme.phases[index - 1];

			bool previousPhaseStillFindable = false;
			if (previousPhase != null) {
				previousPhaseStillFindable = !SVQuestManager.isQuestCompleted(previousPhase.questId) && !SVQuestManager.isQuestActive(previousPhase.questId);
			}

			return !previousPhaseStillFindable;
		}
	}

	public bool IsSelectedPhaseNotNextLocked {
		get {
			return IsSelectedPhaseLocked && !IsSelectedPhaseNextLocked;
		}
	}

	public void SelectPhase(ProtoThemedContentPhase phase) {
		// Re-selecting the current phase does nothing: no notifications are sent and
		// OnPhaseSelected is not raised.
		if(_selectedPhase != phase) {

			_selectedPhase = phase;

			NotifyPropertyChanged("GetTasks");
			NotifyPropertyChanged("GetSelectedPhaseTitle");
			NotifyPropertyChanged("CanCompleteSelectedPhase");
			NotifyPropertyChanged("CompletePhaseGemCost");
			NotifyPropertyChanged("GetSelectedPhaseRewardIcon");
			NotifyPropertyChanged("IsSelectedPhaseLocked");
			NotifyPropertyChanged("IsSelectedPhaseNextLocked");
			NotifyPropertyChanged("IsSelectedPhaseNotNextLocked");

			if(OnPhaseSelected != null) {
				OnPhaseSelected();
			}
		}
	}
}
