/// <summary>
/// Where a touch gesture is: just begun, going on, or ended.
/// </summary>
public enum GesturePhase
{
	Begin,
	Update,
	End
}
