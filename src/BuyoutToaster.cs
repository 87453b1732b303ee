/*
 * Drives a toaster's labels and buy button. Its labels form either a two-line layout, top and
 * bottom, or a single centered line. Setting top or bottom shows that label and hides the center
 * one, while setting the center hides both others. The center label is optional.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SVToaster))]
public class BuyoutToaster : MonoBehaviour
{
	[SerializeField]
	private UILabel _topLineLabel;

	[SerializeField]
	private UILabel _bottomLineLabel;

	[SerializeField]
	private UILabel _centerLineLabel;

	[SerializeField]
	private UILabel _buyButtonLabel;

	private SVToaster _toaster;

	public Action callback;

	private bool _clicked;

	public string TopLine
	{
		get
		{
			return _topLineLabel.text;
		}
		set
		{
			_topLineLabel.text = value;
			_topLineLabel.gameObject.SetActive(true);
			if (_centerLineLabel != null)
			{
				_centerLineLabel.gameObject.SetActive(false);
			}
		}
	}

	public string BottomLine
	{
		get
		{
			return _bottomLineLabel.text;
		}
		set
		{
			_bottomLineLabel.text = value;
			_bottomLineLabel.gameObject.SetActive(true);
			if (_centerLineLabel != null)
			{
				_centerLineLabel.gameObject.SetActive(false);
			}
		}
	}

	public string CenterLine
	{
		get
		{
			// Gives an empty string when the toaster has no center label.
			return (!(_centerLineLabel != null)) ? string.Empty : _centerLineLabel.text;
		}
		set
		{
			// Without a center label the assigned text is dropped and the layout is left
			// unchanged.
			if (_centerLineLabel != null)
			{
				_centerLineLabel.text = value;
				_topLineLabel.gameObject.SetActive(false);
				_bottomLineLabel.gameObject.SetActive(false);
				_centerLineLabel.gameObject.SetActive(true);
			}
		}
	}

	public string BuyText
	{
		get
		{
			return _buyButtonLabel.text;
		}
		set
		{
			_buyButtonLabel.text = value;
		}
	}

	private void Awake()
	{
		// RequireComponent ensures an SVToaster is present to cache here.
		_toaster = GetComponent<SVToaster>();
	}

	private void OnBuyButtonClick(GameObject sender)
	{
		// Only the first click runs the callback and dismisses the toaster; later clicks are
		// ignored.
		if (!_clicked)
		{
			if (callback != null)
			{
				callback();
			}
			_toaster.Dismiss();
			_clicked = true;
		}
	}
}
