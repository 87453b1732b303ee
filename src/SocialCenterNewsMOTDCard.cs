/*
 * Message-of-the-day banner card: it keeps its ProtoGameNews both locally and as the base card's
 * data. Clicking records a click stat by news type and closes every open dialog. It then opens the
 * MOTD dialog, flagged as manually opened and centred on this entry's motdId, before populating
 * its cards.
 */
using System;
using UnityEngine;

public class SocialCenterNewsMOTDCard : SocialCenterNewsBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;
	private ProtoGameNews _motdNews;

	public SocialCenterNewsMOTDCard()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// A null model passes this check, so the card initializes with no news and its click does
		// nothing.
		if (models.Length < 1 || (!(models[0] is ProtoGameNews) && models[0] != null))
		{
			return;
		}
		base.Initialize(parent, models);
		this.dialog = (parent as SocialCenterInboxContent);
		this._motdNews = (models[0] as ProtoGameNews);
		this.GameNewsData = this._motdNews;
		NotifyAllPropertiesChanged();
	}

	public override void OnButtonClick()
	{
		if (this._motdNews == null)
		{
			return;
		}
		StatManager.Instance.TrackCount("hud_clicks", "inbox", "yellow_box", "click", global::WellezoConvert.ToStringInvariant(base.GameNewsData.type), string.Empty, 1);
		SVUIManager.Instance.CloseAllDialogs();
		MotdMainDialog motdMainDialog = SVUIManager.Instance.OpenCustomDialog<MotdMainDialog>();
		motdMainDialog.ManuallyOpened = true;
		motdMainDialog.ManualCenterCardId = this._motdNews.motdId;
		motdMainDialog.PopulateMotdCards();
	}
}
