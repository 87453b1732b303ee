using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI manager of the Globals scene. It opens dialogs from their prefabs (found by type or name
/// in DialogPrefabs, else loaded from Dialogs/), keeps the open ones in order, closes them, and
/// opens queued dialogs one at a time once no dialog is open. It also holds the HUD, the UI
/// cameras, the sprite atlases and the doobers (reward pickups) it spawns.
/// </summary>
public class SVUIManager : MonoBehaviour
{
	public const float DOOBER_GLOBAL_Z_DEPTH = -10f;

	private const string DialogPath = "Dialogs/";

	private class QueuedDialog
	{
		public SVDialog Prefab;
		public Action<GameObject, object> Setup;
		public object Data;
	}

	public static SVUIManager Instance { get; private set; }

	/// <summary>Where dialogs are placed; this object when unset.</summary>
	public GameObject DialogRoot;

	/// <summary>Where the HUD is placed; this object when unset.</summary>
	public GameObject HudRoot;

	public List<SVDialog> DialogPrefabs = new List<SVDialog>();

	public List<UIAtlas> Atlases = new List<UIAtlas>();

	public Camera HudCamera;

	public GameObject DooberPanel;

	public GameObject DooberPrefab;

	public float DooberSize = 64f;

	public float DooberAutoCollectTime = 3f;

	private readonly List<SVDialog> _openDialogs = new List<SVDialog>();

	private readonly List<QueuedDialog> _queue = new List<QueuedDialog>();

	public SVHud CurrentHud { get; private set; }

	private GameObject _currentHudPrefab;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static bool isDialogOpen(string dialogName)
	{
		return Instance != null && Instance.IsDialogByNameOpened(dialogName);
	}

	#region Prefabs

	public SVDialog GetCustomDialogPrefab<T>() where T : Component
	{
		foreach (SVDialog prefab in DialogPrefabs)
		{
			if (prefab != null && prefab.GetComponent<T>() != null)
			{
				return prefab;
			}
		}
		return SVAssetManager.Load<SVDialog>(DialogPath + typeof(T).Name);
	}

	public SVDialog GetCustomDialogPrefab(string dialogName)
	{
		if (string.IsNullOrEmpty(dialogName))
		{
			return null;
		}
		foreach (SVDialog prefab in DialogPrefabs)
		{
			if (prefab != null && prefab.name == dialogName)
			{
				return prefab;
			}
		}
		return SVAssetManager.Load<SVDialog>(DialogPath + dialogName);
	}

	public bool DoesCustomDialogPrefabExist<T>() where T : Component
	{
		return GetCustomDialogPrefab<T>() != null;
	}

	#endregion

	#region Opening

	/// <summary>
	/// Opens a copy of prefab in front of the open dialogs, or with its panels moved to depth when
	/// depth is not negative. Returns the dialog's object, or null without a prefab.
	/// </summary>
	public GameObject OpenDialog(SVDialog prefab, int depth = -1)
	{
		if (prefab == null)
		{
			return null;
		}
		int front = 0;
		foreach (SVDialog open in _openDialogs)
		{
			foreach (UIPanel panel in open.GetComponentsInChildren<UIPanel>(true))
			{
				front = Mathf.Max(front, panel.depth + 1);
			}
		}
		GameObject go = NGUITools.AddChild(DialogRoot != null ? DialogRoot : gameObject, prefab.gameObject);
		SVDialog dialog = go.GetComponent<SVDialog>();
		dialog.dialogIdentifier = prefab.name;
		dialog.AdjustAddedWidgetPanelDepthsByOffset(go, depth >= 0 ? depth : front);
		_openDialogs.Add(dialog);
		dialog.FinishOpening();
		return go;
	}

	public GameObject OpenDialogByName(string dialogName)
	{
		return OpenDialog(GetCustomDialogPrefab(dialogName));
	}

	public T OpenCustomDialog<T>() where T : Component
	{
		GameObject go = OpenDialog(GetCustomDialogPrefab<T>());
		return go != null ? go.GetComponent<T>() : null;
	}

	/// <summary>A copy of prefab placed on the UI, outside the dialog list.</summary>
	public GameObject CreateUIElement(GameObject prefab)
	{
		return NGUITools.AddChild(DialogRoot != null ? DialogRoot : gameObject, prefab);
	}

	public T CreateUIElement<T>(GameObject prefab) where T : Component
	{
		GameObject go = CreateUIElement(prefab);
		return go != null ? go.GetComponent<T>() : null;
	}

	#endregion

	#region Queue

	/// <summary>Queues prefab; it opens, and setup runs with data, once no dialog is open.</summary>
	public void QueueDialog(SVDialog prefab, Action<GameObject, object> setup = null, object data = null)
	{
		if (prefab == null)
		{
			return;
		}
		_queue.Add(new QueuedDialog { Prefab = prefab, Setup = setup, Data = data });
		OpenNextQueued();
	}

	public void QueueCustomDialog<T>(Action<GameObject, object> setup = null, object data = null) where T : Component
	{
		QueueDialog(GetCustomDialogPrefab<T>(), setup, data);
	}

	/// <summary>Queues prefab, or opens it now and runs setup at once when queued is false.</summary>
	public void QueueOrOpenDialog(SVDialog prefab, bool queued = true, Action<GameObject, object> setup = null)
	{
		if (queued)
		{
			QueueDialog(prefab, setup, null);
			return;
		}
		GameObject go = OpenDialog(prefab);
		if (go != null && setup != null)
		{
			setup(go, null);
		}
	}

	public void RemoveQueuedDialogsWithData(object data)
	{
		_queue.RemoveAll(q => Equals(q.Data, data));
	}

	public void RemoveQueuedDialogsByType<T>() where T : Component
	{
		_queue.RemoveAll(q => q.Prefab == null || q.Prefab.GetComponent<T>() != null);
	}

	private void OpenNextQueued()
	{
		while (_openDialogs.Count == 0 && _queue.Count > 0)
		{
			QueuedDialog next = _queue[0];
			_queue.RemoveAt(0);
			GameObject go = OpenDialog(next.Prefab);
			if (go != null && next.Setup != null)
			{
				next.Setup(go, next.Data);
			}
		}
	}

	#endregion

	#region Closing and lookup

	/// <summary>
	/// Closes the dialog on go (or destroys go when it holds none), runs its CloseDelegate, and,
	/// unless addingBack is false, opens the next queued dialog when none is left open.
	/// </summary>
	public void CloseDialog(GameObject go, bool animate = true, bool addingBack = true)
	{
		if (go == null)
		{
			return;
		}
		SVDialog dialog = go.GetComponent<SVDialog>();
		if (dialog != null)
		{
			_openDialogs.Remove(dialog);
			dialog.NotifyClosed();
		}
		// The dialog's own scripts hear of it before it goes.
		go.SendMessage("OnDialogClosing", SendMessageOptions.DontRequireReceiver);
		go.transform.parent = null;
		Destroy(go);
		if (dialog != null) SVEngineNotifications.RaiseUICloseDialog(dialog.dialogIdentifier);
		if (addingBack)
		{
			OpenNextQueued();
		}
	}

	/// <summary>Drops a dialog destroyed without CloseDialog.</summary>
	internal void ForgetDialog(SVDialog dialog)
	{
		if (_openDialogs.Remove(dialog))
		{
			OpenNextQueued();
		}
	}

	public void CloseAllDialogs()
	{
		foreach (SVDialog dialog in _openDialogs.ToArray())
		{
			if (dialog != null)
			{
				CloseDialog(dialog.gameObject, false, false);
			}
		}
		_openDialogs.Clear();
		OpenNextQueued();
	}

	public void CloseDialogsByType<T>() where T : Component
	{
		foreach (SVDialog dialog in _openDialogs.ToArray())
		{
			if (dialog != null && dialog.GetComponent<T>() != null)
			{
				CloseDialog(dialog.gameObject, false, false);
			}
		}
		OpenNextQueued();
	}

	public SVDialog[] GetOpenDialogs()
	{
		_openDialogs.RemoveAll(d => d == null);
		return _openDialogs.ToArray();
	}

	public List<SVDialog> GetOpenDialogsAsList()
	{
		return new List<SVDialog>(GetOpenDialogs());
	}

	public T GetOpenDialogByType<T>() where T : Component
	{
		foreach (SVDialog dialog in GetOpenDialogs())
		{
			T found = dialog.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public bool AnyOpenDialogs()
	{
		return GetOpenDialogs().Length > 0;
	}

	public bool IsDialogByNameOpened(string dialogName)
	{
		foreach (SVDialog dialog in GetOpenDialogs())
		{
			if (dialog.dialogIdentifier == dialogName)
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Screen and HUD

	/// <summary>The middle of the screen, in pixels.</summary>
	public Vector3 ScreenCenter
	{
		get { return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f); }
	}

	/// <summary>The screen's size in UI units (by the UIRoot above the dialogs), one unit deep.</summary>
	public Vector3 FullScreenDimensions
	{
		get
		{
			UIRoot root = NGUITools.FindInParents<UIRoot>(DialogRoot != null ? DialogRoot : gameObject);
			float ratio = root != null ? (float)root.activeHeight / Screen.height : 1f;
			return new Vector3(Screen.width * ratio, Screen.height * ratio, 1f);
		}
	}

	/// <summary>Gives the dialog's scrim (or the dialog) a collider over the whole screen, so taps stop there.</summary>
	public void AddFullScreenCollider(SVDialog dialog)
	{
		GameObject target = dialog.dialogScrim != null ? dialog.dialogScrim : dialog.gameObject;
		BoxCollider box = target.GetComponent<BoxCollider>();
		if (box == null)
		{
			box = target.AddComponent<BoxCollider>();
		}
		box.center = Vector3.zero;
		box.size = FullScreenDimensions;
	}

	/// <summary>
	/// Replaces the HUD with a copy of prefab; with no prefab, of the default state's HUD. The HUD
	/// stays when it is already a copy of that prefab.
	/// </summary>
	public void SwitchHUD(GameObject prefab)
	{
		if (prefab == null && SVGameStateManager.Instance != null && SVGameStateManager.Instance.defaultGameState != null)
		{
			prefab = SVGameStateManager.Instance.defaultGameState.HudPrefab;
		}
		if (prefab == null || (CurrentHud != null && prefab == _currentHudPrefab))
		{
			return;
		}
		if (CurrentHud != null)
		{
			GameObject old = CurrentHud.gameObject;
			old.transform.parent = null;
			Destroy(old);
		}
		GameObject hud = NGUITools.AddChild(HudRoot != null ? HudRoot : gameObject, prefab);
		CurrentHud = hud != null ? hud.GetComponent<SVHud>() : null;
		_currentHudPrefab = prefab;
	}

	/// <summary>The atlas named atlasName, or with no name the first atlas that holds the sprite.</summary>
	public UIAtlas GetAtlasForSpriteName(string spriteName, string atlasName = null)
	{
		foreach (UIAtlas atlas in Atlases)
		{
			if (atlas == null)
			{
				continue;
			}
			if (!string.IsNullOrEmpty(atlasName))
			{
				if (atlas.name == atlasName)
				{
					return atlas;
				}
			}
			else if (atlas.GetSprite(spriteName) != null)
			{
				return atlas;
			}
		}
		return null;
	}

	#endregion

	#region Doobers

	/// <summary>One doober for amount of resourceType at position (world space).</summary>
	public GameObject CreateDooberForResource(string resourceType, int amount, Vector3 position, float delay = 0f, int index = 0, bool isBoosted = false, string prefabPath = null)
	{
		return SpawnDoober(resourceType, amount, position, delay, false, index, false, 0, 0f, isBoosted, prefabPath, false, default(Color), false, false);
	}

	public GameObject CreateDooberForResource(string resourceType, int amount, Vector3 position, float delay, bool grantImmediately, int index = 0, bool allowMaxOverflow = false, int displayAmount = 0, float customSize = 0f, bool isBoosted = false, string prefabPath = null)
	{
		return SpawnDoober(resourceType, amount, position, delay, grantImmediately, index, allowMaxOverflow, displayAmount, customSize, isBoosted, prefabPath, false, default(Color), false, false);
	}

	/// <summary>amount of resourceType shared among count doobers at position (world space).</summary>
	public void SprayDoobersForResource(string resourceType, int amount, int count, Vector3 position, float delay = 0f, int index = 0, bool allowMaxOverflow = false, bool isBoosted = false, string prefabPath = null)
	{
		SprayDoobersForResource(resourceType, amount, count, position, delay, false, index, allowMaxOverflow, isBoosted, prefabPath);
	}

	public void SprayDoobersForResource(string resourceType, int amount, int count, Vector3 position, float delay, bool grantImmediately, int index, bool allowMaxOverflow, bool isBoosted, string prefabPath)
	{
		foreach (int share in Shares(amount, count))
		{
			SpawnDoober(resourceType, share, position, delay, grantImmediately, index++, allowMaxOverflow, 0, 0f, isBoosted, prefabPath, false, default(Color), false, false);
		}
	}

	/// <summary>amount of resourceType shared among count doobers at position on the UI (doober panel),
	/// flying to the HUD; they grant it as they land, or with disableGrant only show a reward that the
	/// caller has granted (the reward wheel's prize, a purchase).</summary>
	public void SprayUIDoobersForResource(string resourceType, int amount, int count, Vector3 position, float delay = 0f, bool grantImmediately = false, int index = 0, Color textColor = default(Color), bool showFlyoffText = true, bool disableGrant = false, float customSize = 0f, float pauseTime = 0f)
	{
		foreach (int share in Shares(amount, count))
		{
			GameObject go = SpawnDoober(resourceType, share, position, delay + pauseTime, grantImmediately, index++, false, 0, customSize, false, null, true, textColor, showFlyoffText, true);
			if (go != null)
			{
				go.GetComponent<SVDoober>().DisperseOnMap = false;
				go.GetComponent<SVDoober>().disableGrant = disableGrant;
			}
		}
	}

	/// <summary>As above, from the object named markerName (the world origin where there is none).</summary>
	public void SprayUIDoobersForResource(string resourceType, int amount, int count, string markerName, float delay = 0f, bool grantImmediately = false, int index = 0, Color textColor = default(Color))
	{
		GameObject marker = string.IsNullOrEmpty(markerName) ? null : GameObject.Find(markerName);
		SprayUIDoobersForResource(resourceType, amount, count, marker != null ? marker.transform.position : Vector3.zero, delay, grantImmediately, index, textColor);
	}

	/// <summary>amount split into count parts as even as whole numbers allow, the first parts taking the rest.</summary>
	private static IEnumerable<int> Shares(int amount, int count)
	{
		count = Mathf.Max(1, Mathf.Min(count, Mathf.Max(1, amount)));
		for (int i = 0; i < count; i++)
		{
			yield return amount / count + (i < amount % count ? 1 : 0);
		}
	}

	private GameObject SpawnDoober(string resourceType, int amount, Vector3 position, float delay, bool grantImmediately, int index, bool allowMaxOverflow, int displayAmount, float customSize, bool isBoosted, string prefabPath, bool onUI, Color textColor, bool showFlyoffText, bool destinationIsHud)
	{
		GameObject prefab = string.IsNullOrEmpty(prefabPath) ? DooberPrefab : SVAssetManager.Load<GameObject>(prefabPath);
		if (prefab == null)
		{
			prefab = DooberPrefab;
		}
		if (prefab == null || prefab.GetComponent<SVDoober>() == null)
		{
			return null;
		}
		GameObject go = NGUITools.AddChild(DooberPanel != null ? DooberPanel : gameObject, prefab);
		if (onUI)
		{
			go.transform.position = position;
		}
		else
		{
			// A doober on the map shows on the UI over a marker left at position, which goes with it.
			GameObject marker = new GameObject("DooberTarget");
			marker.transform.position = position;
			go.GetComponent<SVUIFollowTarget>().Target = marker.transform;
		}
		SVDoober doober = go.GetComponent<SVDoober>();
		doober.ResourceType = resourceType;
		doober.Amount = amount;
		doober.Index = index;
		doober.PauseTime = delay;
		doober.grantImmediately = grantImmediately;
		doober.AllowMaxOverflow = allowMaxOverflow;
		doober.IsBoosted = isBoosted;
		doober.customSize = customSize;
		if (displayAmount > 0)
		{
			doober.DisplayAmount = displayAmount;
		}
		if (onUI)
		{
			if (textColor != default(Color))
			{
				doober.TextColor = textColor;
			}
			doober.ShowFlyoffText = showFlyoffText;
			doober.DestinationIsHud = destinationIsHud;
		}
		return go;
	}

	#endregion
}
