using UnityEngine;

/// <summary>
/// Drives the game's periodic updates: every MinorUpdateIntervalSeconds it raises
/// SVEngineNotifications.PeriodicUpdate3sec and SVGameNotifications.PeriodicUpdate3Sec, and every
/// third time SVGameNotifications.PeriodicUpdate9Sec.
/// </summary>
public class PeriodicUpdateManager : MonoBehaviour
{
	public const float MinorUpdateIntervalSeconds = 3f;

	private float nextMinorUpdate;
	private int minorUpdates;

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
			SVGameNotifications.RaisePeriodicUpdate3Sec();
			if (++minorUpdates % 3 == 0)
			{
				SVGameNotifications.RaisePeriodicUpdate9Sec();
			}
		}
	}
}
