/// <summary>
/// The group of HUD pieces a tween moves; each HUDTween answers the type it is set to.
/// </summary>
public enum HUDTweenType
{
	disperse
}
