/// <summary>
/// What an in-app purchase bought: premium or soft currency, the special currency, or a package.
/// </summary>
public enum PurchaseCategory
{
	HardCurrency,
	SoftCurrency,
	SpecialCurrency,
	Package
}
