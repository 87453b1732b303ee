using System.Collections.Generic;

/// <summary>
/// View model of the tournament leaderboard, initialized with the weekly challenge's event context:
/// the members of its tournament's board in rank order. Its bindable
/// members are resolved by name through ViewModelCacheManager.
/// </summary>
public class WCTournament_LeaderboardViewModel : ViewModelBase
{
	private WeeklyChallengeEventV2Manager.EventContext _context;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		_context = (models != null && models.Length > 0) ? models[0] as WeeklyChallengeEventV2Manager.EventContext : null;
		NotifyPropertyChanged("getMembers");
	}

	public PeriodicLeaderboard getLeaderboard
	{
		get { return (_context == null || _context.Tournament == null) ? null : _context.Tournament.Leaderboard; }
	}

	public BaseLeaderboardMember[] getMembers
	{
		get
		{
			PeriodicLeaderboard board = getLeaderboard;
			return board == null ? new BaseLeaderboardMember[0] : board.GetMembers(true).ToArray();
		}
	}
}
