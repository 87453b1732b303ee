/// <summary>
/// A record placed on the board from a prefab.
/// </summary>
public interface IProtoPrefab
{
	string prefab { get; }
}
