/*
 * Holds one reward as an item id and amount, and exposes the item's icon and the amount for
 * display.
 */
using System.Collections.Generic;
using Wellezo.Zdk;

public class LeaderboardEventV2_RewardCellViewModel : ViewModelBase
{
  protected KeyValuePair<string, int> reward;

  public override void Initialize(ViewModelBase parent, params object[] models)
  {
    // When the first model is missing or is not a KeyValuePair<string, int>, this returns without
    // calling base.Initialize and leaves reward at its default.
    if (models.Length < 1 || !(models[0] is KeyValuePair<string, int>) || models[0] == null)
      return;
    this.reward = (KeyValuePair<string, int>) models[0];
    base.Initialize(parent, models);
  }

  public string icon
  {
    get
    {
      IProtoItem rewardItem = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(this.reward.Key);
      // An id that does not resolve to an IProtoItem is logged through SVDebugLog, and the icon is
      // null rather than an empty string.
      if (rewardItem == null)
      {
        string message = "LeaderboardEventV2_RewardCellViewModel.icon rewardKey=" + this.reward.Key + " NOT IProtoItem";
        SVDebugLog.SplunkLog(message, string.Empty, string.Empty, false);
        return null;
      }
      return rewardItem.icon;
    }
  }

  public int count
  {
    get
    {
      return this.reward.Value;
    }
  }
}
