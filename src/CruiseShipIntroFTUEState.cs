/*
 * Runs the first cruise's tutorial state. RaiseStartFtue fires a private static event that this
 * state listens to only while it is current, and the handler starts the tutorial quest. A
 * three-second tick then watches for that quest to finish. The in-progress flag lives on the
 * manager, so repeated raises do not restart the quest, and completion sets the manager's done
 * flag and triggers StartIntro.
 */
using System;

/// <summary>
/// The first cruise's tutorial: started from the intro message, it runs the cruise's tutorial
/// quest with a practice visitor; once the quest is complete the intro follows.
/// </summary>
public class CruiseShipIntroFTUEState : CruiseShipStateBase
{
	private static event Action StartFtue;

	public static void RaiseStartFtue()
	{
		if (StartFtue != null)
		{
			StartFtue();
		}
	}

	public override bool IsActiveForMeState
	{
		get { return true; }
	}

	public override bool IsActiveForAllState
	{
		get { return true; }
	}

	private ProtoQuest FtueQuest
	{
		get { return _context.MyData != null ? SVQuestManager.Instance.GetQuest(_context.MyData.introFtueId) : null; }
	}

	protected override void DoEntering()
	{
		StartFtue += OnStartFtue;
		SVEngineNotifications.PeriodicUpdate3sec += CheckFtueComplete;
	}

	protected override void DoEnteringFromStorage()
	{
		DoEntering();
	}

	protected override void DoExiting()
	{
		StartFtue -= OnStartFtue;
		SVEngineNotifications.PeriodicUpdate3sec -= CheckFtueComplete;
	}

	private void OnStartFtue()
	{
		ProtoQuest quest = FtueQuest;
		// A missing quest, or one already running by the manager's flag, leaves everything as it
		// is.
		if (quest == null || _manager.IsIntroFtueInProgress())
		{
			return;
		}
		_manager.SetIntroFtueInProgress(true);
		SVQuestManager.Instance.ResetQuest(quest, false);
		SVQuestManager.Instance.StartQuest(quest, false);
	}

	private void CheckFtueComplete()
	{
		ProtoQuest quest = FtueQuest;
		// A missing quest counts as complete, so the state cannot wait forever on a quest the
		// cruise data does not name.
		if (_machine.CurrentState == this && _manager.IsIntroFtueInProgress() && (quest == null || quest.runtimeState == ProtoQuestState.Complete))
		{
			_manager.SetIntroFtueInProgress(false);
			_manager.IsIntroFtueDone = true;
			_machine.Trigger(CruiseShipTrigger.StartIntro);
		}
	}
}
