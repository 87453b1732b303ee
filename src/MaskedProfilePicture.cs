using UnityEngine;

/// <summary>
/// A player's picture shown through a mask, over a background sprite that can cast a shadow.
/// ShowDefault shows a character sprite in place of a player's own picture.
/// </summary>
public class MaskedProfilePicture : MonoBehaviour
{
	public UISprite Picture;

	public UISprite Background;

	public GameObject Shadow;

	/// <summary>The width and height a default picture is shown at.</summary>
	public int DefaultImageSize = 64;

	public void SetBackgroundSprite(string spriteName)
	{
		UIHelper.SetIcon(spriteName, Background);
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
		if (UIHelper.SetIcon(spriteName, Picture))
		{
			Picture.width = DefaultImageSize;
			Picture.height = DefaultImageSize;
		}
	}
}
