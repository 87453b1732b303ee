/*
 * Runs a timed leaderboard whose window comes from its proto data, and ranks its members by score.
 * Subclasses fill the member list in their setup, refresh and restore code, while this base class
 * handles the time checks, sorting and finding the local player. Setting the player's score marks
 * the board dirty. The next call with resortCache sorts the list and writes each member's
 * zero-based position into Rank. Members sort by score from high to low, then the local player
 * first, then by player id in descending order.
 */
using System;
using System.Collections.Generic;

public abstract class AbstractLeaderboard
{
    protected const int MIN_UPDATE_INTERVAL_SECONDS = 10;

    protected ProtoAbstractLeaderboard _protoData;
    public string Id { get { return _protoData.id; } }

    /// <summary>
    /// The end is derived from start plus duration: a start of 1000 with 600 seconds gives an end
    /// of 1600.
    /// </summary>
    public virtual long EndTimestamp { get { return StartTimestamp + _protoData.durationSeconds; } }
    public virtual long StartTimestamp { get { return _protoData.startDateTimestamp; } }

    public virtual bool WasActiveAtTime(long timestamp)
    {
        // The window is half-open, so at exactly EndTimestamp the board no longer counts as
        // active.
        return StartTimestamp <= timestamp && timestamp < EndTimestamp;
    }

    public virtual bool IsActive { get { return WasActiveAtTime(SVTime.CurrentUnix()); } }

    protected List<BaseLeaderboardMember> _members;
    /// <summary>
    /// An empty member list counts as not initialized, which makes Initialize set the board up
    /// again.
    /// </summary>
    public virtual bool IsInitialized { get { return (_members != null) && (_members.Count > 0); } }

    protected PlayerLeaderboardMember _cachedPlayerMember;
    protected bool _playerScoreDirty;

    public bool IsUnlocked { get { return LeaderboardManager.areLeaderboardsUnlocked; } }

    public AbstractLeaderboard(ProtoAbstractLeaderboard protoData)
    {
        _protoData = protoData;
        _members = new List<BaseLeaderboardMember>();
    }

    public virtual void Initialize(long lastSeenTimestamp)
    {
        // Setup runs only while the board is active now, and only if the last-seen time fell
        // outside the window or no members exist yet. For example, if lastSeen was before the
        // start and now is inside the window, a new period began while away, so the board is
        // rebuilt.
        if (!WasActiveAtTime(lastSeenTimestamp) || !IsInitialized)
        {
            if (IsActive)
            {
                SetupLeaderboard();
            }
        }
    }

    protected virtual void SetupLeaderboard()
    {
        // The member list is about to be rebuilt, so the cached player reference is dropped and
        // GetPlayerMember scans again.
        _cachedPlayerMember = null;
    }

    public virtual long Update()
    {
        // While active, this returns when the board ends; otherwise it returns its start time.
        return IsActive ? (int)EndTimestamp : (int)StartTimestamp;
    }

    public List<BaseLeaderboardMember> GetMembers(bool resortCache = false)
    {
        if (resortCache)
        {
            SortBoard(false);
        }

        return _members;
    }

    public void SortBoard(bool force = false)
    {
        if (IsInitialized)
        {
            // Sorting runs only after a score change or when forced.
            if (_playerScoreDirty || force)
            {
                _members.Sort();

                for (int i = 0; i < _members.Count; i++)
                {
                    // Ranks come from list position, so rank 0 is the top score.
                    _members[i].Rank = i;
                }
            }
        }
    }
    
    public int GetCurrentRank(bool resortCache = false)
    {
        PlayerLeaderboardMember player = GetPlayerMember(resortCache);
        if (player != null)
        {
            return player.Rank;
        }
        // -1 means no player member is in the list.
        return -1;
    }

    public virtual int GetPlayerScore(bool resortCache = false)
    {
        PlayerLeaderboardMember player = GetPlayerMember(resortCache);
        if (player != null)
        {
            return player.Score;
        }
        return -1;
    }

