using System.Collections.Generic;

/// <summary>
/// The runtime state of a ProtoArtScheduleRespawnGroup: which of its schedules' art was removed
/// (SetDespawned), and when it comes back: every seconds, up to count of them, oldest first,
/// while requirements holds.
/// </summary>
public class ArtScheduleRespawnGroup
{
	private readonly ProtoArtScheduleRespawnGroup _data;
	private readonly List<string> _despawned = new List<string>();
	private long _lastRespawnTime;

	public ArtScheduleRespawnGroup(ProtoArtScheduleRespawnGroup data)
	{
		_data = data;
		_lastRespawnTime = SVTime.CurrentUnix();
	}

	public void SetDespawned(string artScheduleId)
	{
		if (!_despawned.Contains(artScheduleId))
		{
			_despawned.Add(artScheduleId);
		}
	}

	public bool IsDespawned(string artScheduleId)
	{
		return _despawned.Contains(artScheduleId);
	}

	/// <summary>
	/// Lets the art that is due come back; called on each schedule update.
	/// </summary>
	public void Update(long now)
	{
		if (_despawned.Count == 0 || now - _lastRespawnTime < _data.seconds.EvaluateOrDefault(0L)
			|| !_data.requirements.EvaluateOrDefault(true))
		{
			return;
		}
		int count = _data.count.EvaluateOrDefault(1);
		_despawned.RemoveRange(0, System.Math.Min(count, _despawned.Count));
		_lastRespawnTime = now;
	}
}
