/*
 * Extends a boost config with the market entity that activated it, visible only while the boost is
 * active and cleared when it ends.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Zdk.MarketV2Entity;

public class SocialBoostConfig : BoostConfig
{
	MarketV2EntityBoost _marketItem;

	public SocialBoostConfig(ProtoBoostConfig data) : base(data)
	{
	}

	public string ActivatingPlayerId
	{
		get
		{
			return MarketItem != null ? MarketItem.ActivatorId : null;
		}
	}

	public static event Action<SocialBoostConfig,MarketV2EntityBoost> OnMarketItemWillChange;

	public MarketV2EntityBoost MarketItem
	{
		get
		{
			return IsBoostActive() ? _marketItem : null;
		}
		// The static event fires before the field changes, so while the boost is active, handlers
		// can still read the old item through MarketItem.
		set
		{
			if (OnMarketItemWillChange != null)
				OnMarketItemWillChange(this, value);
			
			_marketItem = value;
		}
	}

	public override void DeactivateBoost ()
	{
		base.DeactivateBoost ();
		// Cleared without raising OnMarketItemWillChange.
		_marketItem = null;
	}
}
