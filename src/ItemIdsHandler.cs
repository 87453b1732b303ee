using System.Collections.Generic;

/// <summary>
/// A notification about a set of items, given by their ids.
/// </summary>
public delegate void ItemIdsHandler(HashSet<string> itemIds);
