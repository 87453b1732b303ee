using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The source of a scroll list that fetches all its items at once and fills one cell an item.
/// </summary>
public interface ISVSimpleStreamingScrollPanel
{
	void PerformFetch(Action<List<object>> callback);
	void PopulateCell(GameObject cell, object data);
}
