/*
 * Backs one task card in the phase progress dialog by reading the task passed in models[0] and the
 * selected-phase state of the parent ThemedContentPhases_ProgressViewModel. Every getter checks
 * the parent's locked or complete state first, so locked phases hide progress, tooltips and the
 * task icon.
 */
using UnityEngine;

public class ThemedContentPhases_TaskCardViewModel : ViewModelBase {

	private ProtoQuestTask _task;
	private int _index;
	private ThemedContentPhases_ProgressViewModel _parentViewModel;
	public string _lockedTaskIconName; 

	public ThemedContentPhases_TaskCardViewModel () {
	}

	public override void Initialize (ViewModelBase parent, params object[] models) {
		// Only a two-model call whose first model is a ProtoQuestTask initializes the card. Any
		// other call returns before base.Initialize runs.
		if (models.Length != 2 || !(models[0] is ProtoQuestTask) ) {
			return;	
		}

		_task =  models[0] as ProtoQuestTask;
		_index = (int)models[1];  
		_parentViewModel = parent as ThemedContentPhases_ProgressViewModel; 
		base.Initialize(parent, models);
	}

	public string GetProgress {
		get {
			if (_parentViewModel.IsSelectedPhaseComplete() || _parentViewModel.IsSelectedPhaseLocked) {
				return string.Empty;
			}
			// Progress is clamped to the task amount, so runtimeProgress 12 of amount 10 shows "10
			// / 10".
			return Mathf.Min(_task.runtimeProgress, _task.amount) + " / " + _task.amount;
		}
	}

	public string GetIcon {
		get {
			if(_parentViewModel.IsSelectedPhaseLocked) { 
				return _lockedTaskIconName;
			}

			return _task.icon;
		}
	}

	public bool IsComplete {
		get { 
				if (_parentViewModel.IsSelectedPhaseComplete()) {
					return true;
				}

				int currentAmount = Mathf.Min(_task.runtimeProgress, _task.amount);

				return currentAmount == _task.amount;
		}
	}

	public bool IsLocked {
		get {
			return _parentViewModel.IsSelectedPhaseLocked;
		}
	}

	public string GetTooltipTitleText {
		get {
			if (_parentViewModel.IsSelectedPhaseLocked) {
				return null;
			}
			// The card's zero-based index is passed on as a one-based position.
			return _task.GetQuestTaskDescription(_index+1);
		}
	}

	public string GetTooltipDescriptionText {
		get {
			if (_parentViewModel.IsSelectedPhaseLocked) {
				return null;
			}
			return _task.GetQuestTaskHint(_index+1);
		}
	}
}
