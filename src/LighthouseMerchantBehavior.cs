/// <summary>
/// The lighthouse merchant on the farm. Its level rises with the orders completed over all its
/// shipments (the merchant's levels name the count each needs), and its offers show only once
/// the player has finished its first tutorial.
/// </summary>
public class LighthouseMerchantBehavior : MerchantBehavior
{
	public const string LighthouseMerchantId = "Lighthouse_01";

	/// <summary>Flag set once the first lighthouse tutorial is finished.</summary>
	public const string FirstFtueFlag = "LighthouseMerchantFirstFtue";

	/// <summary>Flag set once the whole lighthouse tutorial is finished.</summary>
	public const string FtueCompleteFlag = "LighthouseMerchantFtueComplete";

	/// <summary>Flag counting the lighthouse orders completed so far.</summary>
	public const string OrdersCompletedFlag = "LighthouseMerchantOrdersCompleted";

	public static LighthouseMerchantBehavior Instance { get; private set; }

	public override void Setup(string id)
	{
		base.Setup(id);
		Instance = this;
	}

	/// <summary>Whether the merchant is open now, by its open expression (open when it has none).</summary>
	public bool IsLighthouseMerchantOpen()
	{
		return _data != null && _data.openExpression.EvaluateOrDefault(true);
	}

	public static bool isFirstFtueFinished()
	{
		return InventoryHelper.GetFlag(FirstFtueFlag) > 0;
	}

	public static object isLighthouseMerchantFTUEComplete(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return InventoryHelper.GetFlag(FtueCompleteFlag) > 0;
	}

	/// <summary>The highest level whose order count the completed orders reach; 0 before the first.</summary>
	public static object GetMerchantLevel(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoMerchant merchant = SVProtoDatabase.GetDataByTypeAndId<ProtoMerchant>(LighthouseMerchantId);
		int level = 0;
		if (merchant != null && merchant.levels != null)
		{
			int completed = InventoryHelper.GetFlag(OrdersCompletedFlag);
			foreach (ProtoMerchantLevel merchantLevel in merchant.levels)
			{
				if (merchantLevel.totalOrdersCompleted <= completed && merchantLevel.merchantLevel > level)
				{
					level = merchantLevel.merchantLevel;
				}
			}
		}
		return level;
	}
}
