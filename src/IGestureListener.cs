/// <summary>
/// Hears every touch gesture; returning true consumes the gesture.
/// </summary>
public interface IGestureListener
{
	bool HandleGesture(SVGestureEvent gesture);
}
