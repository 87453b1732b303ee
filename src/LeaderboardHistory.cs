/*
 * Keeps a player's leaderboard periods in a list whose last entry is the current one, holding at
 * most kPeriodsToKeep after each StartPeriod. StartPeriod opens a period with the player as its
 * only member. EndPeriod merges the closing standings into that newest period and re-ranks it.
 * Saving writes each period, and each member with a type tag, into blob dictionaries; restoring
 * reads the tag back to rebuild player and real members as their own classes.
 */
using System.Collections.Generic;

/// <summary>
/// The periods a server leaderboard has run for the player, newest last: each period's league,
/// tier, members with their scores, and whether its results are final. Kept in the player's blob.
/// </summary>
public class LeaderboardHistory
{
	/// <summary>
	/// StartPeriod trims to this count, but RestoreFromBlobData does not, so a longer saved list
	/// stays whole until the next StartPeriod.
	/// </summary>
	private const int kPeriodsToKeep = 5;
	private const string BLOBDATA_PERIODS = "periods";

	public class PeriodData
	{
		private const string BLOBDATA_START = "start";
		private const string BLOBDATA_LEAGUE = "league";
		private const string BLOBDATA_LEAGUE_CHANGE = "change";
		private const string BLOBDATA_TIER = "tier";
		private const string BLOBDATA_FINAL = "final";
		private const string BLOBDATA_MEMBERS = "members";
		/// <summary>
		/// Written beside each member's own data so that restore knows which member class to build.
		/// </summary>
		private const string BLOBDATA_MEMBER_TYPE = "t";
		private const string MEMBER_TYPE_PLAYER = "p";
		private const string MEMBER_TYPE_REAL = "r";

		public long StartTime;
		public string League;
		public int LeagueChange;
		public string Tier;
		public bool Final;
		public List<BaseLeaderboardMember> Members = new List<BaseLeaderboardMember>();

		/// <summary>
		/// StartPeriod always adds a player member, but a restored period whose save held none
		/// gives null here.
		/// </summary>
		public PlayerLeaderboardMember GetPlayerMember()
		{
			foreach (BaseLeaderboardMember member in Members)
			{
				if (member is PlayerLeaderboardMember)
				{
					return member as PlayerLeaderboardMember;
				}
			}
			return null;
		}

		/// <summary>Takes in the given members that the period lacks, and ranks them all by score.</summary>
		public void SetScores(List<BaseLeaderboardMember> members)
		{
			// Members that Contains already finds in the period are skipped, so merging the same
			// standings twice adds no duplicates.
			Members.AddRange(members.FindAll(member => !Members.Contains(member)));
			SortMembers();
		}

		public void SortMembers()
		{
			// Rank is the zero-based position after the members' own sort order, so three members
			// get ranks 0, 1 and 2.
			Members.Sort();
			for (int i = 0; i < Members.Count; i++)
			{
				Members[i].Rank = i;
			}
		}

		public BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveList members = new BlobSaveList();
			foreach (BaseLeaderboardMember member in Members)
			{
				BlobSaveDictionary memberData = member.GetBlobDataToSave();
				memberData.Add(BLOBDATA_MEMBER_TYPE, member is PlayerLeaderboardMember ? MEMBER_TYPE_PLAYER : MEMBER_TYPE_REAL);
				members.Add(memberData);
			}
			BlobSaveDictionary blobData = new BlobSaveDictionary();
			blobData.Add(BLOBDATA_START, StartTime);
			// A null league or tier is saved as an empty string, so it comes back empty rather
			// than null.
			blobData.Add(BLOBDATA_LEAGUE, League ?? string.Empty);
			blobData.Add(BLOBDATA_LEAGUE_CHANGE, LeagueChange);
			blobData.Add(BLOBDATA_TIER, Tier ?? string.Empty);
			blobData.Add(BLOBDATA_FINAL, Final);
			blobData.Add(BLOBDATA_MEMBERS, members);
			return blobData;
		}

		public void RestoreFromBlobData(Dictionary<string, object> blobData)
		{
			StartTime = blobData.GetOrDefault(BLOBDATA_START, 0L);
			League = blobData.GetOrDefault(BLOBDATA_LEAGUE, string.Empty);
			LeagueChange = blobData.GetOrDefault(BLOBDATA_LEAGUE_CHANGE, 0);
			Tier = blobData.GetOrDefault(BLOBDATA_TIER, string.Empty);
			Final = blobData.GetOrDefault(BLOBDATA_FINAL, false);
			// Cleared first so that restoring replaces the members instead of appending; a save
			// with no member list leaves the period empty.
			Members.Clear();
			List<Dictionary<string, object>> members = blobData.GetList<Dictionary<string, object>>(BLOBDATA_MEMBERS);
			if (members != null)
			{
				foreach (Dictionary<string, object> memberData in members)
				{
					// Any tag other than the player tag, a missing one included, builds a real
					// member.
					BaseLeaderboardMember member = memberData.GetOrDefault(BLOBDATA_MEMBER_TYPE, MEMBER_TYPE_REAL) == MEMBER_TYPE_PLAYER
						? (BaseLeaderboardMember)new PlayerLeaderboardMember()
						: new RealLeaderboardMember();
					member.RestoreFromBlobData(memberData);
					Members.Add(member);
				}
			}
		}
	}

	private readonly List<PeriodData> _periods = new List<PeriodData>();

	/// <summary>The newest period; null before the first one started.</summary>
	public PeriodData Current
	{
		get { return _periods.Count > 0 ? _periods[_periods.Count - 1] : null; }
	}

	/// <summary>Opens a period in which the player starts alone, at no score.</summary>
	public void StartPeriod(long startTime, string league, string tier)
	{
		PeriodData period = new PeriodData();
		period.StartTime = startTime;
		period.League = league;
		period.Tier = tier;
		period.Members.Add(new PlayerLeaderboardMember());
		_periods.Add(period);
		// Removes from the front, which is the oldest; for example, a sixth StartPeriod drops
		// index 0 and leaves five periods.
		while (_periods.Count > kPeriodsToKeep)
		{
			_periods.RemoveAt(0);
		}
	}

	/// <summary>
	/// Closes the current period with the given standings; it is final once the server's standings
	/// of the period are in (RealLeaderboard.GetFinalScores).
	/// </summary>
	public void EndPeriod(List<BaseLeaderboardMember> members)
	{
		// Does nothing when no period has started yet.
		PeriodData period = Current;
		if (period != null)
		{
			period.SetScores(members);
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList periods = new BlobSaveList();
		foreach (PeriodData period in _periods)
		{
			periods.Add(period.GetBlobDataToSave());
		}
		BlobSaveDictionary blobData = new BlobSaveDictionary();
		blobData.Add(BLOBDATA_PERIODS, periods);
		return blobData;
	}

	public void RestoreFromBlobData(Dictionary<string, object> blobData)
	{
		// A save with no periods list leaves the history empty, and Current then returns null.
		_periods.Clear();
		List<Dictionary<string, object>> periods = blobData.GetList<Dictionary<string, object>>(BLOBDATA_PERIODS);
		if (periods != null)
		{
			foreach (Dictionary<string, object> periodData in periods)
			{
				PeriodData period = new PeriodData();
				period.RestoreFromBlobData(periodData);
				_periods.Add(period);
			}
		}
	}
}
