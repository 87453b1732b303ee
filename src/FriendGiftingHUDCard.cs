using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bubble over a farm object that shows which friends left something there. CreateInstance
/// puts a new one on the UI; Setup shows the friends (their count), and marks the bubble as an
/// alliance invite when asked.
/// </summary>
public class FriendGiftingHUDCard : MonoBehaviour
{
	private const string kPrefabPath = "UIPrefabFolder/FriendGiftingHUDCard";

	public UILabel CountLabel;
	public GameObject InviteIcon;

	/// <summary>
	/// A new card on the UI, shown (its owner may hide it); null when the prefab is missing.
	/// </summary>
	public static GameObject CreateInstance()
	{
		GameObject prefab = SVAssetManager.Load<GameObject>(kPrefabPath);
		if (prefab == null || SVUIManager.Instance == null)
		{
			return null;
		}
		return SVUIManager.Instance.CreateUIElement(prefab);
	}

	public void Setup(List<Friend> friends, bool isInvite = false)
	{
		if (CountLabel != null)
		{
			int count = friends != null ? friends.Count : 0;
			CountLabel.text = count.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		if (InviteIcon != null)
		{
			InviteIcon.SetActive(isInvite);
		}
	}
}
