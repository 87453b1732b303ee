// Stands in for the maker's SDK native-callback registry: a callback is kept under an id that the
// native side answers by; the native side here never answers.
using System;
using System.Collections.Generic;

public static class WellezoCallbackHelper
{
	static readonly Dictionary<string, Action<Dictionary<string, object>, string>> callbacks = new Dictionary<string, Action<Dictionary<string, object>, string>>();
	static int nextId = 1;

	public static string AddCallbackObjectToCallbackDictionary(Action<Dictionary<string, object>, string> callback)
	{
		string id = "cb" + (nextId++);
		callbacks[id] = callback;
		return id;
	}
}
