using System;
using UnityEngine;

/// <summary>
/// One task of a quest's status dialog: its description and progress, with a button that buys the
/// task out for premium currency:
/// its hardCash less the share already done. The buy-out is confirmed, paid, the task
/// fast-finished, shown done, and OnTaskBuyout raised with the currency and amount paid; without
/// enough currency the player is offered more.
/// </summary>
public class QuestStatusDialogCell : MonoBehaviour
{
	public static event Action<string, int, ProtoQuestTask> OnTaskBuyout;

	public ProtoQuestTask Task;

	public SVButtonCallDelegate BuyoutButton;
	public UILabel DescriptionLabel;
	public UILabel ProgressLabel;

	private int _taskIndex;

	public void Setup(ProtoQuestTask task, int taskIndex)
	{
		Task = task;
		_taskIndex = taskIndex;
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = task.GetQuestTaskDescription(taskIndex);
		}
		if (ProgressLabel != null)
		{
			ProgressLabel.text = Mathf.Min(task.runtimeProgress, task.amount).ToStringInvariant() + "/" + task.amount.ToStringInvariant();
		}
		if (BuyoutButton != null)
		{
			BuyoutButton.gameObject.SetActive(BuyoutCost > 0);
		}
	}

	private void Start()
	{
		if (BuyoutButton != null)
		{
			BuyoutButton.OnActivateMethod = OnBuyout;
		}
	}

	public int BuyoutCost
	{
		get
		{
			if (Task == null || Task.amount <= 0)
			{
				return 0;
			}
			int progress = Mathf.Min(Task.runtimeProgress, Task.amount);
			return progress >= Task.amount ? 0 : Task.hardCash - progress * Task.hardCash / Task.amount;
		}
	}

	private void OnBuyout(SVButtonCallDelegate button)
	{
		int cost = BuyoutCost;
		if (cost <= 0)
		{
			return;
		}
		string currency = GameProtoDatabase.GetHardCostCurrencyName();
		SVInventory inventory = InventoryHelper.Currency;
		if (inventory.GetCount(currency) < cost)
		{
			SVEngineNotifications.RaiseNeedMorePremiumCurrency("quest_task", Task.quest, InventoryHelper.GetRemainingItemCost(currency, cost, inventory));
			return;
		}
		ProtoQuestTask task = Task;
		InventoryHelper.ConfirmCurrencyDeduction(currency, cost, inventory, "QuestTaskBuyThrough", delegate
		{
			inventory.Remove(currency, cost, "QuestTaskBuyout", task.quest + ":" + task.id);
			SVQuestManager.Instance.FastFinish(task);
			Setup(task, _taskIndex);
			if (OnTaskBuyout != null)
			{
				OnTaskBuyout(currency, cost, task);
			}
		});
	}
}
