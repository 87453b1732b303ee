/// <summary>
/// The easing a HUD tween is set to in the editor; EaseTypeExtensions.Convert gives the matching
/// ZTween easing.
/// </summary>
public enum EaseType
{
	Linear,
	EaseInQuad,
	EaseOutQuad,
	EaseInOutCubic,
	EaseInExpo,
	EaseOutBack,
	EaseBezierCubic
}
