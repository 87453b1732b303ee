/// <summary>
/// Where an order item is produced.
/// </summary>
public enum OrderItemSourceType
{
	crop,
	tree,
	animal,
	craft,
	poi,
	poiCraft
}
