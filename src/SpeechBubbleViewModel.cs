/// <summary>
/// Keeps the speech bubble text in a static field, so all instances read and write the same text.
/// The setter raises "BubbleTxt" only on the instance it was called on.
/// </summary>
public class SpeechBubbleViewModel : ViewModelBase
{
    private const int REQUIRED_ARGUMENT_COUNT = 1;
	public static string 		_bubbleTxt;
	
	public SpeechBubbleViewModel() : base()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}

	private void OnDestroy()
	{
	}
	
	private void OnBoostsChanged(Boost boost)
	{
	}

	public string BubbleTxt
	{
		get
		{
			return _bubbleTxt;
		}
		set
		{
			_bubbleTxt = value;
			NotifyPropertyChanged("BubbleTxt");
		}
	}
	
	public virtual void OnCloseClick()
	{
	}

}
