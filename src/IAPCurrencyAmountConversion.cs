/*
 * Scales the soft-currency amount of each in-app purchase by the player's level. At startup,
 * outside visit mode, Initialize records each purchase's base soft-currency amount, waits until
 * the level is nonzero for a first conversion, and converts again on every level up. Experiment
 * overrides of a currencyAmounts entry refresh the stored base and convert again.
 * ConvertCurrencyAmounts scales from the stored base, so repeated conversions don't compound; the
 * same formula is exposed to proto expressions through applyCoinGrantMultiplier.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class IAPCurrencyAmountConversion : MonoBehaviour
{
	public const string CURRENCY_AMOUNTS_FIELD_NAME = "currencyAmounts";
	public const char CURRENCY_AMOUNTS_FIELDS_SEPARATOR = '.';
	public const string CURRENCY_AMOUNTS_FIELDS_KEY = "key";
	public const string CURRENCY_AMOUNTS_FIELDS_VALUE = "value";

	/// <summary>
	/// Base soft-currency amount per purchase before level scaling; only purchases found with a
	/// soft-currency entry at startup get one.
	/// </summary>
	Dictionary<ProtoInAppPurchase, int> _baseCoinAmounts = new Dictionary<ProtoInAppPurchase, int> ();

	void Awake ()
	{
		SVStartupManager.AddInitializer (Initialize, new System.Type[]{ typeof(ExperimentManager) });
		GameExperimentOverrideManager.OnOverrodeValue += OnOverrodeValue;
	}

	public void OnOverrodeValue (string id, string path, string overrideValue, string fieldName)
	{
		bool shouldConvert = false;
		ProtoInAppPurchase iap = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase> (id);
		if (iap != null && _baseCoinAmounts != null && _baseCoinAmounts.ContainsKey (iap) && fieldName.StartsWith (CURRENCY_AMOUNTS_FIELD_NAME))
		{
			// A field name such as currencyAmounts.2.key is cut after the name and its separator,
			// then split into an index and key or value; any other number of parts is logged and
			// ignored.
			string fieldsString = fieldName.Substring (CURRENCY_AMOUNTS_FIELD_NAME.Length + 1);
			string[] fields = fieldsString.Split (CURRENCY_AMOUNTS_FIELDS_SEPARATOR);
			if (fields.Length != 2)
			{
				SVDebugLog.SplunkLog ("IAPCurrencyAmountConversion.OnOverrodevalue currencyAmountsFields.Length=" + fields.Length + "!=2 id=" + id + " path=" + path + " overrideValue=" + overrideValue + " fieldName=" + fieldName);
			}
			else
			{
				int index;
				if (!int.TryParse (fields [0], out index))
				{
					SVDebugLog.SplunkLog ("IAPCurrencyAmountConversion.OnOverrodeValue currencyAmountsFields[0]=" + fields [0] + " not int id=" + id + " path=" + path + " overrideValue=" + overrideValue + " fieldName=" + fieldName);
				}
				// The base is re-read when an entry's key is overridden to the soft currency, or
				// when the value of a soft-currency entry is overridden.
				if (fields [1] == CURRENCY_AMOUNTS_FIELDS_KEY && overrideValue == (string)SVProtoDatabase.GetSetting ("SoftCostCurrency"))
				{
					_baseCoinAmounts [iap] = iap.currencyAmounts [index].Value;
					shouldConvert = true;
				}
				if (fields [1] == CURRENCY_AMOUNTS_FIELDS_VALUE && iap.currencyAmounts [index].Key == (string)SVProtoDatabase.GetSetting ("SoftCostCurrency"))
				{
					_baseCoinAmounts [iap] = iap.currencyAmounts [index].Value;
					shouldConvert = true;
				}

			}



		}
		if (shouldConvert)
		{
			ConvertCurrencyAmounts ();
		}
	}

	IEnumerator Initialize ()
	{
		if (!SVGameManager.VisitMode)
		{
			// store original coin amounts
			foreach (KeyValuePair<string, ProtoInAppPurchase> kvp in SVProtoDatabase.GetDataByType<ProtoInAppPurchase> ())
			{
				// Only the first soft-currency entry of each purchase is recorded, because of the
				// break.
				for (int i = 0; i < kvp.Value.currencyAmounts.Length; ++i)
				{
					KeyValuePair<string, int> pair = kvp.Value.currencyAmounts [i];

					if (pair.Key == (string)SVProtoDatabase.GetSetting ("SoftCostCurrency"))
					{
						_baseCoinAmounts.Add (kvp.Value, pair.Value);
						break;
					}
				}
			}
			SVLevelManager.LevelUp += OnLevelUp;

			StartCoroutine(WaitToDoInitialConversion());
		}
		yield break;
	}

	private IEnumerator WaitToDoInitialConversion ()
	{
		// Polls once per frame until the level manager reports a level other than 0, so the first
		// conversion uses a real level.
		while(SVLevelManager.Instance.Level == 0)
		{
			yield return null;
		}
		ConvertCurrencyAmounts();
	}

	void OnDestroy ()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
		GameExperimentOverrideManager.OnOverrodeValue -= OnOverrodeValue;
	}

	void OnLevelUp (SVLevelManager m, ProtoLevel l)
	{
		ConvertCurrencyAmounts ();
	}

	/// <summary>
	/// Converts currency amounts of each iap as a function of the player's level.
	/// </summary>
	void ConvertCurrencyAmounts ()
	{
		int level = SVLevelManager.Instance.Level;
		
		// Entries in currencies other than soft currency are copied unchanged into the new array
		// that replaces the old one.
		foreach (ProtoInAppPurchase iap in SVProtoDatabase.GetDataByType<ProtoInAppPurchase> ().Values)
		{
			KeyValuePair<string, int>[] newAmounts = new KeyValuePair<string, int>[iap.currencyAmounts.Length];
			
			for (int i = 0; i < iap.currencyAmounts.Length; ++i)
			{
				KeyValuePair<string, int> pair = iap.currencyAmounts [i];
				
				if (pair.Key == (string)SVProtoDatabase.GetSetting ("SoftCostCurrency"))
				{
					if (!_baseCoinAmounts.ContainsKey (iap))
						continue;
					int baseAmount = _baseCoinAmounts [iap];
					int newCoinAmount = CoinGrantMultiplierFunction (level, baseAmount);
					newAmounts [i] = new KeyValuePair<string, int> (pair.Key, newCoinAmount);
				}
				else
				{
					newAmounts [i] = pair;
				}
			}
			
			iap.currencyAmounts = newAmounts;
		}
	}

	/// <summary>
	/// Computes e^(CoinExpMultiplier × level) × factor × base, with the level capped at
	/// CoinExpLevelMax, then rounds to the nearest multiple of 50. Variants 2, 3 and 4 use factors
	/// 0.7, 1.5 and 2.0; variants 0 and 1 use 1.0; any other variant uses level 1 with factor 1.0.
	/// </summary>
	public static int CoinGrantMultiplierFunction (int level, int baseAmount)
	{
		int max = (int)SVProtoDatabase.GetSetting ("CoinExpLevelMax");
		double multiplierStr = double.Parse ((string)SVProtoDatabase.GetSetting ("CoinExpMultiplier"), CultureInfo.InvariantCulture);

		if (level > max)
		{
			level = max;
		}

		double multiplierNo = 1.0;
		int levelNo = 1;
		int gme = EosManager.Instance.GetExperimentVariantAsInt("tt_iap_coinmultipliers");
		switch (gme)
		{
			case 0:
			case 1: multiplierNo = 1.0; levelNo = level; break;
			case 2: multiplierNo = 0.7; levelNo = level; break;
			case 3: multiplierNo = 1.5; levelNo = level; break;
			case 4: multiplierNo = 2.0; levelNo = level; break;
		}

		// For example, multiplier 0.1, level 10, variant 1, base 100: e^1 × 100 ≈ 271.8, truncated
		// to 271; 271 / 50 = 5.42 rounds to 5, giving 250.
		int result = (int)(Math.Exp(multiplierStr * levelNo) * (multiplierNo) * baseAmount);

		// Round to the closest multiple of 50
		// non-zero packages grant at least 50
		double packageSize = result / 50.0;
		// Math.Round rounds halves to even, so 125 (2.5 packages) becomes 100.
		double closestPackage = Math.Round (packageSize);
		result = (int)(closestPackage * 50.0);
		// A positive base whose result is 25 or less would round to 0, so it is raised to 50.
		if (baseAmount > 0 && result == 0) {
			result = 50;
		}

		return result;
	}



	public static object applyCoinGrantMultiplier (ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount ("applyCoinGrantMultiplier", args, "level", "baseAmount");
		int level = Convert.ToInt32 (args [0]);
		int baseAmount = Convert.ToInt32 (args [1]);

		// In the editor context the base is returned unscaled.
		if (evalContext.IsEditor)
		{
			return baseAmount;
		}
		else
		{
			return CoinGrantMultiplierFunction (level, baseAmount);
		}
	}

}
