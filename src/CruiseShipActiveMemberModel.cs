using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Entity;

/// <summary>
/// One club member's cruise orders; happiness is the total of HappinessAmount over those orders.
/// </summary>
public class CruiseShipActiveMemberModel
{
    public readonly string Id;
    public List<MarketV2EntityCruiseShipOrder> Orders = new List<MarketV2EntityCruiseShipOrder>();
    
    public CruiseShipActiveMemberModel(string id)
    {
        Id = id;
    }

    public AllianceMemberInfo Member          {
        get             {
            // Null when there is no current alliance or the pid is not found in its roster.
            return AllianceManager.CurrentAlliance == null ? null : AllianceManager.CurrentAlliance.GetMemberByPid(Id);
        }
    }

    public int CurrentHappiness
    {
        get
        {
            int happy = 0;
            foreach (var order in Orders)
            {
                happy += order.HappinessAmount;
            }
            return happy;
        }
    }
    
    public int OrdersCompleted
    {
        get
        {
            // if it's the local player, we'll use the local variable since it's more up-to-date than what's in the alliance roster
            if (Id == SVGameManager.PlayerIDString)
            {
                return AllianceManager.CruiseOrdersCompleted;
            }
            // otherwise use the roster data
            var member = Member;
            // Returns 0 when the member is no longer in the roster.
            return member == null ? 0 : member.Orders;
        }
    }
}
