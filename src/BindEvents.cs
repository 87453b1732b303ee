/// <summary>
/// The bits of UIBinderBase.bindEvents: the moments at which a binder binds its view model's
/// values to its widget.
/// </summary>
public static class BindEvents
{
	public const int Start = 1 << 0;
	public const int Enable = 1 << 1;
	public const int Click = 1 << 2;
	public const int Hold = 1 << 3;
	public const int Continuous = 1 << 4;
	public const int HardwareBackButtonPressed = 1 << 5;
}
