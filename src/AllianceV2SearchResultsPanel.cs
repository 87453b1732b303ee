/*
 * Keeps the filters of the latest search and feeds paged alliance results to a streaming scroll
 * panel, turning clicks on result cards into this panel's own events. PerformSearch stores the
 * filters and resets the data manager on the same object. The data manager then calls PerformFetch
 * for each page, which queries AllianceManager with the stored filters and passes the reply to
 * ProcessStreamingPanelResults. PopulateCell binds each returned AllianceInfo to a card. The
 * filters stay in fields between fetches, so every page of one search uses the same query.
 */
using System;
using UnityEngine;

public class AllianceV2SearchResultsPanel : AllianceV2BasePanel, ISVStreamingScrollPanel
{
    public SVButtonCallDelegate ClearResultsButton;
    public GameObject ScrollableHitZone;

    private string nameFilter;
    private string mottoFilter;
    private string languageFilter;
    private int? minLevel;
    private int? maxLevel;

    public event Action ClearResultsClicked;
    public event Action<AllianceInfo> MoreInfoClicked;
    public event AllianceV2JoinAllianceHandler JoinClicked;
    public event AllianceV2ReportAllianceHandler AllianceMoreOptionsClicked;

    void Start()
    {
        ClearResultsButton.OnActivateMethod += OnClearResultsClicked;
    }

    /// <summary>
    /// Does nothing when this object has no data manager. PerformSearch uses the default of true,
    /// while the clear button passes false.
    /// </summary>
    private void Reset(bool clearGrid = true)
    {
        SVStreamingScrollPanelDataManager dataManager =
            gameObject.GetComponent<SVStreamingScrollPanelDataManager>();
        if (dataManager != null)
        {
            dataManager.Reset(clearGrid);
        }
    }

    public void PerformSearch(string nameFilter,
                              string mottoFilter,
                              string languageFilter,
                              int? minLevel,
                              int? maxLevel)
    {
        // Collapses runs of whitespace to single spaces and joins the words with " AND ". For
        // example, "  sunny   farm " becomes "sunny AND farm". A null name stays null.
        this.nameFilter = nameFilter != null ?
                          (System.Text.RegularExpressions.Regex.Replace(nameFilter.Trim(), @"\s+", " "))
                          .Replace(" ", " AND ") : nameFilter;
        this.mottoFilter = mottoFilter;
        this.minLevel = minLevel;
        this.maxLevel = maxLevel;
        this.languageFilter = languageFilter;

        Reset();
    }

    public void PerformFetch(int fetchOffset,
                             int fetchLimit,
                             SVStreamingScrollPanelDataManager.FetchDataCallback callback)
    {
       
        // The lambda captures this page's offset, limit and callback, so each reply is delivered
        // for the page that requested it.
        AllianceManager.SearchExtended(nameFilter,
                              mottoFilter,
                              languageFilter,
                              minLevel,
                              maxLevel,
                              fetchOffset,
                              fetchLimit,
                              (result, list) => ProcessStreamingPanelResults(result, list, fetchOffset, fetchLimit, callback));
    }

    public void PopulateCell(GameObject cell, object data)
    {
        AllianceInfo alliance = (AllianceInfo)data;
        AllianceV2AllianceCard card = cell.GetComponent<AllianceV2AllianceCard>();
        card.SetScrollableHitZone(ScrollableHitZone);
        card.CurrentSortType = AllianceV2AllianceCard.SortType.HELPING_HANDS;
        card.AllianceInfo = alliance;
        // The join button is shown only while the player has no alliance.
        card.ShowJoinButton = (Manager.Alliance == null);
        card.name = alliance.Name;
        // Handlers are removed before being added, so a reused cell object holds only one
        // subscription of each.
        card.MoreInfoClicked -= new Action<AllianceV2AllianceCard>(OnMoreInfoClicked);
        card.JoinClicked -= new Action<AllianceV2AllianceCard>(OnJoinClicked);
        card.MoreOptionsClicked -= new AllianceV2ReportAllianceHandler(OnMoreOptionsClicked);
        card.MoreInfoClicked += new Action<AllianceV2AllianceCard>(OnMoreInfoClicked);
        card.JoinClicked += new Action<AllianceV2AllianceCard>(OnJoinClicked);
        card.MoreOptionsClicked += new AllianceV2ReportAllianceHandler(OnMoreOptionsClicked);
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

    void OnMoreOptionsClicked(System.Object sender, AllianceInfo alliance, UnityEngine.Transform buttonTransform)
    {
        if (AllianceMoreOptionsClicked != null)
        {
            // Forwards this panel as the sender in place of the card that raised the click.
            AllianceMoreOptionsClicked(this, alliance, buttonTransform);
        }
    }

    void OnClearResultsClicked(SVButtonCallDelegate dispatchingComponent)
    {
        // The data manager is reset before the ClearResultsClicked listeners run.
        Reset(false);
        if (ClearResultsClicked != null)
        {
            ClearResultsClicked();
        }
    }

}
