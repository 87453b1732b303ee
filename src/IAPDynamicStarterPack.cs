/*
 * Chooses which starter pack to offer, moving it through price escalations and timed step-downs
 * while the player has made no purchase. Viewing a starter pack starts the clock; each later
 * GetCurrentStarterPack call advances the escalation number or the reset step once enough time has
 * passed, then looks the pack up by pricing, discount and escalation plus offset among the
 * starter-pack dynamic groups. The state is saved to and restored from the user blob under short
 * keys, and each timed change requests a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wellezo.Payments.IAP;

public sealed class IAPDynamicStarterPack : MonoBehaviour, IUserBlobCallbacks2 {

	public static IAPDynamicStarterPack Instance;

	private long _starterEscalationStartTime;
	private int _starterEscalationNumber;
	private int _starterEscalationOffset;
	private int _starterResetStep;
	private bool _starterChangePricing;
	private bool _escalationCycleDone;

	private List<IAPDynamicGroup> _starterPackGroups;

	/// <summary>
	/// The constructor publishes the instance; OnDestroy clears it.
	/// </summary>
	public IAPDynamicStarterPack() 
	{
		IAPDynamicStarterPack.Instance = this;
	}

	void Start()
	{
		IAPManager.ViewPackage += HandleViewPackage;
	}
	
	void OnDestroy()
	{
		IAPManager.ViewPackage -= HandleViewPackage;
		Instance = null;
	}

	public void Awake() 
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Trace(string format, params object[] args) 
	{
	}

	static bool Starter_Enabled()
	{
		return SVProtoDatabase.GetSetting("BuyPage_EscalatingStarterPack_OnOff").expressionValue.EvaluateOrDefault(false);
	}		

	static int Starter_NumEscalations()
	{
		return (int) SVProtoDatabase.GetSetting("BuyPage_Starter_NumEscalations");
	}
	
	static int Starter_Pricing()
	{
		int setting = (int) SVProtoDatabase.GetSetting("BuyPage_Starter_Pricing");
		// Pricing is clamped to 0–2; 2 is the sale mode handled separately below.
		return Mathf.Clamp(setting, 0, 2);
	}

	static int Starter_CooldownSeconds()
	{
		int setting = (int)SVProtoDatabase.GetSetting("BuyPage_Starter_CooldownHours");
		// Negative hours count as 0.
		return Mathf.Max(setting, 0) * 3600;
	}

	static int Starter_Discount()
	{
		int setting = (int)SVProtoDatabase.GetSetting("BuyPage_Starter_Discount");
		// The discount is clamped to 50–100.
		return Mathf.Clamp(setting, 50, 100);
	}

	static bool Starter_ResetOnOff()
	{
		return (int)SVProtoDatabase.GetSetting("BuyPage_Starter_ResetOnOff") > 0;
	}



	/// <summary>
	/// Groups are built once and cached. A group is matched on its first purchase's pricing and
	/// discount, and the escalation indexes into its list; an out-of-range escalation returns null
	/// without trying other groups.
	/// </summary>
	ProtoInAppPurchase FindStarterPack(int pricing, int discount, int escalation)
	{
		if (_starterPackGroups == null)
		{
			_starterPackGroups = IAPDynamicGroup.FindGroups(IAPCardType.StarterPack);
		}

		foreach(IAPDynamicGroup group in _starterPackGroups)
		{
			ProtoInAppPurchase iapCheck = group.iaps.FirstOrDefault();
			if ((iapCheck.dynamicPricing == pricing) && (iapCheck.dynamicDiscount == discount))
			{
				if ((escalation >= 0) && (escalation < group.iaps.Count))
				{
					return group.iaps[escalation];
				}
				else
				{
					return null;
				}
			}
		}

		return null;
	}

	public ProtoInAppPurchase GetCurrentStarterPack()
	{
		// Any recorded transaction ends starter-pack offers.
		long lastTransactionTimestamp = PlayerPurchaseTracker.Instance.getLastTransactionTimestamp();
		if (lastTransactionTimestamp != 0) 
		{
			return null;			
		}

		//properties
		//escalation
		//pricing
		//discount
		//time this->next, cooldown
		bool escalationReductionOnOff = Starter_ResetOnOff();
		int discount = Starter_Discount();
		int numEscalations = Starter_NumEscalations();

		// With escalation off, a fixed pack id is returned directly, skipping the escalation state
		// and the requirements check.
		if (!Starter_Enabled())
		{
			string iapId = "starterpack_01";
			
			
			return SVProtoDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(iapId);
		}

		int pricing = Starter_Pricing();
		// Pricing 0 and 1 look up pack pricing 1 and 2; pricing 2 forces discount 100 and uses
		// pack pricing 2 only once the sale switch is set.
		int packageSuffix = 1;

		if (pricing == 1)
		{
			packageSuffix = 2;
		}

		if (pricing == 2)
		{
			discount = 100;
			if (_starterChangePricing)
			{
				packageSuffix = 2;
			}
		}

		// The first escalation waits the cooldown, except in pricing 2; later ones wait a day.
		int delaySeconds = 86400; 
		if ((_starterEscalationNumber == 0) && (pricing != 2))
		{
			delaySeconds = Starter_CooldownSeconds();
		}

		// Escalation starts only after a view has set the start time, and steps up at most once
		// per call, so a long absence advances just one escalation.
		if (_starterEscalationNumber < numEscalations)
		{
			if ((_starterEscalationStartTime > 0) && (SVTime.CurrentUnix() >= _starterEscalationStartTime + delaySeconds))
			{
				Trace ("ESCALATE UP1");
				_starterEscalationStartTime = SVTime.CurrentUnix();
				_starterEscalationNumber++;
				
				SVGameManager.RequestSaveUserBlob();
			}
		}
		else
		{
			// Past this point the escalation number equals the setting, which the step-2 offsets
			// below depend on.
			if (_starterEscalationNumber > numEscalations)
			{
				Trace ("ESCALATE UP2");
				_starterEscalationNumber = numEscalations;
				
				SVGameManager.RequestSaveUserBlob();
			}

			switch(_starterResetStep)
			{
			case 0:
				// Needs at least one escalation; with the reset setting on, the offered pack drops
				// back one escalation for two days.
				if (numEscalations > 0 && SVTime.CurrentUnix() >= _starterEscalationStartTime + (24 * 3600))
				{
					Trace ("ESCALATE DOWN1");
					_starterEscalationStartTime = SVTime.CurrentUnix();
					if (escalationReductionOnOff)
					{
						_starterEscalationOffset = -1;
					}
					else
					{
						_starterEscalationOffset = 0;
					}
					++_starterResetStep;
					
					SVGameManager.RequestSaveUserBlob();
				}
				break;
				
			case 1:
				if (SVTime.CurrentUnix() >= _starterEscalationStartTime + (48 * 3600))
				{
					Trace ("ESCALATE DOWN2");
					_starterEscalationStartTime = SVTime.CurrentUnix();
					_starterEscalationOffset = 0;
					++_starterResetStep;
					
					SVGameManager.RequestSaveUserBlob();
				}
				break;
				
			case 2:
				// Outside pricing 2 this only restarts the clock, so step 2 repeats daily.
				if (SVTime.CurrentUnix() >= _starterEscalationStartTime + (24 * 3600))
				{
					Trace ("ESCALATE DOWN3");
					_starterEscalationStartTime = SVTime.CurrentUnix();
					if (pricing == 2)
					{
						//20140205 golden relaunch hax
						if (escalationReductionOnOff)
						{
							// Both branches bring the offered escalation down to 0, since the
							// number equals the setting here.
							_starterEscalationOffset = -_starterEscalationNumber;
						}
						else
						{
							_starterEscalationOffset = -1 * numEscalations;
						}

						if ((!_starterChangePricing) && (numEscalations > 0))
						{
							_starterChangePricing = true;
							packageSuffix = 2;
						}
						
						// The first time through, step 3 follows; after a full cycle, step 4 keeps
						// offset 0 and stays there, as its case does nothing.
						if (_escalationCycleDone == false)
						{
							_starterResetStep = 3;
						}
						else
						{
							_starterEscalationOffset = 0;
							_starterResetStep = 4;
						}
					}
					
					SVGameManager.RequestSaveUserBlob();
				}
				break;
				
			case 3:
				//20140205 golden relaunch hax 
				//strikethrough
				if (SVTime.CurrentUnix() >= _starterEscalationStartTime + (24 * 3600))
				{
					Trace ("ESCALATE DOWN4");
					_starterEscalationStartTime = SVTime.CurrentUnix();
					_starterEscalationNumber = 1;
					_starterEscalationOffset = 0;
					_starterResetStep = 0;
					_escalationCycleDone = true;
					
					SVGameManager.RequestSaveUserBlob();
				}
				break;
				
			case 4:
				//20140205 golden relaunch hax
				//COINS
				break;
			}
		}
		
		// For example, escalation 3 with offset -1 looks up index 2 in the matching group.
		int checkEscalationNum = _starterEscalationNumber + _starterEscalationOffset;
		ProtoInAppPurchase iap = FindStarterPack(packageSuffix, discount, checkEscalationNum);
		
		if (iap == null)
			return null;
			
		Trace ("PACKAGE GRANTED");
		
		// A pack whose requirements aren't met is not offered.
		if (iap != null && IAPManager.Instance.MeetsRequirements(iap))
		{
			
		}
		else
		{
			iap = null;
		}
	
		return iap;
	}

	public int GetEscalation()
	{
		// Calling GetCurrentStarterPack can advance the state; the escalation it used is reported,
		// or 0 when no pack is offered.
		ProtoInAppPurchase inAppPurchase = GetCurrentStarterPack();
		if (inAppPurchase != null)
		{
			return _starterEscalationNumber + _starterEscalationOffset;
		}

		return 0;
	}

	public bool IsOnSale()
	{
		int pricing = Starter_Pricing();
		// On sale only in pricing 2 after the sale switch is set.
		return (pricing == 2) && _starterChangePricing;
	}

	public string GetOldPrice()
	{

		string priceString = String.Empty;
		// The old price is the store display price of the first escalation at pricing 1 and
		// discount 100, or empty when either lookup fails.
		ProtoInAppPurchase iap = FindStarterPack(1, 100, 0);
		if (iap != null)
		{
			PurchasableItem item = null;
			if (Wellezo.Payments.IAP.InAppPurchasePackage.instance.InAppPurchaser.PurchasableItemsById.TryGetValue(iap.itemCode, out item))
			{
				priceString = item.DisplayPrice;
			}
			else
			{
				SVDebugLog.Log("Could not find iap to getOldPrice() itemCode=" + iap.itemCode);
			}
		}
		else
		{
			SVDebugLog.Log("Could not find iap to get getOldPrice()");
		}
		return priceString;
		
	}

	private void HandleViewPackage(ProtoInAppPurchase iap)
	{
		// Only the first starter-pack view starts the clock; later views leave it unchanged.
		if ((iap != null) && (iap.cardType == IAPCardType.StarterPack) && (_starterEscalationStartTime == 0))
		{
			_starterEscalationStartTime = SVTime.CurrentUnix();
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary dic = new BlobSaveDictionary() 
		{
			{"es", _starterEscalationStartTime},
			{"en", _starterEscalationNumber},
			{"eo", _starterEscalationOffset},
			{"rs", _starterResetStep},
			{"cp", _starterChangePricing},
			{"ed", _escalationCycleDone}
		};
		return dic;
	}
	
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Missing keys keep the current values.
		_starterEscalationStartTime = membersAndValues.GetOrDefault("es", _starterEscalationStartTime);
		_starterEscalationNumber = membersAndValues.GetOrDefault("en", _starterEscalationNumber);
		_starterEscalationOffset = membersAndValues.GetOrDefault("eo", _starterEscalationOffset);
		_starterResetStep = membersAndValues.GetOrDefault("rs", _starterResetStep);
		_starterChangePricing = membersAndValues.GetOrDefault("cp", _starterChangePricing);
		_escalationCycleDone = membersAndValues.GetOrDefault("ed", _escalationCycleDone);
	}	
}
