/*
 * Feeds a reward track for one Connect4 event context: time left, the phase list, per-phase and
 * running task totals, and an overall progress fraction. Initialize stores the context and
 * subscribes to quest events, and OnDestroy unsubscribes. When a quest event belongs to this
 * context, bindings are told getEventRewardProgress changed, and that value is then recomputed
 * from the phases' states.
 */
using UnityEngine;
using System;

[Unbindable]
public class Connect4EventV2_GEM_RewardViewModel : ViewModelBase
{
	protected Connect4EventV2Manager.EventContext _context;

	public Connect4EventV2_GEM_RewardViewModel() { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

		if (models.Length != 1 || !(models[0] is Connect4EventV2Manager.EventContext)) {
            return;
        }

		_context = models[0] as Connect4EventV2Manager.EventContext;
		// The subscription happens only after a valid context is stored, so a rejected Initialize
		// adds no handler.
		SVEngineNotifications.QuestEvent += new SVEngineNotifications.QuestEventHandler(OnQuestEvent);
	}

	private void OnDestroy()
	{
		SVEngineNotifications.QuestEvent -= new SVEngineNotifications.QuestEventHandler(OnQuestEvent);
	}

	private void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
        // Only the progress value is re-notified; quest events do not refresh the other accessors.
        if (_context != null && Connect4EventV2Manager.IsValidQuest(_context, questId)) {
			NotifyPropertyChanged("getEventRewardProgress");
		}
	}

	// public accessors to protected members
	[Observe(ObserveFrequency.Second)]
	public IEventTypeV2Context getEventContext { get { return _context; } }
	public Int64 getSecondsLeft { get { return _context != null ? _context.EndTimestamp - SVTime.CurrentUnix() : 0; } }
	/// <summary>
	/// ToArray builds a new array on every read, and each getter below reads it again.
	/// </summary>
	public Connect4EventV2Phase[] eventPhases { get { return _context != null ? _context.Phases.ToArray() : null; } }
	public string getOrderBoardDialog { get { return _context != null ? _context.ProtoConnect4Event.OrderBoardDialog : null; } }

	/// <summary>
	/// Running totals of totalRequirement in phase order: requirements 5, 10 and 20 give 5, 15 and
	/// 35.
	/// </summary>
	public int[] getCumulativeTaskAmounts {
		get {
			Connect4EventV2Phase[] phases = eventPhases;
			if (phases == null) {
				return null;
			}
			
			int[] cumulativeTaskAmounts = new int[eventPhases.Length];
			int totalTaskAmount = 0;
			for (int i = 0; i < phases.Length; i++) {
				Connect4EventV2Phase phase = phases[i];
				totalTaskAmount += phase.totalRequirement;
				cumulativeTaskAmounts[i] = totalTaskAmount;
			}
			
			return cumulativeTaskAmounts;
		}
	}
	
	public int[] getTaskAmounts {
		get {
			Connect4EventV2Phase[] phases = eventPhases;
			if (phases == null) {
				return null;
			}
			
			int[] taskAmounts = new int[eventPhases.Length];
			for (int i = 0; i < phases.Length; i++) {
				taskAmounts[i] = phases[i].totalRequirement;
			}
			
			return taskAmounts;
		}
	}

	/// <summary>
	/// Each of N phases contributes up to 1/N: Complete counts fully, InProgress and Unlocked count
	/// their totalProgress/totalRequirement share, and any other state counts zero. With four
	/// phases, two complete and one at 3 of 6, the result is 0.25 + 0.25 + 0.125 = 0.625.
	/// </summary>
	public float getEventRewardProgress {
		get {
			float progress = 0;

			if (_context != null) {
				for (int i = 0; i < _context.Phases.Count; ++i) {
					float phaseFactor = 0;
				
					switch (_context.Phases[i].state) {
						case PhaseStates.Complete: {
							phaseFactor += 1f / _context.Phases.Count;
							break;
						}
						case PhaseStates.InProgress:
						case PhaseStates.Unlocked: {
							phaseFactor += (1f / _context.Phases.Count) * ((float)_context.Phases[i].totalProgress / (float)_context.Phases[i].totalRequirement);
							break;
						}
					}
				
					progress += phaseFactor;
				}
			}

			return progress;
		}
	}
}
