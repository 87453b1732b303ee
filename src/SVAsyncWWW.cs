using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fetches a URL and calls back with the finished request, whether it succeeded or not (check
/// its error). Progress can be reported while it runs.
/// </summary>
public class SVAsyncWWW
{
	private readonly WWW www;
	private Action<float> progressCallback;

	private SVAsyncWWW(string url)
	{
		www = new WWW(url);
	}

	public static SVAsyncWWW WhenDone(string url, Action<WWW> callback)
	{
		SVAsyncWWW request = new SVAsyncWWW(url);
		SVUnityThreadDispatcher.Runner.StartCoroutine(request.Run(callback));
		return request;
	}

	public SVAsyncWWW WithProgressReporting(Action<float> callback)
	{
		progressCallback = callback;
		return this;
	}

	private IEnumerator Run(Action<WWW> callback)
	{
		while (!www.isDone)
		{
			if (progressCallback != null)
			{
				progressCallback(www.progress);
			}
			yield return null;
		}
		if (progressCallback != null)
		{
			progressCallback(1f);
		}
		callback(www);
	}
}
