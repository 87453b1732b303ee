using System;
using UnityEngine;

/// <summary>
/// One alliance in a list: its name, banner and the figure picked by the sort type, with join,
/// more-info and more-options buttons that raise the card's events.
/// </summary>
public class AllianceV2AllianceCard : MonoBehaviour
{
	/// <summary>
	/// The figure a list is ordered by; AllianceManager.GetTopAlliances sorts the server query by it.
	/// </summary>
	public enum SortType
	{
		ACHIEVEMENTS,
		HELPING_HANDS,
		STARS,
		WCP_POINTS,
		GIFTS
	}

	public UILabel NameLabel;
	public UILabel ValueLabel;
	public UISprite BannerSprite;
	public SVButtonCallDelegate JoinButton;
	public SVButtonCallDelegate MoreInfoButton;
	public SVButtonCallDelegate MoreOptionsButton;

	public event Action<AllianceV2AllianceCard> JoinClicked;
	public event Action<AllianceV2AllianceCard> MoreInfoClicked;
	public event AllianceV2ReportAllianceHandler MoreOptionsClicked;

	private AllianceInfo _allianceInfo;
	private SortType _currentSortType = SortType.STARS;
	private bool _showJoinButton = true;

	public AllianceInfo AllianceInfo
	{
		get { return _allianceInfo; }
		set
		{
			_allianceInfo = value;
			Refresh();
		}
	}

	public SortType CurrentSortType
	{
		get { return _currentSortType; }
		set
		{
			_currentSortType = value;
			Refresh();
		}
	}

	public bool ShowJoinButton
	{
		get { return _showJoinButton; }
		set
		{
			_showJoinButton = value;
			if (JoinButton != null)
			{
				JoinButton.gameObject.SetActive(value);
			}
		}
	}

	private void Awake()
	{
		JoinButton.Clicked += OnJoinButtonClicked;
		MoreInfoButton.Clicked += OnMoreInfoButtonClicked;
		MoreOptionsButton.Clicked += OnMoreOptionsButtonClicked;
	}

	/// <summary>
	/// Forwards presses and drags on the card's colliders to the scroll zone, so the list scrolls
	/// when dragged over a card.
	/// </summary>
	public void SetScrollableHitZone(GameObject hitZone)
	{
		if (hitZone != null)
		{
			foreach (BoxCollider bc in GetComponentsInChildren<BoxCollider>())
			{
				UIForwardEvents forward = bc.gameObject.AddComponent<UIForwardEvents>();
				forward.onPress = forward.onDrag = true;
				forward.target = hitZone;
			}
		}
	}

	private long ValueForSortType()
	{
		switch (_currentSortType)
		{
			case SortType.ACHIEVEMENTS:
				return _allianceInfo.Achievements;
			case SortType.HELPING_HANDS:
				return _allianceInfo.KnightsDonated;
			case SortType.WCP_POINTS:
				return _allianceInfo.WcpPrevPts;
			case SortType.GIFTS:
				return _allianceInfo.GiftsSent;
			default:
				return _allianceInfo.Stars;
		}
	}

	private void Refresh()
	{
		if (_allianceInfo == null)
		{
			return;
		}
		if (NameLabel != null)
		{
			NameLabel.text = _allianceInfo.Name;
		}
		if (ValueLabel != null)
		{
			ValueLabel.text = ValueForSortType().ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		if (BannerSprite != null)
		{
			BannerSprite.SetSprite(_allianceInfo.BannerIcon);
		}
	}

	private void OnJoinButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (JoinClicked != null)
		{
			JoinClicked(this);
		}
	}

	private void OnMoreInfoButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (MoreInfoClicked != null)
		{
			MoreInfoClicked(this);
		}
	}

	private void OnMoreOptionsButtonClicked(SVButtonCallDelegate dispatchingComponent)
	{
		if (MoreOptionsClicked != null)
		{
			MoreOptionsClicked(this, _allianceInfo, MoreOptionsButton.transform);
		}
	}
}
