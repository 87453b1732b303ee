/// <summary>
/// Base for the strategies that build an order from a schema.
/// </summary>
public abstract class AbstractOrderBuilder
{
	protected readonly ProtoOrderSchema _schema;

	public AbstractOrderBuilder(ProtoOrderSchema schema)
	{
		_schema = schema;
	}

	public abstract Order BuildOrder(OrderItemSourcePool itemPool);

	protected abstract void ResetBuilder();

	/// <summary>
	/// With useItemsAsOverride, only the schema's extra sources are used, and the default sources
	/// are ignored.
	/// </summary>
	public OrderItemSourcePool CreateOrderItemDictionary(ProtoOrderItemSource[] defaultSources)
	{
		OrderItemSourcePool pool = new OrderItemSourcePool();
		if (!_schema.useItemsAsOverride)
		{
			pool.AddAllItemSources(defaultSources);
		}
		pool.AddAllItemSources(_schema.extraItemSources);

		return pool;
	}

	/// <summary>
	/// Create the OrderBuilder to create the order from the schema.
	/// Order matters, since some orders will match multiple options.
	/// Default Order: TargetValueOrder -> TimeLimitedOrder -> SharedQuantityOrder -> DefaultOrder
	/// </summary>
	public static AbstractOrderBuilder InitializeOrderBuilderFromSchema(ProtoOrderSchema schema)
	{
		AbstractOrderBuilder orderBuilder = null;
		//Check TargetValueOrder
		if (!schema.targetValueExpression.IsNullOrEmpty())
		{
			orderBuilder = new TargetValueOrderBuilder(schema);
		}
		//Then Schedule Builders
		//TimeLimitedOrder
		else if (schema.maxCraftTimeSeconds > 0)
		{
			orderBuilder = new TimeLimitedOrderBuilder(schema);
		}
		//SharedQuantityOrder
		else if (schema.shouldShareFirstQuantityChosen)
		{
			orderBuilder = new SharedQuantityOrderBuilder(schema);
		}
		//DefaultOrder
		else
		{
			orderBuilder = new DefaultOrderBuilder(schema);
		}
		return orderBuilder;
	}

	/// <summary>
	/// The number of shuffles comes from the OrderboardTasksNumTimesToShuffle setting, default 5,
	/// and is read again on every pass. Orders whose schema sets skipRandomizeTasks keep their
	/// original task order.
	/// </summary>
	protected void TryRandomizeOrderTasks(Order order)
	{
		if (!_schema.skipRandomizeTasks)
		{
			for (int i = 0; i < SVProtoDatabase.GetSettingOrDefault("OrderboardTasksNumTimesToShuffle", 5); i++)
			{
				Shuffle.InPlaceShuffle(order.Tasks);
			}
		}
	}
}
