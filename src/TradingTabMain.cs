/*
 * Keeps the buy view's Global and Friends tabs in step with the last tab picked. The chosen tab's
 * name goes into a static field that outlives this component, and Start reselects that tab,
 * falling back to Global. Each selection is also counted for stats.
 */
using System.Linq;

using UnityEngine;

public class TradingTabMain : MonoBehaviour
{
    #region Private Static Members
    private static string _lastTabSelected;
    #endregion
    #region Public Properties
    public ToggleTab GlobalTab;
    public ToggleTab FriendsTab;
    #endregion

    #region Private MonoBehaviour Methods
    void Start()
    {
        // Subscribed before the Select calls below, so any Selected event those calls raise is
        // recorded and tracked too.
        GlobalTab.Selected += OnTabSelected;
        FriendsTab.Selected += OnTabSelected;

        bool found = false;

        if (_lastTabSelected.IsNotNullOrEmpty())
        {
            if (GlobalTab.name == _lastTabSelected)
            {
                GlobalTab.Select();
                found = true;
            }
            else if (FriendsTab.name == _lastTabSelected)
            {
                FriendsTab.Select();
                found = true;
            }
        }
        if (!found)
        {
            GlobalTab.Select();
        }
    }

    void OnTabSelected(ToggleTab tab)
    {
        _lastTabSelected = tab.name;

        // Any tab other than GlobalTab is counted as friends.
        if (tab == GlobalTab)
        {
            // Track the activity player log.
            StatManager.Instance.TrackCount(
                "game_actions",
                "social_trading",
                "view_buy",
                "click_tab",
                "global",
                1);
        }
        else
        {
            // Track the activity player log.
            StatManager.Instance.TrackCount(
                "game_actions",
                "social_trading",
                "view_buy",
                "click_tab",
                "friends",
                1);
        }
    }

    void OnDestroy()
    {
        GlobalTab.Selected -= OnTabSelected;
        FriendsTab.Selected -= OnTabSelected;
    }
    #endregion
}
