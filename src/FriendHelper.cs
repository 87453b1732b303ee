using System;
using UnityEngine;

/// <summary>
/// Tracks one player's cached profile, queuing a batched load when nothing is cached, and retrying
/// until the cache has it or the retry limit is hit.
/// </summary>
public class FriendHelper : IDisposable
{
	public readonly string PlayerId;

	public static event Action<FriendHelper> OnFriendDataRefreshed;

	public bool IsPermanent { get; set; }

	public Friend FriendData
	{
		get
		{
			if (SocialManager.Instance == null)
			{
				return null;
			}
			
			// The local player comes from PlayerAsFriend and is never batch-loaded, so IsSelf must
			// be checked before the cache lookup.
			return IsSelf ? SocialManager.Instance.PlayerAsFriend : SocialManager.Instance.GetFriendByPID(PlayerId, IsPermanent);
		}
	}

	public bool IsInvalid { get; private set; }

	public bool IsLoadingFriendData { get; private set; }

	public bool IsFacebookFriend
	{
		get 
		{ 
			if (IsSelf)
			{
				return SocialManager.IsFacebookAuthenticated;
			}

			Friend result = FriendData;
			return result != null ? result.SnId == WellezoConvert.ToStringInvariant((int)SnTypes.FACEBOOK) : false;
		}
	}

	public bool IsSelf
	{
		get { return SocialManager.IsMe(PlayerId); }
	}

	public FriendHelper(Wellezo.Zdk.Services.Common.Pid playerId)
	{
		PlayerId = playerId.ToString();
		Initialize();
	}

	public FriendHelper(string playerId)
	{
		PlayerId = playerId;
		Initialize();
	}

	/// <summary>
	/// The finalizer unsubscribes too, but while FriendUpdated still holds HandleFriendDataUpdated
	/// the static event keeps this object alive, so call Dispose explicitly.
	/// </summary>
	~FriendHelper()
	{
		Dispose();
	}

	private void Initialize()
	{
		// Subscribe before queuing so a completion raised for this id is not missed.
		FriendHelperBatchController.FriendUpdated += HandleFriendDataUpdated;
		
		if (FriendData == null)
		{
			ForceRefreshFriendData();
		}
	}

	public void Dispose()
	{
		FriendHelperBatchController.FriendUpdated -= HandleFriendDataUpdated;
	}

	public void ForceRefreshFriendData()
	{
		// Self data is never batch-loaded, so no loading flag is set and no retry happens.
		if (IsSelf)
		{
			return;
		}

		IsLoadingFriendData = true;
		FriendHelperBatchController.Instance.QueueFriendData(PlayerId);
	}
	
	private int _failCount = 0;

	private void HandleFriendDataUpdated(string id)
	{
		if (this == null)
		{
			Dispose();
			return;
		}

		if (IsSelf)
		{ // avoid setting this to invalid if someone tries to construct a FriendHelper on self
			return;
		}

		if (PlayerId == id)
		{
			if (FriendData != null)
			{
				IsInvalid = false;
				IsLoadingFriendData = false;
				_failCount = 0;
			}
			else if (IsLoadingFriendData == true) // various legacy calls can auto-update our friends info and we don't want those being unintentionally processed as batch controller success messages
			{
				_failCount++;
				// Six misses in a row (a count of 6) mark the helper invalid and stop further
				// requeues.
				if (_failCount > 5) // prevents potential race condition by trying to load over and over again if cache never sees it
				{
					IsInvalid = true;
					IsLoadingFriendData = false;
				}
				else
				{
					ForceRefreshFriendData();
				}
			}
			else
				ForceRefreshFriendData();

			// Raised on success, on a miss and on giving up alike, so listeners should check
			// IsInvalid and IsLoadingFriendData.
			if (OnFriendDataRefreshed != null)
			{
				OnFriendDataRefreshed(this);
			}
		}
	}
}
