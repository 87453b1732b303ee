using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Name tokens for items, heroes and the other market records, in the "Item" string package
/// under "&lt;id&gt;_name" ("&lt;id&gt;_alt_name" while an item shows its alternate visual).
/// </summary>
public static class HeroItemExtensions
{
	public enum ItemNameType
	{
		Default,
		PLURAL
	}

	/// <summary>
	/// Passed as the count when the caller asks for no particular number.
	/// </summary>
	private const int NO_COUNT = int.MinValue;

	/// <summary>
	/// A count that every language reads as plural.
	/// </summary>
	private const int PLURAL_COUNT = 5;

	public static ILocalizerToken GetItemNameToken(this ProtoData protoData, int count = NO_COUNT)
	{
		string itemName = protoData.id;
		ProtoInventoryItem protoItem = protoData as ProtoInventoryItem;
		if (protoItem != null && protoItem.altVisualExpression != null && !string.IsNullOrEmpty(protoItem.altIcon) &&
			ProtoExpressionExtensions.EvaluateOrDefault(protoItem.altVisualExpression, false))
		{
			itemName += "_alt";
		}
		return ZLoc.TK("Item", itemName + "_name", string.Empty, count);
	}

	public static ILocalizerToken GetItemNameToken(this ProtoData protoData, ItemNameType nameType)
	{
		return protoData.GetItemNameToken(nameType == ItemNameType.PLURAL ? PLURAL_COUNT : NO_COUNT);
	}
}
