/// <summary>
/// View model of one package card of the in-app purchase page; the page initializes it with its
/// package.
/// </summary>
public class BuyPageCard : ViewModelBase
{
}
