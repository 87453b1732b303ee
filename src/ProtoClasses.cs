/*
 * Data records for critter habitats, critters, habitat feeds, themed content, boosts, social-boost
 * offers, game news, avatars, matchmaking and login-series rewards, read and written with
 * protobuf-net through the ProtoMember numbers. Most members are plain serialized values. The
 * behaviour is in the habitat feeds. Each feed evaluates its weight expressions once into a cached
 * dictionary, and ResetWeights clears that cache. The habitat, critter and roll code all read
 * weights through that cache. Some habitat properties look up the live CritterHabitat object and
 * LandExpansionManager, so their answers depend on scene state rather than on the data alone.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Linq;

/// <summary>
/// Habitat definition, registered as derived type 268 of ProtoData. Feeds are keyed by feed id, and
/// each feed lists the critters it can attract.
/// </summary>
[ProtoDerivedFromData(268, typeof(ProtoData))]
[ProtoContract]
public class ProtoCritterHabitat : ProtoData, IProtoItem, IProtoMultiStageBuilding
{
	/// <summary>
	/// Marked optional, but GetCritterUnlockedWithLevel and ProtoCritter.GetHabitat enumerate
	/// feeds.Values without a null check, so they need it populated.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public Dictionary<string, ProtoCritterHabitatFeed> feeds;

	[ProtoMember(4, IsRequired = true)]
	public string xpItem;

	[ProtoMember(5, IsRequired = true)]
	public ProtoCritterHabitatLevel[] levels;

	[ProtoMember(6, IsRequired = true)]
	public Dictionary<string, int> expansionCosts;

	public enum UI_BACKGROUND
	{
		BEACH,
		TREE,
		JUNGLE
	}

	[ProtoMember(7, IsRequired = true)]
	public ProtoCritterHabitat.UI_BACKGROUND uiBackground;

	public ProtoCritterHabitat()
	{
	}

	/// <summary>
	/// Declared after the fields but numbered 3: protobuf-net lays members out by these numbers,
	/// not by declaration order, so renumbering breaks existing data.
	/// </summary>
	[ProtoMember(3, IsRequired = true)]
	public string icon { get; set; }

	[ProtoMember(9, IsRequired = true)]
	public int levelUnlock { get; set; }

	[ProtoMember(10, IsRequired = true)]
	public int constructionTimeSeconds { get; set; }

	[ProtoMember(11, IsRequired = true)]
	public int constructionAccelerationCashCost { get; set; }

	[ProtoMember(12, IsRequired = true)]
	public string constructionLoot { get; set; }

	[ProtoMember(13, IsRequired = true)]
	[PrefabMeshValidator(250)]
	[ResourcePathValidator]
	public string defaultCritterUIBackground { get; set; }

	/// <summary>
	/// True when no CritterHabitat exists for this id. Otherwise it finds the land expansion that
	/// contains the habitat's position and reports it locked until that expansion is purchased.
	/// </summary>
	public bool IsLocked
	{
		get
		{
			var critterHabitat = CritterHabitat.GetById(id);
			if (critterHabitat == null)
			{
				return true;
			}

			var landExpansionId = LandExpansionManager.Instance.GetId(critterHabitat.transform.position);

			return !LandExpansionManager.Instance.IsPurchased(landExpansionId);
		}
	}

	/// <summary>
	/// Returns -1 when the habitat object is missing and -2 when no land expansion matches its
	/// position. Otherwise it returns that expansion's unlockLevel, so any negative result is an
	/// error code, not a level.
	/// </summary>
	public int LevelLock
	{
		get
		{
			var critterHabitat = CritterHabitat.GetById(id);
			if (critterHabitat == null)
			{
				return -1;
			}
			var landExpansionId = LandExpansionManager.Instance.GetId(critterHabitat.transform.position);
			var landExpansion = LandExpansionManager.Instance.GetLandExpansion(landExpansionId);
			if (landExpansion == null)
			{
				return -2;
			}
			return landExpansion.unlockLevel;
		}
	}

	/// <summary>
	/// Checks only whether the scene object exists; in that same case IsLocked also returns true.
	/// </summary>
	public bool IsComingSoon
	{
		get
		{
			var critterHabitat = CritterHabitat.GetById(id);
			return critterHabitat == null;
		}
	}

	/// <summary>
	/// Needs an exact match on habitatLevelRequired, not "at or below". Dictionary enumeration
	/// order is unspecified, so if several critters share that level, which one comes back is not
	/// fixed. Ids missing from the database are skipped. Returns null when nothing matches.
	/// </summary>
	public ProtoCritter GetCritterUnlockedWithLevel(int level)
	{
		foreach (var feed in feeds.Values)
		{
			foreach (var critterId in feed.CritterWeights.Keys)
			{
				var critter = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(critterId);
				if (critter != null && critter.habitatLevelRequired == level)
				{
					return critter;
				}
			}
		}

		return null;
	}
}

/// <summary>
/// One entry of the habitat's levels array; every member is optional.
/// </summary>
[ProtoContract]
public class ProtoCritterHabitatLevel
{
	[ProtoMember(1, IsRequired = false)]
	public int xp;

	[ProtoMember(2, IsRequired = false)]
	public string rewardLocKey;

	[ProtoMember(3, IsRequired = false)]
	public string rewardIcon;

	[ProtoMember(4, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable), true, null)]
	public string bonusLootTable;

	public ProtoCritterHabitatLevel()
	{
	}
}

/// <summary>
/// Critter definition, registered as derived type 269 of ProtoData.
/// </summary>
[ProtoDerivedFromData(269, typeof(ProtoData))]
[ProtoContract]
public class ProtoCritter : ProtoData
{
	public enum RARITY
	{
		COMMON,
		UNCOMMON,
		RARE,
		ULTRARARE
	}

	[ProtoMember(2, IsRequired = true)]
	[ResourcePathValidator]
	[PrefabMeshValidator(250)]
	public string visual { get; set; }

	[PrefabMeshValidator(250)]
	[ResourcePathValidator]
	[ProtoMember(3, IsRequired = true)]
	public string visualUI { get; set; }

	[ProtoMember(4, IsRequired = true)]
	[PrefabMeshValidator(250)]
	[ResourcePathValidator]
	public string visualUIBackground { get; set; }

	[ProtoMember(5, IsRequired = true)]
	[ResourcePathValidator]
	public string visualController { get; set; }

	[ProtoMember(6, IsRequired = true)]
	[ResourcePathValidator]
	public string overrideController { get; set; }

	[ProtoMember(7, IsRequired = true)]
	public string lootTableId;

	[ProtoMember(8, IsRequired = true)]
	public ProtoCritter.RARITY rarity;

	/// <summary>
	/// Compared with == in ProtoCritterHabitat.GetCritterUnlockedWithLevel and with &lt;= against
	/// habitat.Level in RollForCritter.
	/// </summary>
	[ProtoMember(9, IsRequired = true)]
	public int habitatLevelRequired;

	[ProtoMember(10, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false, null)]
	public string photoItem;

	[ProtoMember(11, IsRequired = true)]
	public string favoriteFeedIcon;

	[ProtoMember(12, IsRequired = true)]
	public string[] specialDropIcons;
	
	[ProtoMember(13, IsRequired = true)]
	public string soundIdEnter;

	[ProtoMember(14, IsRequired = true)]
	public int lockScreenPriority;

	public ProtoCritter()
	{
	}

	/// <summary>
	/// Linear scan over every habitat and every feed, returning the first habitat whose feed
	/// weights contain this critter's id, or null. Reading CritterWeights here also fills each
	/// scanned feed's weight cache.
	/// </summary>
	public ProtoCritterHabitat GetHabitat()
	{
		Dictionary<string, ProtoCritterHabitat> dataByType = SVProtoDatabase.GetDataByType<ProtoCritterHabitat>(true);
		foreach (ProtoCritterHabitat habitat in dataByType.Values)
		{
			foreach (ProtoCritterHabitatFeed feed in habitat.feeds.Values)
			{
				if (feed.CritterWeights.ContainsKey(this.id))
				{
					return habitat;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// With no habitat passed in it falls back to GetHabitat. If that also finds none,
	/// habitat.feeds is dereferenced on null and throws.
	/// </summary>
	public string GetBestFeedId(ProtoCritterHabitat habitat = null)
	{
		if (habitat == null)
		{
			habitat = GetHabitat();
		}

		float num = 0f;
		string result = null;
		foreach (KeyValuePair<string, ProtoCritterHabitatFeed> current in habitat.feeds)
		{
			// Share of this critter in each feed's total, e.g. weight 3 out of a total of 12 gives
			// 0.25. A feed without this critter is skipped, and a zero total
			// gives NaN or infinity.
			if (!current.Value.CritterWeights.ContainsKey(this.id))
				continue;
			float num2 = current.Value.CritterWeights[this.id] / current.Value.getTotalWeights();
			// Strict > means that on equal shares the feed enumerated first wins. A share of 0 or
			// NaN never beats the starting 0, so the result stays null when no feed gives a
			// positive share.
			if (num2 > num)
			{
				num = num2;
				result = current.Key;
			}
		}
		return result;
	}
}

/// <summary>
/// One feed option of a habitat. Its raw data is the weight and filter expressions, and
/// CritterWeights is derived from them and cached.
/// </summary>
[ProtoContract]
public class ProtoCritterHabitatFeed
{
	[ProtoMember(1, IsRequired = false)]
	public int waitTime;

	/// <summary>
	/// Source of CritterWeights. Optional in the data, but CritterWeights enumerates it without a
	/// null check, so a feed without it throws on first use.
	/// </summary>
	[ProtoMember(2, IsRequired = false)]
	public Dictionary<string, ProtoExpression> critterWeightExpressions;

	/// <summary>
	/// May be null. RollForCritter treats a null dictionary, or a critter without an entry, as
	/// passing the filter.
	/// </summary>
	[ProtoMember(3, IsRequired = false)]
	public Dictionary<string, ProtoExpression> critterFilterExpressions;

	/// <summary>
	/// Cache for CritterWeights. Null means "not computed yet", and it has no ProtoMember, so it is
	/// never serialized.
	/// </summary>
	private Dictionary<string, float> _critterWeights;

	[ProtoMember(4, IsRequired = false)]
	public string[] uiCritters { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public int uiPhotos;

	public ProtoCritterHabitatFeed()
	{
	}

	/// <summary>
	/// Evaluates each weight expression once, with 0 as the default, and keeps the values.
	/// Expressions that depend on changing game state stay at their first values until ResetWeights
	/// is called.
	/// </summary>
	public Dictionary<string, float> CritterWeights
	{
		get
		{
			if (this._critterWeights == null)
			{
				this._critterWeights = new Dictionary<string, float>();
				foreach (var entry in this.critterWeightExpressions)
				{
					this._critterWeights[entry.Key] = entry.Value.EvaluateOrDefault(0f);
				}
			}
			return this._critterWeights;
		}
	}

	/// <summary>
	/// Dropping the cache makes the next CritterWeights read re-evaluate every expression.
	/// </summary>
	public void ResetWeights()
	{
		this._critterWeights = null;
	}

	/// <summary>
	/// Sums every cached weight, including critters that RollForCritter would filter out. For
	/// example, weights 3, 5 and 4 give 12.
	/// </summary>
	public float getTotalWeights()
	{
		float total = 0f;
		foreach (float weight in this.CritterWeights.Values)
		{
			total += weight;
		}
		return total;
	}

	/// <summary>
	/// A critter is eligible only if it is in the database, its habitatLevelRequired is at most
	/// habitat.Level, and its filter expression, if any, evaluates true. totalWeight sums only the
	/// eligible weights.
	/// </summary>
	public string RollForCritter(FullCycle fullCycle, CritterHabitat habitat)
	{
		List<string> list = new List<string>();
		float totalWeight = 0f;
		foreach (KeyValuePair<string, float> critterWeight in this.CritterWeights)
		{
			ProtoCritter critter = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(critterWeight.Key);
			if (critter == null)
			{
				SVDebugLog.SplunkLog("ProtoCritterHabitatFeed.RollForCritter critterWeight.Key=" + critterWeight.Key + " ID NOT FOUND", string.Empty, string.Empty, false);
			}
			else
			{
				if (critter.habitatLevelRequired <= habitat.Level)
				{
					ProtoExpression protoExpression;
					if (this.critterFilterExpressions == null || !this.critterFilterExpressions.TryGetValue(critterWeight.Key, out protoExpression) || protoExpression.EvaluateOrDefault(true))
					{
						totalWeight += critterWeight.Value;
						list.Add(critterWeight.Key);
					}
				}
			}
		}
		// The roll is turned into a fraction by dividing by fullCycle.num, then scaled to the
		// eligible total. The clamp below keeps rolledWeight from going past totalWeight when that
		// fraction exceeds 1.
		int roll = fullCycle.NextInt(1);
		float rollFraction = (float)roll / fullCycle.num;
		float rolledWeight = totalWeight * rollFraction;
		if (rolledWeight > totalWeight)
		{
			SVDebugLog.SplunkLog(string.Concat(new object[]
			{
				"ProtoCritterHabitatFeed.RollForCritter rolledWeight=",
				rolledWeight,
				" > totalWeight=",
				totalWeight,
				" Setting rolledWeight=totalWeight"
			}), string.Empty, string.Empty, false);
			rolledWeight = totalWeight;
		}
		// Sorting fixes the walk order, so the same roll picks the same critter no matter how the
		// dictionary enumerates. For example, with eligible a=2 and b=6 (total 8) and rolledWeight
		// 5: after a the running sum is 2, short of 5; after b it is 8, which is at least 5, so b
		// is returned.
		list.Sort();
		float iterativeWeight = 0f;
		foreach (string critterId in list)
		{
			float weight = this.CritterWeights[critterId];
			// Zero weights add nothing and are skipped, so such a critter is never returned here,
			// even when rolledWeight is 0.
			if (weight > 0f)
			{
				iterativeWeight += weight;
				if (iterativeWeight >= rolledWeight)
				{
					return critterId;
				}
			}
		}
		// Reached only when the cumulative walk never reaches rolledWeight. It logs and returns
		// the last sorted id. With an empty eligible list, Last throws InvalidOperationException.
		SVDebugLog.SplunkLog(string.Concat(new object[]
		{
			"ProtoCritterHabitatFeed.RollForCritter no critter found  rolledWeight=",
			rolledWeight,
			" iterativeWeight=",
			iterativeWeight,
			" totalWeight=",
			totalWeight,
			"  Returning last sorted critterId"
		}), string.Empty, string.Empty, false);
		return list.Last<string>();
	}

	/// <summary>
	/// The result has the same length and order as uiCritters. Slots holding "random" are left
	/// null, and every other slot is looked up in the database.
	/// </summary>
	public ProtoCritter[] GetUICritters()
	{
		ProtoCritter[] critters = new ProtoCritter[uiCritters.Length];
		for (int i = 0; i < critters.Length; i++)
		{
			if (!(this.uiCritters[i] == "random"))
			{
				critters[i] = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(this.uiCritters[i]);
			}
		}
		return critters;
	}

	/// <summary>
	/// Returns the critters with non-zero weight, heaviest first.
	/// </summary>
	public ProtoCritter[] GetCrittersByWeight()
	{
		List<string> critterIds = new List<string>(this.CritterWeights.Keys);

		List<string> zeroWeightIds = new List<string>();

		foreach (var critterId in critterIds)
		{
			if (CritterWeights[critterId] == 0)
				zeroWeightIds.Add(critterId);
		}

		// Zero weights are gathered in a second list and removed afterwards, because removing from
		// critterIds inside the loop that enumerates it would throw.
		foreach (var critterId in zeroWeightIds)
		{
			critterIds.Remove(critterId);
		}

		critterIds.Sort(CompareCritterWeights);

		ProtoCritter[] critters = new ProtoCritter[critterIds.Count];

		int i = 0;
		foreach (var critterId in critterIds)
		{
			critters[i] = SVProtoDatabase.GetDataByTypeAndId<ProtoCritter>(critterId);
			++i;
		}

		return critters;
	}

	/// <summary>
	/// Subtracts A from B so heavier weights sort first. It maps the float difference to its sign
	/// instead of casting it, so a gap of 0.3 is not truncated to 0. For example, A=2.5 and B=4
	/// give 1.5, so this returns 1 and A goes after B.
	/// </summary>
	public int CompareCritterWeights(string critterA, string critterB)
	{
		var comparison = CritterWeights[critterB] - CritterWeights[critterA];

		return comparison > 0 ? 1 : (comparison < 0 ? -1 : 0);
	}
}

/// <summary>
/// Themed content record, registered as derived type 272. Apart from nameLocKey every member is
/// optional, and the start, end and on/off settings are expressions.
/// </summary>
[ProtoDerivedFromData(272, typeof(ProtoData))]
[ProtoContract]
public class ProtoThemedContent : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public string nameLocKey { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public ProtoExpression startTimeExpression;

	[ProtoMember(4, IsRequired = false)]
	public ProtoExpression endTimeExpression;

	[ProtoMember(5, IsRequired = false)]
	public string iconName;

	[ProtoMember(6, IsRequired = false)]
	public string eventOverLocKey;

	[ProtoMember(7, IsRequired = false)]
	public string finalFTUEQuestId;

	[ProtoMember(8, IsRequired = false)]
	public ProtoExpression artOnOffExpression;

	[ProtoMember(9, IsRequired = false)]
	public ProtoExpression questOnOffExpression;

	[ProtoMember(10, IsRequired = false)]
	public string socialGiftItemId;

	/// <summary>
	/// Each phase pairs a quest id with an icon name.
	/// </summary>
	[ProtoMember(11, IsRequired = false)]
	public List<ProtoThemedContentPhase> phases;

	[ProtoMember(12, IsRequired = false)]
	public List<ProtoThemedContentSocialGiftLoots> socialGiftLoots;

	[ProtoMember(13, IsRequired = false)]
	public string[] topSortedStoredItems;
}

[ProtoContract]
public class ProtoThemedContentPhase
{
	[ProtoMember(1, IsRequired = false)]
	public string questId;

	[ProtoMember(2, IsRequired = false)]
	public string iconName;
}

[ProtoContract]
public class ProtoThemedContentSocialGiftLoots
{
	[ProtoMember(1, IsRequired = false)]
	public string lootTableId { get; set; }

	[ProtoMember(2, IsRequired = false)]
	public int socialGiftsNeeded { get; set; }
}

/// <summary>
/// Boost template record, type 274. applyOrder is optional, so an absent value reads as 0.
/// </summary>
[ProtoDerivedFromData(274, typeof(ProtoData))]
[ProtoContract]
public class ProtoBoostTemplate : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public BoostModifierType type;

	[ProtoMember(3, IsRequired = true)]
	public Dictionary<string, string> template;

	[ProtoMember(4, IsRequired = false)]
	public int applyOrder;
}

/// <summary>
/// Boost configuration, type 275. The template member refers to a ProtoBoostTemplate, and
/// templateParams holds string parameters for that template.
/// </summary>
[ProtoDerivedFromData(275, typeof(ProtoData))]
[ProtoContract]
public class ProtoBoostConfig : ProtoData
{
	public enum Rarity
	{
		COMMON,
		UNCOMMON,
		RARE,
		ULTRA_RARE
	}

	public enum Group
	{
		GENERAL,
		SOCIAL_BOOST
	}

	public enum VFX_TYPE
	{
		NORMAL,
		TIMER
	}

	[ProtoMember(2, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true, null)]
	public string item;

	[ProtoMember(3, IsRequired = true)]
	public string target;

	[ProtoMember(4, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoBoostTemplate), true, null)]
	public string template;

	[ProtoMember(5, IsRequired = true)]
	public Dictionary<string, string> templateParams;

	[ProtoMember(6, IsRequired = true)]
	public ProtoBoostConfig.Group groupType;

	[ProtoMember(7, IsRequired = true)]
	public int duration;

	[ProtoMember(8, IsRequired = true)]
	public ProtoBoostConfig.Rarity rarity;

	[ProtoMember(9, IsRequired = true)]
	[IconReferenceValidator]
	public string icon;

	[ProtoMember(10, IsRequired = true)]
	public ProtoBoostConfig.VFX_TYPE vfxType;

	/// <summary>
	/// Key/value pairs of an id and a count. The validator checks them as references to
	/// ProtoInventoryItem.
	/// </summary>
	[ProtoMember(11, IsRequired = true)]
	[ProtoIdArrayReferenceValidatorAttribute(typeof(ProtoInventoryItem), true, null)]
	public KeyValuePair<string, int>[] additionalActivationCosts;
	
	[ProtoMember(12, IsRequired = true)]
	public string socialboostType;

	[ProtoMember(13, IsRequired = false)]
	public ProtoBoostTypeConfig typeData { get; set; }

	/// <summary>
	/// True when the id is the config's target, or one of the ids a group target (all crops, all
	/// trees ...) stands for.
	/// </summary>
	public bool DoesTarget(string id)
	{
		// A null or empty target returns false before ExpandIds is called. Otherwise the single
		// target is expanded and searched with LINQ Contains.
		return !string.IsNullOrEmpty(target) && DataHelpers.ExpandIds(new string[] { target }).Contains(id);
	}
}

[ProtoDerivedFromData(287, typeof(ProtoData))]
[ProtoContract]
public class ProtoBoostTypeConfig : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public string socialboostType;

	[ProtoMember(3, IsRequired = true)]
	public int toasterWeight;

	[ProtoMember(4, IsRequired = true)]
	public string textKey;
}

/// <summary>
/// Not a ProtoData record itself; instances are stored in ProtoSocialBoostManager.buyOffers.
/// </summary>
[ProtoContract]
public class SocialBoostBuyOffer
{
	[ProtoMember(2, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true, null)]
	public string item;

	[ProtoMember(3, IsRequired = true)]
	public string costCurrency;

	[ProtoMember(4, IsRequired = true)]
	public ProtoExpression costCountExpression;

	/// <summary>
	/// A constant, not a ProtoMember, so it is not serialized: it only names the database setting
	/// read by finalCostCount.
	/// </summary>
	public const string COST_MULTIPLIER_SETTING_NAME = "SocialBoostsBottleCostMultiplier";

	[ProtoMember(5, IsRequired = true)]
	public int cooldown;

	[ProtoMember(6, IsRequired = true)]
	public int scrollCount;

	[ProtoMember(7, IsRequired = true)]
	public ProtoBoostConfig.Rarity guaranteedType;

	[ProtoMember(8, IsRequired = true)]
	public int guaranteedCount;

	/// <summary>
	/// Recomputed on every read. The expression value (default 0) is multiplied by the setting, and
	/// the int cast truncates toward zero, so 7 × 1.5 = 10.5 gives 10.
	/// </summary>
	public int finalCostCount
	{
		get
		{
			var costMultiplier = SVProtoDatabase.GetSetting(COST_MULTIPLIER_SETTING_NAME);
			return (int)(costCountExpression.EvaluateOrDefault(0) * (float)costMultiplier);
		}
	}
}

/// <summary>
/// Social-boost settings, type 277: the list of buy offers and a level lock.
/// </summary>
[ProtoDerivedFromData(277, typeof(ProtoData))]
[ProtoContract]
public class ProtoSocialBoostManager : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public SocialBoostBuyOffer[] buyOffers;

	[ProtoMember(3, IsRequired = true)]
	public int levelLock;
}

/// <summary>
/// News entry, type 278. Only type is required.
/// </summary>
[ProtoDerivedFromData(278, typeof(ProtoData))]
[ProtoContract]
public class ProtoGameNews : ProtoData
{
	public enum NEWSTYPE
	{
		MOTD,
		HINT,
		UPDATE,
		YELLOWBOX
	}

	[ProtoMember(2, IsRequired = true)]
	public ProtoGameNews.NEWSTYPE type { get; set; }

	[ProtoMember(3, IsRequired = false)]
	[IconReferenceValidator]
	public string icon { get; set; }

	[ProtoMember(4, IsRequired = false)]
	public string motdId { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public string externalURL { get; set; }

	[ProtoMember(6, IsRequired = false)]
	public ProtoExpression showRequirements { get; set; }
}

/// <summary>
/// Avatar record, type 279. Every member is optional, including the unlock expression.
/// </summary>
[ProtoDerivedFromData(279, typeof(ProtoData))]
[ProtoContract]
public class ProtoAvatar : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public string currency { get; set; }

	[ProtoMember(3, IsRequired = false)]
	public int amount { get; set; }

	[ProtoMember(4, IsRequired = false)]
	[IconReferenceValidator]
	public string icon { get; set; }

	[ProtoMember(5, IsRequired = false)]
	public ProtoExpression unlockExpression;
}

/// <summary>
/// Matchmaking settings, type 280. Every member except keyPickIncentiveKey is marked required.
/// </summary>
[ProtoDerivedFromData(280, typeof(ProtoData))]
[ProtoContract]
public class ProtoMatchmaking : ProtoData
{
	[ProtoMember(2, IsRequired = true)]
	public string incentivizedKeyGrantFlag;

	[ProtoMember(3, IsRequired = true)]
	public string coOpIncentiveReward;

	[ProtoMember(4, IsRequired = true)]
	public int coOpIncentiveAmount;

	[ProtoMember(5, IsRequired = true)]
	public string incentivizedkeyGrantIcon;

	[ProtoMember(6, IsRequired = true)]
	public string MADBuckets;

	[ProtoMember(7, IsRequired = true)]
	public string LoginsBuckets;

	[ProtoMember(8, IsRequired = true)]
	public string LevelBuckets;

	[ProtoMember(9, IsRequired = true)]
	public string masterOnOff;

	[ProtoMember(10, IsRequired = true)]
	public string madBucketKey;

	[ProtoMember(11, IsRequired = true)]
	public string loginBucketKey;

	[ProtoMember(12, IsRequired = true)]
	public string levelBucketKey;

	[ProtoMember(13, IsRequired = true)]
	public string timestampKey;

	[ProtoMember(14, IsRequired = true)]
	public string dataCollectionExperiment;

	[ProtoMember(15, IsRequired = true)]
	public string medianMadBucketKey;

	[ProtoMember(16, IsRequired = true)]
	public string medianLoginBucketKey;

	[ProtoMember(17, IsRequired = true)]
	public string medianLevelBucketKey;

	[ProtoMember(18, IsRequired = true)]
	public long alliancePlayerValuesUpdateFrequency;

	[ProtoMember(19, IsRequired = true)]
	public string coOpsFTUEID;

	[ProtoMember(20, IsRequired = true)]
	public string MADWeightFallback;

	[ProtoMember(21, IsRequired = true)]
	public string LoginsWeightFallback;

	[ProtoMember(22, IsRequired = true)]
	public string CurrentLevelWeightFallback;

	[ProtoMember(23, IsRequired = true)]
	public string coOpStateDuringRampFlag;

	[ProtoMember(24, IsRequired = true)]
	public long keyPickIncentiveCoolDown;

	[ProtoMember(25, IsRequired = false)]
	public string keyPickIncentiveKey;

	[ProtoMember(26, IsRequired = true)]
	public string joinCoOpMOTDExperiment;

	[ProtoMember(27, IsRequired = true)]
	public int minimumNumberOfMembers;

	[ProtoMember(28, IsRequired = true)]
	public int maximumNumberOfMembers;

	[ProtoMember(29, IsRequired = true)]
	public string guildInviteStatus;
}

/// <summary>
/// Login-series reward, type 281. rewardId is validated against ProtoData in general, since type
/// can be either BOOST or ITEM.
/// </summary>
[ProtoDerivedFromData(281, typeof(ProtoData))]
[ProtoContract]
public class ProtoLoginSeriesReward_Reward : ProtoData
{
	public enum Type
	{
		BOOST,
		ITEM
	}

	[ProtoMember(2, IsRequired = true)]
	public ProtoLoginSeriesReward_Reward.Type type;

	[ProtoMember(3, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoData), true, null)]
	public string rewardId;

	[ProtoMember(4, IsRequired = true)]
	public int count;

	[ProtoMember(5, IsRequired = true)]
	public string titleKey;

	[ProtoMember(6, IsRequired = true)]
	public string descriptionKey;

	[ProtoMember(7, IsRequired = false)]
	public int duration;

	[ProtoMember(8, IsRequired = false)]
	public string iapId;

	[ProtoMember(9, IsRequired = true)]
	public string titleActiveKey;

	[ProtoMember(10, IsRequired = true)]
	public string descriptionActiveKey;

	[ProtoMember(11, IsRequired = true)]
	public string bonusKey;

	/// <summary>
	/// Sets duration to -1 at construction, so an instance that gets no duration value holds -1
	/// instead of 0.
	/// </summary>
	public ProtoLoginSeriesReward_Reward()
	{
		this.duration = -1;
	}
}
