/// <summary>
/// The kinds of message-of-the-day cards.
/// </summary>
public enum MotdCardType
{
	None,
	GenericIntro,
	SiloIntro,
	ElbowGrease,
	BonoCollection,
	FlashSale,
	MarketSale,
	FreeGiftWithPurchase,
	SpecialPurchaseCleanup,
	LapserPack,
	WelcomeWagon,
	StarterPack,
	StarterPackAndroid,
	StarterPackKindle,
	StarterPackMetro,
	StarterPackWP8
}
