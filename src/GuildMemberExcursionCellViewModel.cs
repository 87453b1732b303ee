/// <summary>
/// Wraps one guild member model, taken from the first Initialize argument, for a member cell in the
/// excursion list. The member's Friend comes from the player's own friend record when the id
/// matches the local player, and from a lookup by id otherwise, which also drives the shown name.
/// Cruise-wide and excursion scores come from scanning the current cruise's contributor and
/// excursion score lists for the member's id, returning 0 when the list is null or has no entry.
/// Visitors wraps the member's orders in new order models on each read, and OpenChat closes all
/// dialogs before opening the community dialog on its club tab.
/// </summary>
public class GuildMemberExcursionCellViewModel : ViewModelBase
{
	public CruiseShipActiveMemberModel Member
	{ 
		get; private set; 
	}
	
	public override void Initialize (ViewModelBase parent, params object[] models) 
	{
		if(models != null && models.Length > 0)
		{
			Member = models[0] as CruiseShipActiveMemberModel;
		}

		base.Initialize (parent, models);
	}

	public string Name
	{
		get 
		{ 
			return FriendData != null ? FriendData.FarmName : string.Empty; 
		}
	}

	public Friend FriendData
	{
		get
		{
			if(Member.Id == SVGameManager.PlayerIDString)
			{
				return SocialManager.Instance.PlayerAsFriend;
			}

			return SocialManager.Instance.GetFriendByPID(Member.Id, false);
		}
	}

	public bool HasFriendData
	{
		get
		{
			return FriendData != null;
		}
	}

	public bool IsMe
	{
		get 
		{
			return Member.Id == SVGameManager.PlayerIDString;
		}
	}

	public bool IsFtueState
	{
		get
		{
			return CruiseShipManager.Instance.IsIntroFtueState();
		}
	}

	public int TotalHappiness
	{
		get
		{
			var list = CruiseShipManager.Instance.MyContext.CurrentCruise.AllTopContributors;

			if(list != null)
			{
				foreach(Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData data in list)
				{
					if(data.PlayerId == Member.Id)
					{
						return (int)data.Score;
					}
				}
			}

			return 0;
		}
	}

	public int CurrentHappiness
	{
		get
		{
			return Member.CurrentHappiness;
		}
	}

	public int OrdersCompleted
	{
		get { return Member.OrdersCompleted; }
	}

	public int ExcursionTotalHappiness
	{
		get 
		{
			var list = CruiseShipManager.Instance.MyContext.CurrentCruise.ExcursionScores;
			
			if(list != null)
			{
				foreach(Legacy.Wellezo.Zdk.LeaderboardsV2Model.LeaderboardPlayerData data in list)
				{
					if(data.PlayerId == Member.Id)
					{
						return (int)data.Score;
					}
				}
			}
			
			return 0;
		}
	}

	public int VisitorLimit
	{
		get
		{
			return CruiseShipManager.Instance.MaxVisitors;
		}
	}

	public void OpenChat()
	{
		SVUIManager.Instance.CloseAllDialogs();
		
		CommunityDialog dialog = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
		dialog.SetDefaultTab(dialog.FarmClubTab);
	}

	public System.Collections.Generic.List<CruiseShipOrderModel> Visitors
	{
		get
		{
			System.Collections.Generic.List<CruiseShipOrderModel> visitorList = new System.Collections.Generic.List<CruiseShipOrderModel>();

			foreach(Legacy.Wellezo.Zdk.MarketV2Entity.MarketV2EntityCruiseShipOrder order in Member.Orders)
			{
				visitorList.Add(new CruiseShipOrderModel(order, false));
			}

			return visitorList;
		}
	}
}
