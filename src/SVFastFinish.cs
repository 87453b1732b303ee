using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of a timed task's pay-to-finish: the time left (_duration, _endTime), the currency
/// and the cost. The cost of finishing follows a curve of the minutes left,
/// multiplier * (c0 + c1 m + c2 m^2 + c3 m^3) rounded up, with the coefficients and multiplier
/// from the "SpeedupCurveCoefficients" (c0;c1;c2;c3) and "SpeedupCurveMultiplier" settings; with
/// no curve set it is one per started hour. A cost set in Setup replaces the curve. Paying raises
/// OnFastFinish with the seconds that were left, the duration and the cost.
/// </summary>
public abstract class SVFastFinish : MonoBehaviour
{
	public delegate void FastFinishDelegate(int remainingSeconds, int totalSeconds, int finishCost);

	private const string kCurveSetting = "SpeedupCurveCoefficients";
	private const string kMultiplierSetting = "SpeedupCurveMultiplier";

	/// <summary>Called when the player has paid to finish.</summary>
	public FastFinishDelegate OnFastFinish;

	protected int _duration;
	protected long _endTime;
	protected string _currencyName;
	protected int _overrideCost;
	protected string _locPackage = "Dialogs";
	protected string _bodyTextLocKey;
	protected Dictionary<string, object> _bodyTextReplacements;
	protected string _ItemDescription;
	protected bool _IsTitleBoosted;
	protected string _TitleKeyOverride;

	/// <summary>The currency paid in, and a fixed cost (0 or less for the curve).</summary>
	public virtual void Setup(string currency, int overrideCost)
	{
		_currencyName = currency;
		_overrideCost = overrideCost;
	}

	public abstract void ShowFastFinishPrompt(string prefab = "UIPrefabFolder/PickWindowFastFinish");

	/// <summary>The cost of finishing with the seconds left, on the default curve.</summary>
	public static int GetFastFinishCost(int secondsLeft)
	{
		ProtoSetting curve = SVProtoDatabase.GetSetting(kCurveSetting);
		if (curve == null || string.IsNullOrEmpty(curve.stringValue))
		{
			return secondsLeft <= 0 ? 0 : (secondsLeft + SVTime.HOUR_SECONDS - 1) / SVTime.HOUR_SECONDS;
		}
		float[] c = new float[4];
		string[] parts = curve.stringValue.Split(';');
		for (int i = 0; i < c.Length && i < parts.Length; i++)
		{
			float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out c[i]);
		}
		ProtoSetting multiplier = SVProtoDatabase.GetSetting(kMultiplierSetting);
		return GetFastFinishCost(secondsLeft, c[0], c[1], c[2], c[3], multiplier == null ? 1f : (float)multiplier);
	}

	/// <summary>The cost on the curve multiplier * (c0 + c1 m + c2 m^2 + c3 m^3) of the minutes left, at least 1.</summary>
	public static int GetFastFinishCost(int secondsLeft, float c0, float c1, float c2, float c3, float multiplier)
	{
		if (secondsLeft <= 0)
		{
			return 0;
		}
		float minutes = secondsLeft / 60f;
		float cost = multiplier * (c0 + c1 * minutes + c2 * minutes * minutes + c3 * minutes * minutes * minutes);
		return Math.Max(1, (int)Math.Ceiling(cost));
	}

	protected int GetFastFinishCostWithOverride(int secondsLeft)
	{
		return _overrideCost > 0 ? _overrideCost : GetFastFinishCost(secondsLeft);
	}

	/// <summary>Pays the default cost and finishes.</summary>
	public void PerformFastFinish()
	{
		int secondsLeft = (int)SVTime.SecondsUntil(_endTime);
		Pay(secondsLeft, GetFastFinishCostWithOverride(secondsLeft));
	}

	/// <summary>Pays the cost on the given curve and finishes.</summary>
	protected void PerformFastFinish(float c0, float c1, float c2, float c3, float multiplier)
	{
		int secondsLeft = (int)SVTime.SecondsUntil(_endTime);
		Pay(secondsLeft, GetFastFinishCost(secondsLeft, c0, c1, c2, c3, multiplier));
	}

	protected void RaiseFastFinish(int secondsRemaining, int duration, int cost)
	{
		if (OnFastFinish != null)
		{
			OnFastFinish(secondsRemaining, duration, cost);
		}
	}

	/// <summary>Records that a finish was paid in the currency: the spend is saved at once.</summary>
	protected void PostFastFinishNotification(string currencyName)
	{
		SVDebugLog.SplunkLog("Fast finish paid in " + currencyName, "FastFinish");
		SVGameManager.RequestSaveUserBlob();
	}

	private void Pay(int secondsLeft, int cost)
	{
		SVInventory currency = InventoryHelper.Currency;
		if (currency.GetCount(_currencyName) < cost)
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("fast_finish", _ItemDescription, cost);
			return;
		}
		currency.Remove(_currencyName, cost, "FastFinish", _ItemDescription);
		RaiseFastFinish(secondsLeft, _duration, cost);
		PostFastFinishNotification(_currencyName);
	}
}
