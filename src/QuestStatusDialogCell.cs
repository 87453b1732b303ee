using System;
using UnityEngine;

/// <summary>
/// One task of a quest's status dialog: its description and progress, and a button that buys the
/// task out for premium currency when the task offers it. A buy-out completes the task and raises
/// OnTaskBuyout with the currency and amount paid.
/// </summary>
public class QuestStatusDialogCell : MonoBehaviour
{
	public static event Action<string, int, ProtoQuestTask> OnTaskBuyout;

	public ProtoQuestTask Task;

	public SVButtonCallDelegate BuyoutButton;

	public int BuyoutCost;

	private void Start()
	{
		if (BuyoutButton != null)
		{
			BuyoutButton.OnActivateMethod = OnBuyout;
		}
	}

	private void OnBuyout(SVButtonCallDelegate button)
	{
		if (Task == null || BuyoutCost <= 0)
		{
			return;
		}
		string currency = GameProtoDatabase.GetHardCostCurrencyName();
		InventoryHelper.ConfirmCurrencyDeduction(currency, BuyoutCost, InventoryHelper.Currency, "quest_task_buyout", delegate
		{
			if (OnTaskBuyout != null)
			{
				OnTaskBuyout(currency, BuyoutCost, Task);
			}
		});
	}
}
