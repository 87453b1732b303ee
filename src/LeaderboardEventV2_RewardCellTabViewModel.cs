/*
 * One row in a leaderboard stage's reward list. Initialize expects a reward tier and the stage,
 * loads the tier's loot table, and attaches a world-leaderboard handler that re-raises the rank
 * bounds when standings arrive. Properties derive the trophy, reward name, icon, prefab,
 * description and tooltip from the tier and loot table, and the rank bounds from the stage's
 * thresholds for that tier. The handler is attached in Initialize while SubscribeToEvents is
 * empty; OnDestroy detaches it through UnsubscribeFromEvents.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class LeaderboardEventV2_RewardCellTabViewModel : ViewModelBase
{
  private ProtoLeaderboardRewardTier rewardTier;
  private LeaderboardStage currentStage;
  private ProtoLootTable lootTable;

  public override void Initialize(ViewModelBase parent, params object[] models)
  {
    base.Initialize(parent, models);
    // Both models are type-checked before use. On failure only an error is logged and every field
    // stays null, so the properties return their empty values.
    if (models.Length != 2 || !(models[0] is ProtoLeaderboardRewardTier) || !(models[1] is LeaderboardStage))
    {
      this.LogError("Wrong argument types");
    }
    else
    {
      this.rewardTier = models[0] as ProtoLeaderboardRewardTier;
      this.currentStage = models[1] as LeaderboardStage;
      // A null lootTable makes every loot-based property return an empty string.
      this.lootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(this.rewardTier.lootTableId);
      if (this.currentStage == null)
        return;
      // The handler is attached here, so Start's call to SubscribeToEvents adds nothing.
      this.currentStage.OnWorldLeaderboardInitialized += new LeaderboardStage.WorldLeaderboardInitialized(this.OnWorldLeaderboardInitialized);
    }
  }

  public void Start()
  {
    this.SubscribeToEvents();
  }

  public override void SubscribeToEvents()
  {
  }

  public override void UnsubscribeFromEvents()
  {
    if (this.currentStage == null)
      return;
    this.currentStage.OnWorldLeaderboardInitialized -= new LeaderboardStage.WorldLeaderboardInitialized(this.OnWorldLeaderboardInitialized);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    this.UnsubscribeFromEvents();
  }

  private void OnWorldLeaderboardInitialized()
  {
    this.NotifyPropertyChanged("lowRank");
    this.NotifyPropertyChanged("highRank");
    this.NotifyPropertyChanged("RankRange");
  }

  /// <summary>
  /// Recomputed on each read; null when there is no loot table or no LootTableManager instance.
  /// </summary>
  private Dictionary<string, int> potentialRewards
  {
    get
    {
      if (this.lootTable == null || LootTableManager.Instance == null)
        return null;
      return LootTableManager.Instance.GetPotentialRewards(new LootArgs(this.lootTable.id), (Battle) null);
    }
  }

  public string RewardIcon
  {
    get
    {
      if (this.lootTable == null)
        return string.Empty;
      return this.lootTable.GetLootTableIcon();
    }
  }

  public string RewardPrefab
  {
    get
    {
      if (this.lootTable == null)
        return string.Empty;
      Dictionary<string, int> potentialRewards = this.potentialRewards;
      if (potentialRewards != null)
      {
        // Returns the visualUI of the first entry, in dictionary enumeration order, that resolves
        // to an IProtoVisual. Later entries are not examined.
        foreach (KeyValuePair<string, int> keyValuePair in potentialRewards)
        {
          IProtoVisual visual = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(keyValuePair.Key);
          if (visual != null)
            return visual.visualUI;
        }
      }
      return string.Empty;
    }
  }

  public bool hasRewardPrefab
  {
    get
    {
      return !string.IsNullOrEmpty(this.RewardPrefab);
    }
  }

  public string TrophyName
  {
    get
    {
      if (this.rewardTier == null)
        return string.Empty;
      return this.rewardTier.GetItemName();
    }
  }

  public string TrophyIcon
  {
    get
    {
      if (this.rewardTier == null)
        return string.Empty;
      return this.rewardTier.iconName;
    }
  }

  public string PlayerIcon
  {
    get
    {
      return Legacy.Wellezo.Zdk.WellezoMiSocial.PictureURL;
    }
  }

  public string RewardName
  {
    get
    {
      if (this.lootTable == null)
        return string.Empty;
      return this.lootTable.GetItemName();
    }
  }

  public string RewardTooltip
  {
    get
    {
      if (this.lootTable == null)
        return string.Empty;
      return this.lootTable.GetHintText((Dictionary<string, object>) null);
    }
  }

  public string PotentialRewardName
  {
    get
    {
      if (this.lootTable == null)
        return string.Empty;
      Dictionary<string, int> potentialRewards = this.potentialRewards;
      if (potentialRewards != null)
      {
        // Uses the name of the first entry that resolves to ProtoData, and falls back to the loot
        // table's own name when none does.
        foreach (KeyValuePair<string, int> keyValuePair in potentialRewards)
        {
          ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(keyValuePair.Key);
          if (data != null)
            return data.GetItemName();
        }
      }
      return this.lootTable.GetItemName();
    }
  }

  public string RewardDescription
  {
    get
    {
      if (this.lootTable == null)
        return string.Empty;
      return this.lootTable.GetItemDescription((Dictionary<string, object>) null);
    }
  }

  public string TooltipLocKey
  {
    get
    {
      return string.Empty;
    }
  }

  public string AltTooltipLocKey
  {
    get
    {
      return string.Empty;
    }
  }

  public int lowRank
  {
    get
    {
      if (this.currentStage == null || this.rewardTier == null)
        return -1;
      // Thresholds are zero-based, so adding 1 gives the displayed rank. Passing false gives
      // lowRank and passing true gives highRank; both are -1 without a stage or tier.
      return this.currentStage.GetRankThresholdByRewardTier(this.rewardTier, false) + 1;
    }
  }

  public int highRank
  {
    get
    {
      if (this.currentStage == null || this.rewardTier == null)
        return -1;
      return this.currentStage.GetRankThresholdByRewardTier(this.rewardTier, true) + 1;
    }
  }

  public string RankRange
  {
    get
    {
      if (this.currentStage == null || this.rewardTier == null)
        return string.Empty;
      int lowRank = this.lowRank;
      int highRank = this.highRank;
      // Equal bounds show a single number. Otherwise highRank comes first, so highRank 4 and
      // lowRank 10 give "4 - 10".
      if (lowRank == highRank)
        return highRank.ToString();
      return string.Format("{0} - {1}", (object) highRank, (object) lowRank);
    }
  }
}
