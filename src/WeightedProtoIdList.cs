using System.Collections.Generic;

/// <summary>
/// Draws record ids from a ProtoWeightedListOfProtoIds. Entries whose customExpression is false
/// are left out; an entry with a maxCount is drawn at most that many times by this list.
/// </summary>
public class WeightedProtoIdList
{
	private readonly List<ProtoWeightedListOfProtoIds.Entry> _entries = new List<ProtoWeightedListOfProtoIds.Entry>();
	private readonly Dictionary<ProtoWeightedListOfProtoIds.Entry, int> _drawCounts = new Dictionary<ProtoWeightedListOfProtoIds.Entry, int>();
	private int _nextLightest;

	public WeightedProtoIdList(string listProtoId)
	{
		ProtoWeightedListOfProtoIds list = SVProtoDatabase.GetDataByTypeAndId<ProtoWeightedListOfProtoIds>(listProtoId);
		if (list == null || list.weightedList == null)
		{
			return;
		}
		foreach (ProtoWeightedListOfProtoIds.Entry entry in list.weightedList)
		{
			if (entry.customExpression.EvaluateOrDefault(true))
			{
				_entries.Add(entry);
				_drawCounts[entry] = 0;
			}
		}
		// Lightest first, for GetNextLightestEntry; the sort is stable for equal weights.
		_entries.Sort((a, b) => a.weight.CompareTo(b.weight));
	}

	private bool IsAvailable(ProtoWeightedListOfProtoIds.Entry entry)
	{
		return entry.maxCount == ProtoWeightedListOfProtoIds.Entry.UNSET_MAX_COUNT || _drawCounts[entry] < entry.maxCount;
	}

	private string Draw(ProtoWeightedListOfProtoIds.Entry entry)
	{
		_drawCounts[entry]++;
		return entry.protoId;
	}

	/// <summary>
	/// A random id, each available entry chosen in proportion to its weight; null when none is left.
	/// </summary>
	public string GetRandomEntry()
	{
		float total = 0f;
		foreach (ProtoWeightedListOfProtoIds.Entry entry in _entries)
		{
			if (IsAvailable(entry))
			{
				total += entry.weight;
			}
		}
		if (total <= 0f)
		{
			return null;
		}
		float roll = UnityEngine.Random.Range(0f, total);
		ProtoWeightedListOfProtoIds.Entry last = null;
		foreach (ProtoWeightedListOfProtoIds.Entry entry in _entries)
		{
			if (!IsAvailable(entry))
			{
				continue;
			}
			last = entry;
			roll -= entry.weight;
			if (roll < 0f)
			{
				return Draw(entry);
			}
		}
		return Draw(last);
	}

	/// <summary>
	/// The ids in order of weight, lightest first, one a call, starting over after the heaviest;
	/// entries used up are passed over. Null when none is left.
	/// </summary>
	public string GetNextLightestEntry()
	{
		for (int tried = 0; tried < _entries.Count; tried++)
		{
			ProtoWeightedListOfProtoIds.Entry entry = _entries[_nextLightest];
			_nextLightest = (_nextLightest + 1) % _entries.Count;
			if (IsAvailable(entry))
			{
				return Draw(entry);
			}
		}
		return null;
	}
}