    /// <summary>
    /// This only marks the board dirty; the new rank appears after a later call with resortCache or
    /// a forced sort.
    /// </summary>
    public virtual void SetPlayerScore(int score)
    {
        PlayerLeaderboardMember player = GetPlayerMember();
        if (player != null)
        {
            player.Score = score;
            _playerScoreDirty = true;
        }
    }

    public PlayerLeaderboardMember GetPlayerMember(bool resortCache = false)
    {
        if (resortCache)
        {
            SortBoard(false);
        }
        
        // The scan runs only while the cache is empty and keeps the last PlayerLeaderboardMember
        // it finds.
        if (_cachedPlayerMember == null)
        {
            for (int i = 0; i < _members.Count; i++)
            {
                if (_members[i] is PlayerLeaderboardMember)
                {
                    _cachedPlayerMember = _members[i] as PlayerLeaderboardMember;
                }
            }
        }

        return _cachedPlayerMember;
    }

    public abstract void RefreshScores(Action<bool> callback = null, bool forceUpdate = false);

    public abstract string GetRewardForCurrentRank();
    public abstract string GetPossibleRewardForRank(int rank);

    public abstract BlobSaveDictionary GetBlobDataToSave();
    public abstract void RestoreFromBlobData(Dictionary<string, object> membersAndValues);
}

/// <summary>
/// Holds one leaderboard entry; the local player is told apart by the PlayerLeaderboardMember
/// subtype, which wins score ties.
/// </summary>
public class BaseLeaderboardMember : IComparable<BaseLeaderboardMember>
{
    public int Rank { get; set; }
    public int Score { get; set; }
    public string PlayerId { get; protected set; }

    public BaseLeaderboardMember() { }

    public BaseLeaderboardMember(string playerId)
    {
        PlayerId = playerId;
    }

    public BaseLeaderboardMember(BaseLeaderboardMember member)
    {
        PlayerId = member.PlayerId;
        Score = member.Score;
        Rank = member.Rank;
    }

    public virtual string GetDisplayName() { return null; }
    public virtual string GetPlayerImage() { return null; }

    private const string MEMBER_DATA_SCORE = "s";
    private const string MEMBER_DATA_RANK = "r";
    private const string MEMBER_DATA_ID = "pid";

    /// <summary>
    /// Saves rank, score and id under short keys; RestoreFromBlobData reads the same keys and falls
    /// back to 0 or an empty string.
    /// </summary>
    public virtual BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary ht = new BlobSaveDictionary();
        ht.Add(MEMBER_DATA_RANK, Rank);
        ht.Add(MEMBER_DATA_SCORE, Score);
        ht.Add(MEMBER_DATA_ID, PlayerId);

        return ht;
    }

    public virtual void RestoreFromBlobData(Dictionary<string, object> ht)
    {
        Rank = ht.GetOrDefault(MEMBER_DATA_RANK, 0);
        Score = ht.GetOrDefault(MEMBER_DATA_SCORE, 0);
        PlayerId = ht.GetOrDefault(MEMBER_DATA_ID, string.Empty);
    }

    public int CompareTo(BaseLeaderboardMember other)
    {
        if (other == null)
        {
            // A null member sorts after any real one.
            return -1;
        }

        // Sort this in descending order (bigger scores first).
        int scoreComparison = other.Score - this.Score;
        // With this at 50 and other at 80, the result is 30, which is positive, so this sorts
        // after other.
        if (scoreComparison == 0)
        {
            // Local player comes first in the case of tie score.
            if (other is PlayerLeaderboardMember)
            {
                return 1;
            }
            else if (this is PlayerLeaderboardMember)
            {
                return -1;
            }
            else
            {
                // Ties between non-player members order by id in descending order, because other
                // is compared to this.
                return other.PlayerId.CompareTo(PlayerId);
            }
        }

        return scoreComparison;
    }
}
