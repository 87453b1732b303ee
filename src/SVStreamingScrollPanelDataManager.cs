using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Feeds a scrolling list a page at a time from the ISVStreamingScrollPanel on the same object:
/// the first page on start (or Reset), the next one once the last cell shown is on screen, until
/// a page comes back short.
/// </summary>
public class SVStreamingScrollPanelDataManager : MonoBehaviour
{
	public delegate void FetchDataCallback(int fetchOffset, int fetchLimit, List<object> data);

	public SVSimpleStreamingScrollPanel StreamingPanel;

	public int PageSize = 20;

	private ISVStreamingScrollPanel _source;
	private int _nextOffset;
	private bool _fetching;
	private bool _exhausted;

	private void Start()
	{
		Reset(true);
	}

	/// <summary>Empties the list and, with fetch, asks for the first page again.</summary>
	public void Reset(bool fetch = true)
	{
		if (StreamingPanel != null)
		{
			StreamingPanel.Clear(true);
		}
		_nextOffset = 0;
		_fetching = false;
		_exhausted = false;
		if (fetch)
		{
			FetchNextPage();
		}
	}

	private void Update()
	{
		if (_fetching || _exhausted || StreamingPanel == null || StreamingPanel.CellCount == 0)
		{
			return;
		}
		if (StreamingPanel.IsLastCellVisible())
		{
			FetchNextPage();
		}
	}

	private void FetchNextPage()
	{
		if (_source == null)
		{
			_source = GetComponent(typeof(ISVStreamingScrollPanel)) as ISVStreamingScrollPanel;
		}
		if (_source == null)
		{
			return;
		}
		_fetching = true;
		_source.PerformFetch(_nextOffset, PageSize, OnPageFetched);
	}

	private void OnPageFetched(int fetchOffset, int fetchLimit, List<object> data)
	{
		if (this == null || fetchOffset != _nextOffset)
		{
			return;
		}
		_fetching = false;
		int count = data != null ? data.Count : 0;
		_nextOffset += count;
		_exhausted = count < fetchLimit;
		if (StreamingPanel != null && count > 0)
		{
			StreamingPanel.AddCells(data, _source.PopulateCell);
		}
	}
}
