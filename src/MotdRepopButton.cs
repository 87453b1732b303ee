/// <summary>
/// View model of the button that shows the messages of the day again: shown while MotdManager has
/// active cards, with the seconds left of the card that expires first (0 when none is limited);
/// a tap opens the message dialog with the active cards. Its bindable members are resolved by
/// name through ViewModelCacheManager.
/// </summary>
public class MotdRepopButton : ViewModelBase
{
	public void Start()
	{
		Initialize(null, null);
	}

	[Observe(ObserveFrequency.Second)]
	public bool hasCards
	{
		get { return MotdManager.Instance != null && MotdManager.Instance.ActiveCards.Count > 0; }
	}

	[Observe(ObserveFrequency.Second)]
	public float getTimeLeft
	{
		get
		{
			float left = 0f;
			if (MotdManager.Instance != null)
			{
				foreach (ProtoMotd motd in MotdManager.Instance.ActiveCards)
				{
					int seconds = MotdManager.SecondsUntil(motd.runtimeLimitedTimeExpiration);
					if (motd.runtimeLimitedTimeExpiration > 0 && seconds > 0 && (left == 0f || seconds < left))
					{
						left = seconds;
					}
				}
			}
			return left;
		}
	}

	public void OnClick()
	{
		if (!hasCards)
		{
			return;
		}
		MotdMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MotdMainDialog>();
		if (dialog != null)
		{
			dialog.ManuallyOpened = true;
			dialog.PopulateMotdCards();
		}
	}
}
