/*
 * View model for one contributor row. Initialize takes the first model as LeaderboardPlayerData,
 * and the properties expose its friend data, whether the row is the local player, the farm name, a
 * one-based rank and the score.
 */
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;

public class CruiseShipTopContributorViewModel : ViewModelBase
{
    private LeaderboardPlayerData _contributor;
    
    public CruiseShipTopContributorViewModel() : base()
    {
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // A model of another type becomes null through 'as', and every getter then returns its
        // empty value.
        if (models != null && models.Length > 0)
        {
            _contributor = models[0] as LeaderboardPlayerData;
        }

        base.Initialize(parent,models);
        
        // Friend data is filled in only when it is missing; rows that already have it are left
        // unchanged.
        if(_contributor != null && _contributor.FriendData == null )
        {
            _contributor.SetFriendHelper();
        }
    }



    #region Properties

    public Friend Friend
    {
        get
        {
            if (_contributor == null)
            {
                return null;
            }
            
            return _contributor.FriendData;
        }
    }
    
    public bool Me
    {
        get
        {
            if (Friend == null)
            {
                return false;
            }

            // Compares the friend's player id with the local player's id string.
            return Friend.PlayerID == SVGameManager.PlayerIDString;
        }
    }
    
    public string Name
    {
        get
        {
            if (_contributor == null || _contributor.FriendData == null)
            {
                return string.Empty;
            }
            
            return _contributor.FriendData.FarmName;
        }
    }

    public int GetRank
    {
        get
        {
            if (_contributor == null)
            {
                return 0;
            }

            // Leaderboard ranks start at zero, so rank 0 is shown as 1.
            return ((int)_contributor.Rank + 1);
        }
    }

    public int GetScore
    {
        get
        {
            if (_contributor == null)
            {
                return 0;
            }
            
            return (int)_contributor.Score;
        }
    }

    public bool NullFriend
    {
        get { return Friend == null; }
    }
    #endregion
}
