/// <summary>
/// Where a finger hovering over an object is: entering it, or leaving it.
/// </summary>
public enum HoverPhase
{
	Enter,
	Exit
}
