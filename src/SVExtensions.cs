/// <summary>String helpers.</summary>
public static class SVExtensions
{
	/// <summary>
	/// Whitespace-only text does not count as empty here.
	/// </summary>
	public static bool IsNullOrEmpty(string text)
	{
		return string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// Returns true for whitespace-only text such as " ".
	/// </summary>
	public static bool IsNotNullOrEmpty(string text)
	{
		return !string.IsNullOrEmpty(text);
	}
}
