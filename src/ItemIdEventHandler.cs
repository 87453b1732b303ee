/// <summary>
/// A notification about one item within an event, given by the item's and the event's ids.
/// </summary>
public delegate void ItemIdEventHandler(string itemId, string eventId);
