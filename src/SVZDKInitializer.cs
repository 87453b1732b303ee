using System.Collections;
using Legacy.Wellezo.Zdk;

/// <summary>
/// The startup step that starts the maker's SDK. Depending on typeof(SVZDKInitializer) waits
/// for it; SVGameManager adds it to the startup.
/// </summary>
public static class SVZDKInitializer
{
	public static IEnumerator Initialize()
	{
		// The SDK's scene object, then the session manager, which signs the player in anonymously.
		ZDKComponent.Initialize();
		WellezoUsersessionManager sessions = WellezoUsersessionManager.Singleton;
		SVTimers.SetMilestone("ZDK started", "Startup");
		yield break;
	}
}
