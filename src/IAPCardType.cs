/// <summary>
/// Kinds of purchase card, from coin bundles to starter and theme packs.
/// </summary>
public enum IAPCardType
{
	Coins,
	Consumables,
	Keys,
	SpecialCurrency,
	StarterPack,
	ThemePack,
}
