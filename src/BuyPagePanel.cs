/// <summary>
/// View model of a panel of the in-app purchase page; its widgets bind to it by name.
/// </summary>
public class BuyPagePanel : ViewModelBase
{
}
