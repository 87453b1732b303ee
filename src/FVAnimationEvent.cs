/// <summary>
/// An event of a baked animation: the function to call on the animated object and its argument.
/// </summary>
public class FVAnimationEvent
{
	public string functionName;
	public string stringParameter;
}
