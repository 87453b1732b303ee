using System;
using System.Collections.Generic;
using Ionic.Zlib;
using System.Text;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;

/// <summary>
/// Visits to other players' farms: who is being visited (player, friend record, club, where the
/// visit was started from), the friendship fertilizer shown on the visited farm, speed seeds the
/// visitor uses there, and likes. The visited farm is the other player's saved game as cloud
/// storage holds it: its farm objects take the place of the player's own until the player goes
/// home (VisitState), and the player's own game is saved before and not while visiting. A player
/// with no saved game can't be visited.
/// </summary>
public class NeighborVisitManager : MonoBehaviour
{
	private const string kSpeedSeedItem = "speedseed";
	private const string kIntroDialog = "NeighborVisitIntro";
	private const string kIntroSeenFlag = "NeighborVisitIntroSeen";
	/// <summary>The cloud storage's name of a player's saved game.</summary>
	private const string kSavedGameBlob = "userblob";

	public static NeighborVisitManager Instance { get; private set; }

	public static long NeighborPlayerID { get; private set; }
	public static Friend NeighborFriend { get; private set; }
	public static string NeighborGuild { get; private set; }
	public static string NeighborVisitSource { get; private set; }

	/// <summary>How many friendship fertilizer cards the visited farm shows now.</summary>
	public static int CurrentFriendshipFertilizerCount;

	public static int MaxFriendshipFertilizerToShow
	{
		get { return SVProtoDatabase.GetSettingOrDefault("MaxFriendshipFertilizerToShow", 3); }
	}

	private static bool _visitPending;
	private readonly HashSet<string> _speedSeededObjects = new HashSet<string>();
	private Dictionary<string, object> _homeFarm;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// No new visit, or return home, while a visit is being set up, before the farm's objects have
	/// all loaded or while the game is offline.
	/// </summary>
	public static bool VisitsAllowed()
	{
		return !_visitPending && SVEntityChunkManager.AllEntitiesLoaded && NetStatus.IsOnline();
	}

	public static void GotoVisitState()
	{
		SVGameStateManager stateManager = SVGameStateManager.Instance;
		if (stateManager != null && VisitState.Instance != null && stateManager.CurrentState() != VisitState.Instance)
		{
			stateManager.PushGameState(VisitState.Instance);
		}
	}

	public static void LikePlayer(long playerId)
	{
		if (SocialManager.Instance != null)
		{
			SocialManager.Instance.SetLiked(playerId.ToString(), true);
		}
	}

	public static void UnlikePlayer(long playerId)
	{
		if (SocialManager.Instance != null)
		{
			SocialManager.Instance.SetLiked(playerId.ToString(), false);
		}
	}

	/// <summary>Starts a visit to the friend's farm on the next frame.</summary>
	public void DelayedVisit(Friend friend, string source)
	{
		if (!VisitsAllowed() || friend == null)
		{
			return;
		}
		_visitPending = true;
		NeighborFriend = friend;
		long playerId;
		NeighborPlayerID = long.TryParse(friend.PlayerID, out playerId) ? playerId : 0;
		NeighborGuild = friend.GuildId;
		NeighborVisitSource = source;
		CurrentFriendshipFertilizerCount = 0;
		_speedSeededObjects.Clear();
		Invoke("StartVisit", 0f);
	}

	private void StartVisit()
	{
		string playerId = NeighborPlayerID.ToString();
		MobileStorageManager.Instance.GetBlob(kSavedGameBlob, playerId, delegate(List<string> ids, Dictionary<string, object> response)
		{
			Dictionary<string, object> visitedGame = ReadSavedGame(response, playerId);
			_visitPending = false;
			if (visitedGame == null)
			{
				CancelVisit();
				return;
			}
			SVEntityChunkManager chunks = FindObjectOfType<SVEntityChunkManager>();
			if (!SVGameManager.VisitMode)
			{
				_homeFarm = Json.Deserialize(Json.Serialize(chunks.GetBlobDataToSave())) as Dictionary<string, object>;
			}
			SVGameManager.Instance.Visit(visitedGame, () => LoadFarm(chunks, visitedGame.GetDictionary(typeof(SVEntityChunkManager).Name)));
			GotoVisitState();
		}, delegate(string statusCode, string detail)
		{
			_visitPending = false;
			CancelVisit();
		});
	}

