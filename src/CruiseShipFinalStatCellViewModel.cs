/*
 * Presents one leaderboard entry as a cell showing the contributor's friend profile and score. The
 * profile loads lazily: reading TopContributor while FriendData is null starts a refresh or
 * creates a friend helper. When that helper later reports a refresh, the cell re-notifies
 * HasFriendData and TopContributor.
 */
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class CruiseShipFinalStatCellViewModel : ViewModelBase
{
	private LeaderboardPlayerData _contributor = null;

	public CruiseShipFinalStatCellViewModel()
	{
	}
	
	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		if (models != null && models.Length > 0)
		{
			if (models[0] is LeaderboardPlayerData)
			{
				// Subscribes only when the first model is a LeaderboardPlayerData. Any other model
				// leaves _contributor null, and every getter returns its default.
				FriendHelper.OnFriendDataRefreshed += FriendHelper_OnFriendDataRefreshed;
				_contributor = models[0] as LeaderboardPlayerData;
			}
		}

		base.Initialize (parent, models);
	}

	protected override void OnDestroy () {	
		FriendHelper.OnFriendDataRefreshed -= FriendHelper_OnFriendDataRefreshed;
	}

	private void FriendHelper_OnFriendDataRefreshed (FriendHelper helper)
	{
		// Refresh events from helpers that belong to other entries are ignored.
		if (_contributor != null && helper == _contributor.FriendHelperInstance)
		{
			NotifyPropertyChanged("HasFriendData");
			NotifyPropertyChanged("TopContributor");
		}
	}

	public bool HasFriendData
	{
		get
		{
			if (_contributor == null)
			{
				return false;
			}

			return (_contributor.FriendData != null);
		}
	}

	public Friend TopContributor
	{
		get { 
			if (_contributor != null)
			{
				if (_contributor.FriendData == null)
				{
					if (_contributor.FriendHelperInstance != null)
					{
						// The return below may still be null; the refresh event later prompts
						// views to read it again.
						_contributor.FriendHelperInstance.ForceRefreshFriendData();
					}
					else
					{
						_contributor.SetFriendHelper();
					}
				}

				return _contributor.FriendData;
			}

			return null;
		}
	}

	public int TopContributorScore
	{
		get { 
			if (_contributor != null)
			{
				return (int) _contributor.Score;
			}
			
			return 0;
		}
	}
}
