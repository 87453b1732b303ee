using System;
using UnityEngine;

/// <summary>
/// Streams a list of alliances into its scroll panel, one card a cell, and passes the cards'
/// clicks on to the manager dialog.
/// </summary>
public class AllianceV2BrowsePanel : AllianceV2BasePanel, ISVStreamingScrollPanel
{
	public GameObject ScrollableHitZone;

	public AllianceV2AllianceCard.SortType CurrentSortType = AllianceV2AllianceCard.SortType.HELPING_HANDS;

	public event Action<AllianceInfo> MoreInfoClicked;
	public event AllianceV2JoinAllianceHandler JoinClicked;
	public event AllianceV2ReportAllianceHandler AllianceMoreOptionsClicked;

	/// <summary>
	/// Makes the streaming data manager fetch again from the first page.
	/// </summary>
	public override void Refresh()
	{
		SVStreamingScrollPanelDataManager dataManager = gameObject.GetComponent<SVStreamingScrollPanelDataManager>();
		if (dataManager != null)
		{
			dataManager.Reset(true);
		}
	}

	public virtual void PerformFetch(int fetchOffset,
	                                 int fetchLimit,
	                                 SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		AllianceManager.BrowseByKnights(null, fetchOffset, fetchLimit,
		                                (result, list) => ProcessStreamingPanelResults(result, list, fetchOffset, fetchLimit, callback));
	}

	public void PopulateCell(GameObject cell, object data)
	{
		AllianceInfo alliance = (AllianceInfo)data;
		AllianceV2AllianceCard card = cell.GetComponent<AllianceV2AllianceCard>();
		card.SetScrollableHitZone(ScrollableHitZone);
		card.CurrentSortType = CurrentSortType;
		card.AllianceInfo = alliance;
		card.ShowJoinButton = (Manager.Alliance == null);
		card.name = alliance.Name;
		// A reused cell keeps its card, so the handlers are replaced rather than added again.
		card.MoreInfoClicked -= OnMoreInfoClicked;
		card.JoinClicked -= OnJoinClicked;
		card.MoreOptionsClicked -= OnMoreOptionsClicked;
		card.MoreInfoClicked += OnMoreInfoClicked;
		card.JoinClicked += OnJoinClicked;
		card.MoreOptionsClicked += OnMoreOptionsClicked;
	}

	private void OnMoreInfoClicked(AllianceV2AllianceCard card)
	{
		if (MoreInfoClicked != null)
		{
			MoreInfoClicked(card.AllianceInfo);
		}
	}

	private void OnJoinClicked(AllianceV2AllianceCard card)
	{
		if (JoinClicked != null)
		{
			JoinClicked(card.AllianceInfo, null);
		}
	}

	private void OnMoreOptionsClicked(System.Object sender, AllianceInfo alliance, Transform buttonTransform)
	{
		if (AllianceMoreOptionsClicked != null)
		{
			AllianceMoreOptionsClicked(this, alliance, buttonTransform);
		}
	}
}
