/// <summary>
/// A construction stage that the player finishes with a tap on the building, once it is unlocked.
/// </summary>
public class TapConstructionStage : GestureConstructionStage
{
	protected override string saveName { get { return "tap"; } }
}
