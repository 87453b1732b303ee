/// <summary>A finger entering or leaving an object while it moves over the screen.</summary>
public class SVFingerHoverEvent : SVGestureEvent
{
	public HoverPhase hoverPhase;
}
