/*
 * Builds, on Awake, an index of every boost config in the proto database that names an item, and
 * serves lookups and activation from it. Configs in the social group are wrapped as
 * SocialBoostConfig and all others as BoostConfig. Each is then stored by config id, by item id
 * and in a per-group list. Activation calls check BoostManager.Instance first. Template building
 * fills values from the config's template and its own params, and expands those starting with DATA
 * through DataHelpers.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicBoostManager : MonoBehaviour
{
	public const string DOOBER_PATH = "UI-Prefabs-F2M/Misc/UpgradeDoober";

	public static DynamicBoostManager Instance { get; private set; }

	Dictionary<string, string> _itemToConfig = new Dictionary<string, string>();
	Dictionary<string, BoostConfig> _boostConfigs = new Dictionary<string, BoostConfig>();
	Dictionary<ProtoBoostConfig.Group, List<BoostConfig>> _configsByType = new Dictionary<ProtoBoostConfig.Group, List<BoostConfig>>();

	public void Awake()
	{
		// Only an exact DynamicBoostManager claims Instance; a subclass still builds its own data.
		if(GetType() == typeof(DynamicBoostManager))
		{
			Instance = this;	
		}

		CreateData();
	}

	void CreateData()
	{
		Dictionary<string, ProtoBoostConfig> boostConfigs = SVProtoDatabase.GetDataByType<ProtoBoostConfig>();
		foreach (ProtoBoostConfig config in boostConfigs.Values)
		{
			if (string.IsNullOrEmpty(config.item))
				continue;

			// When two configs name the same item, the later one in enumeration order wins this
			// map, though both stay in the other two.
			_itemToConfig[config.item] = config.id;
			
			BoostConfig boostconfig = null;

			if (config.groupType == ProtoBoostConfig.Group.SOCIAL_BOOST)
			{
				boostconfig = new SocialBoostConfig(config);
			}
			else
			{
				boostconfig = new BoostConfig(config);
			}

			if (!_configsByType.ContainsKey(config.groupType))
			{
				_configsByType[config.groupType] = new List<BoostConfig>();
			}

			_boostConfigs[config.id] = boostconfig;
			_configsByType[config.groupType].Add(boostconfig);

		}
	}
	
	/// <summary>
	/// The group must have at least one indexed config, or the indexer throws. The two iterators
	/// below throw the same way, but only once enumeration starts.
	/// </summary>
	public List<string> GetAllItemIdsForGroup(ProtoBoostConfig.Group groupType)
	{
		List<string> listOfItemIds = new List<string>();
		foreach (BoostConfig c in _configsByType[groupType])
		{
			listOfItemIds.Add(c.Data.item);
		}

		return listOfItemIds;		
	}

	public IEnumerable<BoostConfig> GetAllBoostConfigsForGroup(ProtoBoostConfig.Group groupType)
	{
		foreach(BoostConfig config in _configsByType[groupType])
		{
			yield return config;
		}
	}

	public IEnumerable<BoostConfig> GetAllActiveBoostConfigsForGroup(ProtoBoostConfig.Group groupType)
	{
		foreach(BoostConfig config in _configsByType[groupType])
		{
			if (config.IsBoostActive())
				yield return config;
		}
	}

	public IEnumerable<BoostConfig> GetAllActiveBoostConfigs()
	{
		foreach(BoostConfig config in _boostConfigs.Values)
		{
			if (config.IsBoostActive())
				yield return config;
		}
	}

	public BoostConfig GetConfigFromItem(string itemId)
	{
		string configId;
		if (!_itemToConfig.TryGetValue(itemId, out configId))
			return null;

		return GetConfigFromId(configId);
	}

	public BoostConfig GetConfigFromId(string id)
	{
		return _boostConfigs.GetOrDefault(id, (BoostConfig)null);
	}

	public static void Error(string format, params System.Object[] args)
	{
		SVDebugLog.SplunkLogError(string.Format(format, args),string.Empty,string.Empty);
	}

	/// <summary>
	/// Returns false when there is no BoostManager or no config for the item; otherwise returns the
	/// config's own activation result. durationOverride is passed through unchanged.
	/// </summary>
	public bool ActivateBoostWithInventoryItemId(string id, int durationOverride = -1)
	{
		if (BoostManager.Instance == null)
		{
			Error("DynamicBoostManager.ActivateBoostWithInventoryItemId id=" + id + " called while BoostManager.Instance==null (too early?)");
			return false;
		}

		BoostConfig config = GetConfigFromItem(id);
		if (config == null)
		{
			return false;
		}

		return config.ActivateBoost(durationOverride);
	}

	public bool IsBoostActiveFromInventoryItemId(string id)
	{
		if (BoostManager.Instance == null)
		{
			Error("DynamicBoostManager.ActivateBoostWithInventoryItemId id=" + id + " called while BoostManager.Instance==null (too early?)");
			return false;
		}

		BoostConfig config = GetConfigFromItem(id);
		if (config == null)
		{
			return false;
		}

		return config.IsBoostActive();
	}


	/// <summary>
	/// Works like the item-based call, but the id is a config id.
	/// </summary>
	public bool ActivateBoostWithConfigId(string id, int durationOverride = -1)
	{
		if (BoostManager.Instance == null)
		{
			Error("DynamicBoostManager.ActivateBoostWithInventoryItemId id=" + id + " called while BoostManager.Instance==null (too early?)");
			return false;
		}

		BoostConfig config;
		if (!_boostConfigs.TryGetValue(id, out config))
			return false;

		return config.ActivateBoost(durationOverride);
	}

	/// <summary>
	/// Template entries come first, and the config's templateParams then override any equal keys. A
	/// value whose replacement is null aborts the whole build with null, so one empty loot list
	/// voids the template.
	/// </summary>
	private Dictionary<string, object> GetTemplateWithReplacements(ProtoBoostConfig config)
	{
		Dictionary<string, object> templateParams = new Dictionary<string, object>();
		if (config.template != null)
		{
			ProtoBoostTemplate protoTemplate = SVProtoDatabase.GetDataByTypeAndId<ProtoBoostTemplate>(config.template);
			foreach (KeyValuePair<string, string> entry in protoTemplate.template)
			{
				object replacement = GetReplacementForString(entry.Value, config);
				if (replacement == null) // Failed lookup.
					return null;

				templateParams.Add(entry.Key, replacement);
			}
		}
		
		//Load template params from config itself.
		if (config.templateParams != null)
		{
			foreach (KeyValuePair<string, string> entry in config.templateParams)
			{
				object replacement = GetReplacementForString(entry.Value, config);
				if (replacement == null) // Failed lookup.
					return null;

				if (templateParams.ContainsKey(entry.Key))
				{
					templateParams[entry.Key] = replacement;
				}
				else
				{
					templateParams.Add(entry.Key, replacement);
				}
			}
		}
		return templateParams;
	}

	/// <summary>
	/// value must be non-null. "DATA_GROUPS" loses its first four characters and becomes "_GROUPS"
	/// applied to the config's target. Plain "DATA" yields the expanded target ids. Any other
	/// string is returned as is.
	/// </summary>
	private object GetReplacementForString(string value, ProtoBoostConfig config)
	{
		if (value.StartsWith("DATA"))
		{
			return DataHelpers.GetReplacementForStringAndIDs(value.Remove(0, 4), new string[] {config.target});
		}
		else
		{
			return value;
		}

		
	}
}