	/// <summary>Back home from the visit: the player's own farm objects are in place again.</summary>
	public void EndVisit()
	{
		if (!SVGameManager.VisitMode)
		{
			return;
		}
		SVEntityChunkManager chunks = FindObjectOfType<SVEntityChunkManager>();
		SVGameManager.Instance.Visit(null, () => LoadFarm(chunks, _homeFarm));
		_homeFarm = null;
		CancelVisit();
	}

	private static void CancelVisit()
	{
		NeighborFriend = null;
		NeighborPlayerID = 0;
		NeighborGuild = null;
		NeighborVisitSource = null;
	}

	/// <summary>The farm's objects leave the world and the saved ones of farm take their place.</summary>
	private static void LoadFarm(SVEntityChunkManager chunks, Dictionary<string, object> farm)
	{
		foreach (GameObject entity in SVEntitiesManager.Instance.Entities)
		{
			DestroyImmediate(entity);
		}
		chunks.RestoreFromBlobData(farm ?? new Dictionary<string, object>());
	}

	/// <summary>
	/// The saved game in a cloud storage answer ({ blob: { player: { value: { data: { blob } } } } },
	/// the blob zlib-compressed and in base64, as cloud sync uploads it); null where the player has
	/// none.
	/// </summary>
	private static Dictionary<string, object> ReadSavedGame(Dictionary<string, object> response, string playerId)
	{
		Dictionary<string, object> player = response.GetDictionary(kSavedGameBlob) == null ? null : response.GetDictionary(kSavedGameBlob).GetDictionary(playerId);
		Dictionary<string, object> data = player == null || player.GetDictionary("value") == null ? null : player.GetDictionary("value").GetDictionary("data");
		string blob = data == null ? null : data.GetOrDefault<string>("blob", null);
		if (string.IsNullOrEmpty(blob))
		{
			return null;
		}
		byte[] json = SVZip.ConvertBytesZlib(Convert.FromBase64String(blob), CompressionMode.Decompress);
		return Json.Deserialize(Encoding.UTF8.GetString(json)) as Dictionary<string, object>;
	}

	/// <summary>Shows the visiting introduction once, or again when forced.</summary>
	public void ShowIntro(bool force)
	{
		if (force || InventoryHelper.GetFlag(kIntroSeenFlag) == 0)
		{
			InventoryHelper.SetFlag(kIntroSeenFlag, 1);
			SVUIManager.Instance.OpenDialogByName(kIntroDialog);
		}
	}

	/// <summary>
	/// Uses one of the player's speed seeds on an object of the visited farm; each object takes one
	/// seed per visit, and the friend's game is told of it. False when the player has none or the
	/// object already had one.
	/// </summary>
	public bool UseSpeedSeed(string uniqueId, string protoId, Vector3 position)
	{
		SVInventory currency = InventoryHelper.Currency;
		if (currency == null || currency.GetCount(kSpeedSeedItem) <= 0 || _speedSeededObjects.Contains(uniqueId))
		{
			return false;
		}
		if (!currency.Remove(kSpeedSeedItem, 1, "UseSpeedSeed", protoId))
		{
			return false;
		}
		_speedSeededObjects.Add(uniqueId);
		// The friend's game finds the seed in its append blob when it next loads.
		FriendAppendBlobManager.Instance.SendMessage(NeighborPlayerID.ToString(), new Dictionary<string, string> { { FriendAppendBlobManager.kSpeedSeed, uniqueId } },
			(targetIds, response) => { },
			(statusCode, statusDetail) => SVDebugLog.SplunkLogError("NeighborVisitManager.UseSpeedSeed", statusCode, statusDetail));
		SVGameManager.RequestSaveUserBlob();
		return true;
	}
}
