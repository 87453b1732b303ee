/// <summary>
/// Kinds of event, View or Result; as default enum values View is 0 and Result is 1.
/// </summary>
public enum EosEventType
{
	View,
	Result,
}
