/// <summary>
/// What a dynamic quest task's parameter is chosen from, as the content database numbers it.
/// </summary>
public enum ParamChoiceTarget
{
}
