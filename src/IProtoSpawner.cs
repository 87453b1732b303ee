/// <summary>
/// A record whose object spawns others on the board.
/// </summary>
public interface IProtoSpawner
{
}
