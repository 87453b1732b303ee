using UnityEngine;

/// <summary>
/// One layout of the flash sale card: the purchase cells it shows for that many sale packages.
/// </summary>
public class FlashSaleGroup : MonoBehaviour
{
	public InAppPurchaseCell[] inAppPurchaseCells;
}
