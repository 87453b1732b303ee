/// <summary>
/// An inbox message that may run out after a while.
/// </summary>
public interface IExpirableInboxMessage
{
	bool DoesExpire { get; }
	int SecondsUntilExpiry { get; }
}
