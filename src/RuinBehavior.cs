using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ruin (an adventure) on the farm. Its record comes from the entity's SVDataScript. It keeps the
/// mastery points earned there and works out the mastery level and the progress to the next one,
/// and what entering costs. A tap on it asks for its adventure dialog (AdventureViewDialog); the
/// level-up that reaches its unlock level raises AdventureUnlock.
/// </summary>
public class RuinBehavior : SVTouchBehavior
{
	public delegate void AdventureHandler(string adventureId);

	public delegate void AdventureAwardHandler(string adventureId, Dictionary<string, int> items, int heroCount);

	public static event AdventureHandler AdventureViewDialog;

	public static event AdventureHandler AdventureUnlock;

	public static event AdventureAwardHandler AdventureAwardCollected;

	public int MasteryPoints { get; set; }

	public ProtoRuin ProtoData
	{
		get
		{
			SVDataScript dataScript = GetComponent<SVDataScript>();
			return dataScript != null ? dataScript.Data as ProtoRuin : null;
		}
	}

	private void OnEnable()
	{
		SVLevelManager.LevelUp += OnLevelUp;
	}

	private void OnDisable()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel level)
	{
		ProtoRuin proto = ProtoData;
		if (proto != null && level.level == proto.levelUnlock && AdventureUnlock != null)
		{
			AdventureUnlock(proto.id);
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		ProtoRuin proto = ProtoData;
		if (!(gesture is SVTapEvent) || proto == null)
		{
			return false;
		}
		if (AdventureViewDialog != null)
		{
			AdventureViewDialog(proto.id);
		}
		return true;
	}

	/// <summary>The highest mastery level the points reach (level 0 below the first).</summary>
	public ProtoMasteryLevel GetMasteryForPoints(int points)
	{
		ProtoMasteryLevel reached = new ProtoMasteryLevel();
		ProtoRuin proto = ProtoData;
		if (proto == null || proto.masteryLevels == null)
		{
			return reached;
		}
		foreach (ProtoMasteryLevel level in proto.masteryLevels)
		{
			if (level.masteryPointsRequirement <= points && level.masteryLevel >= reached.masteryLevel)
			{
				reached = level;
			}
		}
		return reached;
	}

	/// <summary>How far (0..1) the points are from the present mastery level to the next; 1 at the top level.</summary>
	public float GetMasteryProgressToNextLevel(int points)
	{
		ProtoMasteryLevel current = GetMasteryForPoints(points);
		ProtoMasteryLevel next = null;
		ProtoRuin proto = ProtoData;
		if (proto != null && proto.masteryLevels != null)
		{
			foreach (ProtoMasteryLevel level in proto.masteryLevels)
			{
				if (level.masteryLevel > current.masteryLevel && (next == null || level.masteryLevel < next.masteryLevel))
				{
					next = level;
				}
			}
		}
		if (next == null)
		{
			return 1f;
		}
		int span = next.masteryPointsRequirement - current.masteryPointsRequirement;
		return span <= 0 ? 1f : Mathf.Clamp01((float)(points - current.masteryPointsRequirement) / span);
	}

	/// <summary>The items (and amounts) that entering the ruin costs.</summary>
	public Dictionary<string, int> GetEntryRequirements()
	{
		Dictionary<string, int> requirements = new Dictionary<string, int>();
		ProtoRuin proto = ProtoData;
		if (proto == null)
		{
			return requirements;
		}
		AddRequirement(requirements, proto.entryCostItem1, proto.entryCostAmount1);
		AddRequirement(requirements, proto.entryCostItem2, proto.entryCostAmount2);
		AddRequirement(requirements, proto.entryCostItem3, proto.entryCostAmount3);
		return requirements;
	}

	private static void AddRequirement(Dictionary<string, int> requirements, string item, int amount)
	{
		if (!string.IsNullOrEmpty(item) && amount > 0)
		{
			int have;
			requirements.TryGetValue(item, out have);
			requirements[item] = have + amount;
		}
	}

	/// <summary>
	/// Expression function isPOIExploredByHero('poi_id', 'hero_id'): whether the player's hero is
	/// exploring (or has been sent to) that point of interest.
	/// </summary>
	public static object isPOIExploredByHero(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isPOIExploredByHero", args, new[] { "poi_id", "hero_id" });
		string poiId = (string)args[0];
		string heroId = (string)args[1];
		HeroBehavior hero = HeroManager.Instance != null ? HeroManager.Instance.GetHero(heroId) : null;
		return hero != null && hero.LocationId == poiId;
	}
}
