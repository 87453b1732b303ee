/// <summary>
/// View model of one member row of the tournament leaderboard, initialized with the member: its
/// place, name and score. Its bindable members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeaderboardMemberViewModel : ViewModelBase
{
	/// <summary>Whose row this is, which picks the row's look.</summary>
	public enum PlayerType
	{
		Self,
		Friend,
		Other
	}

	private BaseLeaderboardMember _member;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_member = (models != null && models.Length > 0) ? models[0] as BaseLeaderboardMember : null;
		NotifyPropertyChanged("getRank");
		NotifyPropertyChanged("getName");
		NotifyPropertyChanged("getScore");
	}

	/// <summary>The member's place, counted from 1.</summary>
	public int getRank
	{
		get { return _member == null ? 0 : _member.Rank + 1; }
	}

	public string getName
	{
		get
		{
			if (_member == null)
			{
				return string.Empty;
			}
			string name = _member.GetDisplayName();
			return string.IsNullOrEmpty(name) ? _member.PlayerId : name;
		}
	}

	public int getScore
	{
		get { return _member == null ? 0 : _member.Score; }
	}
}
