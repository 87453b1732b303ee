/*
 * Keeps one LeaderboardStage per proto id and group pair. A stage is built from the proto database
 * on its first lookup and reused after that. Each frame every stage is updated, and when a
 * currency balance changes, the stages whose point key names that currency resync their score.
 * Three expression functions read the reward tier, rank and percentile through the static
 * Instance. The stage set is saved to and restored from the user blob under a "stages" key, and
 * each stage serialises itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

/**
 * Manages the list of LeaderboardStages the user has interactions with and prevents multiple instances of the same object.
 */
public class LeaderboardStagesManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Set by the constructor; the static expression functions dereference it, so they depend on a
	/// manager having been constructed.
	/// </summary>
	public static LeaderboardStagesManager Instance;
		
	SODictionary<LeaderboardStage> _stages = new SODictionary<LeaderboardStage>();

	public LeaderboardStagesManager()
	{
		// The exact-type check keeps subclasses from taking over the shared Instance.
		if (this.GetType() == typeof(LeaderboardStagesManager))
		{
			Instance = this;
		}
	}

	/* MonoBehaviour Methods */
	
	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
		// Unsubscribed in OnDestroy; keep the two in step so a destroyed manager gets no currency
		// events.
		SVEngineNotifications.ResourceChanged += HandleInventoryCurrencyChangedEvent;
		ProtoExpressionInit();
	}

	public void OnDestroy()
	{
		SVEngineNotifications.ResourceChanged -= HandleInventoryCurrencyChangedEvent;
		
		// Disposes each stored stage when the manager is destroyed; the map itself is left as it
		// is.
		if (_stages != null)
		{
			foreach (KeyValuePair<string, System.Object> pair in _stages) {
				if (pair.Value != null && pair.Value is LeaderboardStage) {
					(pair.Value as LeaderboardStage).Dispose();
				}
			}
		}
	}
	
	void Update()
	{
		foreach (KeyValuePair<string, System.Object> pair in _stages) {
			(pair.Value as LeaderboardStage).Update();
		}
	}
	
	/**
	 * Called when a resource changes. For every stage whose "inventoryPointKey" matches the
	 * changed currency, the score is synced again.
	 */
	void HandleInventoryCurrencyChangedEvent(String inventory, String currency, int amount, int delta, bool updateHud = true)
	{
		// Only changes in the currency inventory count; an item with the same name in another
		// inventory is ignored.
		if (inventory != InventoryHelper.Currency.GetName())
		{
			return;
		}

		foreach (KeyValuePair<string, System.Object> pair in _stages) {
			if ((pair.Value as LeaderboardStage).protoData.inventoryPointKey == currency) {
				(pair.Value as LeaderboardStage).SyncScore(false); 
			}
		}
	}

	public LeaderboardStage GetLeaderboardStageByProtoIdAndGroup(string protoId, string groupId)
	{
		// Linear search over all stages. The first match on both proto id and group wins, which is
		// how repeat calls get the same instance instead of a duplicate.
		foreach (KeyValuePair<string, System.Object> pair in _stages) {
			LeaderboardStage leaderboardStage = (pair.Value as LeaderboardStage);
			if (leaderboardStage.protoData != null && leaderboardStage.protoData.id == protoId && leaderboardStage.groupId == groupId) {
				return leaderboardStage;
			}
		}

		// No stage exists yet, so one is built from the proto and stored under its own id, where
		// later calls find it. An unknown proto id returns null and stores nothing.
		ProtoLeaderboard protoLeaderboard = SVProtoDatabase.GetDataByTypeAndId<ProtoLeaderboard>(protoId);

		if (protoLeaderboard != null) {
			LeaderboardStage leaderboardStage = new LeaderboardStage(protoLeaderboard, groupId);
			_stages.Add(leaderboardStage.id, leaderboardStage);
			return leaderboardStage;
		}

		return null;
	}

	public List<LeaderboardStage> GetLeaderboardStages()
	{
		// Builds a new list each call, so changing it leaves the manager's stages untouched.
		List<LeaderboardStage> leaderboardStages = new List<LeaderboardStage>(0);
		foreach (KeyValuePair<string, System.Object> pair in _stages) {
			leaderboardStages.Add(pair.Value as LeaderboardStage);
		}
		return leaderboardStages;
	}
	
	/* Proto methods */

	/* "currentRewardTier" launchpad method. Is has to be statically registered. */
	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit()
	{
		/* Get the current reward tier the user has for the group + stage proto. */
		ProtoExpression.RegisterFunction("getLeaderboardCurrentRewardTier", "'group_id', 'stage_proto_id'", getLeaderboardCurrentRewardTier);
		/* Get the current percentile of the player. */
		ProtoExpression.RegisterFunction("currentRankPercentileV2", "'group_id', 'stage_proto_id'", currentRankPercentileV2);
		ProtoExpression.RegisterFunction("currentRankV2", "'group_id', 'stage_proto_id'", currentRankV2);
	}

	/* With a given groupId and stageProtoId, get the current user reward tier. */
	public static string getLeaderboardCurrentRewardTier(ProtoExpressionEvalContext evalContext, object[] args)
	{
		string groupId = args[0] as string;
		string stageProtoId = args[1] as string;
		
		// Missing or empty arguments give "undefined". A valid pair whose stage or tier is missing
		// gives an empty string instead.
		if (string.IsNullOrEmpty(groupId)) {
			return "undefined";
		}

		if (string.IsNullOrEmpty(stageProtoId)) {
			return "undefined";
		}

		return GetLeaderboardCurrentRewardTier(groupId, stageProtoId);
	}

	public static String GetLeaderboardCurrentRewardTier(string groupId, string stageProtoId) {
		LeaderboardStage leaderboardStage = Instance.GetLeaderboardStageByProtoIdAndGroup(stageProtoId, groupId);
		if (leaderboardStage != null) {
			ProtoLeaderboardRewardTier rewardTier = leaderboardStage.currentRewardTier;
			if (rewardTier != null) {
				return rewardTier.tierId;
			}
		}
		
		return String.Empty;
	}

	/* With a given groupId and stageProtoId, get the percentile associated with the current user rank. */
	static float currentRankPercentileV2(string groupId, string stageProtoId)
	{
		LeaderboardStage leaderboardStage = Instance.GetLeaderboardStageByProtoIdAndGroup(stageProtoId, groupId);
		if(leaderboardStage == null){
			return 0;
		}
		// Example: rank 3 with cardinality 10 gives 1 - 3/10 = 0.7. A cardinality of zero or less
		// returns 0 instead of dividing.
		if(leaderboardStage.cardinality>0){
			return 1-((float)leaderboardStage.rank/(float)leaderboardStage.cardinality);
		}
		return 0;
	}

	public static System.Object currentRankPercentileV2(ProtoExpressionEvalContext evalContext, object[] args)
	{

		// Missing arguments return a boxed 0.0f instead of looking up a stage.
		if(string.IsNullOrEmpty(args[0] as string)){
			return 0.0f;
		}
		if(string.IsNullOrEmpty(args[1] as string)){
			return 0.0f;
		}

		return currentRankPercentileV2((string)args[0], (string)args[1]);
	}

	/* With a given groupId and stageProtoId, get the current placement of the user. */
	static float currentRankV2(string groupId, string stageProtoId)
	{
		LeaderboardStage leaderboardStage = Instance.GetLeaderboardStageByProtoIdAndGroup(stageProtoId, groupId);

		// -1 marks a proto id with no stage. The expression wrapper below returns 0.0f for empty
		// arguments instead.
		if(leaderboardStage == null){
			return -1;
		}
		return leaderboardStage.rank;
	}

	public static System.Object currentRankV2(ProtoExpressionEvalContext evalContext, object[] args)
	{
		if (string.IsNullOrEmpty(args[0] as string)) {
			return 0.0f;
		}
		
		if (string.IsNullOrEmpty(args[1] as string)) {
			return 0.0f;
		}
		
		return currentRankV2((string)args[0], (string)args[1]);
	}
	
	/* IUserBlobCallbacks members */

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary membersAndValues = new BlobSaveDictionary();
		BlobSaveDictionary stages = new BlobSaveDictionary();

		/* Iterate each stage. */
		foreach (KeyValuePair<string, System.Object> pair in _stages){
			// Each stage is saved under its map key. That key equals the stage id, because both
			// lookup and restore store stages under their id.
			BlobSaveDictionary stageBlobData = (pair.Value as LeaderboardStage).GetBlobDataToSave();
			stages.Add(pair.Key, stageBlobData);
		}

		membersAndValues.Add("stages", stages);

		return membersAndValues;
	}

	public void RestoreFromBlobData(Dictionary<string, System.Object> membersAndValues)
	{

		// Restore replaces the whole set, so stages held before are removed from the map.
		_stages.Clear();
		
		Dictionary<string, System.Object> storedStages = 
			WellezoUtil.GetDictionary(membersAndValues, "stages");

		if (storedStages != null) {
			foreach (KeyValuePair<string, System.Object> pair in storedStages){
				Dictionary<string, System.Object> stageData = pair.Value as Dictionary<string, System.Object>;
				LeaderboardStage stage = new LeaderboardStage();
				stage.RestoreFromBlobData(stageData);

				// Entries that restore with an empty id are skipped and get no key.
				if (!string.IsNullOrEmpty(stage.id)) {
					_stages.Add(stage.id, stage);
				}
			}
		}
	}
}
