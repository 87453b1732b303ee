using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zlib;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk.ZMiniJSON;

/// <summary>
/// This is the base class that handles the workflow for safely syncing blob storage using CAS-related logic.
/// </summary>
public class SVCloudSyncV2 {
	public const string kLogGroup = "SVCloudSyncV2";

	private const string kPrefsDeleteCloudSave = "DeleteCloudSave";

	private bool verboseLogging = true;

	// CloudSyncInfo is a base class that can be overridden in derived instances of SVCloudSyncV2.
	// The base just provides a mechanism for packing/unpacking the critical elements
	// that need to be handled during sync.
	public class CloudSyncInfo {
		protected const string kAdminModificationCounter = "AdminModificationCounter";
		protected const string kRequiredAppVersion = "RequiredAppVersion";
		protected const string kRequiredDlcVersion = "RequiredDlcVersion";
		protected const string kRequiredDlcFiles = "RequiredDlcFiles";
		protected const string kPreferenceKeys = "ResetPrefKeys";
		protected const string kCOPPAFlag = "COPPAFlag";
		protected const string kSuspendFlag = "SuspendFlag";
		protected const string kUniqueID = "UniqueID";
		protected const string kDetails = "Details";
		protected const string kCloudSyncInfo = "CloudSyncInfo";
		protected const string kPrefKeyToSet = "PrefKeyToSet";
		protected const string kKey = "key";
		protected const string kVal = "value";

		// Member variables.
		public long AdminModificationCounter;
		public long RequiredAppVersion;
		public long RequiredDlcVersion;
		public List<string> RequiredDlcFiles;
		public List<string> PreferenceKeysToReset = new List<string>();
		public bool COPPAFlag;
		public bool SuspendFlag;
		private Dictionary<string, object> PrefKeyToSet;
		public string UniqueID;

		// This dictionary can be replaced with another if the blob differs
		// structurally from our standard format of { "MetaData": { "Details": { <your stuff> } } }
		public Dictionary<string, object> Details;

		public bool LoadFromBlobString(string jsonStr) {
			if (jsonStr == null) { return false; }
			Dictionary<string, object> savedData = Json.Deserialize(jsonStr) as Dictionary<string, object>;
			return LoadFromBlobJson(savedData);
		}

		// Loads the default information from the blob and places it in the strongly-typed member variables.
		// You can override this implementation, or if you are just adding information, call the base first and then go from there.
		public virtual bool LoadFromBlobJson(Dictionary<string, object> data) {
			if (data == null) { return false; }

			var metadata = WellezoUtil.GetDictionary(data, "MetaData");
			if (metadata == null) { return false; }

			return LoadFromBlobMetadata(metadata);
		}

		public bool LoadFromBlobMetadata(Dictionary<string,object> metadata) {
			Details = WellezoUtil.GetDictionary(metadata, kDetails);
			var cloudSyncInfo = WellezoUtil.GetDictionary(metadata, kCloudSyncInfo);
			if (cloudSyncInfo != null) {
				LoadFromCloudSyncInfo(cloudSyncInfo);
			}
			LoadDetails();
			return true;
		}

		// This is called at the end of LoadFromBlobMetaData (and therefore by all other LoadFrom* calls)
		// so that derived classes can load fields from Details.
		protected virtual void LoadDetails() { }

		// Loads the default CloudSyncInfo data into the strongly-typed member variables.
		// By default, the built-in CloudSyncInfo would not likely be overriden, though you can
		// always disregard this and create your own completely custom CloudSyncInfo.
		public virtual void LoadFromCloudSyncInfo(Dictionary<string, object> cloudSyncInfo) {
			AdminModificationCounter = cloudSyncInfo.GetOrDefault(kAdminModificationCounter, (long)0);
			RequiredAppVersion = cloudSyncInfo.GetOrDefault(kRequiredAppVersion, (long)0);
			RequiredDlcVersion = cloudSyncInfo.GetOrDefault(kRequiredDlcVersion, (long)0);
			RequiredDlcFiles = cloudSyncInfo.GetList<string>(kRequiredDlcFiles);
			PreferenceKeysToReset = cloudSyncInfo.GetList<string>(kPreferenceKeys);
			if(PreferenceKeysToReset == null) {
				PreferenceKeysToReset = new List<string>();
			}
			PrefKeyToSet = cloudSyncInfo.GetDictionary(kPrefKeyToSet);
			COPPAFlag = cloudSyncInfo.GetOrDefault(kCOPPAFlag, false);
			SuspendFlag = cloudSyncInfo.GetOrDefault(kSuspendFlag, false);
			UniqueID = cloudSyncInfo.GetOrDefault(kUniqueID, (string)null);

			SVDebugLog.SplunkLog(kCloudSyncInfo, Json.Serialize(cloudSyncInfo), string.Empty, false);
		}

		public virtual void OnSavingBlob() { }

		public void SaveToBlobMetadata(Dictionary<string, object> metaData) {
			// Details must be non-null here, so a blob loaded without a "Details" entry throws on
			// save.
			metaData[kDetails] = new BlobSaveDictionary(Details.GetEnumerator(), true);
			metaData[kCloudSyncInfo] = SaveToCloudSyncInfo();
		}

		// Packs the default CloudSyncInfo data from the strongly-typed member variables
		// into a dictionary ready to be saved to disk.
		public virtual BlobSaveDictionary SaveToCloudSyncInfo() {
			BlobSaveDictionary cloudSyncInfo = new BlobSaveDictionary();
			cloudSyncInfo.Add(kAdminModificationCounter, AdminModificationCounter);
			cloudSyncInfo.Add(kRequiredAppVersion, RequiredAppVersion);
			cloudSyncInfo.Add(kRequiredDlcVersion, RequiredDlcVersion);
			if(RequiredDlcFiles != null) {
				cloudSyncInfo.Add(kRequiredDlcFiles, new BlobSaveList(RequiredDlcFiles.GetEnumerator(), true));
			}
			if(PreferenceKeysToReset != null) {
				cloudSyncInfo.Add(kPreferenceKeys, new BlobSaveList(PreferenceKeysToReset.GetEnumerator(), true));
			}
			cloudSyncInfo.Add(kCOPPAFlag, COPPAFlag);
			cloudSyncInfo.Add(kSuspendFlag, SuspendFlag);
			cloudSyncInfo.Add(kUniqueID, UniqueID);
			if(PrefKeyToSet != null
				&& PrefKeyToSet.ContainsKey(kKey)
				&& PrefKeyToSet.ContainsKey(kVal)) {
					BlobSaveDictionary pair = new BlobSaveDictionary();
					// Both entries are cast to string, so a non-string value in the cloud pair
					// throws while saving.
					pair.Add(kKey, (string)PrefKeyToSet[kKey]);
					pair.Add(kVal, (string)PrefKeyToSet[kVal]);
					cloudSyncInfo.Add(kPrefKeyToSet, pair);
				}
			return cloudSyncInfo;
		}

