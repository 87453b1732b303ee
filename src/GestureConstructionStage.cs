/// <summary>
/// A construction stage that the player finishes with a gesture on the building (a tap or a swipe,
/// by the subclass), once it is unlocked.
/// </summary>
public abstract class GestureConstructionStage : ConstructionStage
{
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
