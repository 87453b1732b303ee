using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Shown once the player has joined a club: the club's banner and a welcome line naming it. The
/// callback given to Setup runs once, when the dialog goes away.
/// </summary>
public class AllianceJoinSuccessDialog : MonoBehaviour
{
	private const string lsJoined = "AllianceJoin_Success";

	public UISprite BannerSprite;
	public UILabel MessageLabel;

	private Action _onClosed;

	/// <summary>replacements: the loc replacements (a Dictionary, allianceName ...) for the message.</summary>
	public void Setup(string bannerIcon, Action onClosed, params object[] replacements)
	{
		_onClosed = onClosed;
		if (BannerSprite != null && !string.IsNullOrEmpty(bannerIcon))
		{
			BannerSprite.spriteName = bannerIcon;
		}
		if (MessageLabel != null)
		{
			Dictionary<string, object> locReplacements = replacements != null && replacements.Length > 0 ? replacements[0] as Dictionary<string, object> : null;
			MessageLabel.text = ZLoc.T("Dialogs", lsJoined, locReplacements);
		}
	}

	private void OnDestroy()
	{
		Action onClosed = _onClosed;
		_onClosed = null;
		if (onClosed != null)
		{
			onClosed();
		}
	}
}