		public bool HandleCloudSyncSetPrefs() {
			bool didSetPrefs = false;
			if(PrefKeyToSet != null
				&& PrefKeyToSet.ContainsKey(kKey)
				&& PrefKeyToSet.ContainsKey(kVal)
				&& PlayerPrefs.HasKey((string)PrefKeyToSet[kKey])) {
					string storedStringValue = PlayerPrefs.GetString((string)PrefKeyToSet[kKey], "STRING_NOT_SET");
					int storedIntValue = PlayerPrefs.GetInt((string)PrefKeyToSet[kKey], int.MaxValue);
					float storedFloatValue = PlayerPrefs.GetFloat((string)PrefKeyToSet[kKey], float.MaxValue);
					object valueFromCloudSync = PrefKeyToSet[kVal];

					// This is not extremely robust: the stored type of the preference is
					// detected by probing each accessor with a sentinel default.
					if(storedStringValue != "STRING_NOT_SET"){
						PlayerPrefs.SetString((string)PrefKeyToSet[kKey], (string)valueFromCloudSync);
						didSetPrefs = true;
					} else if(storedIntValue != int.MaxValue) {
						PlayerPrefs.SetInt((string)PrefKeyToSet[kKey], int.Parse((string)valueFromCloudSync));
						didSetPrefs = true;
					} else if(storedFloatValue != float.MaxValue) {
						PlayerPrefs.SetFloat((string)PrefKeyToSet[kKey], float.Parse((string)valueFromCloudSync));
						didSetPrefs = true;
					}
				}
			if(didSetPrefs) {
				PlayerPrefs.Save();
				// Clearing the pair after it is applied keeps SaveToCloudSyncInfo from writing it
				// back on the next save.
				PrefKeyToSet.Clear();
			}
			return didSetPrefs;
		}

		public bool HandleResetPrefs() {
			if(PreferenceKeysToReset != null && PreferenceKeysToReset.Count > 0) {
				for(int i = 0; i < PreferenceKeysToReset.Count; i++) {
					PlayerPrefs.DeleteKey(PreferenceKeysToReset[i]);
				}
				PlayerPrefs.Save();
				PreferenceKeysToReset.Clear();
				return true;
			}
			return false;
		}

		public bool VerifyRequiredFilesExistInManifest(SVAssetManifest manifest) {
			if(RequiredDlcFiles == null) { return true; }
			if(manifest == null) { return false; }

			List<string> filesInManifest = manifest.AllFilesWithoutHashes;

			bool result = true;
			foreach (string fileName in RequiredDlcFiles) {
				// Names from the blob may end in a stray "_" or contain "bytes_.bytes". Both are
				// normalised before the lowercase lookup in the manifest. Any name containing
				// "releaseresources" always passes.
				string adjustedFileName = fileName.EndsWith("_") ? fileName.Substring(0, fileName.Length - 1) : fileName;
				adjustedFileName = adjustedFileName.Replace("bytes_.bytes", "bytes.bytes");

				if (filesInManifest.Contains(adjustedFileName.ToLowerInvariant()) ||
					adjustedFileName.Contains("releaseresources")) {
						// Continue on.
					} else {
						result = false;
					}
			}

			return result;
		}
	}

	private class DisableHandle : IDisposable {
		private SVCloudSyncV2 syncSystem;
		public DisableHandle(SVCloudSyncV2 syncSystem) {
			this.syncSystem = syncSystem;
			syncSystem.disablers.Add(this);
		}
		
		public void Dispose() {
			syncSystem.disablers.Remove(this);
		}
	}

	private int diagnosticCodesAddedThisSession = 0;
	/// <summary>
	/// A way to make tricky-to-reproduce errors more visible by attaching little codes to the user's cloud save.
	/// Call this periodically with a unique error code.
	/// Whitespace is not allowed, and if you add multiple codes in a single instance of the game,
	/// you should usually start them each with a number followed by a hyphen or underscore in order.
	/// For example: "1-player_cdx40" or "2_group12x"
	/// </summary>
	/// <param name='code'></param>
	public void AppendDiagnosticCode(string code) {
		// Codes are joined and split on single spaces when persisted, so a space inside a code
		// would break it into two entries.
		if (code.IndexOf(' ') != -1) { throw new System.Exception("Diagnostic codes cannot contain whitespace."); }

		// Shifts every code one slot toward the front, dropping the oldest, so the newest always
		// sits in the last slot.
		for (int i = 1; i < diagnosticBuffer.Length; ++i) {
			diagnosticBuffer[i - 1] = diagnosticBuffer[i];
		}
		diagnosticBuffer[diagnosticBuffer.Length - 1] = code;
		// The count is capped at the buffer length so the restore loop in the setter never starts
		// below index 0 on the right side.
		diagnosticCodesAddedThisSession = Math.Min(diagnosticCodesAddedThisSession + 1, diagnosticBuffer.Length);
		
		SVGameManager.RequestSaveUserBlob();
	}

	private string[] diagnosticBuffer = new string[20];
	public string DiagnosticBufferData {
		get {
			// Empty slots are null, which Join writes as empty strings. A fresh buffer therefore
			// becomes 19 spaces.
			return string.Join(" ", diagnosticBuffer); 
		}
		set {
			if (value != null) {
				string[] dataArray = value.Split(new char[] { ' ' });
				// Fills the buffer from the back while skipping the slots filled this session.
				// With 20 slots and 2 codes added, i starts at 17. Index 0 of both arrays is never
				// written because the loop requires i > 0 and j > 0.
				for (int i = diagnosticBuffer.Length - diagnosticCodesAddedThisSession - 1, j = dataArray.Length - 1; i > 0 && j > 0; --i, --j) {
					diagnosticBuffer[i] = dataArray[j];
				}
			}
		}
	}

