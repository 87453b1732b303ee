using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;

/// <summary>
/// Keeps the player's saved game (the user blob). Components register to have their members
/// saved; the blob is loaded in a startup step once the player is known, each registered
/// component gets its part back (one with nothing saved keeps its starting state), and a requested save is written
/// at the end of the frame. A new game starts from the default saved game in Resources
/// (NewGameUserBlob: the starting inventory). Once the game has loaded (after GameDidLoad) and
/// every component has its data back, the entities count as loaded (SVEntityChunkManager). The blob is a JSON object
/// with one entry per component plus "MetaData", which carries the cloud sync information.
/// </summary>
public class SVGameManager : MonoBehaviour
{
	private const string kUserBlobFile = "userblob";
	private const string kNewGameBlob = "NewGameUserBlob";
	private const string kMetaData = "MetaData";

	private class Registration
	{
		public IUserBlobCallbacksSimple Component;
		public string FixedKey;

		/// <summary>Worked out when used, as an object may be renamed after it registers.</summary>
		public string BlobKey
		{
			get { return FixedKey ?? DefaultBlobKey(Component); }
		}
	}

	public static SVGameManager Instance { get; private set; }

	private const string kPlayerIdPref = "SVGameManager.PlayerID";

	private static long playerId;

	/// <summary>
	/// The player's id, set once the player is authenticated and kept, so that the saved player's
	/// id is known from the start of the next session (0 before a first authentication).
	/// </summary>
	public static long PlayerID
	{
		get { return playerId; }
		internal set
		{
			playerId = value;
			PlayerPrefs.SetString(kPlayerIdPref, value.ToString(CultureInfo.InvariantCulture));
		}
	}

	public static string PlayerIDString
	{
		get { return PlayerID.ToString(CultureInfo.InvariantCulture); }
	}

	/// <summary>True while the player is visiting another player's farm.</summary>
	public static bool VisitMode { get; private set; }

	public static event Action<bool> VisitModeChanging;
	public static event Action<bool> VisitModeChanged;
	/// <summary>kingdom, phylum of the cheat found.</summary>
	public static event Action<string, string> CheatDetected;
	public static event Action DidHitBlobLoadLimit;

	public event Action CloudSyncUploadedSuccessfully;

	/// <summary>The time between the last save of the previous session and this load.</summary>
	public static TimeSpan TimeSinceLastPlayed { get; private set; }

	/// <summary>The cloud sync information saved in the blob's MetaData.</summary>
	public Farm2CloudSync.CloudSyncInfo LocalCloudSyncInfo { get; private set; }

	private static bool saveRequested;
	private bool gameDidLoad;

	private readonly List<Registration> registrations = new List<Registration>();
	private readonly List<Registration> lateRestores = new List<Registration>();
	private SVBlobIO userBlob;
	private Farm2CloudSync cloudSync;
	private Dictionary<string, object> blobData;
	private Dictionary<string, object> homeBlobData;

