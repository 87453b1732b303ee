using UnityEngine;

/// <summary>
/// View model of a critter habitat's look, which follows the habitat's state. A tap on the
/// habitat (OnTap) opens the feed window while it is idle, its prompt (rush, or on a visit the
/// speed seed) while it works and collects its run once done.
/// </summary>
public class CritterHabitatVisualController : ViewModelBase
{
	public enum VisualState
	{
		Idle,
		Active,
		Done
	}

	private CritterHabitat _habitat;

	private CritterHabitat Habitat
	{
		get
		{
			if (_habitat == null)
			{
				_habitat = GetComponent<CritterHabitat>();
			}
			return _habitat;
		}
	}

	public CritterHabitatState CurrentState
	{
		get { return Habitat == null ? CritterHabitatState.Idle : Habitat.CurrentState; }
	}

	public VisualState CurrentVisualState
	{
		get
		{
			switch (CurrentState)
			{
				case CritterHabitatState.Active:
					return VisualState.Active;
				case CritterHabitatState.Done:
					return VisualState.Done;
				default:
					return VisualState.Idle;
			}
		}
	}

	public void OnTap()
	{
		if (Habitat == null)
		{
			return;
		}
		if (Habitat.CurrentState == CritterHabitatState.Active)
		{
			FastFinish fastFinish = GetComponent<FastFinish>();
			fastFinish.Setup(new FastFinishParams());
			fastFinish.ShowFastFinishPrompt(SVGameManager.VisitMode ? "UI-Prefabs-F2M/SpeedSeed/PickWindowVisitSpeedSeed" : "UIPrefabFolder/PickWindowFastFinish");
		}
		else if (SVGameManager.VisitMode)
		{
			return;
		}
		else if (Habitat.CurrentState == CritterHabitatState.Idle)
		{
			CritterHabitatDragController.Instance.EnterInteractionMode(Habitat.gameObject);
		}
		else if (Habitat.CurrentState == CritterHabitatState.Done)
		{
			Habitat.Complete();
		}
	}

	private void Start()
	{
		Initialize(null);
	}
}
