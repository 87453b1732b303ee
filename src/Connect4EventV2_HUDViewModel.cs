/*
 * Connect4 HUD view model built on the generic event HUD, adding a fast-finish countdown taken
 * from the active offer set plus progress, task total and reward icon for the current phase. Start
 * subscribes to quest events and OnDestroy unsubscribes. Events for the current phase's quest
 * re-notify the three phase properties, while the countdown values are polled every second.
 */
using UnityEngine;
using System;

[Unbindable]
public class Connect4EventV2_HUDViewModel : EventV2_HUDViewModel<Connect4EventV2Manager.EventContext>
{
    public Connect4EventV2_HUDViewModel() : base() { }

	public override void Start()
	{
		base.Start();
		SVEngineNotifications.QuestEvent += new SVEngineNotifications.QuestEventHandler(HandleQuestEvent);
	}

	private void HandleQuestEvent(string questId, SVQuestEventType eventType) {
		// Events for other quests, or arriving with no context or current phase, change nothing
		// shown here.
		if (_eventContext == null || _eventContext.CurrentPhase == null || _eventContext.CurrentPhase.phaseQuestId != questId) {
			return;
		}

		NotifyPropertyChanged("getPhaseProgress");
		NotifyPropertyChanged("getPhaseRewardIcon");
		NotifyPropertyChanged("getPhaseTaskAmount");
	}

	protected override void OnDestroy()
	{
        base.OnDestroy();
		SVEngineNotifications.QuestEvent -= new SVEngineNotifications.QuestEventHandler(HandleQuestEvent);
	}

    [Observe(ObserveFrequency.Second)]
	public bool hasFastFinishTimeLeft { get { return getFastFinishTimeLeft > 0; } }

	[Observe(ObserveFrequency.Second)]
	public int getFastFinishTimeLeft {
        get {
			int timeLeft = 0;
			if (_eventContext != null && _eventContext.OfferSetManager != null && _eventContext.OfferSetManager.HasActiveOfferSet) {
                Int64 endTime = _eventContext.OfferSetManager.ActiveOfferSet.FastFinishBonusEndTime;
                // Clamped at zero so an expired bonus reads 0 rather than a negative time, then
                // narrowed to int.
                timeLeft = (int)Mathf.Max(0, endTime - SVTime.CurrentUnix());
            }

            return timeLeft;
        }
    }
	
	[Observe(ObserveFrequency.Second)]
	public string getFastFinishTimeLeftString { get { return SVTime.SecondsAsFormattedString(getFastFinishTimeLeft, 2); } }
	
	/// <summary>
	/// Summed task progress over summed task amounts across the phase quest: tasks at 3/5 and 2/5
	/// give 5/10 = 0.5.
	/// </summary>
	public float getPhaseProgress { 
		get { 
			if (_eventContext != null && _eventContext.CurrentPhase != null) {
				float prog = 0f;
				float taskAmount = 0f;

				foreach (var task in _eventContext.CurrentPhase.quest.tasks) {
					prog += task.runtimeProgress;
					taskAmount += task.amount;
				}

				return prog / taskAmount; 
			}

			return 0f;
		} 
	}

	public int getPhaseTaskAmount { 
		get { 
			int taskAmount = 0;

			if (_eventContext != null && _eventContext.CurrentPhase != null) {
				foreach (var task in _eventContext.CurrentPhase.quest.tasks) {
					taskAmount += task.amount;
				}
			}

			return taskAmount; 
		} 
	}

	public string getPhaseRewardIcon {
		get {
			string rewardIcon = string.Empty;

			if (_eventContext != null && _eventContext.CurrentPhase != null) {
				rewardIcon = _eventContext.CurrentPhase.rewardIcon;
			}

			return rewardIcon; 
		} 
	}
	
	public string getOrderBoardDialogName { get { return _eventContext == null ? null : _eventContext.ProtoConnect4Event.OrderBoardDialog; } }
}
