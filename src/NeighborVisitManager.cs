using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Visits to other players' farms: who is being visited (player, friend record, club, where the
/// visit was started from), the friendship fertilizer shown on the visited farm, speed seeds the
/// visitor uses there, and likes. Loading another player's farm needs the game server, which this
/// build has no client for, so a requested visit is reported as failed and the player stays home.
/// </summary>
public class NeighborVisitManager : MonoBehaviour
{
	private const string kSpeedSeedItem = "speedseed";
	private const string kIntroDialog = "NeighborVisitIntro";
	private const string kIntroSeenFlag = "NeighborVisitIntroSeen";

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

	/// <summary>No new visit, or return home, while a visit is being set up or the game is offline.</summary>
	public static bool VisitsAllowed()
	{
		return !_visitPending && NetStatus.IsOnline();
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
		_visitPending = false;
		Debug.LogWarning("NeighborVisitManager: the farm of player " + NeighborPlayerID + " cannot be loaded without the game server; the visit is cancelled");
		NeighborFriend = null;
		NeighborPlayerID = 0;
		NeighborGuild = null;
		NeighborVisitSource = null;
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
	/// seed per visit. False when the player has none or the object already had one.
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
		SVGameManager.RequestSaveUserBlob();
		return true;
	}
}
