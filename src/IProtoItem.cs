/// <summary>
/// A record that shows as an item with an icon.
/// </summary>
public interface IProtoItem
{
	string icon { get; }
}
