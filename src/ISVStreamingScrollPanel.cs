using UnityEngine;

/// <summary>
/// The source of a scroll list that fetches its items a page at a time and fills one cell an item.
/// </summary>
public interface ISVStreamingScrollPanel
{
	void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback);
	void PopulateCell(GameObject cell, object data);
}
