/*
 * Keeps the event's offer-set ids, the ids already played and the active board. Initialize picks a
 * board only when none is active, so a restored board is kept. AdvanceIfFinished marks the
 * finished board as played and picks the next one. Both raise a static event with the new board,
 * which is null when no set fits.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Chooses the Connect 4 boards of an event one after another: the next is the highest-priority
/// set not played yet whose level range and requirements fit the player. A finished board gives
/// way to the next.
/// </summary>
public class Connect4OfferSetManager
{
	public static event Action<Connect4OfferSet> OfferSetInitialized;
	public static event Action<Connect4OfferSet> OfferSetChanged;

	private readonly string[] _offerSetIds;
	private readonly List<string> _playedSets = new List<string>();

	public Connect4OfferSet ActiveOfferSet { get; private set; }

	public Connect4OfferSetManager(string[] offerSetIds)
	{
		// A null list is treated as empty, so PickNextSet returns null.
		_offerSetIds = offerSetIds ?? new string[0];
	}

	public bool HasActiveOfferSet
	{
		get { return ActiveOfferSet != null; }
	}

	public void Initialize()
	{
		if (ActiveOfferSet == null)
		{
			ActiveOfferSet = PickNextSet();
		}
		if (OfferSetInitialized != null)
		{
			OfferSetInitialized(ActiveOfferSet);
		}
	}

	/// <summary>
	/// Moves on to the next board once the active one is finished.
	/// </summary>
	public void AdvanceIfFinished()
	{
		if (ActiveOfferSet == null || !ActiveOfferSet.IsFinished)
		{
			return;
		}
		// The id is recorded before picking so that the finished board cannot be chosen again.
		_playedSets.Add(ActiveOfferSet.Id);
		ActiveOfferSet = PickNextSet();
		if (OfferSetChanged != null)
		{
			OfferSetChanged(ActiveOfferSet);
		}
	}

	private Connect4OfferSet PickNextSet()
	{
		// Without a level manager the level reads as 0.
		int level = SVLevelManager.Instance != null ? SVLevelManager.Instance.Level : 0;
		ProtoConnect4OfferSet best = null;
		foreach (string id in _offerSetIds)
		{
			if (_playedSets.Contains(id))
			{
				continue;
			}
			ProtoConnect4OfferSet set = SVProtoDatabase.GetDataByTypeAndId<ProtoConnect4OfferSet>(id);
			// A maxLevel of 0 means no upper bound: minLevel 5 with maxLevel 0 fits any level from
			// 5 upward.
			if (set == null || level < set.minLevel || (set.maxLevel > 0 && level > set.maxLevel)
				|| (set.requirements != null && !set.requirements.EvaluateOrDefault(false)))
			{
				continue;
			}
			// The comparison is strict, so on equal priority the earlier id in the list wins.
			if (best == null || set.priority > best.priority)
			{
				best = set;
			}
		}
		return best != null ? new Connect4OfferSet(best, SVTime.CurrentUnix()) : null;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("played", new BlobSaveList(_playedSets.GetEnumerator(), false));
		if (ActiveOfferSet != null)
		{
			data.Add("active", ActiveOfferSet.GetBlobDataToSave());
		}
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		_playedSets.Clear();
		List<object> played = data.GetOrDefault<List<object>>("played", null);
		if (played != null)
		{
			foreach (object id in played)
			{
				_playedSets.Add(id as string);
			}
		}
		Dictionary<string, object> active = data.GetDictionary("active");
		ProtoConnect4OfferSet set = active != null ? SVProtoDatabase.GetDataByTypeAndId<ProtoConnect4OfferSet>(active.GetOrDefault<string>("id", null)) : null;
		if (set != null)
		{
			// The board is rebuilt with the current time, and then the saved ffend restores its
			// bonus end time. An unknown id leaves ActiveOfferSet as it was.
			ActiveOfferSet = new Connect4OfferSet(set, SVTime.CurrentUnix());
			ActiveOfferSet.RestoreFromBlobData(active);
		}
	}
}
