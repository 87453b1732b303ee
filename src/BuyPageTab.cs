/*
 * A toggle tab for one buy page section that creates its content prefab on demand and supplies
 * level-gate text for locked pages. Static helpers map page types to stat names and to alert
 * categories formed as "BuyPage-" plus the page type name. Alerts are added only under the new
 * dialog at level MinAlertLevel or above, and never twice for the same id and category.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

[RequireComponent(typeof(SVTab))]
public class BuyPageTab : ToggleTab
{
	public enum PageType
	{
		SpecialOffers,
		GemPackages,
		CoinPackages,
		ConsumablePackages,
		SandDollarPackages
	}

	public PageType pageType;

	public GameObject targetPrefab;

	public GameObject targetPrefabParent;

	public const int MinAlertLevel = 2;

	private void Awake()
	{
		SetupContent();
	}

	public override void SetupContent()
	{
		base.SetupContent();
		// The prefab is instantiated only when no target was assigned, so calling this again does
		// not add a second copy.
		if (target == null && targetPrefab != null)
		{
			target = NGUITools.AddChild(targetPrefabParent, targetPrefab);
		}
	}

	protected override string getLockedFlyOffText()
	{
		string empty = string.Empty;
		// Only consumable and sand dollar pages have a lock message; every other page type returns
		// an empty string.
		switch (pageType)
		{
		case PageType.ConsumablePackages:
			empty = ZLoc.T2("Dialogs", "UnlocksAtLevel", "level", (int)SVProtoDatabase.GetSetting("ConsumablesLevelGate"));
			break;
		case PageType.SandDollarPackages:
			empty = ZLoc.T2("Dialogs", "UnlocksAtLevel", "level", IAPManager.GetSandDollarUnlockLevel());
			break;
		}
		return empty;
	}

	public static string GetStatName(PageType pageType)
	{
		string text = string.Empty;
		// Any page type not listed gives an empty stat name.
		switch (pageType)
		{
		case PageType.SpecialOffers:
			text = "specialoffer";
			break;
		case PageType.GemPackages:
			text = "gem";
			break;
		case PageType.CoinPackages:
			text = "coin";
			break;
		case PageType.ConsumablePackages:
			text = "consumable";
			break;
		case PageType.SandDollarPackages:
			text = "sanddollar";
			break;
		}
		return text;
	}

	private static string GetAlertCategory(PageType pageType)
	{
		return "BuyPage-" + WellezoConvert.ToStringInvariant(pageType);
	}

	public static bool AlertExists(PageType pageType)
	{
		return SVAlertManager.Instance.NumForCategory(GetAlertCategory(pageType)) > 0;
	}

	public static void AddAlert(string id, PageType pageType)
	{
		// The literal 2 matches MinAlertLevel.
		if (IAPManager.UseNewDialog() && SVLevelManager.Instance.Level >= 2)
		{
			string alertCategory = GetAlertCategory(pageType);
			// Checking first keeps repeated calls for the same id from adding duplicate alerts.
			if (!SVAlertManager.Instance.AlertExistsForIdAndCategory(id, alertCategory))
			{
				SVAlertManager.Instance.Add(id, alertCategory);
			}
		}
	}

	public static void RemoveAlert(string id, PageType pageType)
	{
		string alertCategory = GetAlertCategory(pageType);
		SVAlertManager.RemoveAlertById(id);
	}

	public static void RemoveAlerts(PageType pageType)
	{
		string alertCategory = GetAlertCategory(pageType);
		SVAlertManager.RemoveAlertsByCategory(alertCategory);
	}
}
