using HTTP;
using Legacy.Wellezo.Zdk;
using System;
using System.Collections.Generic;
using System.Text;

public static class ZSR
{

	public enum AuthMode
	{
		TokenUser,
		DirectApp,
		DirectUser
	}

	public static void Call(string method, string fullUrl, string payload, AuthMode authMode, Action<HTTP.Request> callback)
	{
		var request = new HTTP.Request(method, fullUrl);
		var sess = DapiClientV2.Singleton.CurrentSessionObject;
		// Without a current session the callback gets the request unsent, so callers must expect a
		// request with no response.
		if (sess == null)
		{
			callback(request);
			return;
		}

		switch (authMode)
		{
		case AuthMode.TokenUser:
			request.headers.Add("Authorization", "Token " + sess.SessionToken);
			break;
		case AuthMode.DirectApp:
			request.headers.Add("auth-type", "app");
			request.headers.Add("app-id", WellezoConstants.AppId);
			break;
		case AuthMode.DirectUser:
			request.headers.Add("auth-type", "user");
			request.headers.Add("app-id", WellezoConstants.AppId);
			// For DirectUser, Zid is sent as both network-player-id and zid.
			request.headers.Add("network-id", "24");
			request.headers.Add("network-player-id", WellezoConvert.ToStringInvariant(sess.Zid));
			request.headers.Add("zid", WellezoConvert.ToStringInvariant(sess.Zid));
			request.headers.Add("player-id", sess.PlayerId);
			break;
		}

		if (payload != null)
		{
			request.headers.Add("Content-Type", "application/json");
			request.bytes = Encoding.UTF8.GetBytes(payload);
		}

		request.OnRedirect = (Uri uri) =>
		{
			WellezoUtil.DiagnoseRequestResponse(request, false, false, null);
		};

		request.Send(callback);
	}

	public static void AcceptViral(string viralId, Action<bool> successCallback)
	{
		// accept viral is a purely facebook issue (up to now)
		WellezoUsersession sess = WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook);
		// Throws rather than calling back when there is no Facebook session or its Zid is 0, so
		// callers must catch.
		if (sess == null || sess.Zid == 0)
		{
			throw new Exception("No facebook session.");
		}

		// webViralUrl is provided in configuration boot.js .. all user accepts are passed there
		string webViralUrl = SVZRuntime.GetOrDefault("WebViralURL", (string) null);
		// Without a configured WebViralURL this reports failure right away.
		if (webViralUrl == null)
		{
			successCallback(false);
			return;
		}

		// create request
		var request = new HTTP.Request("POST", webViralUrl);
		if (webViralUrl.Contains("farm2.example"))
		{
			request.headers.Add("Client-Source", "internal");
		}
		request.headers.Add("Facebook-Zid", WellezoConvert.ToStringInvariant(sess.Zid));
		request.headers.Add("Content-Type", "application/x-www-form-urlencoded");
		request.bytes = Encoding.UTF8.GetBytes("viralId=" + viralId);

		// since padma doesn't seem to respond (at least in development mode?) we need to support diagnose and report issues
		// retry logic has been added already in HTTP.Request, so only compare errors are interesting
		request.Send((new Action<HTTP.Request>(r =>
		{
			WellezoUtil.DiagnoseRequestResponse(request, false, false, null);

			// With an empty or missing response the success callback reports failure.
			if (r.response != null && !string.IsNullOrEmpty(r.response.Text))
			{
				var response = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(r.response.Text) as Dictionary<string, object>;
				Dictionary<string, object> viralJson = response != null ? response.GetDictionary(viralId) : null;
				string resultCode = viralJson != null ? viralJson.GetOrDefault("resultCode", (string) null) : null;

				if (successCallback != null)
				{
					// Success only when the entry keyed by this viralId has resultCode "SUCCESS".
					successCallback(resultCode == "SUCCESS");
				}
			}
			else if (successCallback != null)
			{
				successCallback(false);
			}
		})));
	}
}
