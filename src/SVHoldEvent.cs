/// <summary>A finger held still on an object long enough to count as a hold.</summary>
public class SVHoldEvent : SVGestureEvent
{
}
