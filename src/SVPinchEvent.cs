/// <summary>Two fingers moving apart or together.</summary>
public class SVPinchEvent : SVGestureEvent
{
}
