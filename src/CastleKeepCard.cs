using UnityEngine;

/// <summary>
/// One hero of a hero house: its name and icon.
/// </summary>
public class CastleKeepCard : MonoBehaviour
{
	public UILabel NameLabel;
	public UISprite Icon;

	public void Setup(ProtoHero hero, GameObject dialog)
	{
		if (NameLabel != null)
		{
			NameLabel.text = hero.GetItemName();
		}
		if (Icon != null)
		{
			UIHelper.SetIcon(hero.icon, Icon);
		}
	}
}
