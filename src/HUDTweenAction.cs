/// <summary>
/// What HUDTweenManager asks of the HUD tweens: move away (Tween) or come back (Reset).
/// </summary>
public enum HUDTweenAction
{
	Tween,
	Reset
}
