/*
 * Wraps a single ItemReward so a reward cell can show its icon, name and hint tokens, quantity,
 * boost flag and prize-box state, and can spawn a doober from the cell's position. Initialize
 * accepts only an ItemReward as the first model; any other input returns early, base.Initialize is
 * skipped and the reward fields stay unset. Most getters fall back to an empty string or false
 * when the reward or its proto data is missing, but RewardAmount has no such guard.
 */
using System;
using UnityEngine;

public class ItemRewardCellViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	
	protected ItemReward _reward;
	protected ProtoInventoryItem _inventoryItem;
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if(models.Length < REQUIRED_ARGUMENT_COUNT || 
		   !(models[0] is ItemReward) ||
		   models[0] == null)
		{
			return;
		}
		
		_reward = models[0] as ItemReward;					
		
		SVInventory inventory = InventoryHelper.Currency;
	
		// The cast yields null when the reward's ProtoItem is not a ProtoInventoryItem, and
		// IsMysteryBox then reports false.
		_inventoryItem = _reward.ProtoItem as ProtoInventoryItem;
				
		base.Initialize(parent, models);
	}
	
	public void DropDoober(bool grant = false, bool unwrapPrizebox = false, bool destinationIsHud = false)
	{
		// Only a prize box with unwrapPrizebox set takes the else branch. For example, a prize box
		// with unwrapPrizebox false still gets the normal doober, showing the box itself.
		if (!_reward.IsPrizeBox || !unwrapPrizebox) 
		{
			GameObject dooberObj = SVUIManager.Instance.CreateDooberForResource(_reward.ItemId, _reward.Quantity, this.transform.position,0, _reward.WasBoosted);
						
			if(dooberObj != null)
			{
		       	SVDoober doober = dooberObj.GetComponent<SVDoober>();
				
				if(doober != null)
				{
					// Z is replaced by the shared doober depth, so the doober's depth does not
					// follow the cell's own z.
					doober.transform.position = new Vector3(transform.position.x, transform.position.y, SVUIManager.DOOBER_GLOBAL_Z_DEPTH);
					doober.customSize = transform.localScale.x;
					doober.PauseTime = 1.0f;
					doober.DisperseOnMap = false;
					doober.TextColor = new Color(0f, 0f, 0f);
					// With the default grant of false, disableGrant is true and the doober only
					// animates.
					doober.disableGrant = !grant;
					doober.DestinationIsHud = destinationIsHud;
				}			
			}
		}
		else 
		{
			// The reward spawns its own doober at the cell position, and neither grant nor
			// destinationIsHud reaches this branch.
			_reward.DooberWithoutGrant(this.transform.position, 0, true, 0f, 1.0f);
		}
	}
	
	public int RewardAmount
	{
		// There is no null check, so reading this before a successful Initialize throws.
		get { return _reward.Quantity;} 	
	}
	
	public string SpriteName
	{
		get {return (_reward != null && _reward.ProtoItem != null) ? _reward.ProtoItem.icon : string.Empty;} 
	}
	
	public string ItemNameToken
	{
		get {return (_reward != null && _reward.ProtoItemAsData != null) ? _reward.ProtoItemAsData.GetItemName() : string.Empty;}
	}
	
	public string ItemName
	{
		// This returns the reward's item id, not the name token.
		get {return (_reward != null)  ? _reward.ItemId: string.Empty;}
	}
	
	public string ItemHintToken
	{
		get {return (_reward != null && _reward.ProtoItemAsData != null) ? _reward.ProtoItemAsData.GetItemTooltip("reward") : string.Empty;}
	}
	
	public bool IsMysteryBox
	{
		// This is based on the proto item's prizeBoxId, which is independent of the
		// _reward.IsPrizeBox test used in DropDoober.
		get { return (_inventoryItem != null) ?  !String.IsNullOrEmpty(_inventoryItem.prizeBoxId) : false; }	
	}
	
	public bool WasBoosted
	{
		get { return (_reward != null) ? _reward.WasBoosted : false; }
	}
}
