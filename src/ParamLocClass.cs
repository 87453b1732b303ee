/// <summary>
/// The localisation class of a dynamic quest task's parameter, as the content database numbers it.
/// </summary>
public enum ParamLocClass
{
}
