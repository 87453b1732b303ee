/*
 * Generic inbox news card with fixed text: it exposes the localization package and the key names
 * for its title, description and button label. It keeps its parent inbox content, and its button
 * click does nothing.
 */
using System;
using UnityEngine;

public class SocialCenterNewsCard : SocialCenterBaseCard
{
	[NonSerialized]
	public SocialCenterInboxContent dialog;

	public SocialCenterNewsCard()
	{
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		this.dialog = (parent as SocialCenterInboxContent);
	}

	public void OnButtonClick()
	{
	}

	public string PackageProperty
	{
		get
		{
			return "Dialogs";
		}
	}

	public string TitleProperty
	{
		get
		{
			return "SocialCenter_News_Title";
		}
	}

	public string DescriptionProperty
	{
		get
		{
			return "SocialCenter_News_Description";
		}
	}

	public string ButtonLabelProperty
	{
		get
		{
			return "SocialCenter_News_BtnLbl";
		}
	}
}
