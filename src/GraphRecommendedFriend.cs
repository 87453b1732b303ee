/*
 * Holds a suggested friend with its reason, interaction count, event time and optional extra text,
 * and converts it to and from a dictionary with short keys for saving. GetBlobDataToSave and
 * RestoreFromBlobData share the key constants, so renaming a key stops earlier saved entries from
 * restoring. SendInvite forwards the id to GraphManager's invite service.
 */
using System.Collections.Generic;

public class GraphRecommendedFriend : GraphConnection
{
	public GraphManager.FriendReason RecommendationReason;
	public long EventTimestamp;
	public int InteractionCount = 0;

	public string ExtraData;

	private const string REASON_KEY = "r";
	private const string ID_KEY = "id";
	private const string INTERACTION_COUNT_KEY = "c";
	private const string TIMESTAMP_KEY = "t";
	private const string EXTRA_KEY = "e";

	public GraphRecommendedFriend(Friend friend, GraphManager.FriendReason reason) : base(friend)
	{
		RecommendationReason = reason;
	}

	public GraphRecommendedFriend(string pid, GraphManager.FriendReason reason) : base(pid)
	{
		RecommendationReason = reason;
	}

	public static BlobSaveDictionary GetBlobDataToSave(GraphRecommendedFriend friendToSave)
	{
		BlobSaveDictionary saveData = new BlobSaveDictionary();

		saveData.Add(ID_KEY, friendToSave.PlayerId);
		// The reason is saved as its integer value, and the e key is written only when ExtraData
		// is non-null.
		saveData.Add(REASON_KEY, (int)friendToSave.RecommendationReason);
		saveData.Add(INTERACTION_COUNT_KEY, friendToSave.InteractionCount);
		saveData.Add(TIMESTAMP_KEY, friendToSave.EventTimestamp);
		if (friendToSave.ExtraData != null)
		{
			saveData.Add(EXTRA_KEY, friendToSave.ExtraData.ToString());
		}

		return saveData;
	}

	public static GraphRecommendedFriend RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Returns null when the id is missing or empty. Other missing values fall back to
		// defaults: reason 0, count 1 (not the field's initial 0), timestamp 0 and extra null.
		string playerId = membersAndValues.GetOrDefault(ID_KEY, (string)null);
		int reason = membersAndValues.GetOrDefault(REASON_KEY, 0);
		if (!string.IsNullOrEmpty(playerId))
		{
			return new GraphRecommendedFriend(playerId, (GraphManager.FriendReason)reason)
			{
				InteractionCount = membersAndValues.GetOrDefault(INTERACTION_COUNT_KEY, 1),
				EventTimestamp = membersAndValues.GetOrDefault(TIMESTAMP_KEY, 0L),
				ExtraData = membersAndValues.GetOrDefault(EXTRA_KEY, (string)null)
			};
		}
		return null;
	}

	public void SendInvite(System.Action<bool, Wellezo.Zdk.Services.Graph.SendInviteResult> callback)
	{
		if(GraphManager.Instance != null)
		{
			GraphManager.Instance.Invites.SendFriendInvite(PlayerId, callback);
		}
		else if(callback != null)
		{
			// With no manager, the invite fails at once with a null result.
			callback(false, null);
		}
	}
};
