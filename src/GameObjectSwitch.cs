using UnityEngine;

/// <summary>
/// Shows one of several child objects by key: SetState activates the state object whose name is
/// the key and hides the others (an unknown or empty key hides all). Given an icon, it also sets
/// the icon sprite of the active state.
/// </summary>
public class GameObjectSwitch : MonoBehaviour
{
	public GameObject[] States;

	/// <summary>A backdrop shown behind the states; callers switch it themselves.</summary>
	public GameObject Background;

	public void SetState(string key)
	{
		SetState(key, null);
	}

	public void SetState(string key, string icon)
	{
		if (States == null)
		{
			return;
		}
		foreach (GameObject state in States)
		{
			if (state == null)
			{
				continue;
			}
			bool active = !string.IsNullOrEmpty(key) && state.name == key;
			state.SetActive(active);
			if (active && icon != null)
			{
				UISprite sprite = state.GetComponentInChildren<UISprite>();
				if (sprite != null)
				{
					UIHelper.SetIcon(icon, sprite);
				}
			}
		}
	}
}
