/// <summary>A finger lifted from the screen.</summary>
public class SVFingerUpEvent : SVGestureEvent
{
}
