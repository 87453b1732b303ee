/*
 * Tracks one event board event's milestones against the total task progress of a quest, grants
 * loot as thresholds are crossed, and keeps its state in the user save blob. SetData turns the
 * configured milestone expressions into per-milestone increments. Activate sets up the counters,
 * the optional session boost and the quest, in that order. CheckMilestoneProgress then calls
 * GrantMilestone while progress covers the current increment; each grant rolls loot, records one
 * reward for the UI, shows a toaster and advances the index. Cleanup undoes all of this, and
 * AddBlobDataToSave and RestoreFromBlobData round-trip the counters, quest name and reward arrays
 * under the key constants.
 */
using UnityEngine;

using Legacy.Wellezo.Zdk.ZLocalization;

using System;
using System.Collections.Generic;


public class EventBoardEvent
{
	/// <summary>
	/// Keys for the "Dialogs" localization table used by the milestone toaster; the flag prefix
	/// gets the milestone index appended to form a per-milestone completion counter.
	/// </summary>
	public const string MILESTONE_COMPLETE_TOASTER_KEY = "Event_Board_Milestone_Complete_Toaster";
	public const string MILESTONE_COMPLETE_QUANTITY_TOASTER_KEY = "Event_Board_Milestone_Quantity";
	public const string MILESTONE_COMPLETE_FLAG_PREFIX = "Event_Board_Complete_Milestone_";

	// Data is about how the EventBoardEvent should behave
	protected ProtoEventBoardEvent _data;
	
	// Current state
	// no change in regards to quest state, managed outside of EventBoard
	protected ProtoQuest _quest;

	// Hit target, but not yet qualified for event
	public const string UNQUALIFIED_KEY = "Unqualified";
	
	// all milestone values, can be restored from saved data
	public const string CURRENT_MILESTONES_LIST_KEY = "CurrentMilestonesList";
	/// <summary>
	/// Per-milestone increments, not running totals: milestone i needs _milestones[i] more progress
	/// beyond everything spent on earlier milestones.
	/// </summary>
	protected int[] _milestones;

	// index of current milestone we are striving for
	public const string CURRENT_MILESTONE_INDEX_KEY = "CurrentMilestoneIndex";
	protected int _currentMilestoneIndex;

	// how much more of the event quest's progress we need to complete the current milestone
	public const string CURRENT_INCREMENTAL_MILESTONE_KEY = "CurrentIncrementalMilestone";
	protected int _currentIncrementalMilestone;

	// how much of the event quest's progress has been spent on previous milestones
	// CurrentQuestProgress - PastTotalMilestones gives milestone progress
	public const string PAST_TOTAL_MILESTONES_KEY = "PastTotalMilestones";
	protected int _pastTotalMilestones;

	// quest currently driving this event
	public const string CURRENT_QUEST_KEY = "CurrentQuestName";
	protected string _currentQuestName;

	// rewards granted for past milestones, needed for UI elements
	public const string PAST_REWARDS_KEY = "PastRewards";
	/// <summary>
	/// One slot per milestone, null until SetMilestoneReward fills it; sized by ResetMilestoneIndex
	/// or RestoreFromBlobData, which must run before the reward getters index into it.
	/// </summary>
	protected string[] _pastRewards;

	public const string PAST_REWARD_QUANTITIES_KEY = "PastRewardQuantities";
	/// <summary>
	/// Parallel to _pastRewards: the quantity of the reward stored at the same index, 0 while
	/// unfilled.
	/// </summary>
	protected int[] _pastRewardQuantities;

	// whether the event is currently active
	protected bool _isActive;

	/// <summary>
	/// Leaves Data null, so most methods log and return defaults until SetData is called.
	/// </summary>
	public EventBoardEvent() {}
	public EventBoardEvent(ProtoEventBoardEvent inData) { SetData(inData); }


	// data
	public ProtoEventBoardEvent Data
	{
		get { return _data; }
		protected set { _data = value; }
	}


	// current state
	public ProtoQuest Quest
	{
		get { return _quest; }
		protected set { _quest = value; }
	}

