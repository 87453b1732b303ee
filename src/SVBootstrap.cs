/*
 * Runs the app's startup sequence. Awake subscribes to the intro-complete notification and sets
 * resolution from the locale. Start is a coroutine that shows a loading prefab, waits for
 * downloadable content to load, and adds the Globals scene. On a first run it then waits for the
 * loading screen and the intro to finish before the object destroys itself. OnDestroy undoes the
 * subscription and unloads the loading asset bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SVBootstrap : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for the intro flag; an absent key reads as 0, so a fresh install counts as
    /// intro not yet seen.
    /// </summary>
    public const string kFirstTimeFlag = "SVBootstrapFirstTime";

    public string[] SceneNames;

    public string[] lowResWhitelist;
    public string[] highResWhitelist;
    public GUIStyle style;
	public GameObject loadingPrefab;
	public const string QE_BLOB_FOLDER = "TestBlobs";

    private List<string> messageQueue = new List<string>(0);
    private GUIContent combinedMessage = new GUIContent();

    private float resolutionRatio = 1;

    private void Awake()
    {
        SVTimers.SetMilestone("SVBootstrap", "Startup");
        SVEngineNotifications.FirstTimeIntroViewed += OnFirstTimeIntroComplete;

        // cache off locale setting
        string locale = SVPlugin.GetDefaultLocale().ToLower();

        // Using a higher resolution for cjk languages to make up for smaller font size
        SVUIHelper.SetOptimalResolutionForLocale(locale);
		DefconController.InitializeStaticDefcon();
    }

    private IEnumerator Start()
    {
        SVUnityThreadDispatcher.Initialize();

        // right now show HD assets, unless it's low end device
        SVIconManager.UseHDAssets = !IsDeviceLowRes(lowResWhitelist, highResWhitelist);
        if (resolutionRatio != 1)
        {
            yield return new WaitForEndOfFrame();
        }

        // Starts true so the later wait passes at once when no IPhaseFinished component exists; it
        // is set false only when one will call Finished.
        bool loaded = true;
        IPhaseFinished loadingScreenPhase = null;
		if (loadingPrefab == null)
			loadingPrefab = SVAssetManager.Load<GameObject>("Prefabs/Misc/LoadingPrefab");

		if (loadingPrefab != null)
		{
			var loadingScreenGameObject = GameObject.Instantiate(loadingPrefab);
			loadingScreenPhase = loadingScreenGameObject.GetComponent<IPhaseFinished>();
			if (loadingScreenPhase != null) {
				loaded = false;
				loadingScreenPhase.Finished = delegate {
					loaded = true;
				};
			}
		}

		SVTimers.SetMilestone("SVBootstrap DLC Start", "Startup");
		bool done = false;
		bool error = false;

		var downloaderOptions = new SVAssetManager.DLCDownloaderOptions()
		{
			TimeoutInSeconds = 10,
			CheckMDI = true
		};

		// The nested callback sets the captured done and error flags, and the loop below polls
		// once per frame until they change. A failed load still ends the wait, but DLC stays
		// disabled.
		SVAssetManager.DownloadLatestContentCore(downloaderOptions, (downloadResult) => {
			SVAssetManager.LoadDownloadedContent(success => {
				error = !success;
				done = true;
			});
		});

		while (!done)
			yield return null;

		SVTimers.SetMilestone("SVBootstrap DLC Done", "Startup");
		if (!error)
            SVAssetManager.DlcEnabled = true;
		SceneManager.LoadScene("Assets/Scenes/Globals.unity", LoadSceneMode.Additive);
		SVTimers.SetMilestone("SVBootstrap Globals", "Startup");

		if (IsPlayingFirstTimeIntro()) {
			if (loadingScreenPhase != null) {
				while (!loaded)
					yield return null;
			}
			SVEngineNotifications.RaiseFirstTimeIntro();

			// Ends only once OnFirstTimeIntroComplete receives false and writes 1 to the flag.
			while (IsPlayingFirstTimeIntro()) {
				yield return null;
			}
		}
		else if (loadingScreenPhase != null) {
			// Drops the callback so the loading screen finishing later no longer writes to this
			// coroutine's captured state.
			loadingScreenPhase.Finished = null;
		}

        Destroy(gameObject);
		SVTimers.SetMilestone("SVBootstrap Done", "Startup");
    }

    public static bool IsPlayingFirstTimeIntro()
    {
        return PlayerPrefs.GetInt(kFirstTimeFlag) == 0;
    }

    private void OnDestroy()
    {
        SVEngineNotifications.FirstTimeIntroViewed -= OnFirstTimeIntroComplete;

        // Unload assets
        SVAssetManager.UnloadAssetBundle("loadingassets");
    }

    private void OnFirstTimeIntroComplete(bool isStart)
    {
        if (!isStart)
        {
            PlayerPrefs.SetInt(kFirstTimeFlag, 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Needs an exact model match. The low-res list is checked first, so a model in both lists
    /// counts as low-res. Otherwise memory decides: 512 MB gives true, 1024 MB gives false.
    /// </summary>
    private bool IsDeviceLowRes(string[] lowResWhitelist, string[] highResWhitelist)
    {
        string deviceModel = SystemInfo.deviceModel;
        foreach (string deviceName in lowResWhitelist)
        {
            if (!String.IsNullOrEmpty(deviceName) && deviceModel == deviceName)
            {
                // whitelisted low end device
                return true;
            }
        }

        foreach (string deviceName in highResWhitelist)
        {
            if (!String.IsNullOrEmpty(deviceName) && deviceModel == deviceName)
            {
                // whitelisted high end device
                return false;
            }
        }

        // system memory size is in MB. 512 MB devices are considered lower end
        return (SystemInfo.systemMemorySize <= 512);
    }

    private void OnGUI()
    {
        if (Debug.isDebugBuild && messageQueue.Count > 0)
        {
            // Covers the bottom fifth of the screen; for a height of 1000, the label sits at y 800
            // and is 200 tall.
            GUI.Label(new Rect(0, Screen.height - Screen.height / 5, Screen.width, Screen.height / 5), combinedMessage, style);
        }
    }
}
