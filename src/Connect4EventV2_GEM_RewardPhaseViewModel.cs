/*
 * Wraps a single Connect4EventV2Phase for display: its reward icon, name and prefab, whether the
 * phase is in progress and whether its reward counts as claimed. Every accessor falls back to an
 * empty string or false when Initialize did not receive exactly one phase.
 */
using System;

// Data model for a single phase in the GEM event
[Unbindable]
public class Connect4EventV2_GEM_RewardPhaseViewModel : ViewModelBase
{
	protected Connect4EventV2Phase _eventPhaseData;

	public Connect4EventV2_GEM_RewardPhaseViewModel() { }

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length != 1 || !(models[0] is Connect4EventV2Phase)) {
			return;
		}

		_eventPhaseData = models[0] as Connect4EventV2Phase;
	}

	// public accessors to protected members
	public string getRewardIcon { get { return _eventPhaseData == null ? String.Empty : _eventPhaseData.rewardIcon; } }
	public string getRewardName { get { return _eventPhaseData == null ? String.Empty : _eventPhaseData.rewardName; } }
	public string getRewardPrefab{ get { return _eventPhaseData == null ? String.Empty : _eventPhaseData.rewardPrefab; } }
	public bool isPhaseActive { 
		get {
			bool isActive = false;
			if (_eventPhaseData != null) {
				isActive = _eventPhaseData.isPhaseInProgress;
			}

			return isActive;
		}
	}
	public bool isRewardClaimed {
		get {
			bool isClaimed = false;
			if (_eventPhaseData != null) {
				// Claimed starts as whether the phase quest has reached Complete.
				isClaimed = _eventPhaseData.quest.runtimeState == ProtoQuestState.Complete;

				foreach (string id in _eventPhaseData.rewards.Keys) {
					var protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(id);
					// For reward IDs that resolve to a market item, that item's used state
					// replaces the quest result; with several such items, the last one iterated
					// decides.
					if (protoData is IProtoMarketItem) {
						isClaimed = InventoryHelper.GrantedMarketItems.IsItemUsed(protoData.id);
					}
				}
			}

			return isClaimed;
		}
	}
}
