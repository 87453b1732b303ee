/*
 * This view model activates itself, points the head-icon loader at a hero's UI head visual, and
 * exposes a localized description with the unlock level filled in, then notifies its bindings.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class GenericLockedPanelComingSoon : ViewModelBase 
{
	private ProtoLandExpansion _expansion = null;
	public AttachAndAnimate headIconAttachAndAnimate;

	public void Setup(ProtoLandExpansion expansion, string descriptionId = null)
	{
		_expansion = expansion;
		
		// An expansion is shown through its custom icon as the hero id and its unlock level.
		Setup(_expansion.customIcon, descriptionId, expansion.unlockLevel);
	}

	public void Setup(string heroId, string descriptionId = null, int unlockLevel = 0)
	{
		gameObject.SetActive(true);
		if (headIconAttachAndAnimate != null && !string.IsNullOrEmpty(heroId))
		{
			ProtoHero heroData = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(heroId);
			headIconAttachAndAnimate.PrefabPath = heroData.visualHeadUI;
		}
		
		_lockedDescription = ZLoc.T2("Dialogs", descriptionId, "level", unlockLevel);
		NotifyAllPropertiesChanged();
	}

	private string _lockedDescription;

	public string LockedDescription
	{
		get {return _lockedDescription;}
	}
}
