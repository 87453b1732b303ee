/// <summary>
/// A blob component of which several can exist at once: its identifier tells its saved data
/// apart from the others'.
/// </summary>
public interface IUserBlobCallbacksUniqueIdentifier
{
	string UniqueIdentifier { get; }
}
