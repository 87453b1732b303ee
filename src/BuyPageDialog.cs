/// <summary>
/// View model of the in-app purchase page dialog. SetPage picks the page (currency) it shows.
/// </summary>
public class BuyPageDialog : ViewModelBase
{
	private string _page;

	public string CurrentPage
	{
		get { return _page; }
	}

	public void SetPage(string page)
	{
		_page = page;
		NotifyPropertyChanged("CurrentPage");
	}
}
