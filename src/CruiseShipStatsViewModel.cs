/*
 * Statistics dialog with a personal tab and a club tab. ClubMembers builds a member model for each
 * excursion score entry and sorts the members by orders completed. PersonalOrders exposes the
 * player's excursion order history. The two tab handlers switch ShowPersonalStats. Both lists are
 * read from CruiseShipManager.Instance.MyContext on every access.
 */
using System.Collections.Generic;

public class CruiseShipStatsViewModel : ViewModelBase
{
    /// <summary>
    /// The personal tab is shown first.
    /// </summary>
    private bool _showPesonalStats = true;
    
    public CruiseShipStatsViewModel() : base()
    {
    }
    
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
    }
    
    #region Properties

    public List<CruiseShipActiveMemberModel> ClubMembers
    {
        get
        {
            List<CruiseShipActiveMemberModel> allMembers = new List<CruiseShipActiveMemberModel>();
            foreach (var contributor in CruiseShipManager.Instance.MyContext.CurrentCruise.ExcursionScores)
            {
                CruiseShipActiveMemberModel member = new CruiseShipActiveMemberModel(contributor.PlayerId);
                allMembers.Add(member);
            }

            // Sorts members by OrdersCompleted, highest first. Example: for a with 7 and b with
            // 12, the comparison is 12 - 7 = 5, so b comes first. A null entry is logged and
            // compares as equal.
            allMembers.Sort((a, b) =>
            {
                if (a == null || b == null)
                {
                    CruiseShipManager.Error("One of the items in active guild member list is null! Can't sort.");
                    return 0;
                }
                return b.OrdersCompleted - a.OrdersCompleted;
            });

            return allMembers;
        }
    }

    public List<CruiseShipOrderModel> PersonalOrders
    {
        get { return CruiseShipManager.Instance.MyContext.ExcursionOrderHistory; }
    }

    public bool HasPersonalOrders
    {
        get { return PersonalOrders.Count > 0;}
    }

    public bool ShowPersonalStats
    {
        get { return _showPesonalStats; }
    }

    public void OnPersonalTabSelected()
    {
        ToggleTab(true);
    }
    
    public void OnClubTabSelected()
    {
        ToggleTab(false);
    }

    private void ToggleTab(bool show)
    {
        _showPesonalStats = show;
        // Bindings re-read ShowPersonalStats to switch the visible tab.
        NotifyPropertyChanged("ShowPersonalStats");
    }

    #endregion
}
