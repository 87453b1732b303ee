/// <summary>What a special event's last check says before it is shown.</summary>
public enum SVSpecialEventDoubleCheckResult
{
	/// <summary>Show it.</summary>
	VALID,
	/// <summary>Not now: keep it queued and check again later.</summary>
	INVALID_RETRY,
	/// <summary>No longer wanted: drop it.</summary>
	INVALID_DROP
}
