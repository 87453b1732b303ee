/*
 * Exposes one Connect4 event context, passed as the sole model to Initialize, to bindings: its ID,
 * the name of its order board dialog and a per-second countdown to its end. OpenOrderBoardClick
 * closes every open dialog, opens that order board dialog and hands the same context to the order
 * board view model on it.
 */
using UnityEngine;
using System;

[Unbindable]
public class Connect4EventV2_GEM_OrderBoardViewModel : ViewModelBase
{
	protected Connect4EventV2Manager.EventContext _eventContext;

	public Connect4EventV2_GEM_OrderBoardViewModel() { }

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Any other model list leaves _eventContext null, and the accessors below read it
		// directly, so they need a successful Initialize first.
		if (models.Length != 1 || !(models[0] is Connect4EventV2Manager.EventContext)) {
			return;
		}

		_eventContext = models[0] as Connect4EventV2Manager.EventContext;
	}

	// public accessors to protected members
	public string eventName { get { return _eventContext.ID; } }
	public Connect4EventV2Manager.EventContext getContext { get { return _eventContext; } }
	public string getOrderBoardDialogName { get { return _eventContext.ProtoConnect4Event.OrderBoardDialog; } }
	[Observe(ObserveFrequency.Second)]
	public Int64 getSecondsLeft { get { return _eventContext.EndTimestamp - SVTime.CurrentUnix(); } }

	void OpenOrderBoardClick() {
		SVUIManager.Instance.CloseAllDialogs();
		GameObject dialog = SVUIManager.Instance.OpenDialogByName(getOrderBoardDialogName);
		if (dialog != null) {
			Connect4EventV2_OrderBoardViewModel vm = dialog.GetComponent<Connect4EventV2_OrderBoardViewModel>();
			if (vm != null) {
				// The dialog's view model gets no parent, only this context, so it shows the same
				// event as this board.
				vm.Initialize(null, new object[] { _eventContext });
			}
		}
	}
}
