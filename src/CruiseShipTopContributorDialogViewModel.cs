/*
 * Supplies the full contributor list for the top contributor dialog. It prefers the current cruise
 * and falls back to the last cruise. It returns null when there is no manager, no context, or
 * neither cruise exists.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class CruiseShipTopContributorDialogViewModel : ViewModelBase
{
    public CruiseShipTopContributorDialogViewModel() : base()
    {
    }
    
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
    }
    
    #region Properties

    public List<LeaderboardPlayerData> GetAllContributorsInGuild
    {
        get
        {
            if (CruiseShipManager.Instance == null || CruiseShipManager.Instance.MyContext == null)
            {
                return null;
            }
            
            // Whenever a current cruise exists, its contributor list is returned, even if that
            // list is empty or null.
            if (CruiseShipManager.Instance.MyContext.CurrentCruise != null)
            {
                return CruiseShipManager.Instance.MyContext.CurrentCruise.AllTopContributors;
            }
            
            if (CruiseShipManager.Instance.MyContext.LastCruise != null)
            {
                return CruiseShipManager.Instance.MyContext.LastCruise.AllTopContributors;
            }

            return null;
        }
    }
    
    #endregion
}
