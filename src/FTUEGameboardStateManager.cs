using System;
using System.Collections.Generic;

/// <summary>
/// The state that FTUE steps set for groups of gameboard objects (shown, hidden, highlighted ...),
/// kept per group and announced to the objects of the group.
/// </summary>
public class FTUEGameboardStateManager
{
	private static readonly FTUEGameboardStateManager _instance = new FTUEGameboardStateManager();

	public static FTUEGameboardStateManager Instance
	{
		get { return _instance; }
	}

	public event Action<string, string> FTUEGameboardStateChanged;

	private readonly Dictionary<string, string> _groupStates = new Dictionary<string, string>();

	public string GetState(string groupName)
	{
		string state;
		return _groupStates.TryGetValue(groupName, out state) ? state : null;
	}

	public void RaiseFTUEGameboardStateChange(string groupName, string stateName)
	{
		_groupStates[groupName] = stateName;
		if (FTUEGameboardStateChanged != null)
		{
			FTUEGameboardStateChanged(groupName, stateName);
		}
	}
}
