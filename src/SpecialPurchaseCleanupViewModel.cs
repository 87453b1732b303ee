/*
 * Grants cleanup rewards for bought special-purchase obstacles and closes the main dialog. A flag
 * built from the card id marks the reward as collected, so later presses only close the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;
using Legacy.Wellezo.Zdk;


public class SpecialPurchaseCleanupViewModel : GenericMOTDViewModel
{
	/// <summary>
	/// Suffix appended to the card id to form the collected flag key.
	/// </summary>
	protected const string REWARDCOLLECTEDFLAGSUFFIX = "_ended";
	
	#region view action handlers here
	
	public void CollectRewardPressed()
	{
		if (InventoryHelper.GetFlag(this.MotdData.id + REWARDCOLLECTEDFLAGSUFFIX) > 0)
		{
			CloseMainDialog();
			return;
		}
		
		// Only SpecialPurchaseCleanup cards grant or set the flag; other card types just close.
		if (MotdData.cardType == MotdCardType.SpecialPurchaseCleanup)
		{
			string[] CardData = MotdData.getCardDataProtoIds();
			if(CardData != null)
			{
				foreach(string s in CardData)
				{
					ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(s);
					
					if(data != null && data as ProtoObstacles != null)
					{
						ProtoObstacles obstacle = data as ProtoObstacles;						
						if(obstacle != null)
						{
							//Check purchase of IAP
							ProtoInAppPurchase pInApp = SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(obstacle.cardDataProtoId) as ProtoInAppPurchase;
							if(pInApp == null) continue;
							
							//String number of instances of this obtacle removed from map.
							string flag = (string.IsNullOrEmpty(obstacle.groupName)) ? obstacle.id : obstacle.groupName;
							// Rewards only when the linked IAP was bought and the counter shows no
							// cleared instances.
							bool purchased = PlayerPurchaseTracker.IsIAPPurchased(pInApp.itemCode) && (InventoryHelper.GetFlag("Num_Cleared_" + flag) <= 0);
							
							if(purchased)
							{
								// Market-item rewards are granted normally; every other reward is
								// treated as an item reward and granted silently.
								List <BaseReward> lootDrops = LootTableManager.Instance.RollRewards(obstacle.finalLootTableId);
								foreach (BaseReward lootDrop in lootDrops)
								{
									if (lootDrop is MarketItemReward)
									{
										(lootDrop as MarketItemReward).Grant(false);
									}
									else
									{
										(lootDrop as ItemReward).GrantSilently(false, true, false);	
									}
								}								
							}							
						}
					}
				}
			}
						
			// Set after the loop even when nothing was granted, so the grant runs at most once per
			// card id.
			InventoryHelper.SetFlag(this.MotdData.id + REWARDCOLLECTEDFLAGSUFFIX, 1);
		}
		
		CloseMainDialog();
	}
	
	#endregion
}
