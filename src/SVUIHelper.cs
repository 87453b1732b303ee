using UnityEngine;

/// <summary>
/// Screen and text facts the UI needs: the device's native resolution, whether the screen has a
/// tablet's shape, and whether a text is written in Latin letters.
/// </summary>
public static class SVUIHelper
{
	public struct ScreenSize
	{
		public int width;
		public int height;
	}

	private static ScreenSize? _native;

	/// <summary>The screen's size as the game found it, before any change of resolution.</summary>
	public static ScreenSize NativeResolution
	{
		get
		{
			if (!_native.HasValue)
			{
				_native = new ScreenSize { width = Screen.width, height = Screen.height };
			}
			return _native.Value;
		}
	}

	/// <summary>A screen closer to square than 3:2 (4:3, 16:10 ...) is a tablet's.</summary>
	public static bool IsTablet
	{
		get
		{
			ScreenSize size = NativeResolution;
			float longSide = Mathf.Max(size.width, size.height);
			float shortSide = Mathf.Max(1, Mathf.Min(size.width, size.height));
			return longSide / shortSide < 1.5f;
		}
	}

	/// <summary>
	/// Records the native resolution at start, before anything can change it. Chinese, Japanese and
	/// Korean need it in full for their small glyphs; the screen's size is the host's, so every
	/// locale keeps it.
	/// </summary>
	public static void SetOptimalResolutionForLocale(string locale)
	{
		_native = new ScreenSize { width = Screen.width, height = Screen.height };
	}

	/// <summary>Whether every letter of text is a Latin one (basic, supplement or extended).</summary>
	public static bool IsLatin(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return true;
		}
		foreach (char c in text)
		{
			if (char.IsLetter(c) && c > '\u024F' && (c < '\u1E00' || c > '\u1EFF'))
			{
				return false;
			}
		}
		return true;
	}
}
