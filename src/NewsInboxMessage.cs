/// <summary>
/// An inbox message that brings game news; the inbox shows it on a news card.
/// </summary>
public abstract class NewsInboxMessage : BaseInboxMessage
{
}
