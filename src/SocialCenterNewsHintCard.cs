/*
 * Hint banner card that stores its ProtoGameNews as the base card's data, so all of its text and
 * its icon come from the shared localized lookups. It adds no click behaviour.
 */
using System;
using UnityEngine;

public class SocialCenterNewsHintCard : SocialCenterNewsBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;
	private ProtoGameNews _hintNews;

	public SocialCenterNewsHintCard()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if (models.Length < 1 || (!(models[0] is ProtoGameNews) && models[0] != null))
		{
			return;
		}
		base.Initialize(parent, models);
		this.dialog = (parent as SocialCenterInboxContent);
		this._hintNews = (models[0] as ProtoGameNews);
		this.GameNewsData = this._hintNews;
		NotifyAllPropertiesChanged();
	}
}
