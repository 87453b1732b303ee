using System;

/// <summary>
/// An inbox message holding a gift that the player can accept.
/// </summary>
public interface IAcceptableGiftInboxMessage
{
	ItemReward Reward { get; }
	string Reason { get; }

	/// <summary>
	/// Grants the gift; the callback, when given, runs once the gift has been accepted.
	/// </summary>
	void AcceptGift(Action onAccepted);
}
