using System.Collections;
using Legacy.Wellezo.Zdk;

/// <summary>
/// The startup step that authenticates the player once the SDK runs: the anonymous session's
/// user id becomes SVGameManager.PlayerID and Authenticate is raised. Depending on
/// typeof(SVWellezoAuthInitializer) waits for it; SVGameManager adds it to the startup.
/// </summary>
public static class SVWellezoAuthInitializer
{
	public static IEnumerator Authenticate()
	{
		WellezoUsersession session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Anonymous);
		while (session == null)
		{
			yield return null;
			session = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Anonymous);
		}
		SVGameManager.PlayerID = session.Zid;
		SVEngineNotifications.RaiseAuthenticate(session, true);
	}
}
