/// <summary>A tap on an object, made from the recognized tap.</summary>
public class SVTapEvent : SVGestureEvent
{
	public readonly TapGesture Tap;

	public SVTapEvent(TapGesture tap)
	{
		Tap = tap;
		Position = tap != null ? tap.Position : Position;
	}
}
