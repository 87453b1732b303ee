/// <summary>
/// A building that stands on the game board.
/// </summary>
public interface IProtoGameboardBuilding
{
}
