/// <summary>
/// A notification about one item and the item that was used on it.
/// </summary>
public delegate void ItemIdWithItemUsedHandler(string itemId, string usedId);
