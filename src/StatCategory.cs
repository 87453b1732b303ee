/// <summary>
/// Stat class names under which tool use is tracked.
/// </summary>
public enum StatCategory
{
	habitat,
	mill
}
