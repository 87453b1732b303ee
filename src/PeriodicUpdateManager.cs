using UnityEngine;

/// <summary>
/// Drives the game's periodic updates: every MinorUpdateIntervalSeconds it raises
/// SVEngineNotifications.PeriodicUpdate3sec.
/// </summary>
public class PeriodicUpdateManager : MonoBehaviour
{
	public const float MinorUpdateIntervalSeconds = 3f;

	private float nextMinorUpdate;

	private void Start()
	{
		nextMinorUpdate = Time.time + MinorUpdateIntervalSeconds;
	}

	private void Update()
	{
		if (Time.time >= nextMinorUpdate)
		{
			nextMinorUpdate = Time.time + MinorUpdateIntervalSeconds;
			SVEngineNotifications.RaisePeriodicUpdate3sec();
		}
	}
}
