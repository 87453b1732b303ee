using System;

/// <summary>
/// The state that FTUE steps set for groups of gameboard objects (shown, hidden, highlighted ...),
/// announced to the objects of the group.
/// </summary>
public class FTUEGameboardStateManager
{
	private static readonly FTUEGameboardStateManager _instance = new FTUEGameboardStateManager();

	public static FTUEGameboardStateManager Instance
	{
		get { return _instance; }
	}

	public event Action<string, string> FTUEGameboardStateChanged;

	public void RaiseFTUEGameboardStateChange(string groupName, string stateName)
	{
		if (FTUEGameboardStateChanged != null)
		{
			FTUEGameboardStateChanged(groupName, stateName);
		}
	}
}
