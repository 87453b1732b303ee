/*
 * Holds one search choice for a forager: an item name, a quantity and whether it is selected.
 */
using UnityEngine;

public class HirableForagerSearchOption
{
	public int Quantity;
	
	public bool Selected;

	public string ItemName;

	public HirableForagerSearchOption (int inQuantity, bool inSelected, string inItemName)
	{
		Quantity = inQuantity;
		Selected = inSelected;
		ItemName = inItemName;
	}
}
