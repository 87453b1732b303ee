using System;

/// <summary>
/// Maps an EaseType to the ZTween easing of the same name.
/// </summary>
public static class EaseTypeExtensions
{
	public static ZTween.Ease Convert(this EaseType type)
	{
		return (ZTween.Ease)Enum.Parse(typeof(ZTween.Ease), type.ToString());
	}
}
