using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Helpers for the views: finding and clearing children, setting icons from the atlases, fading
/// and showing widgets, laying grids out again, item visuals, and reward doobers.
/// </summary>
public static class UIHelper
{
	/// <summary>The first object named childName under root (root excluded), active or not.</summary>
	public static GameObject FindInChildren(GameObject root, string childName)
	{
		if (root == null)
		{
			return null;
		}
		Transform t = root.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.name == childName)
			{
				return child.gameObject;
			}
			GameObject found = FindInChildren(child.gameObject, childName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>The child of parent named by the number (layouts name their slots "1", "2" ...).</summary>
	public static GameObject GetChildByNumber(GameObject parent, int number)
	{
		if (parent == null)
		{
			return null;
		}
		Transform child = parent.transform.Find(number.ToString());
		return child != null ? child.gameObject : null;
	}

	/// <summary>The path of t from its root, as "Root/Child/Grandchild".</summary>
	public static string GetHierarchyString(Transform t)
	{
		StringBuilder sb = new StringBuilder();
		for (; t != null; t = t.parent)
		{
			sb.Insert(0, sb.Length > 0 ? t.name + "/" : t.name);
		}
		return sb.ToString();
	}

	public static void RemoveAllChildren(GameObject go)
	{
		if (go != null)
		{
			NGUITools.DestroyChildren(go.transform);
		}
	}

	/// <summary>Removes the preview objects (named "Placeholder...") that a layout holds for editing.</summary>
	public static void DestroyPlaceholders(GameObject root)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			if (t != null && t != root.transform && t.name.StartsWith("Placeholder"))
			{
				NGUITools.Destroy(t.gameObject);
			}
		}
	}

	/// <summary>Stops a tap on the dialog's scrim from dismissing the dialog.</summary>
	public static void DisableTapOutside(GameObject dialogObject)
	{
		SVDialog dialog = NGUITools.FindInParents<SVDialog>(dialogObject);
		if (dialog == null || dialog.dialogScrim == null)
		{
			return;
		}
		SVDismissDialogOnTap tap = dialog.dialogScrim.GetComponent<SVDismissDialogOnTap>();
		if (tap != null)
		{
			tap.enabled = false;
		}
	}

	/// <summary>
	/// Shows spriteName on sprite from the atlas that holds it, made pixel perfect when asked; the
	/// sprite is hidden when no atlas holds it. Returns whether it is shown.
	/// </summary>
	public static bool SetIcon(string spriteName, UISprite sprite, bool makePixelPerfect = false)
	{
		if (sprite == null)
		{
			return false;
		}
		UIAtlas atlas = string.IsNullOrEmpty(spriteName) ? null : SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
		if (atlas != null)
		{
			sprite.atlas = atlas;
			sprite.spriteName = spriteName;
			if (makePixelPerfect)
			{
				sprite.MakePixelPerfect();
			}
		}
		sprite.gameObject.SetActive(atlas != null);
		return atlas != null;
	}

	/// <summary>Switches every widget under go on or off, leaving the objects active.</summary>
	public static void SetWidgetsVisible(GameObject go, bool visible)
	{
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
		{
			widget.enabled = visible;
		}
	}

	/// <summary>
	/// Fades the widgets under go to alpha over duration seconds, from the alpha from (or from
	/// where they are when from is negative).
	/// </summary>
	public static void TweenAlphaRecursive(GameObject go, float duration, float alpha, float from)
	{
		if (go == null)
		{
			return;
		}
		if (from >= 0f)
		{
			foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
			{
				widget.alpha = from;
			}
		}
		TweenAlpha.Begin(go, duration, alpha);
	}

	/// <summary>Lays the grid out now and again next frame, after objects destroyed this frame are gone.</summary>
	public static void ForceRepositionGrid(GameObject host, UIGrid grid)
	{
		if (grid == null)
		{
			return;
		}
		grid.Reposition();
		if (SVUIManager.Instance != null)
		{
			SVUIManager.Instance.StartCoroutine(RepositionNextFrame(grid));
		}
	}

	private static IEnumerator RepositionNextFrame(UIGrid grid)
	{
		yield return null;
		if (grid != null)
		{
			grid.Reposition();
		}
	}

	/// <summary>Puts the UI model of the item under parent, on parent's layer, playing animationName.</summary>
	public static GameObject AttachVisual(GameObject parent, string itemId, string animationName)
	{
		IProtoVisual visualProto = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(itemId);
		if (parent == null || visualProto == null || string.IsNullOrEmpty(visualProto.visualUI))
		{
			return null;
		}
		GameObject prefab = SVAssetManager.Load<GameObject>(visualProto.visualUI);
		if (prefab == null)
		{
			return null;
		}
		GameObject visual = NGUITools.AddChild(parent, prefab);
		NGUITools.SetLayer(visual, parent.layer);
		Animation anim = visual.GetComponentInChildren<Animation>();
		if (anim != null)
		{
			anim.Play(animationName);
		}
		return visual;
	}

	/// <summary>
	/// A reward doober of amount of itemId at position. With done the reward is granted at once, as
	/// the doober appears, and the doober only shows it; source is recorded as the grant's description.
	/// </summary>
	public static GameObject DooberReward(string itemId, int amount, Vector3 position, int index = 0, bool done = false, bool allowMaxOverflow = false, bool isBoosted = false, bool grantImmediately = false, bool onUI = false, bool showFlyoffText = false, float pauseTime = 0f, string source = null)
	{
		GameObject go = SVUIManager.Instance.CreateDooberForResource(itemId, amount, position, pauseTime, grantImmediately || done, index, allowMaxOverflow, 0, 0f, isBoosted);
		if (go == null)
		{
			return null;
		}
		if (onUI && SVUIManager.Instance.DooberPanel != null)
		{
			go.transform.parent = SVUIManager.Instance.DooberPanel.transform;
			go.transform.position = position;
		}
		SVDoober doober = go.GetComponent<SVDoober>();
		doober.ShowFlyoffText = showFlyoffText;
		if (source != null)
		{
			doober.description = source;
		}
		return go;
	}

	/// <summary>One UI doober of amount of itemId at position, flying to the HUD; it shows a reward that its
	/// caller grants (ItemReward.DooberWithoutGrant), and grants nothing itself.</summary>
	public static void SimpleDooberReward(string itemId, int amount, Vector3 position, int index, float delay, bool grantImmediately, bool showFlyoffText, float pauseTime)
	{
		SVUIManager.Instance.SprayUIDoobersForResource(itemId, amount, 1, position, delay, grantImmediately, index, default(Color), showFlyoffText, true, 0f, pauseTime);
	}
}
