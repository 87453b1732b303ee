/*
 * Update banner card: it stores its ProtoGameNews as the base card's data for the shared text
 * lookups. On click it records a click stat by news type and opens the entry's external URL.
 */
using System;
using UnityEngine;

public class SocialCenterNewsUpdateCard : SocialCenterNewsBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;
	private ProtoGameNews _updateNews;

	public SocialCenterNewsUpdateCard()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// A null model passes this check, leaving _updateNews null so clicks return early.
		if (models.Length < 1 || (!(models[0] is ProtoGameNews) && models[0] != null))
		{
			return;
		}
		base.Initialize(parent, models);
		this.dialog = (parent as SocialCenterInboxContent);
		this._updateNews = (models[0] as ProtoGameNews);
		this.GameNewsData = this._updateNews;
		NotifyAllPropertiesChanged();
	}

	public override void OnButtonClick()
	{
		if (this._updateNews == null)
		{
			return;
		}
		StatManager.Instance.TrackCount("hud_clicks", "inbox", "yellow_box", "click", global::WellezoConvert.ToStringInvariant(base.GameNewsData.type), string.Empty, 1);
		Application.OpenURL(this._updateNews.externalURL);
	}
}