	/// <summary>
	/// Persisted in the blob; Activate clears it only when NowQualified is also set, and
	/// NowQualified itself is never saved.
	/// </summary>
	public bool Unqualified
	{
		get;
		set;
	}

	public bool NowQualified
	{
		get;
		set;
	}

	public int[] Milestones
	{
		get { return _milestones; }
		set { _milestones = value; }
	}

	public int CurrentMilestoneIndex
	{
		get { return _currentMilestoneIndex; }
		protected set { _currentMilestoneIndex = value; }
	}

	public int CurrentIncrementalMilestone
	{
		get { return _currentIncrementalMilestone; }
		protected set { _currentIncrementalMilestone = value; }
	}

	public int PastTotalMilestones
	{
		get { return _pastTotalMilestones; }
		protected set { _pastTotalMilestones = value; }
	}

	public string CurrentQuestName
	{
		get { return _currentQuestName; }
		protected set { _currentQuestName = value; }
	}

	public bool IsActive
	{
		get { return _isActive; }
		protected set { _isActive = value; }
	}

	#region public utility

	/// <summary>
	/// Evaluates each milestone expression to an int, passing 0 as the default. When
	/// inData.milestones is null, Milestones keeps whatever it held before.
	/// </summary>
	public void SetData(ProtoEventBoardEvent inData)
	{
		Data = inData;

		// Data is assigned before this check, so a null argument clears the previous data while
		// leaving Milestones untouched.
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.SetData Data=null", string.Empty, string.Empty, false);
			return;
		}

