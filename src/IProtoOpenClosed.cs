/// <summary>
/// A building that opens and closes.
/// </summary>
public interface IProtoOpenClosed
{
}
