/*
 * Base touch behavior for merchant buildings. It ties a building's MerchantManagerComponent, proto
 * data and optional visual together and opens the merchant dialog on tap. Setup caches those
 * components and adds the instance to a static set, and OnDestroy removes it again. The set is
 * what the id lookups search. Each frame, Update switches any offer that is due to "unveiling" and
 * refreshes the visual. Taps open the dialog only at or above the merchant's unlock level, and
 * show a locked panel below it.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


//
//	DO NOT ADD NON-COMMON CODE HERE - MERCHANTS NEED TO IMPROVE CODE RE-USE
//
public class MerchantBehavior : SVTouchBehavior, IPollutableCallbacks
{
	public SVDialog merchantDialogPrefab;

	/// <summary>
	/// Shared by every merchant. Instances join in Setup and leave in OnDestroy.
	/// </summary>
	protected static HashSet<MerchantBehavior> _merchantInstances = new HashSet<MerchantBehavior>();

	private string _merchantId;
	private List<MerchantOffer> _offers;

	// Cached merchant manager component and protobuf values
	private MerchantManagerComponent _merchantManager;
	protected ProtoMerchant _data;
	private MerchantUpdateVisual _visual;

	void Start()
	{
		SVDataScript dataScript = GetComponent<SVDataScript>();
		if (dataScript != null) {
			string baseId = dataScript.ProtoInstanceName;
			// Setup runs only when an SVDataScript is present. The level-up subscription below is
			// made either way and is removed in OnDestroy.
			Setup(baseId);
		}

		SVLevelManager.LevelUp += OnLevelChanged;
	}

	void Update()
	{
		if (_merchantManager != null && _data != null) {
			_offers = _merchantManager.GetOffers();
			foreach (var offer in _offers) {
				// Polled every frame. The visual refresh runs once for each offer that turns to
				// unveiling in that frame.
				if (offer.shouldUnveil(_data.offerWaitSeconds)) {
					offer.state = "unveiling";
					if (_visual != null) {
						_visual.CheckAndUpdateVisual();
					}
				}
			}
		}
	}

	void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelChanged;
		_merchantInstances.Remove(this);
	}

	public virtual void Setup(string id)
	{
		_merchantId = id;
		_merchantInstances.Add(this);
		_merchantManager = GetComponent<MerchantManagerComponent>();
		_data = _merchantManager.GetMerchant();
		_visual = GetComponent<MerchantUpdateVisual>();
	}

	public void OnPolluteChange(bool isPollute)
	{
		
		if (!isPollute)
		{
			// Counts an unlock only on a change to not polluted.
			StatManager.Instance.TrackCount("game_actions", "merchant", _merchantId, "unlock", 1);
		}
	}

	private void PopFirstTimeDialog(string flagName)
	{
		if (_merchantManager == null) {
			return;
		}

		ProtoMerchant protoMerchant = _merchantManager.GetMerchant();
		if (protoMerchant == null) {
			return;
		}

		// PopMerchantDialog is passed as the callback, so the merchant dialog opens after the
		// first-time window.
		PickWindowManager.Instance.CreateFirstTimePickWindow(transform, protoMerchant.GetItemName(), protoMerchant.GetItemDescription(), flagName, new Action(PopMerchantDialog));
	}

	public void PopMerchantDialog()
	{
		SVDialog merchantDialogPrefab = this.merchantDialogPrefab;
		GameObject merchantDialogObj = DialogManager.Instance.OpenDialog(merchantDialogPrefab);
		MerchantManagerComponent merchantManager = gameObject.GetComponent<MerchantManagerComponent>();
		if (merchantDialogObj != null && merchantManager != null) {
			MerchantDialog merchantDialog = merchantDialogObj.GetComponent<MerchantDialog>();
			merchantDialog.Setup(merchantManager);
			if (_visual != null) {
				// Refreshes the building's visual whenever an offer changes in the dialog.
				merchantDialog.OfferChanged += _visual.CheckAndUpdateVisual;
			}
		}
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent) {
			if (_data == null) {
				// Taps are consumed even before Setup has loaded data.
				return true;
			}
			if (SVLevelManager.Instance.Level >= _data.levelUnlock) {
				PopMerchantDialog();	
			} else {
				GenericLockedPanel.SpawnGenericLockedDialog(_data.levelUnlock, "Sophia_Title", "Sophia_Locked_UnlockLevel", "Sophia_Locked_Message", GenericLockedPanel.IconType.Sophia);
				return true;
			}
			return true;
		}
		return false;
	}

	public string GetId()
	{
		return _merchantId;
	}

	public static MerchantBehavior GetInstanceById(string id) {
		return GetInstanceByIdHashSet(new HashSet<string> {id});
	}

	public static MerchantBehavior GetInstanceByIdHashSet(HashSet<string> ids) {
		var minCount = 0;
		MerchantBehavior result = null;
		foreach (var instance in _merchantInstances) {
			// A Unity object destroyed without OnDestroy running compares equal to null, so it is
			// skipped.
			if (instance == null) {
				continue;
			}
			// Matches either the full instance id or its base id from CraftingManager.GetBaseId.
			if (ids.Contains(instance._merchantId) ||
					ids.Contains(CraftingManager.GetBaseId(instance._merchantId))) {
				var count = 1;
				// Because count is always 1 and minCount starts at 0, only the first match found
				// is kept. HashSet iteration order is not defined.
				if (count < minCount || result == null) {
					minCount = count;
					result = instance;
				}
			}
		}
		return result;
	}

	private void OnLevelChanged(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
	}
}
