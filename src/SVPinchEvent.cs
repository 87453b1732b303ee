/// <summary>Two fingers moving apart or together; Delta is the change of their distance.</summary>
public class SVPinchEvent : SVGestureEvent
{
	public float Delta;
}
