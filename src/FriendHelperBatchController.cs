using UnityEngine;
using System;
using System.Collections.Generic;

// This batcher assumes the whole of the friend API response gets cached in SocialManager's Friends and NonFriends collections
public class FriendHelperBatchController: MonoBehaviour
{
	/// <summary>
	/// Raised once per successful batch, after every FriendUpdated for that batch.
	/// </summary>
	public static event Action FriendsUpdated;
	public static event Action<string> FriendUpdated;
	
	public static FriendHelperBatchController Instance { get; private set; }
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		Instance = this;
	}

	// busy can potentially get hung if there's adequate network hiccups between category gets
	// so we'll keep track such that when it goes false without our queue being emptied, we just do it again the next frame
	private bool _busy;
	/// <summary>
	/// Unix seconds; no batch is sent until the current time is past this value.
	/// </summary>
	private long _nextCooldownEnd;

	// I'd use a _callback per queued item but it'd be pointless because a call will always be made this frame whether requested or not
	// rather, callback will be mostly useful as a sort of confirmation that they have been cached in SocialManager
	private HashSet<string> _queuedIds = new HashSet<string>();

	// If there are pending friend data events, and we are not currently batching, either start doing so, or wait for our cooldown
	private void LateUpdate()
	{
		// we can't do any batching if we aren't even online yet
		if (SocialManager.Instance == null || MobileStorageManager.Instance == null || !MobileStorageManager.Instance.IsInitialized)
		{
			return;
		}

		// Only one request may be in flight; new ids keep collecting in the set until it finishes.
		if (_busy)
		{
			return;
		}
		
		if (SVTime.CurrentUnix() <= _nextCooldownEnd)
		{
			return;
		}
		
		if (_queuedIds.Count == 0)
		{
			return;
		}

		Send();
	}
	
	/// <summary>
	/// The set drops duplicate ids, so queuing the same player twice before a send asks for it only
	/// once.
	/// </summary>
	public void QueueFriendData(string pid)
	{
		_queuedIds.Add(pid);
	}
	
	// this will clear the queue so presumably one should only call this once it knows it has a single frame to act in
	private void Send()
	{
		// the parsing is going to clear the original list, so we need a copy of our IDs
		List<string> ids = new List<string>(_queuedIds);
		// Set before the call so a synchronous callback can clear it, which the check below relies
		// on.
		_busy = true;
		
		try
		{
			_queuedIds.Clear();
			SocialManager.Instance.GetGameDataForFriends(ids, () => HandleGetFriends(ids, true), () => HandleGetFriends(ids, false), true);
			if (_busy) // will be false if legacy parsing finished syncronously
			{
				// When the callback already ran synchronously, only ids from a failed request are
				// back in the queue, and they are sent again once the cooldown ends.
				_queuedIds.Clear();
			}
		}
		catch (Exception)
		{
			// On a throw the queue is kept, so the same ids go out again after the next frame's
			// checks.
			_queuedIds.UnionWith(ids);
			_busy = false;
		}
	}
	
	private void HandleGetFriends(List<string> ids, bool success)
	{
		// Cooldown starts on failure as well, so a failing request retries at most once per
		// cooldown, 5 seconds unless the setting overrides it.
		_busy = false;
		
		// this should be plenty of cooldown
		_nextCooldownEnd = SVTime.CurrentUnix() + SVProtoDatabase.GetSettingOrDefault<int>("FriendBatchCooldownSeconds", 5);
		
		if (!success)
		{
			// Failed ids go back into the queue for the next send.
			_queuedIds.UnionWith(ids);
			return;
		}
		
		// Only trigger data pull events for those requested this time
		if (FriendUpdated != null)
		{
			for (int i = 0; i < ids.Count; ++i)
			{
				FriendUpdated(ids[i]);
			}
		}
		
		// it seems like the only time we'd actually want to subscribe to this is if we don't already have any friend info cached
		// otherwise, doing that would freeze up the UI
		if (FriendsUpdated != null)
		{
			FriendsUpdated();
		}
	}
}
