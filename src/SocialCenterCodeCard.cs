/*
 * Card that keeps its parent in dialog, or null when the parent is not recommended content.
 */
using System;

public class SocialCenterCodeCard : SocialCenterBaseCard {

    [NonSerialized] public SocialCenterRecommendedContent dialog;
	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);


        dialog = parent as SocialCenterRecommendedContent;
	}
}