	/// <summary>
	/// Whether the cloud save has been flagged for deletion (persisted in PlayerPrefs).
	/// </summary>
	public static bool DeleteCloudSave {
		get {
			return PlayerPrefs.HasKey(kPrefsDeleteCloudSave);
		}
		set {
			if (value) {
				PlayerPrefs.SetInt(kPrefsDeleteCloudSave, 1);
			} else {
				PlayerPrefs.DeleteKey(kPrefsDeleteCloudSave);
			}
			PlayerPrefs.Save();
		}
	}

	// A unique id per client for the purposes of preventing uploads of data that has already been uploaded.
	public class UniqueIDTracker {
        private const int kMaxHistoryCount = 20;
        public readonly string FileName;

		public UniqueIDTracker(string fileName) {
			FileName = fileName;
		}

		public string IDToUseOnNextUpload;
		public List<string> History = new List<string>(0);

		public void AddNextUploadToHistory() {
			// Duplicate IDs are skipped, so the history keeps at most 20 distinct entries with the
			// newest at index 0.
			if (History.IndexOf(IDToUseOnNextUpload) != -1) { return; }

			History.Insert(0, IDToUseOnNextUpload);
			while (History.Count > kMaxHistoryCount) {
				History.RemoveAt(History.Count - 1);
			}
		}

		public void Load() {
			string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, this.FileName);
			if (!File.Exists(path)) { return; }

