using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The heroes (farm hands, pets, animals), their houses and the ruins (adventures) of the farm.
/// Each stands in the world as an entity of its proto record; the manager finds them there,
/// spawns heroes and counts the visiting heroes that alliance members lend.
/// </summary>
public class HeroManager : MonoBehaviour
{
	public static HeroManager Instance;

	private readonly List<HeroBehavior> _visitingHeroes = new List<HeroBehavior>();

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

	private static T FindInWorld<T>(string protoId) where T : Component
	{
		if (string.IsNullOrEmpty(protoId))
		{
			return null;
		}
		foreach (GameObject entity in SVEntitiesManager.GetWorldEntitiesByProtoId(protoId))
		{
			T component = entity.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	public HeroBehavior GetHero(string heroId)
	{
		return FindInWorld<HeroBehavior>(heroId);
	}

	public RuinBehavior GetRuin(string ruinId)
	{
		return FindInWorld<RuinBehavior>(ruinId);
	}

	/// <summary>The house on the farm, placed by the player or standing there (a fixed object).</summary>
	public HeroHouse GetHouse(string houseId)
	{
		foreach (HeroHouse house in FindObjectsOfType<HeroHouse>())
		{
			if (house.ProtoData != null && house.ProtoData.id == houseId)
			{
				return house;
			}
		}
		return null;
	}

	/// <summary>
	/// The ids of the player's heroes that can go exploring.
	/// </summary>
	public HashSet<string> ExploreHeroes
	{
		get
		{
			HashSet<string> heroes = new HashSet<string>();
			foreach (KeyValuePair<string, ProtoHero> pair in SVProtoDatabase.GetDataByType<ProtoHero>(true))
			{
				if (pair.Value.heroType != HeroType.Hero)
				{
					continue;
				}
				HeroBehavior hero = GetHero(pair.Key);
				if (hero != null && hero.IsPlayers)
				{
					heroes.Add(pair.Key);
				}
			}
			return heroes;
		}
	}

	public int GetLevelUnlock(string heroId)
	{
		ProtoHero proto = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroId);
		return (proto == null) ? 0 : proto.levelUnlock;
	}

	/// <summary>
	/// How many ruins have reached at least the given mastery level.
	/// </summary>
	public int GetMasteryAbove(int masteryLevel)
	{
		int count = 0;
		foreach (string ruinId in SVProtoDatabase.GetDataByType<ProtoRuin>(true).Keys)
		{
			RuinBehavior ruin = GetRuin(ruinId);
			if (ruin != null && ruin.GetMasteryForPoints(ruin.MasteryPoints).masteryLevel >= masteryLevel)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The ruins in the world whose unlock level the player has reached.
	/// </summary>
	public List<string> GetUnlockedAdventureIds()
	{
		List<string> ids = new List<string>();
		int level = (SVLevelManager.Instance != null) ? SVLevelManager.Instance.Level : 0;
		foreach (KeyValuePair<string, ProtoRuin> pair in SVProtoDatabase.GetDataByType<ProtoRuin>(true))
		{
			if (pair.Value.levelUnlock <= level && GetRuin(pair.Key) != null)
			{
				ids.Add(pair.Key);
			}
		}
		return ids;
	}

	/// <summary>
	/// Unlocked ruins where no hero is exploring right now.
	/// </summary>
	public int GetUnlockedAdventuresNotInProgress()
	{
		HashSet<string> inProgress = new HashSet<string>();
		foreach (string heroId in SVProtoDatabase.GetDataByType<ProtoHero>(true).Keys)
		{
			HeroBehavior hero = GetHero(heroId);
			if (hero != null && hero.IsExploring && !string.IsNullOrEmpty(hero.LocationId))
			{
				inProgress.Add(hero.LocationId);
			}
		}
		int count = 0;
		foreach (string ruinId in GetUnlockedAdventureIds())
		{
			if (!inProgress.Contains(ruinId))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The collectible animals that a point of interest unlocks.
	/// </summary>
	public List<string> GetCollectibleHeroesForPOI(string poiId)
	{
		List<string> heroes = new List<string>();
		foreach (KeyValuePair<string, ProtoHero> pair in SVProtoDatabase.GetDataByType<ProtoHero>(true))
		{
			if (pair.Value.heroType == HeroType.Collectible && pair.Value.unlockWithRuin == poiId)
			{
				heroes.Add(pair.Key);
			}
		}
		return heroes;
	}

	/// <summary>
	/// The collectible animals of a point of interest that the player already has.
	/// </summary>
	public List<string> GetCollectedHeroesForPOI(string poiId)
	{
		List<string> collected = new List<string>();
		foreach (string heroId in GetCollectibleHeroesForPOI(poiId))
		{
			HeroBehavior hero = GetHero(heroId);
			if (hero != null && hero.IsPlayers)
			{
				collected.Add(heroId);
			}
		}
		return collected;
	}

	/// <summary>
	/// Visiting heroes whose stay has not run out.
	/// </summary>
	public int VisitingHeroesNotExpired
	{
		get
		{
			_visitingHeroes.RemoveAll(hero => hero == null);
			long now = SVTime.CurrentUnix();
			int count = 0;
			foreach (HeroBehavior hero in _visitingHeroes)
			{
				if (hero.ExpirationTime <= 0 || hero.ExpirationTime > now)
				{
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Puts the hero on the farm (or returns the one already there) with the given expiration;
	/// -1 or 0 means it does not expire. A hero new on the farm is introduced (unless introduce is
	/// false: an owned hero restored with the saved game): next to the player's hero that it
	/// overrides, or else with its house where that is not on the farm.
	/// </summary>
	public HeroBehavior SpawnAndIntroduceLocalHero(string heroId, long expiration, bool introduce = true)
	{
		HeroBehavior hero = GetHero(heroId);
		if (hero == null)
		{
			hero = Spawn(heroId);
			if (introduce)
			{
				Introduce(hero != null ? hero.ProtoData : null);
			}
		}
		if (hero != null)
		{
			hero.ExpirationTime = expiration;
		}
		return hero;
	}

	/// <summary>
	/// Spawns a hero lent by an alliance member, keeping who sent it, and counts it among the
	/// visiting heroes.
	/// </summary>
	public HeroBehavior SpawnAndRegisterVisitingHero(string heroProtoId, string senderId, long expiration, string playerName, string playerPic)
	{
		HeroBehavior hero = Spawn(heroProtoId);
		if (hero != null)
		{
			hero.ExpirationTime = expiration;
			hero.SenderId = senderId;
			hero.SenderName = playerName;
			hero.SenderPicture = playerPic;
			_visitingHeroes.Add(hero);
		}
		return hero;
	}

	private void Introduce(ProtoHero proto)
	{
		HeroBehavior old = (proto != null) ? GetHero(proto.overrideHeroId) : null;
		if (old != null && old.IsPlayers)
		{
			SVUIManager.Instance.OpenCustomDialog<HeroOverrideDialog>().Setup(old.ProtoData, proto);
		}
		else if (proto != null && !string.IsNullOrEmpty(proto.heroHouse) && GetHouse(proto.heroHouse) == null)
		{
			SVUIManager.Instance.OpenCustomDialog<HeroHouseIntroDialog>().Setup(proto.heroHouse);
		}
	}

	private HeroBehavior Spawn(string heroId)
	{
		ProtoHero proto = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroId);
		if (proto == null)
		{
			return null;
		}
		GameObject prefab = string.IsNullOrEmpty(proto.prefab) ? null : SVAssetManager.Load<GameObject>(proto.prefab);
		GameObject entity = (prefab != null) ? SVEntitiesManager.CreateEntity(prefab) : new GameObject(heroId);
		if (prefab == null && SVEntitiesManager.Instance != null)
		{
			SVEntitiesManager.Instance.MoveEntity(entity);
		}
		SVDataScript dataScript = entity.GetComponent<SVDataScript>();
		if (dataScript == null)
		{
			dataScript = entity.AddComponent<SVDataScript>();
		}
		dataScript.ProtoInstanceName = heroId;
		HeroBehavior hero = entity.GetComponent<HeroBehavior>();
		if (hero == null)
		{
			hero = entity.AddComponent<HeroBehavior>();
		}
		return hero;
	}
}
