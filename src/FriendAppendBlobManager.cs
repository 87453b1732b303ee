using System;
using System.Collections.Generic;

/// <summary>
/// Sends things to other players by appending a line to their append blob in the cloud storage:
/// likes (and unlikes) of a player, and messages such as a fulfilled help request. Each line is a
/// JSON object with the sender, the kind and the time.
/// </summary>
public class FriendAppendBlobManager
{
	private const string kAppendBlobName = "friendAppend";
	private const string kTypeLike = "like";
	private const string kTypeUnlike = "unlike";
	private const string kTypeMessage = "message";

	private static FriendAppendBlobManager _instance;

	/// <summary>
	/// Players liked or unliked in this session, on top of the likes that SocialManager restored.
	/// </summary>
	private readonly HashSet<string> _liked = new HashSet<string>();
	private readonly HashSet<string> _unliked = new HashSet<string>();

	public static FriendAppendBlobManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FriendAppendBlobManager();
			}
			return _instance;
		}
	}

	private bool IsLiked(string playerId)
	{
		if (_liked.Contains(playerId))
		{
			return true;
		}
		if (_unliked.Contains(playerId))
		{
			return false;
		}
		return SocialManager.Instance != null && SocialManager.Instance.IsLiked(playerId);
	}

	/// <summary>
	/// False, sending nothing, when the player is already liked or storage is not ready.
	/// </summary>
	public bool LikePlayer(string playerId, Action callback = null)
	{
		if (string.IsNullOrEmpty(playerId) || IsLiked(playerId) || !MobileStorageManager.Instance.IsInitialized)
		{
			return false;
		}
		_liked.Add(playerId);
		_unliked.Remove(playerId);
		Append(playerId, kTypeLike, callback);
		return true;
	}

	public bool LikePlayer(long playerId, Action callback = null)
	{
		return LikePlayer(playerId.ToString(), callback);
	}

	/// <summary>
	/// False, sending nothing, when the player is not liked or storage is not ready.
	/// </summary>
	public bool UnlikePlayer(string playerId, Action callback = null)
	{
		if (string.IsNullOrEmpty(playerId) || !IsLiked(playerId) || !MobileStorageManager.Instance.IsInitialized)
		{
			return false;
		}
		_unliked.Add(playerId);
		_liked.Remove(playerId);
		Append(playerId, kTypeUnlike, callback);
		return true;
	}

	public bool UnlikePlayer(long playerId, Action callback = null)
	{
		return UnlikePlayer(playerId.ToString(), callback);
	}

	public void SendMessage(string playerId, Dictionary<string, string> properties, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		Dictionary<string, object> line = Line(kTypeMessage);
		foreach (KeyValuePair<string, string> property in properties)
		{
			line[property.Key] = property.Value;
		}
		MobileStorageManager.Instance.SaveAppendBlob(kAppendBlobName, Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(line) + "\n", playerId,
			onSuccess, onError);
	}

	private void Append(string playerId, string type, Action callback)
	{
		Dictionary<string, object> line = Line(type);
		MobileStorageManager.Instance.SaveAppendBlob(kAppendBlobName, Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(line) + "\n", playerId,
			(targetIds, response) =>
			{
				if (callback != null)
				{
					callback();
				}
			},
			(statusCode, statusDetail) =>
			{
				SVDebugLog.SplunkLogError("FriendAppendBlobManager." + type, statusCode, statusDetail);
			});
	}

	private static Dictionary<string, object> Line(string type)
	{
		return new Dictionary<string, object>
		{
			{ "from", SVGameManager.PlayerID.ToString() },
			{ "type", type },
			{ "time", SVTime.CurrentUnix() },
		};
	}
}
