/// <summary>
/// A construction stage that the player finishes with a swipe on the building, once it is unlocked.
/// </summary>
public class SwipeConstructionStage : GestureConstructionStage
{
	protected override string saveName { get { return "swipe"; } }
}