			try {
				using (Stream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read)) {
					BinaryReader reader = new BinaryReader(fs);
					// The file layout is: the next-upload ID string, an Int32 count, then that
					// many strings. Save writes the same order.
					this.IDToUseOnNextUpload = reader.ReadString();
					int numHistoryEntries = reader.ReadInt32();
					for (int i = 0; i<numHistoryEntries; ++i) {
						History.Add(reader.ReadString());
					}
				}
			} catch (System.Exception) {
				// Something bad or unexpected happened trying to load the file.
				IDToUseOnNextUpload = null;
				History.Clear();
			}
		}

		public void Save() {
			try {
				string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, this.FileName);
				using (Stream fs = File.Open(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)) {
					BinaryWriter writer = new BinaryWriter(fs);
					// BinaryWriter.Write(string) throws on null. When IDToUseOnNextUpload is null,
					// the catch below swallows it and leaves the file truncated, because
					// FileMode.Create already emptied it.
					writer.Write(IDToUseOnNextUpload);
					writer.Write(History.Count);

					foreach (string entry in History) {
						writer.Write(entry);
					}
				}
			} catch (System.Exception) {
				// Something bad or unexpected happened trying to save the file.  Do nothing..
			}
		}
	}

	public enum ConflictResolveAction {
		Manual,
		KeepLocal,
		KeepRemote
	}

	// What happened in a sync function.
	public enum SyncResult {
		NoActionTaken,	// Local blob didn't exist.
		Uploaded,		// Local blob was uploaded.
		Downloaded,		// Remote blob was downloaded and saved.
		Disabled,		// Sync was disabled.
		StorageError,	// Some problem with networking or saving to storage -- try again next time.
		AppVersionError,// Sync disabled permanently (usually) because remote blob requires a newer version of the app.
		DlcVersionError,// Sync disabled permanently (usually) because remote blob requires a newer version of a DLC pack that isn't installed yet.
		COPPAError,		// Sync disabled and blob deleted because remote blob has COPPA flag set.
		SuspendError	// Sync disabled and next game launch requires data update
	}

	// What happened in underlying storage operation.
	public enum StorageResult {
		ServiceFailure,		// Delay due to network error.
		OperationFailure,	// No files were found, or the CAS didn't match.
		Success
	}

	// Called when a storage operation is complete.
	public delegate void UploadResultHandler(StorageResult result);
	public delegate void DownloadResultHandler(StorageResult result, string blobContent);

	// Called when a sync function is finished.
	public delegate void SyncResultHandler(SyncResult result, object extraData);

	private static Dictionary<string, string> extraHeaders = null;

	// Holds the function that determines the current local player ID.
	private Func<string> playerIdPredicate;

	// Holds disabling options.
	public Action NormalSyncDisabledEvent;

	// Holds disablers.
	private HashSet<IDisposable> disablers = new HashSet<IDisposable>();

	/// <summary>
	/// DataTypes are prefixes that identify different blobs.  
	/// The best way to use this is to break up a blob into non-codependent parts,
	/// then create a CloudSync instance for every part.
	/// This will be the prefix for all files uploaded to cloud storage.
	/// </summary>
	public readonly string BlobType;

	/// <summary>
	/// The stream where the local blob is stored.
	/// </summary>
	public readonly ISVLocalBlobStorageImmediate LocalBlobStore;

	public readonly UniqueIDTracker IDTracker;

	/// <summary>
	/// Gets the player identifier.
	/// </summary>
	/// <returns>The player identifier.</returns>
	public string PlayerId { get { return playerIdPredicate.Invoke(); } }

	/// <summary>
	/// Constructs a new sync system with the given options.
	/// </summary>
	/// <param name="playerIdPredicate">A predicate capable of returning the player ID at all times.</param>
	/// <param name="blobType">A prefix to use as a filename.</param>
	/// <param name="localBlobStore">A way to read and write local blobs.</param>
	public SVCloudSyncV2(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker)
	{
		// Save for reuse.
		this.playerIdPredicate = playerIdPredicate;
		this.BlobType = blobType;
		this.LocalBlobStore = localBlobStore;
		this.IDTracker = idTracker;

		// The headers dictionary is static and shared by every instance. It is cleared after each
		// upload, so AddHeader only affects the next SaveBlob from any instance.
		if (extraHeaders == null) {
			extraHeaders = new Dictionary<string, string>();
		}

		localBlobStore.OnLocalBackupRestored += OnLocalBackupRestored;
	}

	/// <summary>
	/// Adds a prefix to the format string, including the player ID and the blob type.
	/// Note: the length of this string counts against the 512-character log limit in Splunk.
	/// </summary>
	/// <returns>The format with a prefix..</returns>
	/// <param name="format">Format.</param>
	/// <param name="args">Arguments.</param>
	protected string _LogAddPrefix(string format, params object[] args) {
		// Add prefix to format string
		string outFormat = (args.Length > 0)? string.Format(format,args) : format;
		return string.Format ("{0}\n[{1} {2}]", outFormat, PlayerId, BlobType);
	}

	protected void Log(string format, params object[] args) {
	}

	protected void LogError(string format, params object[] args) {
	}
	
	protected void LogVerbose(string format, params object[] args) {
		if (verboseLogging) {
		}
	}
	
	protected void LogVerboseWarning(string format, params object[] args) {
		if (verboseLogging) {
		}
	}

	/// <summary>
	/// The default case replaces the remote blob, but you can override this for
	/// more complicated behavior.
	/// </summary>
	public virtual SVCloudSyncV2 New(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker) {
		// Derived classes must return their own type. Otherwise a base instance would be created
		// silently.
		if (this.GetType() != typeof(SVCloudSyncV2)) {
			throw new System.NotImplementedException("Please override this method in your derived class!");
		}

		return new SVCloudSyncV2(playerIdPredicate, blobType, localBlobStore, idTracker);
	}

	/// <summary>
	/// The default case uses a populated dictionary with everything the build knows how to handle,
	/// but you can override this to construct your own version with less fields instead.
	/// </summary>
	public virtual CloudSyncInfo CreateCloudSyncInfo() {
		return new CloudSyncInfo();
	}

	protected string CasKey { get { return string.Format("CasKey_{0}_{1}", PlayerId, BlobType); } }

	#region Operation gates -- all operations can only proceed one at a time.

	protected void OperationComplete(SyncResultHandler callback, SyncResult result, object extraData = null) {
		// Persist CAS, if any.
		string newCAS = MobileStorageManager.Instance.GetCAS(PlayerId, BlobType);
		// The CAS is persisted after every operation so that the next launch can restore it
		// through LoadPersistedCasIfNecessary, whatever the result was.
		PlayerPrefs.SetString(CasKey, newCAS);
		PlayerPrefs.Save();

		// Report result.
		if (callback != null) {
			callback(result, extraData);
		}
	}

	/// <summary>
	/// Raised when a conflict gets resolved manually.
	/// </summary>
	public static event Action OnManualResolve;

	protected void RaiseManualResolve() {
		if (OnManualResolve != null) { OnManualResolve.Invoke(); }
	}


	/// <summary>
	/// Clearing the CAS in memory and in PlayerPrefs makes the next upload fail the CAS check,
	/// which forces a download-and-compare. The upload history is dropped as well, so
	/// HandleUniqueIDExistsInUploadedSet cannot match stale IDs.
	/// </summary>
	protected void InvalidateCASAndIdTracker() {
		MobileStorageManager.Instance.RecordCAS (PlayerId, BlobType, string.Empty);
		string key = CasKey;
		if (PlayerPrefs.HasKey (key)) {
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}
		
		PurgeIDTracker();
	}
	#endregion

	#region Disablers
	/// <summary>
	/// This function isn't fully fleshed out yet, but it is the beginnings of a uniform way to
	/// disable cloud sync under certain circumstances inside of a dictionary so that you can
	/// test cloud sync easily.
	/// </summary>
	public System.IDisposable AddDisabler() {
		return new DisableHandle(this);
	}

	/// <summary>
	/// Each handle stays registered until it is disposed. The handles added by the version, COPPA
	/// and suspend paths are never kept, so they disable sync for the life of this instance.
	/// </summary>
	public bool IsDisabled { get { return disablers.Count > 0; } }

	private void RaiseNormalSyncDisabled() {
		if (NormalSyncDisabledEvent != null) { NormalSyncDisabledEvent(); }
	}
	#endregion

	#region Persistant Player State
	/// <summary>
	/// This class keeps a list of blob CAS values in Unity's PlayerPrefs mechanism
	/// so that it can keep track of things between runs of the game.
	/// </summary>
	protected void LoadPersistedCasIfNecessary() {
		// Load persisted CAS if we don't already have one...
		string currentCAS = MobileStorageManager.Instance.GetCAS(PlayerId, BlobType);
		// A CAS already held in memory is newer than the persisted one, so the persisted value is
		// only used when memory has none.
		if (string.IsNullOrEmpty(currentCAS)) {
			string key = CasKey;
			if (PlayerPrefs.HasKey(key)) {
				string persistedCAS = PlayerPrefs.GetString(key);
				MobileStorageManager.Instance.RecordCAS(PlayerId, BlobType, persistedCAS);
				LogVerbose("LoadPersistedCasIfNecessary loaded CAS value {0} from PlayerPrefs", persistedCAS);
			}
		}
	}
	#endregion

	#region Blob Operations -- Upload, Download, and Initialize

	public virtual void StartupSync(SyncResultHandler callback) {
		if (this.IsDisabled) {
			LogVerbose("StartupSync: Disabled, so bailing out.");
			OperationComplete(callback, SyncResult.Disabled, null);
		} else if (LocalBlobStore.IsNew()) {
			LogVerbose("LocalBlobStore.IsNew");

			// No blob, so download and replace it.
			InvalidateCASAndIdTracker();
			SVDebugLog.SplunkLog ("StartupSync: Local blob is new, replacing with downloaded blob", "NewLocalBlobResolution", string.Empty, false);

			DownloadOnly(false, callback);
		} else if (!LocalBlobStore.IsValid()) {
			LogVerbose("!LocalBlobStore.IsValid");
			InvalidateCASAndIdTracker();
			
			// Whether or not the backup restores, HandleCASFailure downloads the remote copy. The
			// CAS was just invalidated, so the local copy cannot be trusted as current.
			if(LocalBlobStore.Restore()) {
				LogVerbose("SUCCESS! Restored backup.");
				HandleCASFailure(callback);
			} else {
				LogError("FAILED! Could not restore backup. Attempting download.");
				if (MobileStorageManager.Instance.IsInitialized) {
					HandleCASFailure(callback);
				} else {
	                PromptToGoOnline();
				}
			}
		} else {
			LogVerbose("StartupSync: Local blob exists.  Calling NormalSync.");

			// OK, got a blob.  Let's upload it.
			NormalSync(callback);
		}
	}

	public void OnLocalBackupRestored(string playerID, string restoredFilename) {
		InvalidateCASAndIdTracker();
	}

	/// <summary>
	/// Take the user offline and prompt them to go online due to a fatal error in local
	/// blob storage or a problem with a downloaded blob.
	/// </summary>
	public void PromptToGoOnline() {
		// Permanently disable sync.
		this.AddDisabler();

		// Pop up dialog to user as to why they are going offline.
		var newDialog = SVGenericMultifunctionDialog.Open(ZLoc.T("Dialogs", "Error"), ZLoc.T("Dialogs", "LocalBlobFatalError"), new string[] { ZLoc.T("Dialogs", "RetryButton") });
		newDialog.SetButtonCallbacks(new Action[] {
			delegate() {
				SVGameManager.Reload("PromptToGoOnline");
			},
		});
		newDialog.ShowCloseButton = false;
	}

	/// <summary>
	/// Uploads the blob.  If the CAS doesn't match, will download the remote one and either overwrite
	/// this instance or call CustomResolveConflict() for you to decide how to resolve the issue.
	/// </summary>
	/// <param name="callback">What to do when the upload is completed.</param>
	public virtual void NormalSync(SyncResultHandler callback) {
		LogVerbose("NormalSync: Called.");

		// Check if we're disabled.
		if (this.IsDisabled) {
			LogVerbose("NormalSync: Disabled, so bailing out.");
			OperationComplete(callback, SyncResult.Disabled, null);
			RaiseNormalSyncDisabled();
		} else if (!NetStatus.IsOnline()) {
			LogVerbose("StartupSync: Offline, so bailing out, but loading CAS value for later.");
			LoadPersistedCasIfNecessary();
			OperationComplete(callback, SyncResult.StorageError, null);
		} else if (!LocalBlobStore.IsValid()) {
			LogVerbose("NormalSync: Local blob still does not exist.  Bailing out.");

			InvalidateCASAndIdTracker();
			OperationComplete(callback, SyncResult.NoActionTaken, null);
		} else {
			LogVerbose("NormalSync: Beginning upload attempt.");

			// Since we're starting fresh, let's just recover CAS from disk if we need it.
			LoadPersistedCasIfNecessary();

			// We need to read the fully up-to-date value from storage (read it immediately, not asynchronously).
			// This is done during NormalSync, because CustomConflictResolution calls NormalSync, which is when we want
			// to have the next sync operation be updated with the chosen values of the conflict.
			// In addition, if we can't read the local blob, don't do anything right now.
			try {
				// The immediate read refreshes CompressedContents, which the upload and the
				// conflict comparison both use. A read error stops the sync rather than uploading
				// stale bytes.
				LocalBlobStore.ReadContentsFromLocalStorageImmediate(false);
			} catch(Exception e) {
				string reason = "CloudSync - " + WellezoConvert.ToStringInvariant(e.GetType()) + " - " + e.Message;
				LogError(reason);
				SVDebugLog.SplunkLog("NormalSync: IO error", "ReadingLocalStorage", string.Empty, false);
				InvalidateCASAndIdTracker();
				CrittercismAndroid.LeaveBreadcrumb(reason);
				OperationComplete(callback,SyncResult.StorageError, null);
				return;
			}

			// Since we successfully loaded the contents of the local blob, it's safe to update the id tracker.
			if (IDTracker != null) {
                // The tracker is loaded lazily on first use. The current ID only enters history
                // after a successful local read, so later conflicts can recognise a remote copy
                // this client already uploaded.
                if (IDTracker.IDToUseOnNextUpload == null) {
                    IDTracker.Load();
                }
                if (IDTracker.IDToUseOnNextUpload != null) {
                    IDTracker.AddNextUploadToHistory();
                    IDTracker.Save();
                }
            }

			// Try to upload.
			UploadBlob_Internal((result) => {

				switch(result) {
				case StorageResult.Success:
					LogVerbose("NormalSync: Success.");
					OperationComplete(callback,SyncResult.Uploaded, null);
					break;
				case StorageResult.OperationFailure:
					LogVerbose("NormalSync: Operation Failure.  Calling HandleCASFailure.");
					HandleCASFailure(callback);
					break;
				case StorageResult.ServiceFailure:
					LogVerbose("NormalSync: Service Failure.  Bailing out.");
					OperationComplete(callback,SyncResult.StorageError, null);
					break;
				}

			});
		}
	}

	protected void HandleCASFailure(SyncResultHandler callback) {
		LogVerbose("HandleCASFailure: Beginning download.");
		// The old CAS is captured before downloading because a download can replace it. A failed
		// download restores it so the next attempt still compares against the last known value.
		string oldCAS = string.Empty;
		if (MobileStorageManager.Instance != null)
		{
			oldCAS = MobileStorageManager.Instance.GetCAS (PlayerId, BlobType);
		}

		DownloadBlob_Internal ((result, content) => {
			if(result == StorageResult.Success && content != null) {
				byte[] contentAsBytes = Convert.FromBase64String(content);
				// When the remote bytes equal the local compressed bytes, the CAS mismatch needs
				// no resolution.
				if(BinaryMatch(contentAsBytes, LocalBlobStore.CompressedContents)) {
					LogVerbose("HandleCASFailure: Blobs are a binary match.  Nothing to do.");
					OperationComplete(callback, SyncResult.NoActionTaken, null);
				} else {
					LogVerbose("HandleCASFailure: Blobs differ.  Calling ResolveConflict.");
					ResolveConflict(contentAsBytes, callback);
				}
			} else {
				LogError("HandleCASFailure: Failed to download remote blob.  Rolling back CAS and bailing out.");
				// If the download failed, roll back the CAS value...
				MobileStorageManager.Instance.RecordCAS(PlayerId, BlobType, oldCAS);
				OperationComplete(callback, SyncResult.StorageError, null);
			}

		});

	}

	/// <summary>
	/// The order of checks matters. Blocking conditions (COPPA, suspend, app version, DLC) are
	/// tested before any choice between blobs, so a blocked remote blob is never written locally.
	/// The higher admin counter wins next. Then a remote ID found in this client's upload history
	/// means the remote copy is our own earlier upload, so local wins. Otherwise the choice is left
	/// to CustomResolveConflict.
	/// </summary>
	protected virtual bool ResolveConflict(byte[] remoteCompressedBlob, SyncResultHandler callback) {
		CloudSyncInfo remoteInfo = CreateCloudSyncInfo();
		// An undecodable remote blob becomes "{}", which has no "MetaData", so the load fails. The
		// CAS is dropped so the next sync retries.
		if(!remoteInfo.LoadFromBlobString(GetJsonFromCompressedBlob(remoteCompressedBlob))) {
			SVDebugLog.SplunkLog ("ResolveConflict: Remote blob failed to load, taking local blob!", "BlobConflictResolution", string.Empty, false);
			InvalidateCASAndIdTracker();
			OperationComplete(callback, SyncResult.StorageError, true);
			return false;
		}

		CloudSyncInfo localInfo = CreateCloudSyncInfo();
		if(LocalBlobStore.CompressedContents != null) {
			// The local load result is ignored. An unreadable local blob leaves its counter at 0,
			// so any remote counter above 0 wins.
			localInfo.LoadFromBlobString(GetJsonFromCompressedBlob(LocalBlobStore.CompressedContents));
		}

		//Check COPPA
		if(HandleCOPPAFlagSet(remoteInfo, callback)) {
			return false;
		}
		
		if(HandleSuspendFlagSet(remoteInfo, callback)) {
			return false;
		}
		
		// Check app version.
		if(HandleAppVersionOutOfDate(remoteInfo, callback)) {
			return false;
		}
		
		// Check DLC version
		if(HandleDlcVersionOutOfDate(remoteInfo, callback)) {
			return false;
		}

		if(HandleAdminModificationCounterDifference(remoteInfo, localInfo, remoteCompressedBlob, callback)) {
			return false;
		}

		if(HandleUniqueIDExistsInUploadedSet(remoteInfo, localInfo, callback)) {
			return false;
		}
		
		LogVerbose("ResolveConflict: Calling CustomResolveConflict.");
		CustomResolveConflict(remoteInfo, localInfo, remoteCompressedBlob, callback);
		return true;
	}

	protected bool HandleAppVersionOutOfDate(CloudSyncInfo remoteBlob, SyncResultHandler callback) {
		long appVersion = WellezoConstants.AppVersionRequiredByCloudSync;
		if(remoteBlob.RequiredAppVersion > appVersion) {
			LogError("ResolveConflict: Remote blob requires a newer version of the game.  Calling InvalidateCAS, disabling further syncs, and bailing out.");
			InvalidateCASAndIdTracker();
			AddDisabler();
			OperationComplete(callback, SyncResult.AppVersionError, remoteBlob.RequiredAppVersion);
			return true;
		}
		return false;
	}

	protected bool HandleCOPPAFlagSet(CloudSyncInfo remoteBlob, SyncResultHandler callback) {
		if(remoteBlob.COPPAFlag) {
			LogError("ResolveConflict: Remote blob has COPPA flag set. Calling InvalidateCAS, disabling further syncs, and bailing out.");
			InvalidateCASAndIdTracker();
			AddDisabler();
			// Only the COPPA path deletes the local blob. Suspension only disables sync.
			LocalBlobStore.DeleteBlobFromLocalStorage();
			SVDebugLog.SplunkLog ("COPPA", "Returning COPPAError", string.Empty, false);
			OperationComplete(callback, SyncResult.COPPAError, true);
			return true;
		}
		return false;
	}
	
	protected bool HandleSuspendFlagSet(CloudSyncInfo remoteBlob, SyncResultHandler callback) {
		if(remoteBlob.SuspendFlag) {
			LogError("ResolveConflict: Remote blob has Suspend flag set. Calling InvalidateCAS, disabling further syncs, and bailing out.");
			InvalidateCASAndIdTracker();
			AddDisabler();
			SVDebugLog.SplunkLog ("Suspended", "Returning SuspendError", string.Empty, false);
			OperationComplete(callback, SyncResult.SuspendError, true);
			return true;
		}
		return false;
	}

	protected bool HandleDlcVersionOutOfDate(CloudSyncInfo remoteBlob, SyncResultHandler callback) {
		// The setting is cast to int before widening to long, so it must hold an int.
		long dataVersion = (int)SVProtoDatabase.GetSetting("DataVersion");
		// A remote blob can also be refused when its listed files are absent from the loaded
		// manifest, even if the version number is satisfied.
		if(remoteBlob.RequiredDlcVersion > dataVersion || !remoteBlob.VerifyRequiredFilesExistInManifest(SVAssetManager.LoadedManifest)) {
			LogError("ResolveConflict: Remote blob requires DLC which is not installed yet.  Calling InvalidateCAS, disabling further syncs, and bailing out.");
			InvalidateCASAndIdTracker();
			AddDisabler();
			OperationComplete(callback, SyncResult.DlcVersionError, remoteBlob.RequiredDlcVersion);
			return true;
		}
		return false;
	}
	
	protected virtual bool HandleAdminModificationCounterDifference(CloudSyncInfo remoteBlob, CloudSyncInfo localBlob, byte[] remoteCompressedBlob, SyncResultHandler callback) {
		// Compare admin modification counter
		if (remoteBlob.AdminModificationCounter > localBlob.AdminModificationCounter) {
			LogVerbose("ResolveConflict: Remote admin counter is greater.  Calling KeepRemoteBlob.");
			SVDebugLog.SplunkLog ("HandleModifcationCounterDifference: Remote admin counter is greater.", "AutomaticBlobConflictResolution", string.Empty, false);
			KeepRemoteBlob(remoteCompressedBlob, callback);
			return true;
		}
		if (remoteBlob.AdminModificationCounter < localBlob.AdminModificationCounter) {
			LogVerbose("ResolveConflict: Local admin counter is greater.  Calling KeepLocalBlob.");
			KeepLocalBlob(callback);
			return true;
		}

		return false;
	}
	protected bool HandleUniqueIDExistsInUploadedSet(CloudSyncInfo remoteBlob, CloudSyncInfo localBlob, SyncResultHandler callback) {
		// If we don't even have an ID tracker, ignore this check.
		if (IDTracker == null) { return false; }

		if (remoteBlob.UniqueID != null && IDTracker.History.IndexOf(remoteBlob.UniqueID) != -1) {
			LogVerboseWarning("ResolveConflict: UniqueID exists in IDTracker's history; calling KeepLocalBlob.");
			KeepLocalBlob(callback);
			return true;
		}
		return false;
	}

	protected void PurgeIDTracker() {
		if (IDTracker != null) { 
			IDTracker.History.Clear();
			IDTracker.Save();
		}
	}

	protected virtual void CustomResolveConflict(CloudSyncInfo remoteInfo, CloudSyncInfo localInfo, byte[] remoteCompressedBlob, SyncResultHandler callback) {
		RaiseManualResolve();
		ShowManualResolveDialog(remoteInfo, localInfo, remoteCompressedBlob, callback);
	}

	protected virtual void ShowManualResolveDialog(CloudSyncInfo remoteInfo, CloudSyncInfo localInfo, byte[] remoteCompressedBlob, SyncResultHandler callback) {
		/* No implementation. */
	}

	protected virtual void KeepLocalBlob(SyncResultHandler callback) {
		// Default implementation: resolve it by recursively calling NormalSync.
		NormalSync(callback);
	}

	protected void KeepRemoteBlob(byte[] remoteCompressedBlob, SyncResultHandler callback) {
		OverwriteLocalBlob(remoteCompressedBlob);
		OperationComplete(callback, SyncResult.Downloaded, null);
	}

	protected void OverwriteLocalBlob(byte[] remoteCompressedBlob) {
		LocalBlobStore.CompressedContents = remoteCompressedBlob;
		LocalBlobStore.WriteContentsToLocalStorageImmediate();
	}
	#endregion

	public void DownloadOnly(bool treatNoContentAsAnError, SyncResultHandler callback) {
		string oldCAS = string.Empty;
		if (MobileStorageManager.Instance != null) {
			oldCAS = MobileStorageManager.Instance.GetCAS (PlayerId, BlobType);
		}
		LogVerbose("Downloading blob.");
		DownloadBlob_Internal((result, content) => {
			
			// Save the content that we received (might be null).
			if (content != null) {
				LogVerbose("DownloadOnly: Received content.");
				byte[] gzippedContent = Convert.FromBase64String(content);

				CloudSyncInfo remoteInfo = CreateCloudSyncInfo();
				if(!remoteInfo.LoadFromBlobString(GetJsonFromCompressedBlob(gzippedContent))) {
					// PlayerId may belong to another player, so the log separates a friend's blob
					// from the local player's own.
					if(PlayerId != WellezoConvert.ToStringInvariant(SVGameManager.PlayerID)){
						SVDebugLog.SplunkLog ("DownloadOnly: Friend blob failed to load!", "DownloadOnlyFailure", string.Empty, false);	
					} else {
						SVDebugLog.SplunkLog ("DownloadOnly: Remote blob failed to load!", "DownloadOnlyFailure", string.Empty, false);
					}
					InvalidateCASAndIdTracker();
					OperationComplete(callback, SyncResult.StorageError, true);
					return;
				}
				
				//Check COPPA
				if(HandleCOPPAFlagSet(remoteInfo, callback)) {
					return;
				}
				
				//Check App Suspension
				if(HandleSuspendFlagSet(remoteInfo, callback)) {
					return;
				}
				
				// Check app version.
				if(HandleAppVersionOutOfDate(remoteInfo, callback)) {
					return;
				}
				
				// Check DLC version
				if(HandleDlcVersionOutOfDate(remoteInfo, callback)) {
					return;
				}
				
				// The remote bytes are written only after every blocking check has passed.
				LocalBlobStore.CompressedContents = Convert.FromBase64String(content);
				LocalBlobStore.WriteContentsToLocalStorageImmediate();
			} else {
				// Report an error or a success with no content depending on the value of treatNoContentAsAnError.
				if (result == StorageResult.Success) {
					LogVerbose("DownloadOnly: No content (but call was successful).");
					// A successful call with no blob means nothing exists remotely. Callers choose
					// whether that counts as Downloaded or as an error.
					if (treatNoContentAsAnError) { result = StorageResult.OperationFailure; }
				} else {
					LogError("DownloadOnly: Failure.");
				}
				string newCAS = string.Empty;
				if (MobileStorageManager.Instance != null) {
					newCAS = MobileStorageManager.Instance.GetCAS (PlayerId, BlobType);
				}
				if (oldCAS != newCAS) {
					SVDebugLog.SplunkLog("DownloadOnly: Preventing a rollback with result " + result, "RollbackPrevented", string.Empty, false);
				}
				// With no content received, the CAS is dropped either way, so the next upload must
				// go through conflict handling instead of overwriting the remote copy.
				InvalidateCASAndIdTracker();
			}
			
			// Invoke callback.
			OperationComplete(callback, result == StorageResult.Success ? SyncResult.Downloaded : SyncResult.StorageError, null);
		});
	}

	public void UploadOnly(bool ignoreCasFailures, SyncResultHandler callback) {
		UploadBlob_Internal((uploadResult) => {
			switch(uploadResult) {
			case StorageResult.Success:
				LogVerbose("UploadOnly: Success.");
				OperationComplete(callback, SyncResult.Uploaded, null);
				break;
			case StorageResult.OperationFailure:
				
				if(ignoreCasFailures) {
					LogVerbose("UploadOnly: Ignoring failure by downloading blob to refresh local CAS.");
					DownloadBlob_Internal((downloadResult, content) => {
						if(downloadResult == StorageResult.Success) {
							// The download stores the current remote CAS, so the retried upload
							// overwrites the remote blob. Retries continue until the upload
							// succeeds or a download fails.
							UploadOnly(ignoreCasFailures, callback);
						} else {
							LogError("UploadOnly: Failed to download blob.  Bailing out.");
							this.OperationComplete(callback, SyncResult.StorageError, null);
						}
					});
				} else {
					LogError("UploadOnly: Failure.");
					OperationComplete(callback, SyncResult.StorageError, null);
				}
				break;
			case StorageResult.ServiceFailure:
				LogVerbose("UploadOnly: Service Failure.  Bailing out.");
				OperationComplete(callback, SyncResult.StorageError, null);
				break;
			}
		});
	}

	// Downloads a blob as a string.
	private void DownloadBlob_Internal(DownloadResultHandler callback) {
		MobileStorageManager.Instance.GetBlob (
			BlobType,
			PlayerId,
			(targetIds, blobDataResponse) => {
				// blobDataResponse is a dictionary in this format:
				// { blobType: { playerId: { "value":{"data":{"blob": <BlobAsString> }}, "status_code": <StatusCodeAsString> } } }
				bool success;
				string status_code;

				string blobAsString = DecodeStorageResponse(blobDataResponse, out status_code);
				
				// A "not found" status counts as success with a null blob, so first-time players
				// can download without an error.
				if (status_code == WellezoConstants.StorageStatusCodeFailure) {
					// No blob exists yet for this player.  That's fine.
					LogVerboseWarning("DownloadBlob_Internal: Blob does not exist yet.");
					success = true;
				} else if (status_code == null || blobAsString == null) {
					// The dictionary did not contain the field we need.
					LogError("DownloadBlob_Internal: Blob response did not contain the expected fields.");
					success = false;
				} else {
					// Record the status code.
					success = true;
				}

				if (callback != null) {
					callback(success ? StorageResult.Success : StorageResult.OperationFailure, blobAsString);
				}
			},
			(error, errorMessage) => {
				LogError ("Download response error: (\"" + error + "\", \"" + errorMessage + "\")");
				bool blobDoesNotExist = false;
				if (error == WellezoConstants.StorageStatusCodeFailure) {
					blobDoesNotExist = true;
				} else if (error == WellezoConstants.StorageStatusCodeFailureAuth) {
					LogError ("Auth Error");
				}
				
				if (callback != null) {
					// A failure error from the transport also means "no blob yet". Every other
					// error, auth included, is a service failure that allows a retry.
					callback(blobDoesNotExist ? StorageResult.Success : StorageResult.ServiceFailure, null);
				}
			}
		);
	}

	// Uploads a blob as a string.
	private void UploadBlob_Internal(string content, UploadResultHandler callback) {
		MobileStorageManager.Instance.SaveBlob (
			BlobType, 
			content, 
			PlayerId,
			(targetIds, blobDataResponse) => {
				// blobDataResponse is a dictionary in this format:
				// { blobType: { playerId: { "value":{"data":{"blob": <BlobAsString> }}, "status_code": <StatusCodeAsString> } } }
				string status_code;
				DecodeStorageResponse(blobDataResponse, out status_code);
				// Any status other than the failure code counts as accepted. A missing status is
				// treated as a CAS rejection.
				bool success = status_code != null && status_code != WellezoConstants.StorageStatusCodeFailure;
				
				if (callback != null) {
					callback(success ? StorageResult.Success : StorageResult.OperationFailure);
				}
			},
			(error, errorMessage) => {
				LogError ("Upload response error: (\"" + error + "\", \"" + errorMessage + "\")");
				if (callback != null) {
					callback (StorageResult.ServiceFailure);
				}
			},
			extraHeaders,
			0);
		// Clear runs right after SaveBlob is issued, so the headers must already be consumed by
		// then. They are not kept for retries.
		extraHeaders.Clear();
	}

	private void UploadBlob_Internal(UploadResultHandler callback) {
		if (this == null) { return; }

		if (LocalBlobStore == null || LocalBlobStore.CompressedContents == null) {
			LogError("UploadBlob_Internal was called when CompressedContents == null.");
			if (callback != null) {
				callback(StorageResult.ServiceFailure);
			}
			return;
		}

		string contentAsString = System.Convert.ToBase64String(LocalBlobStore.CompressedContents);
		UploadBlob_Internal(contentAsString, callback);
	}
	
	public void AddHeader(string key, string value) {
		if(!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value)) {
			// Dictionary.Add throws if the same key is added twice before the next upload clears
			// it.
			extraHeaders.Add(key, value);
		}
	}
	#region Help

	// Checks for byte-for-byte equivalence.
	private static bool BinaryMatch(byte[] bytes1, byte[] bytes2) {
		// Identical references, including two nulls, match.
		if (bytes1 == bytes2) { return true; }
		if (bytes1 == null || bytes2 == null || bytes1.Length != bytes2.Length) { return false; }
		for (int i = 0, count = bytes1.Length; i < count; ++i) {
			if (bytes1[i] != bytes2[i]) { return false; }
		}
		return true;
	}
	
	// Reads a single string from a compressed byte blob. It always returns something valid.
	private static string GetJsonFromCompressedBlob(byte[] compressedContents) {
		try {
			byte[] bytes = SVZip.ConvertBytesZlib(compressedContents, CompressionMode.Decompress);
			// Empty or undecodable input yields "{}", so callers always get parseable JSON, and
			// the loaders then report failure for the missing "MetaData".
			if (bytes == null || bytes.Length == 0) { return "{}"; }
			
			return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
		} catch(System.Exception) {
			return "{}";
		}
	}

	private string DecodeStorageResponse(IDictionary blobDataResponse, out string status_code) {
		// Decodes a standard response from our server-side cloud storage in the form:
		// { blobType: { playerId: { "value":{"data":{"blob": <BlobAsString> }}, "status_code": <StatusCodeAsString> } } }
		object[] nestedData = GetNestedData(blobDataResponse, BlobType, PlayerId, "status_code");
		// The blob sits under "value" in the playerId entry (index 1 of the outer lookup). If that
		// entry is missing, the cast yields null and the blob comes back null.
		object[] nestedBlobData = GetNestedData(nestedData[1] as IDictionary, "value", "data", "blob");
		string blobDataString = nestedBlobData[2] as string;
		// Index 2 is the "status_code" string next to "value". It is null whenever any earlier
		// level of the response was absent.
		status_code = nestedData[2] as string;

		return blobDataString;
	}
	
	private static object[] GetNestedData(IDictionary topLevel, params string[] nestedKeys) {
		// Gets nested data from a dictionary and returns the values in an array.  If any elements are missing,
		// null is returned at that step and all subsequent steps.
		
		var result = new object[nestedKeys.Length];
		IDictionary currentData = topLevel;
		// The loop stops at the first missing key, null value or non-dictionary value. Every later
		// slot keeps its default null, so callers can index the result without bounds checks.
		for (int i = 0; i < nestedKeys.Length && currentData != null; ++i) {
			if (nestedKeys[i] == null) { break; }
			if (!currentData.Contains(nestedKeys[i])) { break; }
			object value = currentData[nestedKeys[i]];
			if (value == null) { break; }
			result[i] = value;
			currentData = value as IDictionary;
		}
		return result;
	}
	#endregion
}
