using System;

/// <summary>
/// The fast finish of an adventure (a ruin's farm scene). It reports to the stats when the
/// speed-up prompt is viewed and when the player pays to finish; the adventure is the proto record
/// of the object it sits on (or under).
/// </summary>
public class FarmSceneFastFinish : FastFinish
{
	/// <summary>Currency, cost, adventure id, seconds that were left.</summary>
	public static event Action<string, int, string, int> OnAdventureFastFinish;

	/// <summary>Adventure id, seconds left.</summary>
	public static event Action<string, int> AdventureViewSpeedup;

	private void Awake()
	{
		OnFastFinish += HandleFastFinish;
	}

	private string AdventureId
	{
		get
		{
			SVDataScript dataScript = GetComponentInParent<SVDataScript>();
			return (dataScript == null) ? null : dataScript.ProtoInstanceName;
		}
	}

	public override void ShowFastFinishPrompt(string prefab = "UIPrefabFolder/PickWindowFastFinish")
	{
		if (AdventureViewSpeedup != null)
		{
			AdventureViewSpeedup(AdventureId, Math.Max(0, (int)SVTime.SecondsUntil(_endTime)));
		}
		base.ShowFastFinishPrompt(prefab);
	}

	private void HandleFastFinish(int remainingSeconds, int totalSeconds, int finishCost)
	{
		if (OnAdventureFastFinish != null)
		{
			OnAdventureFastFinish(_currencyName, finishCost, AdventureId, remainingSeconds);
		}
	}
}
