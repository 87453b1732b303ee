using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;

/// <summary>
/// Sends things to other players by appending a line to their append blob in the cloud storage:
/// likes (and unlikes) of a player, and messages such as a fulfilled help request or a speed seed
/// used on a visit. Each line is a JSON object with the sender, the kind and the time. The player's
/// own append blob is read as the game loads (ReadAppendBlob).
/// </summary>
public class FriendAppendBlobManager
{
	private const string kAppendBlobName = "friendAppend";
	private const string kTypeLike = "like";
	private const string kTypeUnlike = "unlike";
	private const string kTypeMessage = "message";
	/// <summary>A message's farm object (its unique id) on which the sender used a speed seed.</summary>
	public const string kSpeedSeed = "speedSeed";
	/// <summary>The flag that keeps how many lines of the player's append blob have been read.</summary>
	private const string kLinesReadFlag = "FriendAppendLinesRead";

	private static FriendAppendBlobManager _instance;

	/// <summary>The players whose last like or unlike in the player's append blob is a like.</summary>
	public int PlayersThatLikeMe { get; private set; }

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

	private static bool IsLiked(string playerId)
	{
		return SocialManager.Instance != null && SocialManager.Instance.IsLiked(playerId);
	}

	/// <summary>The like is kept by SocialManager, which saves it and which the profile reads.</summary>
	private static void SetLiked(string playerId, bool liked)
	{
		if (SocialManager.Instance != null)
		{
			SocialManager.Instance.SetLiked(playerId, liked);
		}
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
		SetLiked(playerId, true);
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
		SetLiked(playerId, false);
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

	/// <summary>
	/// Reads the player's own append blob: counts the players who like the player, and hands each
	/// message not read before to what it is for: a fulfilled help request to
	/// SocialHelpManager.ProcessAppendBlobMessage, a speed seed used on one of the player's farm
	/// objects to that object's FastFinishFromVisit. How many lines were read is kept in the saved
	/// game, so a message is handled once.
	/// </summary>
	public void ReadAppendBlob()
	{
		string playerId = SVGameManager.PlayerIDString;
		MobileStorageManager.Instance.GetBlob(kAppendBlobName, playerId,
			(targetIds, response) =>
			{
				Dictionary<string, object> player = response.GetDictionary(kAppendBlobName) == null ? null : response.GetDictionary(kAppendBlobName).GetDictionary(playerId);
				Dictionary<string, object> data = player == null || player.GetDictionary("value") == null ? null : player.GetDictionary("value").GetDictionary("data");
				if (data != null)
				{
					ReadLines(data.GetOrDefault("blob", string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
				}
			},
			(statusCode, statusDetail) =>
			{
				SVDebugLog.SplunkLogError("FriendAppendBlobManager.ReadAppendBlob", statusCode, statusDetail);
			});
	}

	private void ReadLines(string[] lines)
	{
		int read = InventoryHelper.GetFlag(kLinesReadFlag);
		Dictionary<string, bool> likes = new Dictionary<string, bool>();
		for (int i = 0; i < lines.Length; i++)
		{
			Dictionary<string, object> line = Json.Deserialize(lines[i]) as Dictionary<string, object>;
			if (line == null)
			{
				continue;
			}
			string from = line.GetOrDefault("from", string.Empty);
			string type = line.GetOrDefault("type", string.Empty);
			if (type == kTypeLike || type == kTypeUnlike)
			{
				likes[from] = type == kTypeLike;
			}
			else if (type == kTypeMessage && i >= read)
			{
				ReadMessage(from, line);
			}
		}
		PlayersThatLikeMe = 0;
		foreach (bool liked in likes.Values)
		{
			PlayersThatLikeMe += liked ? 1 : 0;
		}
		if (lines.Length > read)
		{
			InventoryHelper.SetFlag(kLinesReadFlag, lines.Length);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	private static void ReadMessage(string from, Dictionary<string, object> line)
	{
		string help = line.GetOrDefault<string>(SocialHelpRequest.SOCIAL_HELP_REQUEST_FULFILLED, null);
		if (help != null && SocialHelpManager.Instance != null)
		{
			SocialHelpManager.Instance.ProcessAppendBlobMessage(help);
		}
		string speedSeeded = line.GetOrDefault<string>(kSpeedSeed, null);
		long visitor;
		if (speedSeeded != null && long.TryParse(from, out visitor))
		{
			foreach (GameObject entity in SVEntitiesManager.Instance.Entities)
			{
				GenericCropStage crop = entity.GetComponent<GenericCropStage>();
				MillStage mill = entity.GetComponent<MillStage>();
				CritterHabitat habitat = entity.GetComponentInChildren<CritterHabitat>();
				if (crop != null && crop.GetId() == speedSeeded)
				{
					crop.FastFinishFromVisit(visitor);
				}
				else if (mill != null && mill.GetId() == speedSeeded)
				{
					mill.FastFinishFromVisit(visitor);
				}
				else if (habitat != null && habitat.GetId() == speedSeeded)
				{
					habitat.FastFinishFromVisit(visitor);
				}
			}
		}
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
