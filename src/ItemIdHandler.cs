/// <summary>
/// A notification about one item, given by its id.
/// </summary>
public delegate void ItemIdHandler(string itemId);
