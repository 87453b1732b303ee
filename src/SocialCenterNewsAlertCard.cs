/*
 * Shows a yellowbox alert built from either a ProtoGameNews entry or a downloaded
 * YellowboxConfiguration. When a configuration is set, its own title, body, button and link are
 * preferred; otherwise the card uses the base card's localized news text. Clicking records a click
 * stat and opens the alert's link.
 */
using UnityEngine;

public class SocialCenterNewsAlertCard : SocialCenterNewsBaseCard
{
	[System.NonSerialized]
	public SocialCenterInboxContent dialog;
	private ProtoGameNews _alertNews;
	private YellowboxConfiguration _config;

	public SocialCenterNewsAlertCard()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		// A null, empty or wrongly typed model leaves the card uninitialized. Otherwise exactly
		// one of _alertNews and _config ends up set.
		if (models.Length == 0 || models[0] == null || (!(models[0] is ProtoGameNews) && !(models[0] is YellowboxConfiguration)))
		{
			return;
		}
		base.Initialize(parent, models);
		this.dialog = (parent as SocialCenterInboxContent);
		if (models[0] != null)
		{
			if (models[0] is ProtoGameNews)
			{
				this._alertNews = (models[0] as ProtoGameNews);
				this.GameNewsData = this._alertNews;
			}
			else
			{
				this._config = (models[0] as YellowboxConfiguration);
			}
		}
		NotifyAllPropertiesChanged();
	}

	public override void OnButtonClick()
	{
		// _config takes priority. ShowButton makes the same choice, so the button appears only
		// when this URL is non-empty.
		string url = (this._config != null) ? this._config.ExternalUrl : this._alertNews.externalURL;
		StatManager.Instance.TrackCount("hud_clicks", "inbox", "yellow_box", "click", global::WellezoConvert.ToStringInvariant(ProtoGameNews.NEWSTYPE.YELLOWBOX), string.Empty, 1);
		Application.OpenURL(url);
	}

	public bool ShowButton
	{
		get
		{
			if (this._alertNews == null && this._config == null)
			{
				return false;
			}
			string url = (this._config != null) ? this._config.ExternalUrl : this._alertNews.externalURL;
			return SVExtensions.IsNotNullOrEmpty(url);
		}
	}

	public string AlertTitleText
	{
		get
		{
			return (this._config != null) ? this._config.Title : this.TitleText;
		}
	}

	public string AlertBodyText
	{
		get
		{
			return (this._config != null) ? this._config.Body : this.BodyText;
		}
	}

	public string AlertButtonText
	{
		get
		{
			return (this._config != null) ? this._config.Button : this.ButtonText;
		}
	}
}