	private void Awake()
	{
		Instance = this;
		long.TryParse(PlayerPrefs.GetString(kPlayerIdPref, "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out playerId);
		userBlob = new SVBlobIO(kUserBlobFile, true);
		cloudSync = new Farm2CloudSync(() => PlayerIDString, kUserBlobFile, userBlob, new SVCloudSyncV2.UniqueIDTracker(kUserBlobFile + "_ids"));
		LocalCloudSyncInfo = new Farm2CloudSync.CloudSyncInfo();
		LocalCloudSyncInfo.Details = new Dictionary<string, object>();
		SVStartupManager.AddInitializer(SVZDKInitializer.Initialize);
		SVStartupManager.AddInitializer(SVWellezoAuthInitializer.Authenticate, typeof(SVZDKInitializer));
		SVStartupManager.AddInitializer(LoadUserBlob, typeof(SVWellezoAuthInitializer));
		SVStartupManager.CallWhenComplete(SVEngineNotifications.RaiseGameDidLoad);
		SVStartupManager.CallWhenComplete(() => gameDidLoad = true);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Registers a component whose members are kept in the blob. Once the blob is loaded a late
	/// registration gets its data at once, unless callbackBlobLoadIfNeeded is false. The data is
	/// stored under blobKey, or by default under the type name with the unique identifier or the
	/// object's name when those tell instances apart.
	/// </summary>
	public void RegisterComponentForUserBlob(IUserBlobCallbacksSimple component, string blobKey = null, bool callbackBlobLoadIfNeeded = true)
	{
		Registration registration = new Registration { Component = component, FixedKey = blobKey };
		registrations.Add(registration);
		if (blobData != null && callbackBlobLoadIfNeeded)
		{
			// Given back at the end of the frame, once the object is fully set up and named.
			lateRestores.Add(registration);
		}
	}

	/// <summary>Asks for the blob to be saved at the end of the frame.</summary>
	public static void RequestSaveUserBlob()
	{
		saveRequested = true;
	}

	/// <summary>Saves the blob now; false when it can't be saved yet or the write failed.</summary>
	public bool InterruptAndSaveUserBlob()
	{
		return SaveUserBlob();
	}

	/// <summary>Saves the blob, then runs the action.</summary>
	public void ModalWaitForSaveToComplete(Action onComplete)
	{
		SaveUserBlob();
		onComplete();
	}

	/// <summary>
	/// Saves and uploads the blob to cloud storage. When the cloud holds a save made elsewhere
	/// since, the sync settles which one stays (the player chooses where both changed); a save
	/// that comes down replaces the running game, which then loads again from it.
	/// </summary>
	public static void CloudSyncNow(SVCloudSyncV2.SyncResultHandler callback)
	{
		SVGameManager manager = Instance;
		manager.SaveUserBlob();
		manager.cloudSync.NormalSync((result, extraData) =>
		{
			manager.OnCloudSynced(result);
			if (callback != null)
			{
				callback(result, extraData);
			}
		});
	}

	private void OnCloudSynced(SVCloudSyncV2.SyncResult result)
	{
		if (result == SVCloudSyncV2.SyncResult.Uploaded && CloudSyncUploadedSuccessfully != null)
		{
			CloudSyncUploadedSuccessfully();
		}
		if (result == SVCloudSyncV2.SyncResult.Downloaded && blobData != null)
		{
			// The running game must not be saved over the download.
			blobData = null;
			Reload("a cloud save replaced the local one");
		}
	}

	/// <summary>
	/// Saves, then starts the game over: the first scene is loaded again (every object that is not
	/// kept across scenes goes), and its bootstrap object runs the startup again.
	/// </summary>
	public static void Reload(string reason)
	{
		SVDebugLog.SplunkLog("Reloading the game: " + reason, "SVGameManager");
		if (Instance != null)
		{
			Instance.SaveUserBlob();
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}

	/// <summary>
	/// Starts a visit to the farm of the saved game given (null ends it): the game is saved first,
	/// nothing is saved while visiting, objects made meanwhile get their data from the visited
	/// game, and loadFarm puts the farm's objects in place between VisitModeChanging and
	/// VisitModeChanged.
	/// </summary>
	public void Visit(Dictionary<string, object> visitedGame, Action loadFarm)
	{
		bool visiting = visitedGame != null;
		if (VisitModeChanging != null)
		{
			VisitModeChanging(visiting);
		}
		if (visiting && !VisitMode)
		{
			SaveUserBlob();
			homeBlobData = blobData;
		}
		blobData = visiting ? visitedGame : homeBlobData ?? blobData;
		VisitMode = visiting;
		loadFarm();
		if (VisitModeChanged != null)
		{
			VisitModeChanged(visiting);
		}
	}

	public GameObject FindExName(string objectName)
	{
		return GameObject.Find(objectName);
	}

	public List<GameObject> FindExNames(string objectName)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (Transform candidate in FindObjectsOfType<Transform>())
		{
			if (candidate.name == objectName)
			{
				found.Add(candidate.gameObject);
			}
		}
		return found;
	}

	private IEnumerator LoadUserBlob()
	{
		// This device's id in the saves it uploads, so that cloud sync knows its own uploads.
		SVCloudSyncV2.UniqueIDTracker ids = cloudSync.IDTracker;
		ids.Load();
		if (ids.IDToUseOnNextUpload == null)
		{
			ids.IDToUseOnNextUpload = Guid.NewGuid().ToString("N");
			ids.Save();
		}
		// The cloud save is synced first: one made on another device comes down (where both
		// changed, the player chooses which stays) before the game loads.
		bool synced = false;
		cloudSync.StartupSync((result, extraData) =>
		{
			OnCloudSynced(result);
			synced = true;
		});
		while (!synced)
		{
			yield return null;
		}

		Dictionary<string, object> data = null;
		if (!userBlob.IsNew())
		{
			if (!userBlob.IsValid() && !userBlob.Restore())
			{
				SVDebugLog.SplunkLogError("SVGameManager: the saved game is unreadable and has no good backup; starting a new one.", "SVGameManager");
			}
			else
			{
				userBlob.ReadContentsFromLocalStorageImmediate(true);
				data = Json.Deserialize(userBlob.Contents) as Dictionary<string, object>;
			}
		}
		if (data == null)
		{
			// A new game starts from the default saved game that ships with the content.
			TextAsset newGame = Resources.Load<TextAsset>(kNewGameBlob);
			data = (newGame != null ? Json.Deserialize(newGame.text) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
		}

		if (data.ContainsKey(kMetaData))
		{
			LocalCloudSyncInfo.LoadFromBlobJson(data);
		}
		if (LocalCloudSyncInfo.Details == null)
		{
			LocalCloudSyncInfo.Details = new Dictionary<string, object>();
		}
		TimeSinceLastPlayed = LocalCloudSyncInfo.LastPlayed.HasValue
			? TimeSpan.FromSeconds(Math.Max(0, SVTime.CurrentUnix() - LocalCloudSyncInfo.LastPlayed.Value))
			: TimeSpan.Zero;

		blobData = data;
		foreach (Registration registration in registrations.ToArray())
		{
			Restore(registration);
		}
		yield break;
	}

	private void Restore(Registration registration)
	{
		if (IsDestroyed(registration.Component))
		{
			return;
		}
		// A component that has nothing saved yet (a fresh game) keeps the state it starts with.
		object entry;
		Dictionary<string, object> membersAndValues;
		if (blobData.TryGetValue(registration.BlobKey, out entry) && (membersAndValues = entry as Dictionary<string, object>) != null)
		{
			registration.Component.RestoreFromBlobData(membersAndValues);
		}
	}

	private void LateUpdate()
	{
		if (lateRestores.Count > 0)
		{
			Registration[] pending = lateRestores.ToArray();
			lateRestores.Clear();
			foreach (Registration registration in pending)
			{
				Restore(registration);
			}
		}
		if (gameDidLoad)
		{
			gameDidLoad = false;
			SVEntityChunkManager.RaiseLoadAddedEntitiesComplete();
		}
		if (saveRequested)
		{
			SaveUserBlob();
		}
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveUserBlob();
		}
	}

	private void OnApplicationQuit()
	{
		SaveUserBlob();
	}

	private bool SaveUserBlob()
	{
		// Nothing is written before the saved game is loaded, so a save can't wipe it, nor while
		// another player's farm is visited.
		if (blobData == null || VisitMode)
		{
			return false;
		}
		saveRequested = false;

		// Entries of components not registered in this session are carried over unchanged.
		Dictionary<string, object> blob = new Dictionary<string, object>(blobData);
		foreach (Registration registration in registrations)
		{
			// A component that hasn't had its data back yet keeps what was saved.
			if (IsDestroyed(registration.Component) || lateRestores.Contains(registration))
			{
				continue;
			}
			BlobSaveDictionary members = registration.Component.GetBlobDataToSave();
			if (members != null)
			{
				blob[registration.BlobKey] = members;
			}
		}

		FillDetails(LocalCloudSyncInfo.Details);
		LocalCloudSyncInfo.UniqueID = cloudSync.IDTracker.IDToUseOnNextUpload;
		LocalCloudSyncInfo.OnSavingBlob();
		Dictionary<string, object> metaData = new Dictionary<string, object>();
		LocalCloudSyncInfo.SaveToBlobMetadata(metaData);
		blob[kMetaData] = metaData;

		try
		{
			userBlob.Contents = Json.Serialize(blob);
			userBlob.CompressedContents = null;
			userBlob.WriteContentsToLocalStorageImmediate();
		}
		catch (Exception ex)
		{
			SVDebugLog.SplunkLogError("SVGameManager: the game could not be saved: " + ex.Message, "SVGameManager");
			return false;
		}
		blobData = Json.Deserialize(userBlob.Contents) as Dictionary<string, object> ?? blob;
		return true;
	}

	/// <summary>The summary that cloud sync shows when two saved games differ (all as text).</summary>
	private static void FillDetails(Dictionary<string, object> details)
	{
		details["lastPlayed"] = SVTime.CurrentUnix().ToString(CultureInfo.InvariantCulture);
		if (SVLevelManager.Instance != null)
		{
			details["level"] = SVLevelManager.Instance.Level.ToString(CultureInfo.InvariantCulture);
		}
		if (SVPlayer.Instance != null)
		{
			SVInventory currency = SVPlayer.Instance.GetInventory("currency");
			if (currency != null)
			{
				details["xp"] = currency.GetCount("xp").ToString(CultureInfo.InvariantCulture);
				foreach (string setting in new string[] { "HardCostCurrency", "SoftCostCurrency" })
				{
					string currencyName = SVProtoDatabase.GetSetting(setting);
					if (currencyName != null)
					{
						details[currencyName] = currency.GetCount(currencyName).ToString(CultureInfo.InvariantCulture);
					}
				}
			}
		}
	}

	private static bool IsDestroyed(IUserBlobCallbacksSimple component)
	{
		UnityEngine.Object unityObject = component as UnityEngine.Object;
		return component == null || (unityObject is UnityEngine.Object && unityObject == null);
	}

	private static string DefaultBlobKey(IUserBlobCallbacksSimple component)
	{
		string key = component.GetType().Name;
		IUserBlobCallbacksUniqueIdentifier identified = component as IUserBlobCallbacksUniqueIdentifier;
		if (identified != null)
		{
			return key + "_" + identified.UniqueIdentifier;
		}
		Component unityComponent = component as Component;
		if (unityComponent != null && unityComponent.gameObject.name != key)
		{
			return key + "@" + unityComponent.gameObject.name;
		}
		return key;
	}
}
