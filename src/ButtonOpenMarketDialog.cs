/*
 * Market-opening button that shows a sale badge while flash sales exist. It refuses to open until
 * all entities are loaded and no dialogs are queued.
 */
using UnityEngine;

public class ButtonOpenMarketDialog : SVButtonOpenDialog
{
    public static bool openTutorial = false;
    public SVDialog dialogPrefabFTUE;
    public GameObject SaleBadge;

	private void Awake()
	{
        if(SaleBadge != null)
            SaleBadge.SetActive(false);
		// Subscribed here and removed in OnDestroy, so the static event does not keep calling a
		// destroyed button.
		ItemManager.RefreshMarketFlashSales += OnRefreshMarketFlashSales;
	}

	private void OnDestroy()
	{
		ItemManager.RefreshMarketFlashSales -= OnRefreshMarketFlashSales;
	}

	private void OnRefreshMarketFlashSales(bool success)
	{
		// Unity's null check on this skips a handler call that arrives after the object has been
		// destroyed.
		if(this != null && SaleBadge != null)
			SaleBadge.SetActive(ItemManager.Instance != null && ItemManager.Instance.AnyFlashSalesInMarket());
	}
	
	protected override void OpenDialog()
	{
		if (!SVEntityChunkManager.AllEntitiesLoaded || DialogManager.Instance.AnyQueuedDialogs())
		{
			return;
		}

        // The static openTutorial flag swaps in the tutorial prefab for every market button.
        SVDialog dialog = openTutorial ? dialogPrefabFTUE : dialogPrefab;
		SVUIManager.Instance.QueueOrOpenDialog(dialog, isQueued);
	}
}
