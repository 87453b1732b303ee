/*
 * End-of-stage reward dialog. Setup initializes it with the finished LeaderboardStage and stores
 * an optional callback. Properties derive the trophy, reward visuals and text, final rank and
 * member count from the stage's current reward tier and that tier's loot table. Every UI timer
 * tick re-raises the displayed properties. The hardware back button is blocked with an info
 * toaster, and OnButtonClick closes the SVDialog and then runs the callback.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class LeaderboardEventV2_RewardDialogViewModel : ViewModelBase, IHardwareBackButtonHandler
{
  protected LeaderboardStage _leaderboardStage;
  protected Action _callback;

  public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
  {
    ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled", new object[0]));
    // Both flags are cleared, so neither the back button handling nor the engine closes the
    // dialog.
    flags.BackButtonEnabled = false;
    flags.CloseDialogInEngine = false;
  }

  public void Setup(LeaderboardStage leaderboardStage, Action callback = null)
  {
    // Initialize is called with no parent. The callback is stored even if the stage check inside
    // Initialize fails.
    this.Initialize((ViewModelBase) null, (object) leaderboardStage);
    this._callback = callback;
  }

  public void Start()
  {
    this.SubscribeToEvents();
  }

  public override void SubscribeToEvents()
  {
    SVGameNotifications.UITimerUpdate += new System.Action(this.OnUITimerUpdated);
  }

  public override void UnsubscribeFromEvents()
  {
    SVGameNotifications.UITimerUpdate -= new System.Action(this.OnUITimerUpdated);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    this.UnsubscribeFromEvents();
  }

  public override void Initialize(ViewModelBase parent, params object[] models)
  {
    base.Initialize(parent, models);
    if (models.Length != 1 || !(models[0] is LeaderboardStage))
    {
      this.LogError("Wrong argument types");
    }
    else
    {
      this._leaderboardStage = models[0] as LeaderboardStage;
    }
  }

  /// <summary>
  /// Each tick recomputes every displayed property from the stage and loot table, so the dialog
  /// follows changes to the reward tier without any stage event.
  /// </summary>
  private void OnUITimerUpdated()
  {
    this.NotifyPropertyChanged("trophyImage");
    this.NotifyPropertyChanged("rewardPrefab");
    this.NotifyPropertyChanged("rewardIcon");
    this.NotifyPropertyChanged("hasRewardPrefab");
    this.NotifyPropertyChanged("potentialRewardIcons");
    this.NotifyPropertyChanged("rewardName");
    this.NotifyPropertyChanged("rewardDescription");
    this.NotifyPropertyChanged("placed");
    this.NotifyPropertyChanged("finalRank");
    this.NotifyPropertyChanged("finalCardinality");
  }

  private ProtoLootTable getRewardLootTable
  {
    get
    {
      // The loot table comes from the stage's current reward tier. A missing stage, a missing tier
      // or an unresolved id gives null, and the reward properties then fall back to empty values.
      if (this._leaderboardStage != null && this._leaderboardStage.currentRewardTier != null)
      {
        ProtoLootTable dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(this._leaderboardStage.currentRewardTier.lootTableId);
        if (dataByTypeAndId != null)
          return dataByTypeAndId;
      }
      return null;
    }
  }

  public string trophyImage
  {
    get
    {
      if (this._leaderboardStage != null && this._leaderboardStage.currentRewardTier != null)
        return this._leaderboardStage.currentRewardTier.iconName;
      return string.Empty;
    }
  }

  private Dictionary<string, int> potentialRewards
  {
    get
    {
      ProtoLootTable rewardLootTable = this.getRewardLootTable;
      if (rewardLootTable == null || LootTableManager.Instance == null)
        return null;
      return LootTableManager.Instance.GetPotentialRewards(new LootArgs(rewardLootTable.id), (Battle) null);
    }
  }

  public string lootTableId
  {
    get
    {
      ProtoLootTable rewardLootTable = this.getRewardLootTable;
      if (rewardLootTable == null)
        return null;
      return rewardLootTable.id;
    }
  }

  public string rewardPrefab
  {
    get
    {
      Dictionary<string, int> potentialRewards = this.potentialRewards;
      if (potentialRewards != null)
      {
        foreach (KeyValuePair<string, int> keyValuePair in potentialRewards)
        {
          IProtoVisual dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(keyValuePair.Key);
          if (dataByTypeAndId != null)
            return dataByTypeAndId.visualUI;
        }
      }
      return string.Empty;
    }
  }

  public string rewardIcon
  {
    get
    {
      ProtoLootTable rewardLootTable = this.getRewardLootTable;
      if (rewardLootTable == null)
        return string.Empty;
      return rewardLootTable.icon;
    }
  }

  public bool hasRewardPrefab
  {
    get
    {
      return !string.IsNullOrEmpty(this.rewardPrefab);
    }
  }

  public string[] potentialRewardIcons
  {
    get
    {
      // Uses potentialRewards, which is null if the loot table or LootTableManager is missing.
      Dictionary<string, int> potentialRewards = this.potentialRewards;
      if (potentialRewards == null)
        return new string[0];
      // There is one slot per potential reward, filled in enumeration order, and an entry's
      // visualUI is preferred over its item icon.
      string[] strArray = new string[potentialRewards.Count];
      int num = 0;
      foreach (KeyValuePair<string, int> keyValuePair in potentialRewards)
      {
        IProtoVisual dataByTypeAndId1 = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(keyValuePair.Key);
        if (dataByTypeAndId1 != null)
        {
          strArray[num++] = dataByTypeAndId1.visualUI;
          // continue moves on after a resolved entry, so each entry fills its own slot. An entry
          // with neither proto gets an empty string and the loop goes on.
          continue;
        }
        IProtoItem dataByTypeAndId2 = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(keyValuePair.Key);
        if (dataByTypeAndId2 != null)
        {
          strArray[num++] = dataByTypeAndId2.icon;
          continue;
        }
        strArray[num++] = string.Empty;
      }
      return strArray;
    }
  }

  public KeyValuePair<string, int>[] peekRewards
  {
    get
    {
      // Copies the stage's PeekRewards into an array of pairs, in dictionary enumeration order,
      // for binding.
      Dictionary<string, int> rewards = this._leaderboardStage.PeekRewards();
      List<KeyValuePair<string, int>> keyValuePairList = new List<KeyValuePair<string, int>>((IEnumerable<KeyValuePair<string, int>>) rewards);
      return keyValuePairList.ToArray();
    }
  }

  /// <summary>
  /// Returns the name of the first potential reward that resolves to ProtoData, else the loot
  /// table's name, else an empty string. It supplies the heroName value for rewardName and
  /// rewardDescription.
  /// </summary>
  private string getRewardName()
  {
    Dictionary<string, int> potentialRewards = this.potentialRewards;
    if (potentialRewards != null)
    {
      foreach (KeyValuePair<string, int> keyValuePair in potentialRewards)
      {
        ProtoData dataByTypeAndId = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(keyValuePair.Key);
        if (dataByTypeAndId != null)
          return dataByTypeAndId.GetItemName();
      }
    }
    ProtoLootTable rewardLootTable = this.getRewardLootTable;
    if (rewardLootTable == null)
      return string.Empty;
    return rewardLootTable.GetItemName();
  }

  public string rewardName
  {
    get
    {
      ProtoLootTable rewardLootTable = this.getRewardLootTable;
      if (rewardLootTable == null)
        return string.Empty;
      // The text key is the loot table id plus "_name" in the Item table, so lt_x looks up
      // lt_x_name, with heroName taken from getRewardName.
      return ZLoc.T("Item", rewardLootTable.id + "_name", new Dictionary<string, object>() { { "heroName", (object) this.getRewardName() } });
    }
  }

  public string rewardDescription
  {
    get
    {
      // Empty when there is no reward loot table, like rewardName.
      ProtoLootTable rewardLootTable = this.getRewardLootTable;
      if (rewardLootTable == null)
        return string.Empty;
      return rewardLootTable.GetItemDescription(new Dictionary<string, object>() { { "heroName", (object) this.getRewardName() } });
    }
  }

  public bool placed
  {
    get
    {
      // False only when cardinality is exactly 1. With no stage, cardinality reads 0 and placed is
      // true.
      return this.finalCardinality != 1;
    }
  }

  public int finalRank
  {
    get
    {
      // rank is zero-based, so a stored rank of 0 is shown as 1; a missing stage gives 0.
      if (this._leaderboardStage != null)
        return this._leaderboardStage.rank + 1;
      return 0;
    }
  }

  public int finalCardinality
  {
    get
    {
      if (this._leaderboardStage != null)
        return this._leaderboardStage.cardinality;
      return 0;
    }
  }

  public void OnButtonClick()
  {
    // The dialog is closed before the callback runs. If there is no SVDialog component, closing is
    // skipped but the callback still runs.
    SVDialog component = this.GetComponent<SVDialog>();
    if (component != null)
      component.CloseDialog(false, false);
    if (this._callback == null)
      return;
    this._callback();
  }
}
