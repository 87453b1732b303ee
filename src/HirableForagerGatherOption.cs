/// <summary>
/// Holds one gather choice: an item, its quantity, and the soft-currency cost.
/// </summary>
public class HirableForagerGatherOption {
    public int Quantity;
    public int Cost;
    public string ItemName;

    public HirableForagerGatherOption(int inQuantity, int inCost, string inItemName)
    {
        Quantity = inQuantity;
        Cost = inCost;
        ItemName = inItemName;
    }
}
