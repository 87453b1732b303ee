using System;
using UnityEngine;

/// <summary>
/// The market dialog. OpenDialog opens it on an item (by id) or on a tab; while it is open the game
/// is in MarketState and IsMarketActive is true. OnMarketInit is raised each time it opens.
/// </summary>
public class Market : MonoBehaviour
{
	private const string kDialogName = "Market";

	public static event Action OnMarketInit;

	public static bool IsMarketActive { get; private set; }

	/// <summary>The item id or tab name that the dialog opened on; null for its first tab.</summary>
	public static string InitialTarget { get; private set; }

	public static void OpenDialog(string itemIdOrTab)
	{
		InitialTarget = itemIdOrTab;
		SVUIManager.Instance.OpenDialogByName(kDialogName);
	}

	public static void OpenDialog(MarketCategory category)
	{
		OpenDialog(category.ToString());
	}

	private void OnEnable()
	{
		IsMarketActive = true;
		if (MarketState.Instance != null)
		{
			SVGameStateManager.Instance.PushGameState(MarketState.Instance);
		}
		if (OnMarketInit != null)
		{
			OnMarketInit();
		}
	}

	private void OnDisable()
	{
		IsMarketActive = false;
		if (MarketState.Instance != null && SVGameStateManager.Instance != null)
		{
			SVGameStateManager.Instance.RemoveStateFromStack(MarketState.Instance);
		}
	}
}
