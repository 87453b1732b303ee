using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The critter habitats on the farm, registered by id as they come into the world, and whether
/// the critters feature is open to the player.
/// </summary>
public class CritterCenter : MonoBehaviour
{
	public static CritterCenter Instance;

	private readonly Dictionary<string, CritterHabitat> _habitats = new Dictionary<string, CritterHabitat>();

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void RegisterCritterHabitat(string id, CritterHabitat habitat)
	{
		_habitats[id] = habitat;
	}

	public void DeregisterCritterHabitat(string id)
	{
		_habitats.Remove(id);
	}

	public List<CritterHabitat> GetAll()
	{
		return new List<CritterHabitat>(_habitats.Values);
	}

	public CritterHabitat GetById(string id)
	{
		CritterHabitat habitat;
		return id != null && _habitats.TryGetValue(id, out habitat) ? habitat : null;
	}

	/// <summary>
	/// The lowest level at which a habitat can be built, or -1 when there are none.
	/// </summary>
	private static int UnlockLevel()
	{
		int lowest = -1;
		foreach (KeyValuePair<string, ProtoCritterHabitat> habitat in SVProtoDatabase.GetDataByType<ProtoCritterHabitat>())
		{
			if (lowest < 0 || habitat.Value.levelUnlock < lowest)
			{
				lowest = habitat.Value.levelUnlock;
			}
		}
		return lowest;
	}

	private static bool Unlocked()
	{
		int level = UnlockLevel();
		return level >= 0 && SVLevelManager.Instance != null && SVLevelManager.Instance.Level >= level;
	}

	public static object IsUnlocked(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return !evalContext.IsEditor && Unlocked();
	}

	/// <summary>
	/// The critters message is for players who have the feature open but no habitat yet.
	/// </summary>
	public static object ShouldShowEUMOTD(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return !evalContext.IsEditor && Unlocked() && Instance != null && Instance._habitats.Count == 0;
	}
}
