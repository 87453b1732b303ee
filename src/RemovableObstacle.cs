/*
 * Drives a clearable board obstacle whose proto data lists clearing parts, a cooldown time and a
 * use limit. OnInteract checks and deducts the cost of the matching parts, then Cooldown either
 * records a start time and schedules UpdateCooldown, or runs ClearingDoneSequence at once. That
 * sequence rolls the part's loot tables, spawns doobers and counts collected uses, and
 * GrantFinalLoot rolls a final loot table and destroys the object once the count reaches maxUse.
 * UpdateState turns lock, movability and the cooldown timestamp into the GeodeState the view reads
 * through notified properties. _cooldownStartTime, _numCrystalsCollected, _lastPartUsed and
 * uniqueId are the state saved to and restored from the user blob.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;


using Wellezo.Core.Util;



using Legacy.Wellezo.Zdk.ZLocalization;


using Wellezo.Zdk;
								


public class RemovableObstacle : ViewModelBase, IToolInteractDelegate, IUserBlobCallbacks2, IArtScheduleCallbacks, IArtScheduleGroupRespawnCallbacks
{
	public const string kObstacleClearPartDescription = "_description_obstacle";

	/// <summary>
	/// Filled lazily by the ProtoData getter, so code that reads this field directly relies on
	/// ProtoData having been read first.
	/// </summary>
	private ProtoObstacles _protoObstacle;
	
	public string startClearDebrisSound = string.Empty;
	public string clearDebrisSound = string.Empty;
	
	[SerializeField]
	public int _numCrystalsCollected = 0;
	/// <summary>
	/// Set when OnInteract finds a cost to pay; only OnEndInteraction clears it, so further
	/// interactions are refused until interaction mode ends.
	/// </summary>
	private bool _clearing = false;
	/// <summary>
	/// Unix seconds when the cooldown began; 0 means no cooldown has started, and 1 is written to
	/// force the cooldown to count as finished.
	/// </summary>
	private long _cooldownStartTime = 0;

	private FastFinish _fastFinishComponent = null;

	public enum GeodeState
	{
		Idle = 0,
		Visible,
		Locked,
		Cooldown,
		Ready,
		Movable
	}

	public enum GeodeVisualState
	{
		Full = 0,
		HalfFull,
		AlmostEmpty
	}
	private GeodeState _currentState = GeodeState.Idle;
	
	/// <summary>
	/// A copy of one proto clearing part: the cost item and amount plus a list of (loot table id,
	/// number of rolls) pairs, which can also be rebuilt from saved blob data.
	/// </summary>
	public class ObstacleClearingPart
	{
		private string _itemId;
		private int _amount;
		private List<KeyValuePair<string, int>> _multiRollLootTable;
		private ProtoObstacleClearingPart _protoData;

		public ObstacleClearingPart()
		{
			_itemId = null;
			_amount = 0;
			_multiRollLootTable = new List<KeyValuePair<string, int>>(0);
			_protoData = null;
		}

		public ObstacleClearingPart(ProtoObstacleClearingPart part)
		{
			_protoData = part;
			_itemId = part.costItem;
			_amount = part.costAmount;
			_multiRollLootTable = new List<KeyValuePair<string, int>>(0);
			if (part.multiRollLoottables != null)
			{
				foreach (KeyValuePair<string, int> lootPair in part.multiRollLoottables)
				{
					_multiRollLootTable.Add(new KeyValuePair<string, int>(lootPair.Key, lootPair.Value));
				}
			}
		}

		public string Item
		{
			get { return _itemId; }
		}

		public int Amount
		{
			get { return _amount; }
		}

		public List<KeyValuePair<string, int>> MultiLoot
		{
			get { return _multiRollLootTable; }
		}

		public ProtoObstacleClearingPart ProtoData
		{
			get { return _protoData; }
		}
		
		/// <summary>
		/// Rolls every loot table in order and merges the per-table results into one dictionary
		/// with AddWith; with no tables the result is empty.
		/// </summary>
		public Dictionary<string, int> GetLoot(bool peek)
		{
			Dictionary<string, int> loots = new Dictionary<string, int>();

			int numLootTables = MultiLoot.Count;
			for (int i = 0,  j = numLootTables; i < j; i++)
			{
				loots.AddWith(GetLootForIndex(i, peek));
			}

			return loots;
		}

		/// <summary>
		/// If the id names a ProtoLootTable the loot table manager rolls it, otherwise the id is
		/// treated as a card deck. Peek asks for results without GetNextRoll/RollDoobers, so peeked
		/// and real calls can be compared before anything is committed.
		/// </summary>
		public Dictionary<string, int> GetLootForIndex(int lootIndex, bool peek)
		{
			Dictionary<string, int> loots = new Dictionary<string, int>();
			string lootTable = MultiLoot[lootIndex].Key;
			LootArgs args = new LootArgs(lootTable);
			int lootRollAmount = MultiLoot[lootIndex].Value;
			ProtoLootTable checkLootTable = SVProtoDatabase.GetDataByTypeAndId<ProtoLootTable>(lootTable);
			for (int i = 0; i < lootRollAmount; i++)
			{
				// Each roll gets its index as Dist, so a table with 3 rolls passes Dist 0, 1 and
				// 2.
				args.Dist = i;
				Dictionary<string, int> rolls = null;
				ProtoRandomCard card = null;
				if (peek)
				{
					if (checkLootTable != null)
					{
						rolls = LootTableManager.Instance.PeekDoobers(args, null);
					}
					else
					{
						// Peeking passes the roll index so each of the rolls looks at a different
						// upcoming card.
						card = DecksOfCardsManager.Instance.PeekNextRoll(lootTable, i, true, false);
					}
				}
				else
				{
					if (checkLootTable != null)
					{
						rolls = LootTableManager.Instance.RollDoobers(args, null);
					}
					else
					{
						card = DecksOfCardsManager.Instance.GetNextRoll(lootTable, true, false);
					}
				}
			
				if (rolls != null)
				{
					loots.AddWith(rolls);
				}
				else if (card != null)
				{
					loots.AddWith(card.item, card.amount);
				}
			}

			return loots;
		}
		
		/// <summary>
		/// Loot pairs are flattened into one list, key then value, e.g. ("tableA",3),("tableB",1)
		/// becomes ["tableA",3,"tableB",1].
		/// </summary>
		public BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary data = new BlobSaveDictionary();
			data.Add("item", _itemId);
			data.Add("amt", _amount);
			BlobSaveList lootValues = new BlobSaveList();
			foreach(KeyValuePair<string, int> lootSet in _multiRollLootTable)
			{
				lootValues.Add(lootSet.Key);
				lootValues.Add(lootSet.Value);
			}
			data.Add("loot", lootValues);
			return data;
		}
		public void RestoreFromBlobData(Dictionary<string, object> saveData)
		{
			_itemId = saveData.GetOrDefault("item", (string)null);
			_amount = saveData.GetOrDefault("amt", 0);
			List<object> value = saveData.GetList<object>("loot");
			if(value != null)
			{
				// Reads the flattened list two entries at a time; stopping at Count - 1 ignores a
				// trailing unpaired entry, so 5 entries give 2 pairs.
				for(int i = 0;i < value.Count - 1; i+= 2)
				{
					_multiRollLootTable.Add(new KeyValuePair<string, int>(value[i].ToString(), System.Convert.ToInt32(value[i+1])));
				}
			}
		}
	};
	/// <summary>
	/// The part paid for most recently; DoClear and the cooldown path use it to roll rewards later,
	/// and it is saved under "part".
	/// </summary>
	private ObstacleClearingPart _lastPartUsed = null;

	public GameObject despawnPrefab;
	public Transform despawnParent;
	public bool hideFFSpeedSeed;
	public bool useCustomSound;
	public FastFinish.FastFinishType fastFinishType;

	private string uniqueId;

	// Use for finding a setting value in the ProtoDatabase,
	// typically used to handle performance issues
	public const string DOOBER_OFFSET_SETTING = "ObstacleDooberOffset";
	private void Cooldown(ProtoObstacleClearingPart part)
	{
		// Setting the flag false and then true with a notification each time lets bound views see
		// a fresh transition even if it was already true.
		_playClearingEffect = false;
		NotifyPropertyChanged("playClearingEffect");
		_playClearingEffect = true;
		NotifyPropertyChanged("playClearingEffect");
		_lastPartUsed = new ObstacleClearingPart(part);
		// With a positive cooldown the rewards wait for the timer; with zero or less they are
		// handed out immediately.
		if (ProtoData.coolDownTime > 0)
		{
			// Enter 'Cooldown mode', which waits until finish time before
			//  rewarding for clearing a time-delayed obstacle.
			_cooldownStartTime = SVTime.CurrentUnix();
			UpdateState();
			NotifyPropertyChanged("IsInCooldown");
			NotifyPropertyChanged("getGeodeVisualState");
			NotifyPropertyChanged("getGeodeState");
		}
		else
		{
			ClearingDoneSequence(_lastPartUsed);
		}

		// Obstacles generated on expansion skip the part-used notification and the pay statistic.
		if (!ProtoData.generateOnExpansion)
		{
			SVGameNotifications.RaiseClearingPartUsed(ProtoData.id, _lastPartUsed.Item);
			StatManager.Instance.TrackCount("game_actions", "geode_obstructions", "pay_geode", ProtoData.id, 1);
		}
		
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Peeks the loot first so a storage overflow can be caught before anything is rolled; on
	/// overflow outside the FTUE it shows the upgrade dialog and returns with the cooldown
	/// timestamp and _lastPartUsed untouched, so DoClear can try again later.
	/// </summary>
	private void ClearingDoneSequence(ObstacleClearingPart part)
	{
		Dictionary<string, int> rewards = part.GetLoot(peek:true);

		StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(rewards);
		if (!result.success && !FTUEManager.IsFTUEActive())
		{
			FarmStorageManager.ShowUpgradeDialog(result);
			return;
		}

		// Performs the real rolls; the doobers created below use the peeked dictionary.
		part.GetLoot(peek:false);

		_cooldownStartTime = 0;
		UpdateState();
		NotifyPropertyChanged("getGeodeState");

		// Each spawned doober gets the next vertical offset, starting at 1, so several rewards
		// stack instead of overlapping.
		int yOffset = 1;
		StringBuilder dooberStatDetailsSb = new StringBuilder();
		foreach (KeyValuePair<string, int> resource in rewards)
		{			
			// The use count grows before the inventory lookup, so an item with no inventory proto
			// still counts toward maxUse even though no doober is made for it.
			if (ProtoData.destroyingItems.Contains(resource.Key) || ProtoData.destroyingItems.Equals("everything"))
				_numCrystalsCollected += resource.Value;

			ProtoInventoryItem protoInventoryObject = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(resource.Key);
			if (protoInventoryObject == null)
			{
				continue;
			}

			SVUIManager.Instance.CreateDooberForResource(resource.Key, resource.Value, transform.position, 0, false, yOffset, protoInventoryObject.allowMaxOverflow);
			StatManager.Instance.TrackSpecialInventoryGain(resource.Key, resource.Value, "clearable", ProtoData.id);
			
			dooberStatDetailsSb.Append(resource.Key).Append(":").Append(resource.Value).Append(",");

			yOffset++;
		}
		
		if (!ProtoData.generateOnExpansion)
		{
			StatManager.Instance.TrackCount("game_actions", "geode_obstructions", "collect_geode", ProtoData.id, dooberStatDetailsSb.ToString(), 1);
		}

		StartCoroutine(GrantFinalLoot(part.Item));
		
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Does nothing unless collected uses have reached maxUse. Then it grants the final loot table,
	/// plays the final effect and sound, waits 0.1 seconds, bumps the clear flag, marks the respawn
	/// group despawned and destroys the object.
	/// </summary>
	private IEnumerator GrantFinalLoot(string partName = "")
	{
		if (_numCrystalsCollected >= ProtoData.maxUse)
		{			
			if (!string.IsNullOrEmpty(ProtoData.finalLootTableId))
			{
				// Item rewards fan out sideways: with an offset of 0.5 the x shifts for rewards
				// 0..3 are 0, -0.5, +1.0, -1.5, because the sign flips after each reward.
				float dooberXOffset = 0f;
				ProtoSetting setting = SVProtoDatabase.GetSetting(DOOBER_OFFSET_SETTING);
				if (setting != null)
				{
					dooberXOffset = (float)setting;
				}

				List<BaseReward> rewards = LootTableManager.Instance.RollRewards(ProtoData.finalLootTableId);
				for (int i = 0; i < rewards.Count; ++i)
				{
					BaseReward baseReward = rewards[i];
					if (baseReward is ItemReward)
					{
						// Projects the obstacle's world position through the main camera into
						// viewport space and then into the UI camera's world space, with z set to
						// 0.
						Vector3 screenCenterPt = Camera.main.WorldToViewportPoint(transform.position);
                        screenCenterPt = UICamera.mainCamera.ViewportToWorldPoint(screenCenterPt);
						screenCenterPt = new Vector3(screenCenterPt.x + dooberXOffset * i, screenCenterPt.y, 0);

						// With a collect dialog configured the dialog presents the rewards, so
						// items are granted silently instead of with doobers.
						if (string.IsNullOrEmpty(ProtoData.collectDialogPath))
						{
							(baseReward as ItemReward).GrantWithDoobers(screenCenterPt);
						}
						else
						{
							(baseReward as ItemReward).GrantSilently(false, true, false);
						}
					}
					else if (baseReward is MarketItemReward)
					{
						if (!(baseReward as MarketItemReward).Grant())
						{
							// A market reward that fails to grant skips the sign flip, so the next
							// reward reuses the same offset.
							continue;
						}
					}

					dooberXOffset *= -1;
				}
				
				StatManager.Instance.TrackCount("game_actions", "geode_obstructions", "geode_depleted", ProtoData.id, getCoordinates); // coordinates tell us where crystal was
			}

			_playFinalClearingEffect = true;
			NotifyPropertyChanged("playFinalClearingEffect");
			
			if (useCustomSound && clearDebrisSound.IsNotNullOrEmpty())
			{
				SVEngineNotifications.RaiseSound(clearDebrisSound);
			}
			
			var obstacleID = ProtoData != null ? ProtoData.id : string.Empty;
			SVGameNotifications.RaiseClearDebris(obstacleID, partName, useCustomSound);

			// wait for a bit to play some sound fx
			yield return new WaitForSeconds(0.1f);

			// update our flags
			string flagSuffix = ProtoData.groupName;
			if(string.IsNullOrEmpty(flagSuffix))
			{
				flagSuffix = ProtoData.id;
			}
			
			InventoryHelper.Flags.Add("Num_Cleared_" + flagSuffix, 1, "RemovableObstacle removed");

			var artSchedule = ArtScheduleProtoData.GetArtScheduleForProtoDataObject(gameObject);
			if (artSchedule != null && artSchedule.RespawnGroup != null)
			{
				artSchedule.RespawnGroup.SetDespawned(artSchedule.id);
			}
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Pans the camera to the obstacle, then opens the configured collect dialog; the dialog's
	/// callback starts GrantFinalLoot, which still only grants once uses reach maxUse.
	/// </summary>
	private void PlayCollectionDialogSequence()
	{
		GameActionUtils.PanCameraUninterrupted(transform.position, 0.1f, () => 
	    {
			GameObject go = SVUIManager.Instance.OpenDialogByName(ProtoData.collectDialogPath);
			if (go != null)
			{
				_playFinalClearingEffect = true;
				NotifyPropertyChanged("playFinalClearingEffect");
				
				FarmSceneCollectDialog farmSceneCollectDialog = go.GetComponent<FarmSceneCollectDialog>();
				
				if (farmSceneCollectDialog != null)
				{
					farmSceneCollectDialog.Setup(ProtoData.finalLootTableId, null, null, null, null, false, () => {StartCoroutine(GrantFinalLoot()); });
				}
			}
	    });
	}

	/// <summary>
	/// Entry point on tap: obstacles with clearing parts enter drag interaction mode and focus the
	/// camera, others with a collect dialog play it, and the rest go straight to GrantFinalLoot.
	/// </summary>
	public void OnTouch()
	{
		if (useCustomSound && startClearDebrisSound.IsNotNullOrEmpty())
		{
			SVEngineNotifications.RaiseSound(startClearDebrisSound);
		}
		
		var obstacleID = ProtoData != null ? ProtoData.id : string.Empty;
		SVGameNotifications.RaiseStartClearDebris(obstacleID, useCustomSound);
		
		if (ProtoData.useClearingPart)
		{
			// Go into a mode that shows the clearing part and allows the
			//  button to be clicked.
			ObstacleDragController.Instance.EnterInteractionMode(gameObject, ProtoData);

			SVRtsCameraController.FocusCameraAt(gameObject.transform.position, SVRtsCameraController.Instance.GetPerspectiveDistance(), null);
		}
		else if (!string.IsNullOrEmpty(ProtoData.collectDialogPath))
		{
			PlayCollectionDialogSequence();
		}
		else
		{
			StartCoroutine(GrantFinalLoot());
		}
	}

	/// <summary>
	/// Shows fly-off text with the required unlock level above the obstacle, projected to UI space
	/// the same way GrantFinalLoot does.
	/// </summary>
	public void OnTouchLocked()
	{
		Vector3 screenCenterPt = Camera.main.WorldToViewportPoint(transform.position);
        screenCenterPt = UICamera.mainCamera.ViewportToWorldPoint(screenCenterPt);
		screenCenterPt = new Vector3(screenCenterPt.x, screenCenterPt.y, 0);
		
		string mutlipurposeunlockstring = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "ExpansionMoreInfoLabel_LevelLocked", new object[] { "levelUnlock", ProtoData.unlockLevel });
		SVFlyOffTextManager.Instance.SpawnText(mutlipurposeunlockstring, screenCenterPt, 2.5f);
	}

	/// <summary>
	/// Gathers the cost of every clearing part whose cost item equals the tool, or of all parts
	/// when useAllClearingParts is set; returns true without doing anything when nothing matches
	/// and false while a clearing is already under way.
	/// </summary>
	public bool OnInteract(string tool)
	{
		if (_clearing)
		{
			return false;
		}
		bool success = true;

		SVPlayer player = SVPlayer.Instance;
		SVInventory inventory = player.GetInventory("currency");

		Dictionary<string, int> requiredItems = new Dictionary<string, int>();
		ProtoObstacleClearingPart clearingPart = null;
		foreach(ProtoObstacleClearingPart part in ProtoData.clearingParts)
		{
			if (part.costItem.Equals(tool) || (ProtoData.useAllClearingParts))
			{
				// Dictionary.Add throws if two matching parts share the same cost item.
				requiredItems.Add(part.costItem, part.costAmount);
				// When several parts match, the last one is the part whose loot is rolled.
				clearingPart = part;
			}
		}

		if ( requiredItems.Count > 0)
		{
			_clearing = true;

			// CheckPayment covers overflow and shortage UI; on shortage it returns false and any
			// buy-through completes later in its own callback.
			if (CheckPayment(inventory, requiredItems, clearingPart) && InventoryHelper.CheckItems(requiredItems, inventory))
			{
				InventoryHelper.DeductRequirements(requiredItems, inventory, "RemoveObstacle");
				Cooldown(clearingPart);
			}
			else
			{
				success = false;
			}

		}
			
		return success;
	}

	public void DoClear()
	{
		InventoryHelper.AddProgress();	
		
		if (_lastPartUsed != null)
		{
			ClearingDoneSequence(_lastPartUsed);
		}		
	}

	void OnRespawned()
	{
		_numCrystalsCollected = 0;
		_cooldownStartTime = 0;
		_currentState = GeodeState.Idle;
		_lastPartUsed = null;
	}

	void OnDespawned()
	{
		if (null != despawnPrefab && gameObject.activeInHierarchy)
		{
			GameObject go = Instantiate(despawnPrefab) as GameObject;
			Transform goTransform = (despawnParent != null) ? despawnParent : transform;
			go.transform.position = goTransform.position;
			go.transform.rotation = goTransform.rotation;
			go.transform.localScale = Vector3.one;
		}

		// If in interaction mode for this object, kick us back out
		ObstacleDragController.Instance.EndInteractionMode();
	}
	
	/// <summary>
	/// Returns true only when the player holds every required item and, for obstacles without a
	/// cooldown, the peeked rewards fit in storage. Otherwise it shows the upgrade dialog, a
	/// buy-through dialog or an info toaster and returns false.
	/// </summary>
	private bool CheckPayment(SVInventory currency, Dictionary<string, int> requiredItems, ProtoObstacleClearingPart part)
	{
		if (ProtoData.coolDownTime <= 0)
		{
			// check out if we have storage overflow
			Dictionary<string, int> rewards = new ObstacleClearingPart(part).GetLoot(peek: true);
			StorageCheckResult result = FarmStorageManager.Instance.CheckForOverflow(rewards);
			if (!result.success && !FTUEManager.IsFTUEActive())
			{
				FarmStorageManager.ShowUpgradeDialog(result);
				return false;
			}
		}

		if(!InventoryHelper.CheckItems(requiredItems, currency))
		{
			Dictionary<string,int> remainingItems = InventoryHelper.GetRemainingItems(requiredItems, currency);
			
			List<string> remainingItemKeys = new List<string>(remainingItems.Keys);
			// CheckItems failed, so at least one item is assumed to be short; the first one
			// decides which item's info is shown.
			string itemToReplace = remainingItemKeys[0];
			
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemToReplace);
			if(item != null)
			{
				int buyThroughAmount = InventoryHelper.GetRemainingItemsCost(requiredItems, currency);
				
				// Buy-through needs allowKeyBuyout and a positive cost for the missing items;
				// otherwise the toaster describes the item instead.
				if (_protoObstacle != null && _protoObstacle.allowKeyBuyout && buyThroughAmount > 0)
				{
					string title = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "Orderboard_OORMany_Title");
					string reason = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("Dialogs", "Orderboard_OORMany_Description");
					
					OutOfResourceDialog.Open(
						title,
						reason,
						requiredItems,
						Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T("App", "BuyEm"),
						buyThroughAmount.ToStringInvariant(),
						() => {
							string hardCurrency = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
							InventoryHelper.ConfirmCurrencyDeduction(hardCurrency, buyThroughAmount, currency, "ClearObstacleBuyThrough", ()=>
							{
								// Inside the confirm callback the hard currency balance is checked
								// again; only with enough does it deduct, track the spend, start
								// Cooldown and leave tool interaction mode.
								if (currency.GetCount(hardCurrency) < buyThroughAmount)
								{
									SVEngineNotifications.RaiseNeedMorePremiumCurrency("mills", _protoObstacle.id, buyThroughAmount);
								}
								else
								{
									InventoryHelper.DeductRequirements(requiredItems, currency, "RemoveObstacle");
									
									StatManager.Instance.TrackEconomy(-buyThroughAmount, "key", "outflow", "buythrough_resources", "mills", _protoObstacle.id, item.id);
									
									Cooldown(part);
									ToolInteractController.Instance.EndInteractionMode();
								}
							});
						},
						() => {
							// nothing
						}
					);
				}
				else
				{
					ToasterHelper.ShowInfoToaster(item.GetItemDescription(), iconName:item.icon);
				}
			}

			return false;
		}

		return true;
	}
	
	// Display State Manager
	private void UpdateState()
	{
		var previousState = _currentState;
		if (Movable)
		{
			_currentState = GeodeState.Movable;
		}
		else if (Locked)
		{
			_currentState = GeodeState.Locked;
		}
		else if (IsInCooldown)
		{
			_currentState = GeodeState.Cooldown;
			StartSchedulerProcess();
		}
		else if (Completed)
        {
            _currentState = GeodeState.Ready;
            KillSchedulerProcess();
        }
		else
		{
			_currentState = GeodeState.Idle;
		}

		if (previousState != _currentState)
		{
			ResetLocalNotification();
		}
	}
	
	#region ViewProperties
	/// <summary>
	/// Resolved once from the SVDataScript's proto instance name and cached in _protoObstacle.
	/// </summary>
	ProtoObstacles ProtoData
	{
		get
		{
			if(_protoObstacle == null)
			{
				SVDataScript thisScript = GetComponent<SVDataScript>();
				_protoObstacle = SVProtoDatabase.GetDataByTypeAndId<ProtoObstacles>(thisScript.ProtoInstanceName);
			}
			return _protoObstacle;
		}
	}
	/// <summary>
	/// Locked while the player's level is below unlockLevel or when the board lock expression
	/// evaluates true.
	/// </summary>
	public bool Locked
	{
		get
		{
			return SVLevelManager.Instance.Level < ProtoData.unlockLevel
				|| (ProtoData.gameboardLockedExpression != null && ProtoData.gameboardLockedExpression.EvaluateOrDefault(false));
		}
	}

	private bool _movable;
	/// <summary>
	/// Only a locked obstacle can be movable, and then only when it is obstructing and its land is
	/// expanded; without an SVObstruction the last cached value is returned.
	/// </summary>
	public bool Movable
	{
		get
		{
			if (!Locked)
			{
				_movable = false;	
				return _movable;
			}
			SVObstruction obstruction = GetComponent<SVObstruction>();
			if (obstruction != null)
			{
				_movable = obstruction.IsObstructing;
				_movable &= isExpanded;
			}			
			
			return _movable;
		}
	}
	public bool Visible
	{
		get
		{
			// A missing visibility expression result counts as visible, and an expanded plot
			// always makes the obstacle visible.
			return ProtoData.gameboardVisibleExpression.EvaluateOrDefault(true) || isExpanded;
		}
	}

	/// <summary>
	/// True when the land expansion at this obstacle's position has been purchased;
	/// ignoreExpandedCheck always reports false.
	/// </summary>
	public bool isExpanded
	{
		get
		{
			if (ProtoData.ignoreExpandedCheck)
			{
				return false;
			}
			
			string idString = getCoordinates;
			bool isPurchased = false;
			if (!string.IsNullOrEmpty(idString) && LandExpansionManager.Instance != null)
			{
				isPurchased = LandExpansionManager.Instance.IsPurchased(idString);
			}
			
			return isPurchased;
		}
	}

	/// <summary>
	/// With a start time of 0 the elapsed time is the whole Unix time, so this is false unless
	/// coolDownTime exceeds that.
	/// </summary>
	public bool IsInCooldown
	{
		get{return SVTime.CurrentUnix() - _cooldownStartTime < ProtoData.coolDownTime;}
	}

    public bool Completed
    {
        // The nonzero check keeps obstacles that never started a cooldown from counting as
        // completed.
        get { return _cooldownStartTime != 0 && SVTime.CurrentUnix() - _cooldownStartTime >= ProtoData.coolDownTime; }
    }

    public void ForceCompleted()
    {
        // Not using SVTime.CurrentUnix() because we need cooldownStartTime 1 seconds back
        _cooldownStartTime = 1;
        UpdateState();
        NotifyPropertyChanged("getGeodeState");
        KillSchedulerProcess();
    }
	
	public GeodeState getGeodeState
	{
		get{return _currentState;}
	}

	public int getNumUsesRemaining
	{
		get{return ProtoData.maxUse - _numCrystalsCollected;}
	}

	public GeodeVisualState getGeodeVisualState
	{
		get
		{
			// Integer thirds of maxUse: with maxUse 9, 9 to 6 uses left is Full, 5 to 3 is
			// HalfFull and 2 or fewer is AlmostEmpty.
			int visualBoundaryThird = 2 * ProtoData.maxUse / 3;
			int visualBoundarySixth = ProtoData.maxUse / 3;
			int usesRemaining = ProtoData.maxUse - _numCrystalsCollected;
			if (usesRemaining >= visualBoundaryThird)
			{
				return GeodeVisualState.Full;
			}
			else if (usesRemaining < visualBoundaryThird && usesRemaining >= visualBoundarySixth)
			{
				return GeodeVisualState.HalfFull;
			}
			
			return GeodeVisualState.AlmostEmpty;
		}
	}

	private bool _playClearingEffect;
	public bool playClearingEffect
	{
		get{ return _playClearingEffect; }
	}
	
	private bool _playFinalClearingEffect;
	public bool playFinalClearingEffect
	{
		get{ return _playFinalClearingEffect; }
	}

	public string getCoordinates
	{
		get 
		{
			if (LandExpansionManager.Instance == null)
			{
				return string.Empty;
			}
			
			return LandExpansionManager.Instance.GetId(transform.position);
		}
	}

	public FastFinishParams getFastFinishParams
	{
		get
		{
			FastFinishParams res = new FastFinishParams();
			Dictionary<string, object> bodyTextDict = new Dictionary<string, object>();
			res.FinishCostOverride = ProtoData.fastFinishCost;
			bodyTextDict["itemName"] = ProtoData.GetItemNameToken();
			bodyTextDict["silentItem"] = ProtoData.GetItemNameToken();
			res.BodyTextReplacements = bodyTextDict;
            if (hideFFSpeedSeed)
            {
                res.TitleKeyOverride = "FastFinish_ItemName";
                res.BodyTextLocKey = "FastFinish_SpeedSeed";
            }
            else
            {
                res.BodyTextLocKey = "FastFinish_Ready";
            }
			return res;
		}
	}
	
	public string getFastFinishPrefabPath
	{
		get 
		{
			string imagePath = null;		
			// Players below the gifting level gate, or obstacles set to hide the speed seed, get
			// the window without the speed seed.
			if (SVLevelManager.Instance.Level < FacebookGiftingManager.LevelGate || hideFFSpeedSeed)
			{
				imagePath = "UI-Prefabs-F2M/SpeedSeed/PickWindowNoSpeedSeed";
			}
			else
			{
				imagePath = "UI-Prefabs-F2M/SpeedSeed/PickWindowSpeedSeedSingleTitle";
			}

			return imagePath;
		}
	}

	private bool _playSunshineEffect;
	public bool playSunshineEffect
	{
		get{ return _playSunshineEffect; }
	}

	#endregion

	#region EventHandlers	
	
	/// <summary>
	/// Hooks every event handler before Initialize runs; OnDestroy removes the same handlers so
	/// destroyed obstacles stop receiving them.
	/// </summary>
	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		ObstacleDragController.OnEndInteractionMode += OnEndInteraction;
		SVLevelManager.LevelUp += OnLevelUp;
		SVEntityChunkManager.LoadAddedEntitiesComplete += HandleAllEntitiesLoaded;
		LandExpansionManager.OnExpansionPurchased += OnExpansionPurchased;

		GroupRespawner respawner = GetComponent<GroupRespawner>();
		if(null != respawner)
		{
			respawner.OnRespawned += OnRespawned;
			respawner.OnDespawned += OnDespawned;
		}
		
		Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful += OnMECOPurchaseSuccessful;
		SVGameNotifications.UnlockHero += OnHeroUnlocked;
		SVGameNotifications.MarketBuyComplete += OnMarketBuy;
		NetStatus.ConnectionEvent += OnNetConnection;
		
		Initialize();
	}

	public void Start()
	{
		// The id is created only once and saved straight away, so the local notification key stays
		// stable across sessions.
		if (string.IsNullOrEmpty(uniqueId)) 
		{
			CraftingManager cm = CraftingManager.Instance;
			if (cm != null) 
			{
				uniqueId = cm.GetUniqueId("multistage");
				SVGameManager.RequestSaveUserBlob();
			}
		}
		
		UpdateState();
		NotifyPropertyChanged("getGeodeVisualState");
		string pickGraphic = "icn-time-000";
	
		_fastFinishComponent = gameObject.GetComponent<FastFinish>(); 
		if (_fastFinishComponent == null)
		{
			_fastFinishComponent = gameObject.AddComponent<FastFinish>();
			_fastFinishComponent.YOffset = 32; //dont like this pick floating all the way inside waterfall expansions.
		}

		_fastFinishComponent.HideGuitarPick = true;
		_fastFinishComponent.SetupPick(transform, pickGraphic, null, false, false, fastFinishType);
		// The fast finish pick treats the obstacle as idle whenever it is not cooling down and
		// computes the end time from the saved start time.
		_fastFinishComponent.IsIdle = (out bool isIdle) => { isIdle = !IsInCooldown; };
		_fastFinishComponent.SetupReadyPick(pickGraphic);

		SVDataScript thisScript = GetComponent<SVDataScript>();
		_fastFinishComponent.SetUniqueID(gameObject.name, thisScript.ProtoInstanceName);
		_fastFinishComponent.OnFastFinish = OnPayToRush;
		_fastFinishComponent.GetTime = (out int duration, out long endTime) =>
		{
			duration = (int)ProtoData.coolDownTime;
			endTime = _cooldownStartTime + duration;
		};

		// UpdateState above may already have started the timer; StartSchedulerProcess kills any
		// existing process first, so only one stays pending.
		if (_currentState == GeodeState.Cooldown)
		{
			StartSchedulerProcess();
		}
	}

	private void OnExpansionPurchased(ProtoLandExpansion expansion, int coinPurchasePrice)
	{
		NotifyPropertyChanged("Visible");
		NotifyPropertyChanged("isExpanded");
	}
	
	private void OnMECOPurchaseSuccessful(string purchasedItemCode, ProtoInAppPurchase protoInAppPurchase)
	{
		if (protoInAppPurchase.id.Equals(ProtoData.cardDataProtoId))
		{
			NotifyPropertyChanged("Visible");
			NotifyPropertyChanged("Locked");
			
			UpdateState();			
		}
	}
	
	private void OnHeroUnlocked(ProtoHero hero, int totalUnlocked)
	{
		NotifyPropertyChanged("Locked");
		UpdateState();
	}

	private void OnMarketBuy(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
	{
		NotifyPropertyChanged("Locked");
		UpdateState();
	}

	private void OnNetConnection(bool online)
	{
		NotifyPropertyChanged("Visible");
		NotifyPropertyChanged("Locked");
		UpdateState();
	}

	private SchedulerProcess _schedulerProcess = null;
	/// <summary>
	/// Schedules UpdateCooldown for when the cooldown ends: with a 300 second cooldown started 120
	/// seconds ago it fires after (300 - 120) * 1000 = 180000 milliseconds.
	/// </summary>
	private void StartSchedulerProcess()
	{
		KillSchedulerProcess();

		Scheduler scheduler = SchedulerManager.Instance.Scheduler();
		long timeElapsed = SVTime.CurrentUnix() - _cooldownStartTime;
		long triggerTime = (ProtoData.coolDownTime - timeElapsed) * 1000;// Scheduler is in milliseconds
		_schedulerProcess = scheduler.CancellableOneTimeCallbackRelative(triggerTime, UpdateCooldown);
	}
	
	private void KillSchedulerProcess()
	{
		if (_schedulerProcess != null)
		{
			_schedulerProcess.Kill();
			_schedulerProcess = null;
		}
	}
	
	/// <summary>
	/// Ignored while the obstacle is hidden or locked. If the cooldown has ended it moves to Ready
	/// and auto-collects when configured; if the callback fired early it reschedules.
	/// </summary>
	private void UpdateCooldown(SchedulerProcess process)
	{
		if (!Visible || Locked)		return;	

		if (!IsInCooldown && _currentState == GeodeState.Cooldown)
		{
			// Cooldown Complete!
			UpdateState();
			NotifyPropertyChanged("getGeodeState");
			KillSchedulerProcess();

			if (ProtoData.autoCollect)
			{
				DoClear();
			}
		}
		else if (IsInCooldown && _currentState == GeodeState.Cooldown)
		{
			SVDebugLog.SplunkLog("RemovableObstacle.UpdateCooldown but IsInCooldown");
			StartSchedulerProcess();
		}
	}

	void OnDestroy()
	{
		ObstacleDragController.OnEndInteractionMode -= OnEndInteraction;
		SVLevelManager.LevelUp -= OnLevelUp;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= HandleAllEntitiesLoaded;
		LandExpansionManager.OnExpansionPurchased -= OnExpansionPurchased;

		GroupRespawner respawner = GetComponent<GroupRespawner>();
		if(null != respawner)
		{
			respawner.OnRespawned -= OnRespawned;
			respawner.OnDespawned -= OnDespawned;
		}
		
		Legacy.Wellezo.Zdk.GameMECOManager.PurchaseSuccessful -= OnMECOPurchaseSuccessful;
		SVGameNotifications.UnlockHero -= OnHeroUnlocked;
		SVGameNotifications.MarketBuyComplete -= OnMarketBuy;
		NetStatus.ConnectionEvent -= OnNetConnection;
	}

	/// <summary>
	/// A free finish replays the sunshine effect; every finish tracks the spend and forces the
	/// cooldown to completed the same way ForceCompleted does.
	/// </summary>
	private void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
	{
		if (finishCost == 0)
		{
			_playSunshineEffect = false;
			NotifyPropertyChanged("playSunshineEffect");
			_playSunshineEffect = true;
			NotifyPropertyChanged("playSunshineEffect");
		}

		StatManager.Instance.TrackEconomy(-finishCost, "key", "outflow", "speedup", _protoObstacle.id);
		_cooldownStartTime = 1; // Not using SVTime because we need cooldownStartTime 1 seconds back
		UpdateState();
		NotifyPropertyChanged("getGeodeState");
		KillSchedulerProcess();
	}
	
	private void HandleAllEntitiesLoaded()
	{
		UpdateState();
		NotifyPropertyChanged("Locked");
		NotifyPropertyChanged("Visible");
		NotifyPropertyChanged("getGeodeState");
	}

	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		UpdateState();
		NotifyPropertyChanged("Locked");
		NotifyPropertyChanged("Visible");
		NotifyPropertyChanged("getGeodeState");
	}

	private void OnEndInteraction()
	{
		_clearing = false;
	}
	
	#endregion

	#region ArtSchedule
	public void ArtScheduleActivate(ArtSchedule artSchedule, params object[] parameters)
	{
		SVEntitiesManager.Instance.MoveEntity (gameObject);
	}
	
	public void ArtScheduleCleanup()
	{
		// no-op
	}

	// when we are about to de-spawn, only allow de-spawn in case we are no in cooldown period, or over doesn't mean completed
	public bool AllowDespawn()
	{
	    if (IsInCooldown || Completed)
	    {
	        return false;
	    }

	    return true;
	}
	
	#endregion // ArtSchedule
	#region BlobHandling
	/// <summary>
	/// Saves use count, cooldown start, the last part if any, and uniqueId.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave()
	{
		var dic = new BlobSaveDictionary();
		dic.Add("uses", _numCrystalsCollected);
		dic.Add("cdst", _cooldownStartTime);
		if (_lastPartUsed != null)
		{
			dic.Add("part", _lastPartUsed.GetBlobDataToSave());
		}
		dic.Add("uniqueId", uniqueId);
		return dic;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Missing keys keep the current in-memory values.
		_numCrystalsCollected = membersAndValues.GetOrDefault("uses", _numCrystalsCollected);
		_cooldownStartTime = membersAndValues.GetOrDefault("cdst", _cooldownStartTime);
		ObstacleClearingPart part = new ObstacleClearingPart();
		Dictionary<string, object> partdic = membersAndValues.GetDictionary("part");
		if(partdic != null)
		{
			part.RestoreFromBlobData(partdic);
			_lastPartUsed = part;
		}
		// Restore does not call UpdateState, so the timer restarts here only if the state was
		// already Cooldown; otherwise Start handles it.
		if (_currentState == GeodeState.Cooldown)
		{
			StartSchedulerProcess();
		}
		
		uniqueId = membersAndValues.GetOrDefault("uniqueId", uniqueId);
	}
	#endregion // BlobHandling
	
	/// <summary>
	/// Handles LocalNotifications.
	/// </summary>
	private void ResetLocalNotification()
	{
		// Skipped when visiting another player, when no proto is found or when event notifications
		// are turned off for this obstacle.
		if (ProtoData == null || SVGameManager.VisitMode || !fireEventNotifs)
			return;

		LocalNotificationManager notifMgr = LocalNotificationManager.Instance;
		if (notifMgr == null)
			return;
		
		if (IsInCooldown)
		{
			// add/edit notification, which will fire off once the alert time has arrived
			notifMgr.AddBatchedNotification(LocalNotifBatch.NotifBatchId.event_obstacle_ready, (int)LocalNotifBatch.tag.obstacle, uniqueId, ProtoData.id, _cooldownStartTime + ProtoData.coolDownTime);				
		}
		else
		{
			notifMgr.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.event_obstacle_ready, (int)LocalNotifBatch.tag.obstacle, uniqueId);
		}
	}
	
	/// <summary>
	/// Must be true for ResetLocalNotification to schedule or remove any alert.
	/// </summary>
	public bool fireEventNotifs;
}
