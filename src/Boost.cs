using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// One running instance of a boost: its data, when it started and how long it lasts. Applying it
/// runs every modifier of the asked type over a value; each modifier checks its own parameters.
/// </summary>
public class Boost
{
	public ProtoBoost Data;
	public string id;
	public long startTime;
	public long endTime;
	public int duration;
	public bool isScheduled;

	public Boost(ProtoBoost data, long startTime, bool isScheduled, int durationOverride = -1)
	{
		Data = data;
		id = data.id;
		this.startTime = startTime;
		this.isScheduled = isScheduled;
		duration = durationOverride > 0 ? durationOverride : data.duration;
		endTime = startTime + duration;
	}

	public Boost(ProtoBoost data, Dictionary<string, object> savedData)
	{
		Data = data;
		id = data.id;
		startTime = savedData.GetOrDefault<long>("s", SVTime.CurrentUnix());
		duration = savedData.GetOrDefault<int>("d", data.duration);
		endTime = savedData.GetOrDefault<long>("e", startTime + duration);
		isScheduled = savedData.GetOrDefault<bool>("sc", false);
	}

	public BlobSaveDictionary GetSaveData()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("s", startTime);
		data.Add("d", duration);
		data.Add("e", endTime);
		data.Add("sc", isScheduled);
		return data;
	}

	/// <summary>
	/// Running now: started, and either without end or not yet at it.
	/// </summary>
	public bool IsActive()
	{
		long now = SVTime.CurrentUnix();
		return startTime <= now && (duration < 0 || now < endTime);
	}

	public long GetExpireTimestamp()
	{
		return endTime;
	}

	public long GetRemainingDuration()
	{
		long remaining = endTime - SVTime.CurrentUnix();
		return remaining > 0 ? remaining : 0;
	}

	public void Activate()
	{
		if (Data.mods == null)
		{
			return;
		}
		foreach (ProtoBoostModifier mod in Data.mods)
		{
			mod.ActivateModifier(this);
		}
	}

	public void Deactivate()
	{
		if (Data.mods == null)
		{
			return;
		}
		foreach (ProtoBoostModifier mod in Data.mods)
		{
			mod.DeactivateModifier(this);
		}
	}

	public int ApplyBoost(int valueToBoost, BoostModifierType type, params object[] parameters)
	{
		foreach (ProtoBoostModifier mod in ModsOfType(type))
		{
			valueToBoost = mod.ApplyModifier(valueToBoost, parameters);
		}
		return valueToBoost;
	}

	public float ApplyBoost(float valueToBoost, BoostModifierType type, params object[] parameters)
	{
		foreach (ProtoBoostModifier mod in ModsOfType(type))
		{
			valueToBoost = mod.ApplyModifier(valueToBoost, parameters);
		}
		return valueToBoost;
	}

	public string ApplyBoost(string valueToBoost, BoostModifierType type, params object[] parameters)
	{
		foreach (ProtoBoostModifier mod in ModsOfType(type))
		{
			valueToBoost = mod.ApplyModifier(valueToBoost, parameters);
		}
		return valueToBoost;
	}

	public object ApplyBoost(object valueToBoost, BoostModifierType type, params object[] parameters)
	{
		foreach (ProtoBoostModifier mod in ModsOfType(type))
		{
			valueToBoost = mod.ApplyModifier(valueToBoost, parameters);
		}
		return valueToBoost;
	}

	private List<ProtoBoostModifier> ModsOfType(BoostModifierType type)
	{
		List<ProtoBoostModifier> mods = new List<ProtoBoostModifier>();
		if (Data.mods != null && IsActive())
		{
			foreach (ProtoBoostModifier mod in Data.mods)
			{
				if (mod != null && mod.type == type)
				{
					mods.Add(mod);
				}
			}
		}
		return mods;
	}

	/// <summary>
	/// The player got the boost (its consumable): its modifiers hear of it and it starts now.
	/// </summary>
	public static void Acquire(ProtoBoost protoBoost)
	{
		if (protoBoost.mods != null)
		{
			foreach (ProtoBoostModifier mod in protoBoost.mods)
			{
				mod.AcquireModifier();
			}
		}
		BoostManager.ActivateBoost(protoBoost);
	}

	/// <summary>
	/// Button text for buying the boost: free, nothing, or its price.
	/// </summary>
	public static string GetPriceText(ProtoBoost protoBoost, bool isFree, bool noPrice)
	{
		if (isFree)
		{
			return ZLoc.T("Dialogs", "Free");
		}
		if (noPrice)
		{
			return string.Empty;
		}
		return protoBoost.GetPrice().ToStringInvariant();
	}
}
