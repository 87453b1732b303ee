using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

/// <summary>
/// Wraps a ProtoBoostConfig and provides helper functions for utilizing the config on it's target. Cannot be
/// used without a data config.
/// </summary>
public class BoostConfig
{
    public readonly ProtoBoostConfig Data;

    private ProtoBoost _cachedBoost = null;

    /// <summary>
    /// Throws when data is null, so Data is never null for a constructed instance.
    /// </summary>
    public BoostConfig(ProtoBoostConfig data)
    {
        if(data == null)
        {
            throw new InvalidOperationException("data cannot be null");
        }

        Data = data;
    }

    public string Id
    {
        get 
        {
            return Data.id;
        }
    }
    
    public Boost ActiveBoost
    {
        get 
        {
            return BoostManager.GetActiveBoostById(Id);
        }
    }

    /// <summary>
    /// Returns the ProtoInventoryItem reference of the inventory item the config defines. Can be null if not defined
    /// or not valid.
    /// </summary>
    public ProtoInventoryItem InventoryItem
    {
        get
        {
            return SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(Data.item);
        }
    }

    public bool IsBoostActive()
    {
        // Both checks are needed: the boost must have been built by this config, and it must
        // currently be active in the manager.
        return (_cachedBoost != null && ActiveBoost != null);
    }

