using UnityEngine;

/// <summary>
/// A player's picture inside a mask, over a background sprite and with an optional shadow.
/// ShowDefault shows a sprite in place of the player's picture, sized DefaultImageSize.
/// </summary>
public class MaskedProfilePicture : MonoBehaviour
{
	public UISprite Background;
	public UISprite Picture;
	public GameObject Shadow;

	public int DefaultImageSize = 64;

	public void SetBackgroundSprite(string spriteName)
	{
		if (Background != null)
		{
			UIHelper.SetIcon(spriteName, Background);
		}
	}

	public void SetShadow(bool value)
	{
		if (Shadow != null)
		{
			Shadow.SetActive(value);
		}
	}

	public void ShowDefault(string spriteName)
	{
		if (Picture != null)
		{
			UIHelper.SetIcon(spriteName, Picture);
			Picture.width = DefaultImageSize;
			Picture.height = DefaultImageSize;
		}
	}
}
