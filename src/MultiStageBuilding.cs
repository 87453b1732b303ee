using UnityEngine;

/// <summary>
/// A building raised through the construction stages on its object (tap, swipe, time ...), run one
/// after the other; it is complete once the last stage completes. A building placed from storage
/// skips its time stage. ExpansionLocked marks a building that stands on land not yet expanded.
/// </summary>
public class MultiStageBuilding : MonoBehaviour
{
	private ConstructionStage[] _stages;
	private int _currentStage = -1;

	public bool Complete { get; set; } = true;

	public bool SkipConstructionTime { get; set; }

	public bool ExpansionLocked { get; set; }

	private void Start()
	{
		if (!Complete)
		{
			_stages = GetComponents<ConstructionStage>();
			ActivateNextStage();
		}
	}

	private void ActivateNextStage()
	{
		while (++_currentStage < _stages.Length)
		{
			ConstructionStage stage = _stages[_currentStage];
			if (stage.IsComplete || (SkipConstructionTime && stage is TimeConstructionStage))
			{
				continue;
			}
			stage.ActivateStage(OnStageComplete);
			return;
		}
		Complete = true;
	}

	private void OnStageComplete()
	{
		if (_stages[_currentStage].SkipSubsequentStages)
		{
			_currentStage = _stages.Length;
		}
		ActivateNextStage();
	}
}
