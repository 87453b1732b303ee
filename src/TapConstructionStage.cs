using UnityEngine;

/// <summary>
/// A construction stage that the player finishes with a tap on the building, once it is unlocked.
/// </summary>
public class TapConstructionStage : ConstructionStage
{
	protected override string saveName { get { return "tap"; } }

	protected override void ActiveUpdate()
	{
	}

	protected override void OnActivated()
	{
	}

	public override void Setup(IProtoMultiStageBuilding protoData)
	{
	}

	public override void OnInteract()
	{
		if (IsActive && Unlocked)
		{
			CompleteStage();
		}
	}
}