		if (inData.milestones != null)
		{
			int i = 0;
			Milestones = new int[inData.milestones.Length];

			foreach (var expression in inData.milestones)
			{
				Milestones[i] = expression.EvaluateOrDefault(0);
				i++;
			}
		}
	}

	/// <summary>
	/// Returns null when Data is missing or the index is out of range, an empty string for a
	/// milestone not yet rewarded, and otherwise the stored resource id; GetMilestoneRewardIcon
	/// treats both null and empty as no reward.
	/// </summary>
	public string GetMilestoneRewardID(int milestoneIndex)
	{
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneRewardIcon Data=null", string.Empty, string.Empty, false);
			return null;
		}

		if ((milestoneIndex < 0) || (milestoneIndex >= _pastRewards.Length))
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneRewardIcon milestoneIndex=" + milestoneIndex + " out of range _pastRewards.Length=[0," + _pastRewards.Length + ")", string.Empty, string.Empty, false);
			return null;
		}

		string iconName = _pastRewards[milestoneIndex];

		if (iconName == null)
		{
			// This milestone is not complete
			return string.Empty;
		}
		
		return iconName;
	}

	/// <summary>
	/// Reads straight from the configured data rather than from saved state, so it works before any
	/// reward is granted; null on any failure.
	/// </summary>
	public string GetMilestoneIncompleteIcon(int milestoneIndex)
	{
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneIncompleteIcon Data=null", string.Empty, string.Empty, false);
			return null;
		}

		if (Data.milestoneIncompleteIcons == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneIncompleteIcon Data.milestoneIncompleteIcons=null", string.Empty, string.Empty, false);
			return null;
		}

		if ((milestoneIndex < 0) || (milestoneIndex >= Data.milestoneIncompleteIcons.Length))
		{        
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneIncompleteIcon milestoneIndex=" + milestoneIndex + " out of range Data.milestoneIncompleteIcons.Length=[0," + Data.milestoneIncompleteIcons.Length + ")", string.Empty, string.Empty, false);
			return null;
		}
		
		return Data.milestoneIncompleteIcons[milestoneIndex];
	}

	/// <summary>
	/// Unlike the icon lookup above, returns an empty string rather than null on every failure
	/// path.
	/// </summary>
	public string GetMilestoneIncompleteRewardId(int milestoneIndex)
	{
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneIncompleteItemId Data=null", string.Empty, string.Empty, false);
			return string.Empty;
		}
		
		if (Data.milestoneIncompleteRewardId == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneIncompleteItemId Data.milestoneIncompleteRewardId=null", string.Empty, string.Empty, false);
			return string.Empty;
		}
		
		if ((milestoneIndex < 0) || (milestoneIndex >= Data.milestoneIncompleteRewardId.Length))
		{        
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneIncompleteRewardId milestoneIndex=" + milestoneIndex + " out of range Data.milestoneIncompleteRewardId.Length=[0," + Data.milestoneIncompleteRewardId.Length + ")", string.Empty, string.Empty, false);
			return string.Empty;
		}
		
		return Data.milestoneIncompleteRewardId[milestoneIndex];
	}

	//Might return null if commodity has no sprite, calling code must deal with null possibility
	public string GetMilestoneRewardIcon(int milestoneIndex)
	{
		string id = GetMilestoneRewardID(milestoneIndex);
		
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		
		string iconName = SVDoober.GetSpriteForResource(id);
		return iconName;
	}

	/// <summary>
	/// Returns 0 both on failure and for a milestone whose reward slot has not been filled.
	/// </summary>
	public int GetMilestoneRewardQuantity(int milestoneIndex)
	{
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneRewardQuantity Data=null", string.Empty, string.Empty, false);
			return 0;
		}

		if ((milestoneIndex < 0) || (milestoneIndex >= _pastRewardQuantities.Length))
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneRewardQuantity milestoneIndex=" + milestoneIndex + " out of range _pastRewardQuantities.Length=[0," + _pastRewardQuantities.Length + ")", string.Empty, string.Empty, false);
			return 0;
		}

		int quantity = _pastRewardQuantities[milestoneIndex];
		return quantity;
	}

	/// <summary>
	/// Reduces a loot roll to the single reward shown for this milestone. With an empty dictionary
	/// the slot gets null and 0 and so still reads as incomplete.
	/// </summary>
	public void SetMilestoneReward(int milestoneIndex, Dictionary<string, int> rewards)
	{
		if ((milestoneIndex < 0) || (milestoneIndex >= _pastRewards.Length))
		{
			SVDebugLog.SplunkLog("EventBoardEvent.SetMilestoneReward milestoneIndex=" + milestoneIndex + " out of range _pastRewards.Length=[0," + _pastRewards.Length + ")", string.Empty, string.Empty, false);
			return;
		}

		//  Choose the most valuable doober
		//  - ProtoMarketItem are most valuable
		//  - ProtoInventoryItem with the highest boosted sell price are next most valuable
		//  - The rest are whatever was in the dictionary first

		string mostValuableReward = null;
		int mostValuableRewardQuantity = 0;
		// Starts below any non-negative price, so the first inventory item with a boosted price of
		// at least 0 replaces the fallback.
		int mostValuableSellPrice = -1;

		foreach (var kvp in rewards)
		{
			string rewardResourceId = kvp.Key;
			int rewardQuantity = kvp.Value;

			// The first entry becomes the fallback even when it is a currency or xp, so the slot
			// is never left null for a non-empty roll.
			if (mostValuableReward == null)
			{
				mostValuableReward = rewardResourceId;
				mostValuableRewardQuantity = rewardQuantity;
			}
			
			if ((rewardResourceId == GameProtoDatabase.GetSoftCostCurrencyName()) || (rewardResourceId == GameProtoDatabase.GetHardCostCurrencyName()) || (rewardResourceId == "xp"))
			{
				// (Never the most valuable reward)
			}
			else
			{
				ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(rewardResourceId);
				ProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(rewardResourceId);

				// A market item wins outright and ends the scan; inventory items found earlier are
				// overridden.
				if (marketItem != null)
				{
					mostValuableReward = rewardResourceId;
					mostValuableRewardQuantity = rewardQuantity;
					break;	// No need to evaluate any more rewards
				}
				else if (inventoryItem != null)
				{
					int seafaringPrice = inventoryItem.maxSeafaringPrice;
					int boostedSeafaringPrice = BoostManager.ApplyBoost(seafaringPrice, BoostModifierType.BonusSellCoins, inventoryItem.id);

					// Compares the boosted sell price against the best price recorded so far; a
					// later inventory item needs a strictly higher value to take over.
					if (boostedSeafaringPrice > mostValuableSellPrice)
					{
						mostValuableReward = rewardResourceId;
						mostValuableRewardQuantity = rewardQuantity;
						mostValuableSellPrice = seafaringPrice;
						// Let the rest of the loop keep evaluating for MarketItems
					}
				}
			}
		}

		_pastRewards[milestoneIndex] = mostValuableReward;
		_pastRewardQuantities[milestoneIndex] = mostValuableRewardQuantity;

		SVGameManager.RequestSaveUserBlob();
	}
	#endregion

	#region activation

	/// <summary>
	/// Resets only when all three counters are zero, so progress restored from the blob survives
	/// activation.
	/// </summary>
	public void InitializeMilestoneIndex()
	{
		if ((CurrentMilestoneIndex == 0) && (CurrentIncrementalMilestone == 0) && (PastTotalMilestones == 0))
		{
			ResetMilestoneIndex();
		}
	}

	/// <summary>
	/// The index is zeroed first, so the range check below passes whenever Milestones has entries.
	/// The reward arrays are recreated, discarding every recorded reward, or set to null when there
	/// are no milestones.
	/// </summary>
	public void ResetMilestoneIndex()
	{
		CurrentMilestoneIndex = 0;
		PastTotalMilestones = 0;

		if ((Data != null) && (Data.milestones != null) && (Milestones != null) && (Milestones.Length > 0) && (CurrentMilestoneIndex < Milestones.Length) )
		{
			CurrentIncrementalMilestone = Milestones[CurrentMilestoneIndex];
			_pastRewards = new string[Milestones.Length];
			_pastRewardQuantities = new int[Milestones.Length];
		}
		else
		{
			CurrentIncrementalMilestone = 0;
			_pastRewards = null;
			_pastRewardQuantities = null;

		}

		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// The index always advances. The running total and the next increment change only while the
	/// new index is still in range, so after the last milestone the index equals the length and the
	/// counters keep their last values. Bounds come from Data.milestones while the value is read
	/// from Milestones, so both must have the same length.
	/// </summary>
	public void IncrementMilestoneIndex()
	{
		CurrentMilestoneIndex++;

		if ((Data != null) && (Data.milestones != null) && (Data.milestones.Length > 0) && (CurrentMilestoneIndex < Data.milestones.Length) )
		{
			PastTotalMilestones += CurrentIncrementalMilestone;
			CurrentIncrementalMilestone = Milestones[CurrentMilestoneIndex];
		}

		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Rolls the loot table for the milestone, records stats and the chosen reward, plays a star
	/// sound, shows a toaster, arranges the doober pop for dismissal, bumps the completion flag and
	/// requests a save.
	/// </summary>
	public void GrantMilestoneRewards(int milestoneIndex)
	{
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GrantMilestoneRewards Data=null", string.Empty, string.Empty, false);
			return;
		}

		if ((milestoneIndex < 0) || (milestoneIndex >= Data.milestoneLootTables.Length))
		{
			SVDebugLog.SplunkLog("GrantMilestoneRewards milestonexIndex=" + milestoneIndex + " out of range Data.milestoneLootTables.Length=[0," + Data.milestoneLootTables.Length + ")", string.Empty, string.Empty, false);
			return;
		}

		// Grant those rewards
		string lootTable = Data.milestoneLootTables[milestoneIndex];
		var args = new LootArgs(lootTable);
		var rewards = LootTableManager.Instance.RollDoobers(args, null);

		StatManager.Instance.TrackSpecialInventoryGain(rewards, "event_board", Data.id);
		SetMilestoneReward(milestoneIndex, rewards);

		// pop!
		int quantity = GetMilestoneRewardQuantity(milestoneIndex);
		// Index 0 gives "sndBoardStar1", index 1 gives "sndBoardStar2", and index 2 or higher is
		// clamped to "sndBoardStar3".
		string starSfx = "sndBoardStar" + Mathf.Clamp(milestoneIndex + 1, 1, 3).ToString();
		SVEngineNotifications.RaiseSound(starSfx);

		var toaster = ToasterHelper.ShowEventToaster(
			ZLoc.T("Dialogs", MILESTONE_COMPLETE_TOASTER_KEY),
			Data.icon,
			GetMilestoneRewardIcon(milestoneIndex),
			string.Empty,	// left label 2
			(quantity > 1) ? ZLoc.T2("Dialogs", MILESTONE_COMPLETE_QUANTITY_TOASTER_KEY, "quantity", (GetMilestoneRewardQuantity(milestoneIndex).ToString())) : string.Empty,
			3f);	// delay to dismiss

		var twoIconToaster = toaster.GetComponent<TwoIconToasterViewModel>();

		// Declared null first so the delegate can refer to itself and unsubscribe. It runs once,
		// on the first dismissal of any toaster: for this toaster the doober flies from its right
		// icon and label; for any other toaster it spawns at the screen center instead.
		Action<SVToaster> fnPopDoobersOffToaster = null;
		fnPopDoobersOffToaster = delegate(SVToaster inToaster)
		{
			if (inToaster == toaster)
			{
				var sprite = twoIconToaster.rightIconObject;
				var label = twoIconToaster.rightLabelObject;

				PopOffDoober.Create(GetMilestoneRewardID(milestoneIndex), quantity, "EventBoardEvent.GrantMilestoneRewards(" + milestoneIndex+")",
					new List<GameObject>{ sprite.gameObject, label.gameObject },
					true);
			}
			else
			{
				// Viewport (0.5, 0.5) is the screen center; z is the distance in front of the main
				// camera.
				Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10.0f));
				GameObject doobContainer = SVUIManager.Instance.CreateDooberForResource(GetMilestoneRewardID(milestoneIndex), quantity, pos);
			}

			SVToaster.GlobalDismissBegin -= fnPopDoobersOffToaster;
		}; 

		SVToaster.GlobalDismissBegin += fnPopDoobersOffToaster;

		// stats!
		StatManager.Instance.TrackCount("game_actions", "event_board", GetEventTypeStat(), "solo_reward", "" + milestoneIndex);
		// Counts how many times this milestone index has been completed; Cleanup does not clear
		// it, so the count carries across event runs.
		InventoryHelper.SetFlag(MILESTONE_COMPLETE_FLAG_PREFIX + milestoneIndex, InventoryHelper.GetFlag(MILESTONE_COMPLETE_FLAG_PREFIX + milestoneIndex) + 1);
		

		// save
		SVGameManager.RequestSaveUserBlob();
	}

	#endregion


	#region updates

	/// <summary>
	/// Order matters: rewards must be granted for the current index before IncrementMilestoneIndex
	/// moves it on.
	/// </summary>
	public void GrantMilestone()
	{
		GrantMilestoneRewards(CurrentMilestoneIndex);
		IncrementMilestoneIndex();
	}

	/// <summary>
	/// Progress is read once; each GrantMilestone updates PastTotalMilestones and
	/// CurrentIncrementalMilestone for the next test. Example with Milestones {10, 20} and progress
	/// 35: 35-0 &gt;= 10 grants milestone 0, 35-10 &gt;= 20 grants milestone 1, then index 2
	/// exceeds the last index and the loop stops.
	/// </summary>
	public void CheckMilestoneProgress()
	{
		if ((Data != null) && (Quest != null) && (Data.milestones != null) && (Milestones != null))
		{
			int progress = GetMilestoneProgress();

			while ((CurrentMilestoneIndex <= Milestones.Length - 1) && ((progress - PastTotalMilestones) >= CurrentIncrementalMilestone))
			{
				GrantMilestone();
			}
		}
	}

	// available progress on this event's quest
	public int GetMilestoneProgress()
	{
		// Stays -1 when there is no data or quest, which makes every incremental progress negative
		// and grants nothing.
		int progress = -1;

		if ((Data != null) && (Quest != null) && (Quest.id != null))
		{
			progress = SVQuestManager.Instance.GetTotalTaskProgress(Quest.id);
		}

		return progress;
	}

	// available progress on next milestone
	public int GetIncrementalMilestoneProgress()
	{
		return GetMilestoneProgress() - PastTotalMilestones;
	}

	/// <summary>
	/// Each milestone owns an equal share of the range 0 to 1. Example: 4 milestones, index 1,
	/// increment 20 and incremental progress 5 give 0.25 + (5/20)*0.25 = 0.3125; once the index
	/// equals the length the result is exactly 1.
	/// </summary>
	public float GetMilestoneProgressRatio()
	{
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneProgressRatio Data=null", string.Empty, string.Empty, false);
			return 0.0f;
		}

		if ((Data.milestones == null) || (Milestones == null) || ((Milestones != null) && (Milestones.Length <= 0)))
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetMilestoneProgressRatio Milestones=null || Milestones.Length<=0", string.Empty, string.Empty, false);
			return 0.0f;
		}

		float incremental_ratio = 1.0f / Milestones.Length;
		float milestone_progression = CurrentMilestoneIndex * incremental_ratio;

		if (CurrentMilestoneIndex < Milestones.Length)
		{
			float ratio = (float)GetIncrementalMilestoneProgress() / (float)CurrentIncrementalMilestone;

			milestone_progression += ratio * incremental_ratio;
		}

		return milestone_progression;
	}

	/// <summary>
	/// BONUS yields "bonus_" plus the session boost id, GOAL yields "goal_" plus the quest id or
	/// "goal_null", any other type yields an empty string, and missing Data yields null.
	/// </summary>
	public string GetEventTypeStat()
	{
		if (Data == null)
		{
			SVDebugLog.SplunkLog("EventBoardEvent.GetEventTypeStat Data=null", string.Empty, string.Empty, false);
			return null;
		}

		string eventTypeStat = string.Empty;
		switch (Data.type)
		{
		case EventBoardType.BONUS:
			eventTypeStat = "bonus_" + Data.sessionBoostId;
			break;
		case EventBoardType.GOAL:
			if (Quest == null)
			{
				eventTypeStat = "goal_null";
				SVDebugLog.SplunkLogError("EventBoardEvent.GetEventTypeStat Data_id=" + Data.id + " Quest=null", string.Empty, string.Empty);
			}
			else
			{
				eventTypeStat = "goal_" + Quest.id;
			}
			break;
		}
			
		return eventTypeStat;
	}

	/// <summary>
	/// An empty or null boost id means the event has no session boost.
	/// </summary>
	public void TryActivateSessionBoost()
	{
		if ((Data != null) && (Data.sessionBoostId != null) && (Data.sessionBoostId != string.Empty))
		{
			BoostManager.ActivateBoost(Data.sessionBoostId, -1L, -1);
		}
	}

	/// <summary>
	/// Skipped once every milestone is done. Any assigned quest not in the Active state is reset
	/// and restarted, so it begins again from fresh progress.
	/// </summary>
	public void TryActivateQuest()
	{
		if ((Data == null) || (Data.milestones == null) || (Milestones == null) || (CurrentMilestoneIndex > Milestones.Length - 1))
		{
			return;
		}

		AssignQuest();

		if (Quest != null)
		{
			if (Quest.runtimeState != ProtoQuestState.Active)
			{
				SVQuestManager.Instance.ResetQuest(Quest);
				SVQuestManager.Instance.StartQuest(Quest);
			}
		}
	}

	/// <summary>
	/// Returns true only when a quest name is stored for the first time. BONUS events return true
	/// without touching Quest, and an empty quest list sets Quest to null and returns false.
	/// </summary>
	public bool AssignQuest()
	{
		string questId = null;
		string existingQuestId = null;

		bool questCreated = false;

		// -= Special case => Bonus Events =-
		// return true immediately, no action otherwise
		if (Data.type == EventBoardType.BONUS)
		{
			return true;
		}

		// -= Special case => quest name sequence empty =-
		if ((Data.quests == null) || (Data.quests.Length == 0))
		{
			Quest = null;
			SVDebugLog.SplunkLogError("EventBoardEvent.AssignQuest Data_id=" + Data.id + " no quests", string.Empty, string.Empty);
			return questCreated;
		}

		// -= Try finding a quest that works for the player's current level =-
		foreach (ProtoEventBoardEventQuestSource qp in Data.quests)
		{
			// The first entry whose range holds the player's level is chosen, with maxLevel 0
			// meaning no upper bound. Example: entries {1-10: A} and {11-0: B} at level 15 select
			// B.
			if ((qp.minLevel <= SVLevelManager.Instance.Level) &&
				((SVLevelManager.Instance.Level <= qp.maxLevel) || (qp.maxLevel == 0)))
			{
				questId = qp.questId;
				break;
			}
		}

		// -= Level is outside of any/all options =-
		if (questId == null)
		{
			// Falls back to the first listed quest but leaves CurrentQuestName untouched, so
			// nothing is persisted for it.
			Quest = SVQuestManager.Instance.GetQuest(Data.quests[0].questId);
			return questCreated;
		}

		// -= Determine whether to revert to previously stored quest or use current quest =-
		if (CurrentQuestName != null)
		{
			existingQuestId = CurrentQuestName;
		}
		else
		{
			existingQuestId = questId;
			questCreated = true;
		}

		if (existingQuestId != null)
		{
			Quest = SVQuestManager.Instance.GetQuest(existingQuestId);
			CurrentQuestName = existingQuestId;
		}


		return questCreated;
	}

	/// <summary>
	/// Does nothing while already active. Counters are prepared before TryActivateQuest because it
	/// checks CurrentMilestoneIndex to decide whether any milestone is left.
	/// </summary>
	public void Activate()
	{
		if (!IsActive)
		{
			if (Unqualified && NowQualified)
			{
				Unqualified = false;
				NowQualified = false;
			}

			InitializeMilestoneIndex();
			TryActivateSessionBoost();
			TryActivateQuest();

			IsActive = true;
		}
	}

	public void TryDeactivateSessionBoost()
	{
		if ((Data != null) && (Data.sessionBoostId != null) && (Data.sessionBoostId != string.Empty))
		{
			BoostManager.Instance.DeactivateBoost(Data.sessionBoostId);
		}
	}

	/// <summary>
	/// Looks the quest up again by its stored name and resets it; CurrentQuestName is kept, so a
	/// later AssignQuest reuses the same quest.
	/// </summary>
	public void TryDeactivateQuest()
	{
		if (CurrentQuestName != null)
		{
			Quest = SVQuestManager.Instance.GetQuest(CurrentQuestName);
			SVQuestManager.Instance.ResetQuest(Quest);
		}
	}

	/// <summary>
	/// Removes the boost and resets the quest first, then returns the counters to the first
	/// milestone with empty reward arrays; clearing IsActive lets Activate run again.
	/// </summary>
	public void Cleanup()
	{
		TryDeactivateSessionBoost();
		TryDeactivateQuest();

		ResetMilestoneIndex();

		IsActive = false;
	}
	#endregion

	#region blob data/backup

	/// <summary>
	/// The counters and Unqualified are always written; the quest name and the arrays only when
	/// non-null, so restore has to cope with missing keys. IsActive and NowQualified are not saved.
	/// </summary>
	public void AddBlobDataToSave(BlobSaveDictionary blobData)
	{
		blobData.Add(CURRENT_MILESTONE_INDEX_KEY, CurrentMilestoneIndex);
		blobData.Add(CURRENT_INCREMENTAL_MILESTONE_KEY, CurrentIncrementalMilestone);
		blobData.Add(PAST_TOTAL_MILESTONES_KEY, PastTotalMilestones);
		blobData.Add(UNQUALIFIED_KEY, Unqualified);

		if (CurrentQuestName != null)
		{
			blobData.Add(CURRENT_QUEST_KEY, CurrentQuestName);
		}

		if (_pastRewards != null)
		{
			blobData.Add(PAST_REWARDS_KEY, new BlobSaveList(_pastRewards.GetEnumerator(), true));
		}

		if (_pastRewardQuantities != null)
		{
			blobData.Add(PAST_REWARD_QUANTITIES_KEY, new BlobSaveList(_pastRewardQuantities.GetEnumerator(), true));
		}

		if (_milestones != null)
		{
			blobData.Add(CURRENT_MILESTONES_LIST_KEY, new BlobSaveList(_milestones.GetEnumerator(), true));
		}
	}

	/// <summary>
	/// Milestones are restored before the incremental fallback, which reads Milestones. Missing
	/// index and running total default to 0; a missing increment falls back to the milestone at the
	/// index, or -1 when that index is out of range.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		Unqualified = blobData.GetOrDefault(UNQUALIFIED_KEY, Unqualified);

		int? currentMilestoneIndex = blobData.GetNullableInt32(CURRENT_MILESTONE_INDEX_KEY);
		CurrentMilestoneIndex = (currentMilestoneIndex.HasValue) ? currentMilestoneIndex.Value : 0;

		List<int> saved_milestonesList = blobData.GetList<int>(CURRENT_MILESTONES_LIST_KEY);
		if (saved_milestonesList != null)
		{
			_milestones = new int[saved_milestonesList.Count];
			saved_milestonesList.CopyTo(_milestones);
		}

		int? currentIncrementalMilestone = blobData.GetNullableInt32(CURRENT_INCREMENTAL_MILESTONE_KEY);
		CurrentIncrementalMilestone = (currentIncrementalMilestone.HasValue) ? currentIncrementalMilestone.Value : ((Data != null) && (Data.milestones != null) && (CurrentMilestoneIndex >= 0) && (CurrentMilestoneIndex < Data.milestones.Length)) ? Milestones[CurrentMilestoneIndex] : -1;

		var pastTotalMilestonesOrNull = blobData.GetNullableInt32(PAST_TOTAL_MILESTONES_KEY);
		PastTotalMilestones = (pastTotalMilestonesOrNull.HasValue) ? pastTotalMilestonesOrNull.Value : 0;


		blobData.TryGetValueOfType<string>(CURRENT_QUEST_KEY, out _currentQuestName);
		if (CurrentQuestName != null)
		{
			Quest = SVQuestManager.Instance.GetQuest(CurrentQuestName);
		}

		// Same rule as TryActivateQuest: a restored quest that is not Active is reset and
		// restarted.
		if (Quest != null)
		{
			if (Quest.runtimeState != ProtoQuestState.Active)
			{
				SVQuestManager.Instance.ResetQuest(Quest);
				SVQuestManager.Instance.StartQuest(Quest);
			}
		}

		// A saved list takes precedence; without one the array is sized to the configured
		// milestones and left empty, or null when none are configured. The quantities below follow
		// the same rule.
		List<string> savedPastRewards = blobData.GetList<string>(PAST_REWARDS_KEY);
		if (savedPastRewards != null)
		{
			_pastRewards = new string[savedPastRewards.Count];
			savedPastRewards.CopyTo(_pastRewards);
		}
		else if (Data.milestones != null)
		{
			_pastRewards = new string[Data.milestones.Length];
		}
		else
		{
			_pastRewards = null;
		}

		List<int> savedPastRewardQuantities = blobData.GetList<int>(PAST_REWARD_QUANTITIES_KEY);
		if (savedPastRewardQuantities != null)
		{
			_pastRewardQuantities = new int[savedPastRewardQuantities.Count];
			savedPastRewardQuantities.CopyTo(_pastRewardQuantities);
		}
		else if (Data.milestones != null)
		{
			_pastRewardQuantities = new int[Data.milestones.Length];
		}
		else
		{
			_pastRewardQuantities = null;
		}
	}
	#endregion blob data/backup
} // end of EventBoardEvent
