/// <summary>
/// Market tabs that items are sold under (ProtoMarketItem.marketCategory holds the value).
/// </summary>
public enum MarketCategory
{
	PrizedAnimal,
	EVENT
}
