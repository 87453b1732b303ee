/// <summary>
/// How a dynamic quest task's parameter is chosen, as the content database numbers it.
/// </summary>
public enum ParamChoiceType
{
}
