/// <summary>
/// Which currency a purchase page sells: soft, hard, special, or consumables.
/// </summary>
public enum IAPPageCurrencyType
{
	SoftCurrency,
	HardCurrency,
	SpecialCurrency,
	Consumables,
}
