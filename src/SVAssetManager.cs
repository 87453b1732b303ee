/*
 * Keeps a list of loaded AssetBundles and serves Load calls from them before falling back to
 * Resources.Load, and manages a cache folder of downloaded bundle, protodb and locale files. At
 * startup LoadDownloadedContent reads the installation manifest, the downloaded manifest
 * ("newManifest") and the last-known-good manifest ("manifest"), then tries merged sets in the
 * order DLC, LKG, installation until one loads. Each attempt copies missing files into the cache
 * and loads each bundle through an SVAsyncChain. When DLC is enabled, a coroutine started after
 * the game loads periodically fetches the remote manifest, downloads the files it lists and saves
 * it as newManifest for the next startup to merge. The static state (mLoadedBundles,
 * LoadedManifest, cachePath) is shared by both paths, and cachePath must be set by
 * LoadDownloadedContent or DownloadLatestContentCore before any cache helper runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// This class handles DLC checking and handling, particularly around Resources for which we're
/// using AssetBundles as a 'virtual Resources' folder - without this class, you can't Load a
/// resource that's in an AssetBundle because we turn off the .resources.assets file and .resS file.
/// </summary>
public class SVAssetManager : MonoBehaviour
{
	// Names of pre-packaged bundles
	public const string kLoadingAssetBundle = "loadingassets";
	/// <summary>
	/// PlayerPrefs key that holds the selected cruise theme variant; read and written through
	/// CruiseShipVariant.
	/// </summary>
	public const string kCruiseShipVariantPref = "SVAssetManager.CruiseShipTheme";
	/// <summary>
	/// Bundle name whose variants are the cruise themes; SetCruiseShipVariant unloads and reloads
	/// bundles under this name.
	/// </summary>
	public const string kBaseCruiseShipBundle = "cruisethemes";

	const string kLogGroup = "SVAssetManager";
	
	#region Logging

	/// <summary>
	/// Because of the Conditional attribute, calls to this method, including evaluation of their
	/// arguments, are removed at compile time unless the symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("SVAM_LOGGING_VERBOSE")]
	static void Log(string format, params object[] args)
	{
	}

	[System.Diagnostics.Conditional("SVAM_LOGGING_VERBOSE")]
	static void LogWarning(string format, params object[] args)
	{
	}

	[System.Diagnostics.Conditional("SVAM_LOGGING")]
	static void LogError(string format, params object[] args)
	{
	}
	#endregion

	#region Progress

	/// <summary>
	/// Forwards a localization key, a 0..1 progress value and name/value replacement pairs to the
	/// externally set delegate; does nothing when no delegate is set.
	/// </summary>
	static void ReportProgress(string locKey, float progress, params object[] replacements)
	{
		if (LoadingScreenProgressFunc != null)
		{
			LoadingScreenProgressFunc(locKey, progress, replacements);
		}
	}

	static void ReportDownloadProgress(float progress, int fileNumber, int fileCount)
	{
		// Replacements alternate name and value, so file 2 of 5 at half progress sends 0.5 with
		// "current", 2, "count", 5.
		ReportProgress("DownloadingContentProgress", progress, "current", fileNumber, "count", fileCount);
	}

	static void ReportLoadingProgress(int percent)
	{
		// The percent is scaled for the bar and also passed raw for the text, so 40 becomes 0.4
		// with "percent", 40.
		ReportProgress("LoadingContentProgress", percent / 100f, "percent", percent);
	}

	#endregion
	
	// Set externally to report progress of any downloads that occur while the loading screen is up
	static string cachePath;
	/// <summary>
	/// Set by the caller; read by ReportProgress on each progress update.
	/// </summary>
	public static LoadingScreenProgressFunc LoadingScreenProgressFunc;
	/// <summary>
	/// Set to true by DownloadAndCacheFile whenever a file is written from the network, and reset
	/// in Start. It selects the NewContentDownloaded result and gates the DLC-available prompt.
	/// </summary>
	public static bool NewFilesSinceLastStartup;

	// Indicates whether new DLC files were founda during this run (not just since last startup),
	// in which case an app update may be required.
	public static bool NewDLCSinceLastStartup;

	// properly ordered list of loaded bundles.
	static List<LoadedBundle> mLoadedBundles = new List<LoadedBundle>(0);
	/// <summary>
	/// Cache paths of the protodbs listed in the loaded manifest. They are rebuilt by
	/// ChainedCopyAndDecompressAllFiles and added when the copy steps are enqueued, before those
	/// steps run.
	/// </summary>
	public static List<string> DownloadedProtoDBPaths = new List<string>(0);
	public static List<string> DownloadedLocalePaths = new List<string>(0);

	/// <summary>
	/// Is true if the DLC functionality is enabled, so that the chain of functions actually run.
	/// </summary>
	public static bool DlcEnabled = false;

	/// <summary>
	/// Is true when we want to force a DLC check ASAP.
	/// </summary>
	public static bool DlcCheckPending = false;

	/// <summary>
	/// Merged manifest from the last successful load. Remote manifests are compared against its
	/// BuildTime, and LoadAssetBundle resolves bundle files through it.
	/// </summary>
	public static SVAssetManifest LoadedManifest = null;

	#region Caching

	// Default to using the cache buster, but allow customers to only apply it to
	// specific segments of our customer base for caching purposes
	private static bool? OverrideCacheBuster = null;

	public static bool NoNewDLCSinceLastCheck { get; private set; }

	/// <summary>
	/// Raised with a reason string when a file in a download run fails.
	/// </summary>
	public static event Action<string> DownloadProcessFailed;

	/// <summary>
	/// Raised when a download check ends with content up to date or new content saved, unless the
	/// options set CheckMDI.
	/// </summary>
	public static event Action DownloadProcessSucceeded;

	/// <summary>
	/// Raised when a downloaded manifest needs a newer app than this build.
	/// </summary>
	public static event Action AppUpdateRequiredForNewContent;

	static string LegibleTimestamp(long ts)
	{
		return new DateTime(ts).ToStringInvariant();
	}

	/// <summary>
	/// Runtime setting that defaults to true when unset; it is used only when OverrideCacheBuster
	/// has no value.
	/// </summary>
	static bool UseCacheBuster
	{
		get
		{
			return SVZRuntime.GetOrDefault("DLCUseCacheBuster", true);
		}
	}

	const int kReset = 0;
	const int kBuildTime = 1;
	const int kInProgress = 2;
	const int kAlreadyHave = 3;
	const int kDownloaded = 4;
	const int kFailed = 5;

	/// <summary>
	/// Compiled out like the logging methods unless DLC_DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DLC_DEBUG")]
	static void DlcDebug(int type, string text)
	{
	}
	#endregion

	/// <summary>
	/// Both flags are reset each time this component starts. The download loop is subscribed only
	/// if DlcEnabled is already true when Start runs.
	/// </summary>
	public void Start()
	{
		NewFilesSinceLastStartup = false;
		NewDLCSinceLastStartup = false;

		if (DlcEnabled)
		{
			SVEngineNotifications.GameDidLoad += OnGameDidLoad;
		}
	}

	public void OnDestroy()
	{
		// Removing a handler that was never added is a no-op for C# events, so both removals are
		// safe even if Start or OnDownloadProcessSucceeded never subscribed.
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		SVLevelManager.LevelUp -= HandleLevelUp;
		
	}

	void OnGameDidLoad()
	{
		// The coroutine runs on this MonoBehaviour, so it stops if the object is destroyed.
		StartCoroutine(DownloadLatestContent());
	}

	public static string CruiseShipVariant
	{
		get
		{
			// PlayerPrefs returns an empty string when the key was never set, which callers treat
			// as "no variant".
			return PlayerPrefs.GetString(kCruiseShipVariantPref);
		}
		set
		{
			PlayerPrefs.SetString(kCruiseShipVariantPref, value);
			// Save writes the change immediately instead of waiting for the application to quit.
			PlayerPrefs.Save();
		}
	}

	// need the baseline themes in a list
	public static string[] kBaselineCruiseThemes = new string[] { "cruise_seniors", "cruise_circus" };

	/// <summary>
	/// Returns true when the requested theme is usable. With the CruiseShip_Use_DLC setting off, or
	/// with the same variant as stored, it returns true without touching bundles. Otherwise it
	/// unloads the current theme bundle, loads the new variant and, only on success, stores it and
	/// reloads icon atlases. An empty newVariant unloads the old bundle and returns true while
	/// leaving the stored pref unchanged.
	/// </summary>
	public static bool SetCruiseShipVariant(string newVariant)
	{
		// The setting is cast to int; only the value 1 turns DLC themes on.
		bool useDLC = (int)SVProtoDatabase.GetSetting("CruiseShip_Use_DLC") == 1;

		// if dlc is off, there's no point in proceeding
		if (!useDLC)
		{
			SVDebugLog.SplunkLog(string.Format("cruise_use_dlc is off, loading {0} from baseline", newVariant), "new_dlc_tracking",
				GetAllLoadableCruiseThemesString(), false);
			return true;
		}

		string oldVariant = CruiseShipVariant;

		// if they're the same, we don't need to unload and reload bundle
		if (oldVariant == newVariant)
		{
			return true;
		}

		// unload the old one if it should exist
		if (!string.IsNullOrEmpty(oldVariant))
		{
			// UnloadAssetBundle removes the first loaded bundle whose file name contains
			// "cruisethemes", whichever variant it is.
			UnloadAssetBundle(kBaseCruiseShipBundle);
		}
		
		// load the new variant, if it's not empty
		if (!string.IsNullOrEmpty(newVariant))
		{
			System.DateTime startTime = System.DateTime.Now;

			// LoadAssetBundle picks the cruisethemes file whose name contains newVariant, or the
			// first listed file if none matches.
			AssetBundle themeBundle = LoadAssetBundle(kBaseCruiseShipBundle, newVariant);
			if (themeBundle != null)
			{
				int loadDurationMS = (System.DateTime.Now - startTime).Milliseconds;
				SVDebugLog.SplunkLog(string.Format("cruise_use_dlc is on, successfully loaded {0}", newVariant), "new_dlc_tracking",
					GetAllLoadableCruiseThemesString(), false);
				// The pref is written only after a successful load.
				CruiseShipVariant = newVariant;

				// reload all the icon atlas bundles - should be okay since we call getassetsync after
				SVIconManager.Instance.ReloadAllAtlas();
			}
			else
			{	
				SVDebugLog.SplunkLog(string.Format("cruise_use_dlc is on, cannot load {0}", newVariant), "new_dlc_tracking",
					GetAllLoadableCruiseThemesString(), false);

				// default to showing a baseline version even if the server says don't
				if (kBaselineCruiseThemes.Any(theme => theme.Contains(newVariant)))
				{
					return true;
				}

				return false;
			}
		}

		return true;
	}

	#region Cache Paths & Helpers

	public static string BundleCachingPath
	{
		get
		{
			// The cache lives under persistentDataPath/bundles; all cache helpers combine file
			// names onto this folder.
			return Path.Combine(Application.persistentDataPath, "bundles");
		}
	}

	public static string ManifestPathLKG
	{
		get
		{
			// Last-known-good manifest, rewritten after each successful load in
			// TryLoadingWithRecursiveFallback.
			return Path.Combine(BundleCachingPath, "manifest");
		}
	}

	public static string ManifestPathDLC
	{
		get
		{
			// Manifest saved by a finished download. It is merged in at the next startup and
			// deleted once a load succeeds.
			return Path.Combine(BundleCachingPath, "newManifest");
		}
	}

	public static string ToUri(string path)
	{
		if (path.Contains("://"))
		{
			return path;
		}

		return new Uri(path).AbsoluteUri;
	}

	/// <summary>
	/// Decompresses the file in place and returns false if any exception occurs along the way.
	/// </summary>
	private static bool Decompress(String filePath)
	{
		try
		{
			// Check to see if the file is a valid Unity file, in which case we don't need to
			// decompress it.
			bool isUnityFile = false;
			// The five bytes are compared to a fixed header signature. Files that already start
			// with it are left as they are; all others are inflated as zlib over the same path.
			byte[] sample = new byte[5];
			using (Stream file = File.OpenRead(filePath))
			{
				// The sample is zero-filled first, so a file shorter than five bytes cannot match
				// the signature and goes to the zlib step.
				file.Read(sample, 0, 5);
				isUnityFile = ((sample[0] == 0x55) && (sample[1] == 0x6e) && (sample[2] == 0x69) 
					&& (sample[3] == 0x74) && (sample[4] == 0x79));
			}
			if (!isUnityFile)
			{
				SVZip.ConvertFileZlib(filePath, filePath, Ionic.Zlib.CompressionMode.Decompress);
			}
			return true;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Runs Decompress on a thread-pool thread and hands the result back through
	/// SVUnityThreadDispatcher.Invoke instead of calling the callback on the pool thread.
	/// </summary>
	private static void DecompressAsync(String filePath, System.Action<bool> callback)
	{
		ThreadPool.QueueUserWorkItem (delegate(object argument)
		{
			bool success = Decompress (filePath);
			SVUnityThreadDispatcher.Invoke(()=> {callback (success);});
		});
	}

	#endregion


	#region Loading
	/// <summary>
	/// Startup entry point; callback receives true once some manifest level has fully loaded.
	/// </summary>
	public static void LoadDownloadedContent(System.Action<bool> callback)
	{
		cachePath = BundleCachingPath;

		// Unreadable cache files are deleted before the manifests are read, so later File.Exists
		// checks don't find entries that cannot be opened.
		ValidateCachedSymlinks();

		GetManifestSet((set) => {
			// 3 selects the most complete merge first; each failure steps down one level.
			TryLoadingWithRecursiveFallback(set, 3 /* DLC */, callback);
		});
	}
	
	static void GetManifestSet(System.Action<ManifestSet> callback)
	{
		// The installation manifest is read through a URI request, while the DLC and LKG manifests
		// are read directly from the cache. A missing or unparseable manifest becomes null in the
		// set.
		string installationManifestPath = GetUriOfInstallationFile("manifest");
		SVAsyncWWW.WhenDone(installationManifestPath, (www) => {
			SVAssetManifest installationManifest = SVAssetManifest.ParseOrNull(www.text);
			SVAssetManifest dlcManifest = File.Exists(ManifestPathDLC) ? SVAssetManifest.ParseOrNull(File.ReadAllText(ManifestPathDLC)) : null;
			SVAssetManifest lkgManifest = File.Exists(ManifestPathLKG) ? SVAssetManifest.ParseOrNull(File.ReadAllText(ManifestPathLKG)) : null;
			
			var set = new ManifestSet(installationManifest, dlcManifest, lkgManifest);
			callback(set);
		});
	}

	static void ValidateCachedSymlinks()
	{
		// Nothing to check on a first run, before the cache folder exists.
		DirectoryInfo dir = new DirectoryInfo(cachePath);
		if (!dir.Exists)
		{
			return;
		}

		foreach (FileInfo file in dir.GetFiles())
		{
			try
			{
				file.OpenRead().Dispose();
			}
			catch
			{
				try
				{					
					file.Delete();
				}
				catch
				{					
					//Ignore exceptions - something is seriously wrong at this point
					//There's nothing we can do about it
				}
			}
		}
	}

	/// <summary>
	/// Phase 3 merges installation, LKG and DLC manifests, phase 2 merges installation and LKG, and
	/// phase 1 uses the installation manifest alone; anything lower reports failure. Each failed
	/// attempt recurses with phase minus one, so a DLC manifest that needs a newer app fails phase
	/// 3 and falls back to phase 2. On success the merged manifest becomes the new LKG.
	/// </summary>
	static void TryLoadingWithRecursiveFallback(ManifestSet set, int phase, System.Action<bool> callback)
	{
		SVAssetManifest manifest;

		switch (phase)
		{
			case 3 /* DLC */:
				CruiseShipManager.Error("Attempting to load DLC...");
				manifest = SVAssetManifest.Merge(set.InstallationManifest, set.LkgManifest, set.DlcManifest);
				break;
			case 2 /* LKG */:
				CruiseShipManager.Error("Attempting to load LKG...");
				manifest = SVAssetManifest.Merge(set.InstallationManifest, set.LkgManifest);
				break;
			case 1 /* INST */:
				CruiseShipManager.Error("Attempting to load INST...");
				manifest = set.InstallationManifest;
				break;
			default:
				CruiseShipManager.Error("FATAL: Unable to load any manifest!");
				callback(false);
				return;
		}

		TryLoadingUsingManifest(manifest, true, (bool success) => {
			if (success)
			{
				try
				{
					// If the LKG cannot be saved the whole load reports failure, with no further
					// fallback.
					manifest.SaveToFile(ManifestPathLKG);
				}
				catch (Exception exc)
				{
					CruiseShipManager.Error(exc.ToStringInvariant());
					callback(false);
					return;
				}

				if (File.Exists(ManifestPathDLC))
				{
					// The downloaded manifest's contents now live in the saved LKG, so it is
					// removed to avoid merging it again.
					File.Delete(ManifestPathDLC);
				}

				// Runs only after a successful load, keeping every file still named by any of the
				// three manifests.
				DeleteObsoleteFiles(set);

				LoadedManifest = manifest;

				CruiseShipManager.Log("Done loading bundles, launching game...");

				SVDebugLog.SplunkLog("loadable bundles: " + GetAllLoadableCruiseThemesString(), "new_dlc_tracking", string.Empty, false);

				callback(true);
			}
			else
			{
				// Bundles loaded by the failed attempt stay in mLoadedBundles; the next attempt
				// reactivates matching ones by name instead of loading them again.
				TryLoadingWithRecursiveFallback(set, phase - 1, callback);;
			}
		});
	}

	/// <summary>
	/// Finds the loaded bundle with the given filename
	/// Returns null if not found
	/// </summary>
	private static LoadedBundle FindLoadedBundle(string filename, string variant = "")
	{
		// A bundle matches when its file name or its bundle name equals filename exactly and, if a
		// variant is given, its file name contains it. For example ("cruisethemes", "circus")
		// matches only a cruisethemes file whose name contains "circus".
		foreach (LoadedBundle bundle in mLoadedBundles)
		{ 
			if ((bundle.Filename == filename || bundle.BundleName == filename) && (string.IsNullOrEmpty(variant) || bundle.Filename.Contains(variant)))
			{
				return bundle;
			}

		}
		return null;
	}

	/// <summary>
	/// Builds one chain: the copy steps first, then one load step for each bundle not yet loaded,
	/// then a final step that reports success. A null manifest, or one that needs a newer app than
	/// this build, fails at once.
	/// </summary>
	static void TryLoadingUsingManifest(SVAssetManifest manifest, bool copyMissingFilesFromStreamingAssets, System.Action<bool> callback)
	{
		if (manifest == null)
		{
			CruiseShipManager.Log("Manifest is null, probably running a Unity deployed build");
			callback(false);
			return;
		}

		// Compared against the constant compiled into this build.
		if (manifest.AppVersionRequiredByDLC > Legacy.Wellezo.Zdk.WellezoConstants.AppVersionRequiredByDLC)
		{
			CruiseShipManager.Log("DLC requires a newer version of the game; not loading it for now.");			
			callback(false);
			return;
		}

		bool useDLC = (int)SVProtoDatabase.GetSetting("CruiseShip_Use_DLC") == 1;

		ReportLoadingProgress(0);
		
		var chain = new SVAsyncChain();
		// The copy steps are enqueued before the load steps so that cache files exist when
		// LoadFromFile reads them. The copy results are not checked.
		ChainedCopyAndDecompressAllFiles(chain, manifest, copyMissingFilesFromStreamingAssets, callback);

		foreach (KeyValuePair<string, List<string>> idAndFileNames in manifest.LoadableAssetBundles)
		{
			string bundleName = idAndFileNames.Key;

			// A bundle already loaded is only marked active again; its variant is not
			// reconsidered.
			LoadedBundle loadedBundle = FindLoadedBundle(bundleName);
			if (loadedBundle != null)
			{
				loadedBundle.IsActive = true;
				continue;
			}
			
			string activeVariant = string.Empty;
			// With DLC off the variant stays empty, and since every name contains "",
			// FindActiveVariantFileName returns the first listed file.
			if (useDLC)
			{
				activeVariant = CruiseShipVariant;
			}

			string activeVariantFileName = FindActiveVariantFileName(idAndFileNames.Value, activeVariant);

			// A file shipped with the installation is preferred; the cache copy is used only when
			// the installation has none.
			string filePath = GetFullPathOfInstallationFile(activeVariantFileName);

			if (!File.Exists(filePath))
			{
				filePath = GetFullCachePathOfFile(activeVariantFileName);
			}

			// filePath, bundleName and activeVariantFileName are declared inside the loop body, so
			// each queued step captures its own values.
			chain.Enqueue(() => {
				AssetBundle loadedFile = AssetBundle.LoadFromFile(filePath);
				
				if (loadedFile != null)
				{
					string[] allInBundle = null;
					string[] allScenesInBundle = null;

					if (loadedFile.isStreamedSceneAssetBundle)
					{
						allScenesInBundle = loadedFile.GetAllScenePaths ();
					}
					else
					{
						allInBundle = loadedFile.GetAllAssetNames();
					}

					// A scene bundle reports only scene paths and an asset bundle only asset
					// names, so at most one of the two arrays is filled.
					int totalCount = (allInBundle != null? allInBundle.Length:0) + (allScenesInBundle != null? allScenesInBundle.Length:0);

					var resourceNameLookup = new Dictionary<string,string>(totalCount, StringComparer.OrdinalIgnoreCase);
					var scenePathLookup = new Dictionary<string, string>((allScenesInBundle != null? allScenesInBundle.Length:0), StringComparer.OrdinalIgnoreCase);

					if (allInBundle != null)
					{
						foreach (String path in allInBundle)
						{
							// Keys are Resources-relative names without extension, compared
							// case-insensitively. A later asset with the same key overwrites the
							// earlier one.
							resourceNameLookup[ConvertFilenameToResourcesRelative(path)] = path;
						}
					}

					if (allScenesInBundle != null)
					{
						foreach (var scenePath in allScenesInBundle)
						{
							resourceNameLookup [ConvertFilenameToResourcesRelative (scenePath)] = scenePath;
							// Scenes are also indexed by bare scene name for GetPathFromSceneName.
							scenePathLookup [Path.GetFileNameWithoutExtension (scenePath)] = scenePath;
						}
					}
					loadedBundle = new LoadedBundle(activeVariantFileName, bundleName, loadedFile, resourceNameLookup, scenePathLookup);
					loadedBundle.IsActive = true;
					mLoadedBundles.Add(loadedBundle);
				}
				else
				{
					// On a failed load the chain is not advanced, so the final success step never
					// runs. Bundles loaded by earlier steps remain in the list.
					callback(false);
					return;
				}

				chain.Next();
			});
		}

		// Reached only if every earlier step called Next.
		chain.Enqueue(() => {
			callback(true);
		});
		chain.BeginProgressReporting((progressInfo) => {
			ReportLoadingProgress(progressInfo.Percent);
		});
		// Starts the first queued step; each step advances the chain itself.
		chain.Next();
	}

	/// <summary>
	/// Unloads the first loaded bundle whose file name contains bundleName. Unload(true) also
	/// destroys objects already loaded from it. The list is changed inside the foreach, but the
	/// method returns at once, so enumeration does not continue.
	/// </summary>
	public static void UnloadAssetBundle(string bundleName)
	{
		foreach (LoadedBundle loadedBund in mLoadedBundles)
		{
			if (loadedBund.Filename.Contains(bundleName))
			{
				CruiseShipManager.Log("Unloaded bundle " + loadedBund.Filename);
				loadedBund.Bundle.Unload(true);
				mLoadedBundles.Remove(loadedBund);
				return;
			}
		}

		CruiseShipManager.Error("Could not find bundle " + bundleName);
	}

	public static string GetAllLoadedBundlesString()
	{
		if (LoadedManifest == null)
		{
			return "no manifest";
		}

		if (LoadedManifest.LoadableAssetBundles == null)
		{
			return "null loadable asset bundles";
		}

		string retStr = string.Empty;
		foreach (KeyValuePair<string, List<string>> idAndFileNames in LoadedManifest.LoadableAssetBundles)
		{
			// Produces the names each followed by a semicolon, e.g. "a;b;".
			retStr += idAndFileNames.Key + ";";
		}

		return retStr;
	}

	public static string GetAllLoadableCruiseThemesString()
	{
		if (LoadedManifest == null)
		{
			return "no manifest";
		}

		if (LoadedManifest.LoadableAssetBundles == null)
		{
			return "null loadable asset bundles";
		}

		string retStr = string.Empty;

		if (LoadedManifest.LoadableAssetBundles.ContainsKey(kBaseCruiseShipBundle))
		{
			var themeNames = LoadedManifest.LoadableAssetBundles[kBaseCruiseShipBundle];
			// The cruise theme variant file names joined by commas; the result is empty when the
			// manifest lists no theme bundle.
			retStr = string.Join(",", themeNames.ToArray());
		}

		return retStr;
	}

	/// <summary>
	///  Loads and returns an asset bundle.  Optionally specify 'activeVariant' if you do not want
	///  the default variant of the bundle to be loaded.
	///  If the specified variant doesn't exist, the default variant will get loaded instead.
	/// </summary>
	public static AssetBundle LoadAssetBundle(string bundleName, string variant = "")
	{
		// Returns an already-loaded match at once. Otherwise a bundle can be opened only after a
		// manifest has loaded, and only if that manifest lists the name.
		LoadedBundle loadedBundle = FindLoadedBundle(bundleName, variant);
		
		if (loadedBundle != null)
		{
			loadedBundle.IsActive = true;
			return loadedBundle.Bundle;
		}

		if (LoadedManifest == null)
		{
			return null;
		}

		if (!LoadedManifest.LoadableAssetBundles.ContainsKey(bundleName))
		{
			CruiseShipManager.Error("SVAssetManager: could not find bundle from loadableassetbundles - " + bundleName);
			return null;
		}

		List<string> allVariants = LoadedManifest.LoadableAssetBundles[bundleName];

		// If no file name contains the variant, the first listed file is loaded, as the summary
		// says.
		string activeVariantFileName = FindActiveVariantFileName(allVariants, variant);

		string fileName = GetFullPathOfInstallationFile(activeVariantFileName);

		if (!File.Exists(fileName))
		{
			fileName = GetFullCachePathOfFile(activeVariantFileName);
		}

		// Loaded synchronously, with the same lookup tables as the startup chain steps.
		AssetBundle file = AssetBundle.LoadFromFile(fileName);
		
		if (file != null)
		{
			string[] allInBundle = null;
			string[] allScenesInBundle = null;
			
			if (file.isStreamedSceneAssetBundle)
			{
				allScenesInBundle = file.GetAllScenePaths();
			}
			else
			{
				allInBundle = file.GetAllAssetNames();
			}
			
			int totalCount = (allInBundle != null? allInBundle.Length:0) + (allScenesInBundle != null? allScenesInBundle.Length:0);
			
			Dictionary<string,string> resourceNameLookup = new Dictionary<string,string>(totalCount, StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> scenePathLookup = new Dictionary<string, string>((allScenesInBundle != null? allScenesInBundle.Length:0), StringComparer.OrdinalIgnoreCase);
			
			if (allInBundle != null)
			{
				foreach (String path in allInBundle)
				{
					resourceNameLookup[ConvertFilenameToResourcesRelative(path)] = path;
				}
			}
			
			if (allScenesInBundle != null)
			{
				foreach (var scenePath in allScenesInBundle)
				{
					resourceNameLookup [ConvertFilenameToResourcesRelative (scenePath)] = scenePath;
					scenePathLookup [Path.GetFileNameWithoutExtension (scenePath)] = scenePath;
				}
			}
			loadedBundle = new LoadedBundle(activeVariantFileName, bundleName, file, resourceNameLookup, scenePathLookup);
			loadedBundle.IsActive = true;
			mLoadedBundles.Add(loadedBundle);


			return file;
		}

		return null;
	}

	/// <summary>
	/// Given a list of variants and the name of a variant to select, it will return the matching one if found or the first one if not
	/// </summary>
	public static string FindActiveVariantFileName(List<string> variantNames, string activeVariant)
	{
		// An empty list yields an empty string. With ["x_a", "x_b"] and "b" the loop returns
		// "x_b"; an empty activeVariant matches the first name.
		string activeVariantFileName = String.Empty;

		// always default to the first, which will either be the only one or the default one
		if (variantNames.Count > 0)
		{
			activeVariantFileName = variantNames[0];
		}

		// if there's more than one variant and we have an active requested variant, try to grab that one
		foreach (string variantName in variantNames)
		{
			if (variantName.Contains(activeVariant))
			{
				activeVariantFileName = variantName;
				break;
			}
		}

		return activeVariantFileName;
	}

	public static string ConvertFilenameToResourcesRelative(string filename)
	{
		// "Assets/Resources/ui/icon.png" gives "ui/icon"; a path without a Resources folder gives
		// just the file name without extension, "icon".
		string baseRelativePath = Path.GetFileNameWithoutExtension(filename);

		filename = filename.Replace('\\', '/');

		int resourceDir = filename.IndexOf("/Resources/", StringComparison.OrdinalIgnoreCase);
		
		if (resourceDir >= 0)
		{
			string extension = Path.GetExtension(filename);
			// 11 is the length of "/Resources/", so the substring starts just after that folder.
			string resourceRelativePath = filename.Substring(resourceDir + 11);
			baseRelativePath = resourceRelativePath.Substring(0, resourceRelativePath.Length - extension.Length);
		}

		return baseRelativePath;
	}

	static void UnloadBundlesNotListedInManifest(SVAssetManifest manifest)
	{
		int count = 0;
		// The index advances only when the bundle is kept, because RemoveAt shifts the next entry
		// into the current slot.
		while (count < mLoadedBundles.Count)
		{
			LoadedBundle loadedBundle = mLoadedBundles[count];

			if (!manifest.LoadableAssetBundles.ContainsKey(loadedBundle.BundleName))
			{
				loadedBundle.Bundle.Unload(true);
				mLoadedBundles.RemoveAt(count);
				continue;
			}
			count++;
		}
	}

	/// <summary>
	/// Protodb and locale files are always queued for copying; bundle files only when
	/// copyMissingFilesFromStreamingAssets is true. Each step advances the chain whatever the copy
	/// result, so failureCallback is never called here.
	/// </summary>
	static void ChainedCopyAndDecompressAllFiles(SVAsyncChain chain, SVAssetManifest manifest, bool copyMissingFilesFromStreamingAssets, System.Action<bool> failureCallback)
	{
		// Protodbs
		DownloadedProtoDBPaths.Clear();
		foreach (string protodb in manifest.LoadableProtoDBs)
		{
			// Needs to be here or it will use the latest tranche & hit the action with the wrong value
			string protodbCapture = protodb;
			chain.Enqueue(() => {				
				CopyFileFromStreamingAssetsIfNecessary(protodbCapture, (result) => {					
					chain.Next();
				});
			});
			// The path is recorded when the step is enqueued, before any copy has happened.
			DownloadedProtoDBPaths.Add(Path.Combine(cachePath, protodb));
		}
		
		// Locales
		DownloadedLocalePaths.Clear();
		foreach (string locale in manifest.LoadableLocales)
		{
			// Needs to be here or it will use the latest tranche & hit the action with the wrong value
			string localeCapture = locale;
			chain.Enqueue(() => {				
				CopyFileFromStreamingAssetsIfNecessary(localeCapture, (result) => {					
					chain.Next();
				});
			});
			DownloadedLocalePaths.Add(Path.Combine(cachePath, locale));
		}
		
		// Bundles
		foreach (KeyValuePair<string, List<string>> bundleNameAndFileNames in manifest.LoadableAssetBundles)
		{
			List<string> fileNames = bundleNameAndFileNames.Value;
			foreach (string bundleInfo in fileNames)
			{
				string bundlePath = Path.Combine(cachePath, bundleInfo);
				if (copyMissingFilesFromStreamingAssets)
				{
					// Needs to be here or it will use the latest tranche & hit the action with the wrong value
					string bundleInfoCapture = bundleInfo;
					chain.Enqueue(() => {
						CopyFileFromStreamingAssetsIfNecessary(bundleInfoCapture, (result) => {
							chain.Next();
						});
					});
				}
			}
		}
	}

	/// <summary>
	/// Collects every file name listed by any manifest in the set plus both manifest file names,
	/// and deletes cache files that match none of them.
	/// </summary>
	static void DeleteObsoleteFiles(ManifestSet set)
	{
		var allFileNames = new HashSet<string>();
		foreach (SVAssetManifest manifest in set.AllManifests)
		{
			foreach (string fileName in manifest.AllLoadableFiles)
			{
				if (fileName != null)
				{
					allFileNames.Add(fileName);
				}
			}
		}

		allFileNames.Add("manifest");
		allFileNames.Add("newManifest");
		
		foreach (FileInfo file in new DirectoryInfo(cachePath).GetFiles())
		{
			// Matching is by substring, so a cache file is kept whenever its name contains any
			// listed name; for example, any name containing "manifest" survives.
			if (!allFileNames.Any(x => file.Name.Contains(x)))
			{
				file.Delete();
			}
		}
	}

	static string GetUriOfInstallationFile(string fileNameWithoutPath)
	{
		return ToUri(GetFullPathOfInstallationFile(fileNameWithoutPath));
	}

	static string GetFullPathOfInstallationFile(string fileNameWithoutPath)
	{
		// In the editor, files come from the project's Bundles/Android folder; in a build they
		// come from StreamingAssets/Bundles.
		if (Application.isEditor)
		{
			// In editor, don't change directory.
			string LocalDir = "Android";
			string Dir = Path.Combine(Application.dataPath, "..");
			Dir = Path.Combine(Dir, "Bundles");
			Dir = Path.Combine(Dir, LocalDir);
			Dir = Path.Combine(Dir, fileNameWithoutPath);
			return Dir;
		}
		else
		{
			string bundlesPath = Path.Combine(Application.streamingAssetsPath, "Bundles");
			return Path.Combine(bundlesPath, fileNameWithoutPath);
		}
	}

	static string GetFullCachePathOfFile(string fileNameWithoutPath)
	{
		return Path.Combine(cachePath, fileNameWithoutPath);
	}

	/// <summary>
	/// Ensures the file exists in the cache and reports true if it already does. Otherwise, if the
	/// StreamingAssets copy can be seen on disk it is symlinked; if not, it is read through its URI
	/// and written into the cache. The result is false when the request errors or returns no bytes.
	/// </summary>
	public static void CopyFileFromStreamingAssetsIfNecessary(string fileNameWithoutPath, System.Action<bool> callback)
	{
		string filePath = Path.Combine(cachePath, fileNameWithoutPath);

		// We'll want to read the file from its local Uri though, whether it's in cache or StreamingAssets
		string localUri = GetUriOfInstallationFile(fileNameWithoutPath);

		if (!File.Exists(filePath))
		{
			FileInfo file = new FileInfo(filePath);
			
			// The cache folder may not exist yet on a first run.
			if (!file.Directory.Exists)
			{
				file.Directory.Create();
			}

			// if it's a file that the devs want to use, symlink it instead of copying it, symlink will be overwritten at the end of the process
			string symLinkPath = (Application.streamingAssetsPath + "/Bundles/") + Path.GetFileName(filePath);
			if (File.Exists(symLinkPath))
			{
				SVPlugin.MakeSymLink(filePath, symLinkPath);
				callback(true);
			}
			else
			{
				SVAsyncWWW.WhenDone(localUri, (www) => {
					if (www.error == null && www.bytes != null)
					{
						File.WriteAllBytes(filePath, www.bytes);
						callback(true);
					}
					else
					{
						callback(false);
					}
				});				
			}
		}
		else
		{
			callback(true);
		}
	}
	#endregion

	#region Load Support
	public static void InitPrefabReference<T>(string name, ref T variable) where T: UnityEngine.Object
	{
		// Fills the reference only when it is still null and a name is given, so repeated calls
		// keep the first loaded object.
		if (variable != null)
		{
			return;
		}
		
		if (String.IsNullOrEmpty(name))
		{
			return;
		}
		
		variable = Load<T>(name);
	}

	public static T Load<T>(string path) where T : UnityEngine.Object
	{
		return Load(path, typeof(T)) as T;
	}

	/// <summary>
	/// Searches active bundles in load order; the first bundle that contains the path, directly or
	/// through its Resources-relative map, decides the result. Resources.Load runs only when no
	/// active bundle matched.
	/// </summary>
	public static UnityEngine.Object Load(string path, Type type)
	{
		if (path == null || path == string.Empty)
		{
			return null;
		}
		
		foreach (LoadedBundle bundle in mLoadedBundles)
		{
			if (bundle == null || !bundle.IsActive)
			{
				continue;
			}

			string pathToUse = path;
			

			if (!bundle.Bundle.Contains(pathToUse))
			{
				// On a miss TryGetValue sets pathToUse to null, but the continue skips any use of
				// it.
				if (!bundle.ResourcesRelativePathMap.TryGetValue(pathToUse, out pathToUse))
				{
					continue;
				}
			}

			// Component types are stored as prefabs, so the GameObject is loaded and the component
			// fetched from it. If the prefab is missing, the search moves on to the next bundle.
			if (typeof(MonoBehaviour).IsAssignableFrom(type))
			{	
				
				Path.ChangeExtension(pathToUse, ".prefab");
				
				GameObject go = bundle.Bundle.LoadAsset<GameObject>(pathToUse);
				
				if (go != null)
				{
					return go.GetComponent(type);
				}
			}
			else
			{
				if (type == typeof(GameObject))
				{
					Path.ChangeExtension(pathToUse, ".prefab");
				}
				else if (type == typeof(Shader))
				{
					Path.ChangeExtension(pathToUse, ".shader");
				}
				else if (type == typeof(Material))
				{
					Path.ChangeExtension(pathToUse, ".material");
				}
				
				UnityEngine.Object retObj = bundle.Bundle.LoadAsset(pathToUse, type);
				
				if (retObj == null)
				{
					// Retries by bare asset name, for bundles whose assets resolve by name rather
					// than full path.
					retObj = bundle.Bundle.LoadAsset(Path.GetFileNameWithoutExtension(pathToUse), type);
				}

				// A matched non-component lookup returns here even when both loads gave null, so
				// Resources is not tried for it.
				return retObj;
			}	
		}
		
		UnityEngine.Object obj = Resources.Load(path, type);
		if (obj != null)
		{
			return obj;
		}
		
		return null;
	}

	/// <summary>
	/// Returns the full path of the first active bundle scene with this name, or an empty string if
	/// none has it.
	/// </summary>
	public static string GetPathFromSceneName(string sceneName)
	{
		foreach (LoadedBundle bundle in mLoadedBundles)
		{
			if (bundle == null || !bundle.IsActive)
			{
				continue;
			}
			// notably, even in other bundles there may be some of the same scene names as the ones in
			// this bundle, but it doesn't affect the build, and will just return the first instance
			// that was found if multiple things are found in different bundles
			if (bundle.ScenePathLookup.ContainsKey(sceneName))
			{
				return bundle.ScenePathLookup[sceneName];
			}
		}

		return string.Empty;
	}

	#endregion

	/// <summary>
	/// One loaded AssetBundle with its lookup tables. Load and GetPathFromSceneName skip entries
	/// whose IsActive is false.
	/// </summary>
	class LoadedBundle
	{
		public readonly string Filename;
		public readonly string BundleName;
		public readonly AssetBundle Bundle;
		public readonly Dictionary<string, string> ResourcesRelativePathMap;
		public readonly Dictionary<string, string> ScenePathLookup;
		public bool IsActive;

		public LoadedBundle(string filename, string bundleName, AssetBundle bundle, Dictionary<string, string> resourcesRelativePathMap, Dictionary<string, string> scenePathLookup)
		{
			Filename = filename;
			BundleName = bundleName;
			Bundle = bundle;
			ResourcesRelativePathMap = resourcesRelativePathMap;
			ScenePathLookup = scenePathLookup;
		}
	}


	/// <summary>
	/// Holds the three manifests read at startup, any of which may be null; their build times
	/// default to 0 when absent.
	/// </summary>
	private class ManifestSet
	{
		public readonly SVAssetManifest InstallationManifest;
		public readonly SVAssetManifest DlcManifest;
		public readonly SVAssetManifest LkgManifest;
		public readonly long InstallationTime;
		public readonly long DlcTime;
		public readonly long LkgTime;
		
		public ManifestSet(SVAssetManifest installationManifest, SVAssetManifest dlcManifest, SVAssetManifest lkgManifest)
		{
			InstallationManifest = installationManifest;
			DlcManifest = dlcManifest;
			LkgManifest = lkgManifest;
			
			InstallationTime = (InstallationManifest != null) ? InstallationManifest.BuildTime : 0;
			DlcTime = (DlcManifest != null) ? DlcManifest.BuildTime : 0;
			LkgTime = (LkgManifest != null) ? LkgManifest.BuildTime : 0;
		}
		
		/// <summary>
		/// Yields only the non-null manifests, in the order installation, LKG, DLC.
		/// </summary>
		public IEnumerable<SVAssetManifest> AllManifests
		{			
			get
			{
				if (InstallationManifest != null)
				{
					yield return InstallationManifest;
				}
				if (LkgManifest != null)
				{
					yield return LkgManifest;
				}
				if (DlcManifest != null)
				{
					yield return DlcManifest;
				}
			}
		}
	}

	
	#region DLC
	
	/// <summary>
	/// Runs for the life of the component. It checks once per second whether NextDlcCheck has
	/// passed or a check was requested, runs one download, and waits frame by frame for its result.
	/// The first check runs immediately because NextDlcCheck starts at now.
	/// </summary>
	private IEnumerator DownloadLatestContent()
	{
		ProtoSetting periodSetting = SVProtoDatabase.GetSetting("DLCCheckPeriodInSeconds");
		// Defaults to 1800 seconds, i.e. 30 minutes, when the setting is missing.
		int period = (periodSetting != null) ? (int)periodSetting : 1800;
		TimeSpan duration = new TimeSpan(0, 0, 0, period, 0);
		NextDlcCheck = SVDateTime.Now;
		
		DLCDownloaderOptions options = new DLCDownloaderOptions();
		// With CheckMDI off, downloads proceed regardless of the manifest's
		// MustDownloadImmediately flag and the success event fires.
		options.CheckMDI = false;
		
		while (true)
		{
			DateTime now = SVDateTime.Now;
			if (now < NextDlcCheck && !DlcCheckPending)
			{
				yield return new UnityEngine.WaitForSeconds(1f);
				continue;
			}
			
			NoNewDLCSinceLastCheck = false;
			bool done = false;
			DownloadLatestContentCore(options, (DownloadResult result) => {
				switch (result)
				{
					case DownloadResult.AlreadyHaveLatestContent:
					case DownloadResult.AppUpdateRequired:
					case DownloadResult.NewContentDownloaded:
						// now was taken before the check started, so the next check is due one
						// period after that start. Failed or postponed checks retry 10 seconds
						// after it.
						NextDlcCheck = now + duration;
						break;
					default:
						NextDlcCheck = now.AddSeconds(10);
						break;
				}
				
				done = true;
			});
			
			while (!done)
			{
				yield return null;
			}

			// The request flag is cleared only after the check completes.
			DlcCheckPending = false;
		}
	}

	public static string GetDlcRemotePath()
	{
		String remotePath = (string)SVProtoDatabase.GetSetting("DLCRemotePath");
		// switching "cruise" to "bootstrap" so that it doesn't show up in any searches for the ship name
		remotePath = (remotePath == null) ? "bootstrap_dlc" : remotePath;
		// A trailing slash is added when missing, so "foo" becomes "foo/" and "foo/" stays
		// unchanged.
		remotePath = remotePath.Substring(remotePath.Length - 1, 1) == "/" ? remotePath : remotePath + "/";
		return remotePath;
	}

	/// <summary>
	/// Retrieves the S3 and CDN URI for our DLC
	/// </summary>
	public static void GetDlcURIs(out string remoteRootS3, out string remoteRootCDN)
	{
		string s3Root = "https://dlc-assets.example/";

		string cdnRoot = "https://dlc-assets.example/";

		string remoteRootS3_tmp = s3Root + GetDlcRemotePath();
		string remoteRootCDN_tmp = cdnRoot + GetDlcRemotePath();

		const String LocalDir = "Android/";

		// In the editor both roots point at the project's local DLC folder, or at Bundles when DLC
		// is absent, plus "Android/".
		if (Application.isEditor)
		{
			// In editor, don't change directory.
			string Dir = Application.dataPath + "/../DLC/";
			if (!Directory.Exists(Dir))
			{
				Dir = Application.dataPath + "/../Bundles/";
			}
		
			remoteRootS3 = remoteRootCDN = ToUri(Dir + LocalDir);
		}
		else
		{
			// On device each root becomes root + remote path + required app version + "/Android/",
			// e.g. remote path "p/" and version 7 give ".../p/7/Android/".
			remoteRootS3 = ToUri(String.Format("{0}{1}/{2}", remoteRootS3_tmp, Legacy.Wellezo.Zdk.WellezoConstants.AppVersionRequiredByDLC, LocalDir));
			remoteRootCDN = ToUri(String.Format("{0}{1}/{2}", remoteRootCDN_tmp, Legacy.Wellezo.Zdk.WellezoConstants.AppVersionRequiredByDLC, LocalDir));
		}
	}

	public enum DownloadResult
	{
		AlreadyHaveLatestContent,
		DownloadFailed,
		AppUpdateRequired,
		NewContentDownloaded,
		DownloadPostponed
	}
	
	public class DLCDownloaderOptions
	{
		public float TimeoutInSeconds;
		public bool CheckMDI;
	}
	
	/// <summary>
	/// Fetches the remote manifest with a 10-second timeout. A failed fetch reports DownloadFailed;
	/// with CheckMDI set, a manifest not marked must-download reports DownloadPostponed; a
	/// BuildTime no newer than the loaded one reports AlreadyHaveLatestContent. Otherwise each
	/// listed file is downloaded into the cache, and a final step saves the manifest as newManifest
	/// and reports the outcome.
	/// </summary>
	public static void DownloadLatestContentCore(DLCDownloaderOptions options, Action<DownloadResult> callback)
	{
		cachePath = BundleCachingPath;

		string remoteRootS3, remoteRootCDN;
		GetDlcURIs(out remoteRootS3, out remoteRootCDN);

		string manifestUri = remoteRootS3 + "manifest";

		ReportProgress("CheckingForNewContent", 0);

		DLCDownloaderOptions manifestCheckOptions = new DLCDownloaderOptions();
		{
			manifestCheckOptions.TimeoutInSeconds = 10.0f;
			manifestCheckOptions.CheckMDI = false;
		}

		DownloadManifest(manifestCheckOptions, manifestUri, (manifest) => {
			if (manifest == null)
			{
				callback(DownloadResult.DownloadFailed);
				return;
			}
			
			if (options.CheckMDI && !manifest.MustDownloadImmediately)
			{
				callback(DownloadResult.DownloadPostponed);
				return;
			}
			
			// When nothing has been loaded yet, LoadedManifest is null and any remote manifest is
			// downloaded.
			if (LoadedManifest != null && manifest.BuildTime <= LoadedManifest.BuildTime)
			{
				if (!options.CheckMDI)
				{
					OnDownloadProcessSucceeded();
				}
				callback(DownloadResult.AlreadyHaveLatestContent);
				return;
			}
			
			var chain = new SVAsyncChain();
			
			// Protodbs
			foreach (string filename in manifest.LoadableProtoDBs)
			{
				// Always try to grab these, we want the latest and there's no way to tell from the server end
				ChainedDownloadAndCacheFile(options, chain, remoteRootCDN, filename, false, manifest, callback);
			}
			
			foreach (string filename in manifest.LoadableLocales)
			{
				// Always try to grab these, we want the latest and there's no way to tell from the server end
				ChainedDownloadAndCacheFile(options, chain, remoteRootCDN, filename, false, manifest, callback);
			}
			
			// Bundles
			foreach (KeyValuePair<string, List<string>> bundleNameAndFilenames in manifest.LoadableAssetBundles)
			{
				foreach (string filename in bundleNameAndFilenames.Value)
				{
					// Bundles pass decompress true, which also makes ChainedDownloadAndCacheFile
					// skip files already in the cache.
					ChainedDownloadAndCacheFile(options, chain, remoteRootCDN, filename, true, manifest, callback);
				}
			}
			
			// Runs only if every download step advanced the chain; a failed file ends the run
			// through the failure callback instead.
			chain.Enqueue(() =>
			{
				try
				{
					manifest.SaveToFile(ManifestPathDLC);
				}
				catch (Exception)
				{
					//Strictly we should double check if failure was due to anything other than
					//Writability, presumably no need to give people what is likely to be an error
					//Report that they already have latest content in that case.
					callback(DownloadResult.AlreadyHaveLatestContent);
					return;
				}
				
				// Set even when no new file was written, since the manifest itself was saved.
				NewDLCSinceLastStartup = true;
				
				// The manifest is saved even when it needs a newer app; phase 3 of the startup
				// load will then reject it and fall back to LKG.
				if (manifest.AppVersionRequiredByDLC > Legacy.Wellezo.Zdk.WellezoConstants.AppVersionRequiredByDLC)
				{
					OnAppUpdateRequiredForNewContent();
					callback(DownloadResult.AppUpdateRequired);
				}
				else
				{
					if (!options.CheckMDI)
					{
						OnDownloadProcessSucceeded();
					}
					
					// NewContentDownloaded only when a network download happened since startup;
					// otherwise the run reports AlreadyHaveLatestContent.
					if (NewFilesSinceLastStartup)
					{
						callback(DownloadResult.NewContentDownloaded);
					}
					else
					{
						callback(DownloadResult.AlreadyHaveLatestContent);
					}
				}
			});
			
			chain.BeginProgressReporting((progressInfo) =>
			{
				ReportDownloadProgress(progressInfo.Percent / 100.0f, progressInfo.StepsComplete, progressInfo.StepsTotal);
			});
			chain.Next();
		});
	}
	
	static void DownloadManifest(DLCDownloaderOptions options, string manifestURI, Action<SVAssetManifest> callback)
	{
		if (manifestURI.StartsWith("http"))
		{
			//Already converted to URI, append resource buster
			if (OverrideCacheBuster.HasValue ? OverrideCacheBuster.Value : UseCacheBuster)
			{
				manifestURI = manifestURI + "?t=" + UnityEngine.Random.Range(0, Int32.MaxValue);
			}
			
			HTTP.Request req = new HTTP.Request("get", manifestURI);
			req.Send();

			SVCompletionTimeout.Wrap(options.TimeoutInSeconds, () => req.isDone,
			                         (bool requestCompleted) => {
				if (!requestCompleted || req.response == null || req.response.status >= 400)
				{
					callback(null);
				}
				else
				{							
					DownloadManifest_CommonSuccessHandler(manifestURI, req.response.Text, callback);
				}
			});
		}
		else
		{
			WWW request = new WWW(manifestURI);
			SVCompletionTimeout.Wrap(options.TimeoutInSeconds, () => request.isDone,
			                         (bool requestCompleted) => {
				if (!requestCompleted)
				{
					callback(null);
				}
				else if (request.error != null)
				{
					callback(null);
				}
				else
				{
					DownloadManifest_CommonSuccessHandler(manifestURI, request.text, callback);
				}
			});
		}
	}
	
	static void DownloadManifest_CommonSuccessHandler(string manifestURI, string manifestText, Action<SVAssetManifest> callback)
	{
		// Text starting with "<!" looks like an HTML page rather than a manifest and is treated as
		// a failed download.
		if (manifestText.StartsWith("<!"))
		{
			callback(null);
		}
		else
		{
			SVAssetManifest manifest = SVAssetManifest.ParseOrNull(manifestText);
			
			callback(manifest);
		}
	}

	/// <summary>
	/// Adds one chain step per file, except for bundles already in the cache, which add nothing.
	/// The step first tries a local copy; for bundles a successful copy finishes the step. Protodbs
	/// and locales are always fetched from the network afterwards. A network failure raises
	/// DownloadProcessFailed and reports DownloadFailed without advancing the chain.
	/// </summary>
	static void ChainedDownloadAndCacheFile(DLCDownloaderOptions options, SVAsyncChain successChain, string remoteRootCDN, string fileName, bool decompress, SVAssetManifest manifest, Action<DownloadResult> failureCallback)
	{
		string remoteUri = remoteRootCDN + fileName;
		string localPath = Path.Combine(cachePath, fileName);

		// dont download it if its already there, and we don't force a re-download on the bundle
		if (File.Exists(localPath) && decompress)
		{
			return;
		}

		var progressCallback = new Action<float>((progress) => {
			// Progress text reports the chain's completed and total step counts alongside this
			// file's own progress.
			ReportDownloadProgress(progress, successChain.Done, successChain.Total);
		});

		successChain.Enqueue(() => {
			SVDebugLog.SplunkLog("downloading " + remoteUri, "new_dlc_tracking", string.Empty, false);

			// local files, used for symlinking & invariant builds
			CopyFileFromStreamingAssetsIfNecessary(fileName, (localSuccess) => {
				if (localSuccess && decompress)
				{
					SVDebugLog.SplunkLog("downloaded " + remoteUri + " source: streamingAssets", "new_dlc_tracking", string.Empty, false);

					successChain.Next();
					return;
				}

				// file doesn't exist locally, download it
				DownloadAndCacheFile(options, remoteUri, localPath, decompress, progressCallback, (remoteSuccess) => {
					if (remoteSuccess)
					{
						SVDebugLog.SplunkLog("downloaded " + remoteUri + " source: network", "new_dlc_tracking", string.Empty, false);

						successChain.Next();
					}
					else
					{
						SVDebugLog.SplunkLog("downloadfailed for " + remoteUri + " source: network", "new_dlc_tracking", string.Empty, false);

						SVDebugLog.SplunkLog(string.Format("Could not download {0} for manifest {1}", remoteUri, manifest.BuildTime), "DlcDownloadFailure", string.Empty, false);

						OnDownloadProcessFailed("Failed to download: " + remoteUri);

						failureCallback(DownloadResult.DownloadFailed);
					}
				});
			});
		});
	}

	/// <summary>
	/// Writes the downloaded bytes to localPath and, for bundles, decompresses them in place on a
	/// pool thread before reporting; an HTTP error reports false without writing anything.
	/// </summary>
	static void DownloadAndCacheFile(DLCDownloaderOptions options, string remoteUri, string localPath, bool decompress, Action<float> progressCallback, Action<bool> completionCallback)
	{
		var download = SVAsyncWWW.WhenDone(remoteUri, (www) => {
			if (www.error != null)
			{
				completionCallback(false);
				return;
			}
			
			FileInfo file = new FileInfo(localPath);
			
			if (!file.Directory.Exists)
			{
				file.Directory.Create();
			}
			
			// Set before writing and decompressing, so it stays true even if decompression then
			// fails.
			NewFilesSinceLastStartup = true;
			File.WriteAllBytes(localPath, www.bytes);

			if(decompress)
			{
				DecompressAsync(localPath, (success) => {
					if (success)
					{
						completionCallback(true);
					}
					else
					{								
						completionCallback(false);
					}
				});
			}
			else
			{
				completionCallback(true);
			}
		});
		
		if (progressCallback != null)
		{
			download.WithProgressReporting(progressCallback);
		}
	}
	
	static void OnDownloadProcessFailed(string reason)
	{
		if (DownloadProcessFailed != null)
		{
			DownloadProcessFailed(reason);
		}
	}
	
	/// <summary>
	/// Shows the DLC-available prompt at once if new files were downloaded and the player level
	/// meets the gate (runtime value, default 4). Otherwise it marks the prompt pending and waits
	/// for a level-up.
	/// </summary>
	static void OnDownloadProcessSucceeded()
	{
		if (DownloadProcessSucceeded != null)
		{
			DownloadProcessSucceeded();
		}

		var dlcPromptLevelGate = SVZRuntime.GetOrDefault(DLC_LEVEL_GATE_RUNTIME, DEFAULT_DLC_LEVEL);
		if (NewFilesSinceLastStartup && SVLevelManager.Instance.Level >= dlcPromptLevelGate)
		{
			ShowDLCAvailableDialog(false);
		}
		else
		{
			PendingAvailableContentPrompt = true;
			SVLevelManager.LevelUp += HandleLevelUp;
		}
	}

	static void HandleLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		var dlcPromptLevelGate = SVZRuntime.GetOrDefault(DLC_LEVEL_GATE_RUNTIME, DEFAULT_DLC_LEVEL);
		// New files and a pending prompt are both required, so a handler subscribed on a run
		// without new files shows nothing.
		if (NewFilesSinceLastStartup && PendingAvailableContentPrompt && levelManager.Level >= dlcPromptLevelGate)
		{
			PendingAvailableContentPrompt = false;
			ShowDLCAvailableDialog(true);
			// The handler unsubscribes once the prompt has been queued.
			SVLevelManager.LevelUp -= HandleLevelUp;
		}
	}

	static void ShowDLCAvailableDialog(bool queue)
	{
		Action<SVGenericMultifunctionDialog> multifunctionDialogConfigaration = (multifunctionDialog) =>
		{
			// The hardware back button maps to index 1, the "No" button.
			multifunctionDialog.HardwareBackButtonIndex = 1;
			multifunctionDialog.DismissOnAnyButton = true;
			multifunctionDialog.SetButtonCallbacks(new Action[]
			{
				() =>
				{
					SVDebugLog.SplunkLog("ShowDLCAvailableDialog user hit yes", "new_dlc_tracking", string.Empty, false);
					// "Yes" waits for the save to finish and then reloads the game, which runs the
					// startup load that merges newManifest.
					SVGameManager.Instance.ModalWaitForSaveToComplete(() =>
					{
						SVGameManager.Reload("ShowDLCAvailableDialog");
					});
				},
				() =>
				{
					SVDebugLog.SplunkLog("ShowDLCAvailableDialog user hit no", "new_dlc_tracking", string.Empty, false);
				}
			});
			multifunctionDialog.ForcedToFront = true;
		};
		
		// Queued dialogs wait behind others; the immediate path opens it at once and configures it
		// after opening.
		if (queue)
		{
			SVGenericMultifunctionDialog.QueueLocalized(multifunctionDialogConfigaration, "DLC_Title", "DLC_Available", new string[] { "Yes", "No" });
		}
		else
		{
			SVGenericMultifunctionDialog multifunctionDialog = SVGenericMultifunctionDialog.OpenLocalized("DLC_Title", "DLC_Available", new string[] { "Yes", "No" });
			multifunctionDialogConfigaration(multifunctionDialog);
		}
	}

	/// <summary>
	/// Raises the event for listeners, then opens a localized dialog telling the player an update
	/// is needed.
	/// </summary>
	static void OnAppUpdateRequiredForNewContent()
	{
		const string DLC_NEW_AVAILABLE_UPDATE_REQUIRED = "DLC_NeedAppUpdate";
		const string DLC_NEW_AVAILABLE_UPDATE_TITLE = "DLC_Title";
		const string DLC_NEW_AVAILABLE_UPDATE_OK = "OK";

		if (AppUpdateRequiredForNewContent != null)
		{
			AppUpdateRequiredForNewContent();
		}

		SVGenericDialog.OpenLocalized(DLC_NEW_AVAILABLE_UPDATE_TITLE, DLC_NEW_AVAILABLE_UPDATE_REQUIRED, DLC_NEW_AVAILABLE_UPDATE_OK, null, null);
	}

	#endregion

	public static string GetRemoteOopsS3URI(long appVersion)
	{
		string s3Root = "https://dlc-assets.example/";
		// Built from a fixed root, the OopsRemotePath setting and the app version, e.g. version 12
		// gives ".../<setting>/12/".
		string remacRoot = s3Root + (string)SVProtoDatabase.GetSetting("OopsRemotePath");

		string remotepath = ToUri(String.Format("{0}/{1}/", remacRoot, appVersion));

		return remotepath;
	}

	public static string GetRemoteYellowboxS3URI(string directory, long version)
	{
		string s3Root = (string)SVProtoDatabase.GetSetting("YellowboxS3Root");
		string localRoot = s3Root + directory;

		// Same shape as the other remote URIs, but the root comes entirely from the
		// YellowboxS3Root setting.
		string remotepath = ToUri(String.Format("{0}/{1}/", localRoot, version));

		return remotepath;
	}

	/// <summary>
	/// Time of the next scheduled check, set by the download loop.
	/// </summary>
	static DateTime NextDlcCheck;
	/// <summary>
	/// True while a DLC prompt waits for the player to reach the level gate.
	/// </summary>
	static bool PendingAvailableContentPrompt = false;

	// Dialog related values
	const int DEFAULT_DLC_LEVEL = 4;
	/// <summary>
	/// Runtime key for the minimum player level before the DLC prompt shows; DEFAULT_DLC_LEVEL
	/// applies when it is unset.
	/// </summary>
	const string DLC_LEVEL_GATE_RUNTIME = "DLCAvailablePromptLevelGate";	
}
