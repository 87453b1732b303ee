using System;

/// <summary>
/// The friends-connect dialog shown from the co-op screens. When it closes it tells the caller
/// whether the player chose to connect.
/// </summary>
public class FriendsConnectCoopDialog : FriendsConnectDialog
{
	private Action<bool> _callback;

	public void Setup(Action<bool> callback)
	{
		_callback = callback;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Action<bool> callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback(connectButtonClicked);
		}
	}
}
