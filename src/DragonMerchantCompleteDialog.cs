/*
 * Shows merchant rewards as icons and labels, using a thanks set of widgets when helpers are
 * present, and grants those rewards through OnDialogClosing. Setup must run first, because it
 * stores the rewards, the callback and the chosen widget arrays that DropDoober reads. DropDoober
 * tracks each reward and throws a doober from its icon. When the icon slot is missing, it adds the
 * reward straight to currency instead. It then adds a per-item flag, and afterwards the callback
 * runs. Clicking a reward icon, or pressing the hardware back button, closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragonMerchantCompleteDialog : MonoBehaviour, IHardwareBackButtonHandler
{
	public UISprite[] RewardIconsDefault;
	public UILabel[] RewardLabelsDefault;
	public UISprite[] RewardIconsThanks;
	public UILabel[] RewardLabelsThanks;

	private UISprite[] _icons;
	private UILabel[] _labels;

	public DragonMerchantCompleteViewModel ViewModel;

	private List<KeyValuePair<string, int>> _rewards;
	private List<string> _helpers;

	System.Action _callback;

	public void Setup(List<KeyValuePair<string, int>> rewards, List<string> helpers, System.Action callback = null)
	{
		_rewards = rewards;
		_helpers = helpers;
		_callback = callback;

		// These default arrays are replaced when helpers are present.
		_icons = RewardIconsDefault;
		_labels = RewardLabelsDefault;
		
		ItemManager itemManager = ItemManager.Instance;
		
		if (_helpers != null && _helpers.Count > 0)
		{
			ViewModel.Initialize(null, _helpers);
			_icons = RewardIconsThanks;
			_labels = RewardLabelsThanks;
		}

		// Rewards beyond the length of the icon or label arrays get no icon or label.
		if (_labels != null && _icons != null && _rewards != null)
		{
			for(int i = 0; i < rewards.Count; i++)
			{
				ProtoInventoryItem item = itemManager.GetItem(rewards[i].Key);
				if (i < _icons.Length && _icons[i] != null && item != null)
				{
					string name = item.Icon;
					UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(name);
					// The scale is saved because MakePixelPerfect resizes the sprite; restoring it
					// keeps the icon's set size.
					Vector3 scale = _icons[i].transform.localScale;
					if(atlas != null)
					{	
						_icons[i].atlas = atlas;
						_icons[i].spriteName = name;
						_icons[i].MakePixelPerfect();
						_icons[i].transform.localScale = scale;
					}

					// Each call to Setup adds another click handler to the icon.
					UIEventListener.Get(_icons[i].gameObject).onClick += RewardClickCallback;
				}
				
				if (i < _labels.Length && _labels[i] != null && item != null)
				{
					int amt = rewards[i].Value;
					// A reward item unknown to ItemManager leaves item null, so its label is
					// not set.
					_labels[i].text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "Wholesaler_Reward", 
						"amount", amt,
						"itemName", item.GetItemNameToken (amt)
					);
				}
			}
		}
	}

	private void OnDialogClosing()
	{
		DropDoober();
		if(_callback != null)	
		{
			_callback();
		}
	}

	private void TapClickCallback(SVButtonCallDelegate d)
	{
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}

	private void RewardClickCallback(GameObject go)
	{
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}

	void DropDoober()
	{
		if (_rewards != null)
		{
			// The HUD is expanded before the doobers are thrown.
			HUD hud = SVUIManager.Instance.CurrentHud.GetComponent<HUD>();
			if (hud != null)
			{
				hud.SetDPExpanded(true);
			}
			
			for (int i = 0; i < _rewards.Count; ++i)
			{
				// Every reward is tracked as inflow, whichever grant path it then takes.
				StatManager.Instance.TrackEconomy(_rewards[i].Value, _rewards[i].Key, "inflow", "merchant");
				
				if (_icons != null && i < _icons.Length && _icons[i] != null)
				{
					GameObject element = SVUIManager.Instance.CreateDooberForResource(_rewards[i].Key, _rewards[i].Value, _icons[i].transform.position, 0.0f);
					if (element != null)
					{
						SVDoober el = element.GetComponent<SVDoober>();
						
						if (el != null)
						{
							// init it
							el.transform.position = _icons[i].transform.position;
							// The doober takes its size from the icon's x scale, so it matches the
							// icon it leaves from.
							el.customSize = _icons[i].transform.localScale.x;
							el.PauseTime = 1.0f;
							el.DisperseOnMap = false;
							el.TextColor = new Color(0.0f, 0.0f, 0.0f);
						}
					}
				}
				else
				{
					// If UI isn't setup correctly just give the reward. Don't throw doobers.
					InventoryHelper.Currency.Add(_rewards[i].Key, _rewards[i].Value, "heli grant", false, null, true);
				}
				
				// The flag key is the prefix plus the item id. For example, 50 of "coins" adds 50
				// to "totalDragonMerchantRewardscoins".
				InventoryHelper.Flags.Add("totalDragonMerchantRewards" + _rewards[i].Key, _rewards[i].Value, "Achievements", false, "Flag", true);
			}
		}
	}
	
	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		// Both back-button defaults are turned off and the dialog is closed directly.
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
		SVUIManager.Instance.CloseDialog(gameObject, false);
	}
}
