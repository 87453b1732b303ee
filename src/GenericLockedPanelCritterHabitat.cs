/*
 * This view model backs a locked critter habitat expansion, exposing the locked critters' visuals,
 * sand dollar costs per tier and the level lock. Setup finds the habitat record through the
 * expansion's hero field, along with the live habitat, and must run before the properties are
 * read; only VisualBackgrounds checks IsInitialized. OnBuyClicked buys straight away when every
 * cost is held. Otherwise it opens an out-of-resource dialog priced in hard currency. Both routes
 * end in GrantRemainingCostAndPurchase, which tops up each cost currency and calls the buy
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class GenericLockedPanelCritterHabitat : ViewModelBase
{
    public SVDialog OORPrefab;

    private ProtoLandExpansion _expansionData = null;
    private ProtoCritterHabitat _habitatData = null;
    private CritterHabitat _habitat = null;
    /// <summary>
    /// Called with the expansion once costs are topped up, after all dialogs close.
    /// </summary>
    private LandExpansionToaster.BuythroughCallback _buyCallback = null;
	
	public void Setup(ProtoLandExpansion expansion, LandExpansionToaster.BuythroughCallback callback)
	{
        _expansionData = expansion;
        _buyCallback = callback;
        _habitatData = SVProtoDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(_expansionData.hero);
        _habitat = CritterHabitat.GetById(_habitatData.id);
        Initialize(null, null);
        NotifyAllPropertiesChanged();
    }

    public string[] Visuals
    {
        get
        {
            // One entry per locked critter, in the order GetLockCritters returns them.
            List<ProtoCritter> critters = _habitat.GetLockCritters();
            string[] visuals = new string[critters.Count];
            int i = 0;
            foreach(ProtoCritter critter in critters)
            {
                visuals[i] = critter.visualUI;
                i++;
            }
            return visuals;
        }
    }
    
    public string[] VisualBackgrounds
    {
        get
        {
            // Returns null before Setup has called Initialize.
            if(IsInitialized)
            {
                List<ProtoCritter> critters = _habitat.GetLockCritters();
                string[] visualbgs = new string[critters.Count];
                int i = 0;
                foreach(ProtoCritter critter in critters)
                {
                    visualbgs[i] = critter.visualUIBackground;
                    i++;
                }
                return visualbgs;
            }
            return null;
        }
    }

    public int UnlockLevel
    {
        get {return _expansionData.unlockLevel;}
    }

    public bool IsLevelLocked
    {
        get {return UnlockLevel > SVLevelManager.Instance.Level;}
    }

    public int BronzeCost
    {
        // Reads the cost stored under the common sand dollar key; the silver and gold getters read
        // the uncommon and rare keys.
        get {return _habitatData.expansionCosts["Sand_Dollar_Common"];}
    }

    public int SilverCost
    {
        get {return _habitatData.expansionCosts["Sand_Dollar_Uncommon"];}
    }

    public int GoldCost
    {
        get {return _habitatData.expansionCosts["Sand_Dollar_Rare"];}
    }

    public string DescriptionKey
    {
        // E.g. a habitat id of "reef" gives "reef_Generic_Locked_Description".
        get {return _habitatData.id + "_Generic_Locked_Description";}
    }

    /// <summary>
    /// Each cost currency is topped up to its needed amount, e.g. needing 10 while holding 4 adds
    /// 6; the held balance is logged as an outflow. No currency is deducted here.
    /// </summary>
    private void GrantRemainingCostAndPurchase()
    {
        foreach(KeyValuePair<string, int> kvp in _habitatData.expansionCosts)
        {
            int current = InventoryHelper.Currency.GetCount(kvp.Key);
            int needed = kvp.Value;
            StatManager.Instance.TrackEconomy(-1*current, kvp.Key, "outflow", "buythrough_resources", "critters",
                                              _habitatData.id, needed.ToString());
            if(needed > current)
            {
                InventoryHelper.Currency.Add(kvp.Key, (needed - current) ,"GenericLockedPanelCritterHabitat.GrantRemainingCostAndPurchase", true);
            }
        }
        SVUIManager.Instance.CloseAllDialogs();
        _buyCallback(_expansionData);
    }

    public void OnBuyClicked()
    {
        // Buying does nothing while the player is below the unlock level.
        if(!IsLevelLocked)
        {
            if(!InventoryHelper.CheckItems(_habitatData.expansionCosts, InventoryHelper.Currency))
            {
                // The hard currency comes from a setting, and cost is the price in it of the
                // missing items.
                string resource = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
                Dictionary<string, int> remainingItems = InventoryHelper.GetRemainingItems(_habitatData.expansionCosts,
                                                                                           InventoryHelper.Currency);
                int cost = InventoryHelper.GetRemainingItemsCost(_habitatData.expansionCosts,
                                                                 InventoryHelper.Currency);
                if(OORPrefab != null)
                {
                    GameObject gameObject = SVUIManager.Instance.OpenDialog(OORPrefab);
                    OutOfResourceDialog oor = gameObject.GetComponent<OutOfResourceDialog>();
                    if(oor != null)
                    {
                        string title = ZLoc.T("Dialogs", "Orderboard_OORMany_Title");
                        string description = ZLoc.T("Dialogs", "Critter_SandDollars_OORMany_Description");
                        oor.Setup(title, description, _habitatData.expansionCosts,
                                  ZLoc.T("App", "BuyEm"),
                                  WellezoConvert.ToStringInvariant(cost),
                                  delegate()
                                  {
                                      string trackInfo = _habitatData.id + "_expansion_buy";
                                      // Players who already hold enough hard currency confirm the
                                      // deduction first; others go straight to the buy flow, and
                                      // both log the spend and then grant.
                                      if(InventoryHelper.Currency.GetCount(resource) >= cost)
                                      {
                                          InventoryHelper.ConfirmCurrencyDeduction(resource, cost, InventoryHelper.Currency, trackInfo,
                                              delegate()
                                          {
                                              InventoryHelper.PerformBuyFlow(resource, cost, InventoryHelper.Currency, delegate()
                                              {
                                                  StatManager.Instance.TrackEconomy(-1 * cost, resource, "outflow", "buythrough_resources", "critters",
                                                                                    _habitatData.id, string.Empty);
                                                  GrantRemainingCostAndPurchase();
                                              },
                                              trackInfo);
                                          });
                                      }
                                      else
                                      {
                                          InventoryHelper.PerformBuyFlow(resource, cost, InventoryHelper.Currency, delegate()
                                          {
                                              StatManager.Instance.TrackEconomy(-1 * cost, resource, "outflow", "buythrough_resources", "critters",
                                                                                _habitatData.id, string.Empty);
                                              GrantRemainingCostAndPurchase();
                                          },
                                          trackInfo);
                                      }
                                  }
                                  );
                    }
                }
                
            }
            else
            {
                // Every cost is already held, so the loop adds nothing and only logs, closes
                // dialogs and calls the callback.
                GrantRemainingCostAndPurchase();
            }
        }
    }
}