    /// <summary>
    /// Activate the boost defined by this config. Duration, if not defined, will
    /// be the config's boost duration.
    /// </summary>
    /// <param name="durationOverride">The duration override to give this boost, will be used
    /// over configured value if greater than 0 and shorter than it. Otherwise the config's duration value will be used.</param>
    /// <returns>Whether or not we successfully found a boost to activate.</returns>
    public bool ActivateBoost(int durationOverride = -1)
    {
        // An override only shortens a boost. Example: with duration 600, an override of 300 gives
        // 300, while 900, 0 or -1 give 600.
        int duration = (durationOverride > 0 && durationOverride < Data.duration) ? durationOverride : Data.duration;

        // The boost is built once and then reused. If building fails, it is retried on each
        // activation, and false is returned.
        if(_cachedBoost == null)
        {
            InitializeCachedBoost();
        }

        if(_cachedBoost != null)
        {
            // The shared cached boost is mutated before each activation, so its duration is
            // whatever was set by the latest call.
            _cachedBoost.duration = duration;
            BoostManager.ActivateBoost(_cachedBoost);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deactivates the boost if active.
    /// </summary>
    public virtual void DeactivateBoost()
    {
        // The game can deactivate config boosts but a player cannot.
        BoostManager.Instance.DeactivateBoost(Id);
    }

    /// <summary>
    /// Utilized for UI initialization, shouldn't be used for anything that matters
    /// in game because time could drift.
    /// </summary>
    /// <returns>Time until the boost completes</returns>
    public int GetRemainingDuration()
    {
        Boost boost = ActiveBoost;
        if (boost != null)
        {
            return (int) boost.GetRemainingDuration();
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns true if the boost is currently active, and falls within the configured threshold for the config.
    /// Note that ActiveBoost can be null, and we can still report that the boost is nearing the end of it's duration.
    /// </summary>
    /// <returns></returns>
    public bool IsExpiringSoon()
    {
        Boost boost = ActiveBoost;
        if (boost != null)
        {
            float expiringThreshholdMultiplier = (float)SVProtoDatabase.GetSetting("BoostConfigExpiringThreshholdMultiplier");
            // The threshold is a fraction of the configured duration, not of an overridden one.
            // Example: a multiplier of 0.1 with duration 600 means expiring at 60s or less
            // remaining.
            float expiringThreshold = expiringThreshholdMultiplier * Data.duration;
            return (boost.GetRemainingDuration() <= expiringThreshold);
        }

        return false;
    }
    
    /// <summary>
    /// Returns the amount of time (in seconds) until this boost enters into the expiringSoon stage.
    /// Will return 0 if the boost isn't configured as active.
    /// </summary>
    /// <returns></returns>
    public int GetSecondsUntilExpiringSoon()
    {
        Boost boost = ActiveBoost;
        
        if (boost != null)
        {
            float expiringThreshholdMultiplier = (float)SVProtoDatabase.GetSetting("BoostConfigExpiringThreshholdMultiplier");
            // Example: expiry at T, multiplier 0.1 and duration 600 give T-60; the result is
            // negative once that moment has passed.
            long expiringSoonEpoch = boost.GetExpireTimestamp() - (long)(expiringThreshholdMultiplier * Data.duration);
            return (int)(expiringSoonEpoch - SVTime.CurrentUnix());
        }
        
        return 0;
    }

	/// <summary>
	/// Template values are loaded first and then overridden by templateParams. Returns null if any
	/// "DATA" replacement fails to resolve.
	/// </summary>
	private Dictionary<string, object> GetTemplateWithReplacements(ProtoBoostConfig config)
	{
		Dictionary<string, object> constructorVals = new Dictionary<string, object>();
		
		//First import any values from the template itself into the dictionary
		if(config.template != null)
		{
			ProtoBoostTemplate template = SVProtoDatabase.GetDataByTypeAndId<ProtoBoostTemplate>(config.template);
			// Assumes the template id resolves; a missing template would make template.template
			// throw here.
			foreach(KeyValuePair<string, string> val in template.template)
			{
				object replacementVal = GetReplacementForString(val.Value, config);
				if(replacementVal == null)
				{
					return null;
				}
				constructorVals.Add(val.Key, replacementVal);
			}
		}

		//Then import templateParams into the dictionary
		if(config.templateParams != null)
		{
			foreach(KeyValuePair<string, string> param in config.templateParams)
			{
				object replacementVal = GetReplacementForString(param.Value, config);
				if(replacementVal == null)
				{
					return null;
				}
				if(constructorVals.ContainsKey(param.Key))
				{
					constructorVals[param.Key] = replacementVal;
				}
				else
				{
					constructorVals.Add(param.Key, replacementVal);
				}
			}
		}

		return constructorVals;
	}

    private void InitializeCachedBoost()
    {
		Dictionary<string, object> constructorVals = GetTemplateWithReplacements( Data );
		if(constructorVals == null)
		{
			return;
		}

		// amount value to int
		if( constructorVals.ContainsKey( "amount" ) && ( !(constructorVals["amount"] is int) ) )
		{
			try
			{
				constructorVals["amount"] = Convert.ToInt32( constructorVals[ "amount" ] );
			}
			catch( Exception )
			{
				constructorVals[ "amount" ] = 0;
			}
		}
				
        // The template is looked up again here. When config.template is null, this lookup is still
        // attempted.
        ProtoBoostTemplate protoBoostTemplate = SVProtoDatabase.GetDataByTypeAndId<ProtoBoostTemplate>(Data.template);
        if (protoBoostTemplate == null)
        {
            return;
        }
        ProtoBoostModifier boostModifier = ProtoBoostModifier.CreateBoostModWithConfig(protoBoostTemplate.type, constructorVals);

        if (boostModifier == null)
        {
            DynamicBoostManager.Error("{0}: Failed to create modifer for type {1} - double check that it is supported. {2}", 
                Data.id, protoBoostTemplate.type, Legacy.Wellezo.Zdk.ZMiniJSON.Json.SerializeHumanReadable(constructorVals));
            return;
        }

        _cachedBoost = new ProtoBoost();
        _cachedBoost.id = Data.id;
        _cachedBoost.groupId = WellezoConvert.ToStringInvariant((object)Data.groupType);
        _cachedBoost.boostCategory = BoostCategory.Transient;
        _cachedBoost.prefabs = string.Empty;
        _cachedBoost.mods = new ProtoBoostModifier[] { boostModifier };
		_cachedBoost.applyOrder = protoBoostTemplate.applyOrder;

        boostModifier.boostId = Data.id;
        // The modifier id is derived from the boost id, e.g. "boostA" becomes "boostA_modifier".
        boostModifier.id = boostModifier.boostId + "_modifier";
    }

    private object GetReplacementForString(string value, ProtoBoostConfig config)
    {
        // A "DATA" prefix marks a lookup; the 4 prefix characters are stripped and the rest is
        // resolved against config.target.
        if(value.StartsWith("DATA"))
        {
            return DataHelpers.GetReplacementForStringAndIDs(value.Remove(0,4), new string[] {config.target });
        }
        else
        {
            return value;
        }
    }
}
