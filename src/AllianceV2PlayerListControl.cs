/*
 * Feeds alliance members to a streaming scroll panel. Populate sorts the list, stores it along
 * with a tile builder and resets the panel's data manager. The manager then pulls pages through
 * PerformFetch, and PopulateCell fills each cell with the stored builder.
 */
using Legacy.Wellezo.Zdk.GuildsV2;
using StreamingScrollPanelListExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AllianceV2PlayerListControl : UnityEngine.MonoBehaviour, ISVStreamingScrollPanel
{
	public delegate void CreateTileFunc(GameObject cell, AllianceMemberInfo player);

	public UIGrid ItemGrid;

	private List<object> _players;

	private CreateTileFunc _populateTileFunc;

	public void Populate(List<AllianceMemberInfo> players, CreateTileFunc createTileFunc)
	{
		// A null list is ignored, so the earlier data and tile builder stay in place.
		if (players != null)
		{
			// The caller's list is sorted in place: most stars first, e.g. 50 comes before 30. Two
			// members with 40 stars each are ordered by farm name, but only when both have
			// FriendInfo.
			players.Sort(delegate(AllianceMemberInfo a, AllianceMemberInfo b)
			{
				int order = b.Stars.CompareTo(a.Stars);
				if (order == 0 && a.FriendInfo != null && b.FriendInfo != null)
				{
					order = a.FriendInfo.FarmName.CompareTo(b.FriendInfo.FarmName);
				}
				return order;
			});
			_players = new List<object>(players.Cast<object>());
			_populateTileFunc = createTileFunc;
			SVStreamingScrollPanelDataManager component = gameObject.GetComponent<SVStreamingScrollPanelDataManager>();
			if (component != null)
			{
				component.Reset(true);
			}
		}
	}

	public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		// Before Populate has stored a list, fetches return nothing.
		if (_players != null && callback != null)
		{
			callback(fetchOffset, fetchLimit, _players.GetRangeSafe(fetchOffset, fetchLimit));
		}
	}

	public void PopulateCell(GameObject cell, object data)
	{
		AllianceMemberInfo arg = (AllianceMemberInfo)data;
		_populateTileFunc(cell, arg);
	}
}
