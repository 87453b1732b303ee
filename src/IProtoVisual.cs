/// <summary>
/// A record with a board visual and a UI visual, and alternates chosen by altVisualExpression.
/// </summary>
public interface IProtoVisual
{
	string visual { get; }
	string visualUI { get; }
	string altVisual { get; }
	string altVisualUI { get; }
	ProtoExpression altVisualExpression { get; }
}
