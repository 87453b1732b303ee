using System;
using UnityEngine;

/// <summary>
/// "Twice is nice": after the player buys a package that has a twice-is-nice variant, that variant
/// (the same price with bonus currency) is offered for a limited time (TwiceIsNiceOfferSeconds).
/// Buying it uses the offer up. Which of the three variants is offered follows the player's
/// variant of the tt_2x_is_nice experiment. The running offer is kept in PlayerPrefs.
/// </summary>
public static class TwiceIsNiceManager
{
	private const string kOfferKey = "TwiceIsNice_Offer";
	private const string kOfferEndKey = "TwiceIsNice_OfferEnd";
	private const string kExperiment = "tt_2x_is_nice";
	private const int kDefaultOfferSeconds = 3600;

	public static event Action TwiceIsNiceStateChange;

	/// <summary>The twice-is-nice package offered for the package; null if it has none.</summary>
	public static ProtoInAppPurchase GetTwiceIsNice(ProtoInAppPurchase purchase)
	{
		if (purchase == null)
		{
			return null;
		}
		int variant = EosManager.Instance == null ? 1 : EosManager.Instance.GetExperimentVariantAsInt(kExperiment);
		string id = variant == 3 ? purchase.twiceIsNiceVariant3 : (variant == 2 ? purchase.twiceIsNiceVariant2 : purchase.twiceIsNiceVariant1);
		return string.IsNullOrEmpty(id) ? null : SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(id);
	}

	/// <summary>The package the bonus is measured against: the variant group's zero-value member.</summary>
	public static ProtoInAppPurchase GetReferencePackage(ProtoInAppPurchase purchase)
	{
		if (purchase == null || string.IsNullOrEmpty(purchase.twiceIsNiceVariant3Reference))
		{
			return purchase;
		}
		return SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(purchase.twiceIsNiceVariant3Reference) ?? purchase;
	}

	public static bool OfferHasTwiceIsNice(ProtoInAppPurchase purchase)
	{
		return GetTwiceIsNice(purchase) != null;
	}

	/// <summary>Whether the package is the twice-is-nice offer running now.</summary>
	public static bool OfferIsTwiceIsNice(ProtoInAppPurchase purchase)
	{
		return purchase != null && GetOfferTimeLeft() > 0 && PlayerPrefs.GetString(kOfferKey, string.Empty) == purchase.id;
	}

	/// <summary>A new offer may start only while none is running.</summary>
	public static bool CanActivateOffer()
	{
		return GetOfferTimeLeft() <= 0;
	}

	public static void ActivateOffer(ProtoInAppPurchase purchase)
	{
		ProtoInAppPurchase offer = GetTwiceIsNice(purchase);
		if (offer == null)
		{
			return;
		}
		int seconds = SVProtoDatabase.GetSettingOrDefault("TwiceIsNiceOfferSeconds", kDefaultOfferSeconds);
		PlayerPrefs.SetString(kOfferKey, offer.id);
		PlayerPrefs.SetString(kOfferEndKey, (SVTime.CurrentUnix() + seconds).ToString());
		PlayerPrefs.Save();
		RaiseStateChange();
	}

	/// <summary>The offer was bought; it is used up.</summary>
	public static void AcceptOffer()
	{
		PlayerPrefs.DeleteKey(kOfferKey);
		PlayerPrefs.DeleteKey(kOfferEndKey);
		PlayerPrefs.Save();
		RaiseStateChange();
	}

	public static long GetOfferTimeLeft()
	{
		long end;
		if (!long.TryParse(PlayerPrefs.GetString(kOfferEndKey, string.Empty), out end))
		{
			return 0;
		}
		return Math.Max(0, end - SVTime.CurrentUnix());
	}

	/// <summary>The currency the package gives above its reference package.</summary>
	public static int GetBonusAmount(ProtoInAppPurchase purchase)
	{
		ProtoInAppPurchase reference = GetReferencePackage(purchase);
		if (purchase == null || reference == null)
		{
			return 0;
		}
		return Math.Max(0, purchase.GetTotalCurrencyValue() - reference.GetTotalCurrencyValue());
	}

	/// <summary>The bonus as a fraction of the reference package's currency.</summary>
	public static float GetBonusPercent(ProtoInAppPurchase purchase)
	{
		ProtoInAppPurchase reference = GetReferencePackage(purchase);
		int referenceValue = reference == null ? 0 : reference.GetTotalCurrencyValue();
		return referenceValue <= 0 ? 0f : (float)GetBonusAmount(purchase) / referenceValue;
	}

	private static void RaiseStateChange()
	{
		if (TwiceIsNiceStateChange != null)
		{
			TwiceIsNiceStateChange();
		}
	}
}
