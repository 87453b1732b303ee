using System;
using UnityEngine;

/// <summary>
/// A window over a board object holding some content (a prompt, an offer, a first-time note).
/// DismissAction closes it; owners add their own clean-up to it. The first-time note uses the
/// title, description and action button.
/// </summary>
public class PickWindow : MonoBehaviour
{
	public Action DismissAction;

	public GameObject ContentAnchor;

	public UILabel TitleLabel;

	public UILabel DescriptionLabel;

	public SVButtonCallDelegate ActionButton;

	private void Awake()
	{
		DismissAction = Close;
	}

	/// <summary>Puts content into the window.</summary>
	public void SetContent(GameObject content)
	{
		if (content == null)
		{
			return;
		}
		content.transform.parent = (ContentAnchor != null ? ContentAnchor : gameObject).transform;
		content.transform.localPosition = Vector3.zero;
		content.transform.localScale = Vector3.one;
		content.layer = gameObject.layer;
	}

	public void Close()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
