/*
 * Keeps the HUD's resource counters in step with the player's currency inventory and adds or
 * removes extra HUD pieces as art schedules switch on or off. Start seeds each counter from the
 * inventory, then subscribes the three event handlers that OnDestroy removes. Spawned pieces sit
 * under an anchor, are registered with the sibling SVHud so resource updates reach them, and are
 * tracked by prefab name until deactivation deletes them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// SetResourceAmount and the art-schedule helpers fetch SVHud with GetComponent and use it without
/// a null check, so this requirement keeps that lookup valid.
/// </summary>
[RequireComponent(typeof(SVHud))]

public class HUD : MonoBehaviour
{
	public HudDPDisplay dragonPearls;
	public GameObject speedSeed;
	public UILabel speedSeedVisit;

	public FriendCell friendCell;

	private Legacy.Wellezo.Zdk.ZDKComponent zdk;
	/// <summary>
	/// Maps prefab name to its spawned instance; the key check in the activate handler keeps each
	/// prefab to one instance.
	/// </summary>
	private SODictionary<GameObject> _spawnedHuds = new SODictionary<GameObject>();

	// Use this for initialization
	void Start()
	{
		// set our startup time mark
		SVTimers.SetMilestone("HUD", "Startup");

		SVInventory currency = SVPlayer.Instance.GetInventory("currency");
		zdk = Legacy.Wellezo.Zdk.ZDKComponent.Initialize();

		// set up as initial value
		string coinName = (string)SVProtoDatabase.GetSetting("SoftCostCurrency");
		string dragonPearlName = (string)SVProtoDatabase.GetSetting("HardCostCurrency");
		// Seeding uses the default delta of 0 and updateHud true.
		SetResourceAmount(coinName, currency.GetCount(coinName));
		SetResourceAmount(dragonPearlName, currency.GetCount(dragonPearlName));
		SetResourceAmount("energy", currency.GetCount("energy"));
		SetResourceAmount("xp", currency.GetCount("xp"));
		SetResourceAmount("speedseed", currency.GetCount("speedseed"));
		SetResourceAmount("elbowgrease", currency.GetCount("elbowgrease"));

		// Special cost currencies from the database are seeded the same way, so their displays
		// also start at the stored count.
		string[] rbnNames = GameProtoDatabase.GetSpecialCostCurrencyNames();

		foreach (string rbnName in rbnNames)
		{
			SetResourceAmount(rbnName, currency.GetCount(rbnName));
		}

		SVEngineNotifications.ResourceChanged += OnResourceChanged;
		ArtScheduleHud.OnActivateHudArtSchedule += HandleOnActivateHudArtSchedule;
		ArtScheduleHud.OnDeactivateHudArtSchedule += HandleOnDeactivateHudArtSchedule;
	}

	void OnDestroy()
	{
		// not done through a singleton manager so must be provided by each HUD
		SVEngineNotifications.ResourceChanged -= OnResourceChanged;
		ArtScheduleHud.OnActivateHudArtSchedule -= HandleOnActivateHudArtSchedule;
		ArtScheduleHud.OnDeactivateHudArtSchedule -= HandleOnDeactivateHudArtSchedule;
	}

	private void OnXpClick()
	{
	}

	private void ShowSpeedSeedVisitIntro()
	{
		NeighborVisitManager.Instance.ShowIntro(true);
	}

	private void Like()
	{

		var fabm = FriendAppendBlobManager.Instance;
		// The neighbor manager's record changes only when the blob manager exists and its
		// LikePlayer returns true; UnLike follows the same rule.
		if (fabm != null && fabm.LikePlayer(NeighborVisitManager.NeighborPlayerID))
		{
			NeighborVisitManager.LikePlayer(NeighborVisitManager.NeighborPlayerID);
		}
	}

	private void UnLike()
	{
		var fabm = FriendAppendBlobManager.Instance;
		if (fabm != null && fabm.UnlikePlayer(NeighborVisitManager.NeighborPlayerID))
		{
			NeighborVisitManager.UnlikePlayer(NeighborVisitManager.NeighborPlayerID);
		}
	}

	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// A null inventory name passes through as currency; only events from another named
		// inventory are dropped.
		if (inventoryName != null && !inventoryName.Equals("currency"))
		{
			return;
		}

		SetResourceAmount(itemName, amount, delta, updateHud);
	}

	public void SetDPExpanded(bool expanded)
	{
		if (dragonPearls != null)
		{
			dragonPearls.SetExpanded(expanded);
		}
	}

	public void SetResourceAmount(string resourceName, int amount, int delta = 0, bool updateHud = true)
	{
		SVHud svHud = GetComponent<SVHud>();
		SVHudResourceDisplay display = svHud.GetHudDisplayForResourceName(resourceName);
		// With updateHud false, neither this display nor the dragon pearl display is touched.
		if (display != null && updateHud)
		{
			display.SetDisplayAmount(resourceName, amount, delta);
		}

		//Check if we're updating DPs
		if (dragonPearls != null && updateHud)
		{
			// A true result starts a coroutine that collapses the pearl display after one second;
			// the activeSelf check skips it while this object is inactive.
			bool incrementalGrowth = dragonPearls.SetDisplayAmount(resourceName, amount);
			if (incrementalGrowth && gameObject.activeSelf)
			{
				StartCoroutine(ResetDP());
			}
		}
	}

	private IEnumerator ResetDP()
	{
		yield return new WaitForSeconds(1);
		SetDPExpanded(false);
	}

	void Update()
	{
		// Runs every frame while visit mode is on, so GotoVisitState is called repeatedly.
		if (SVGameManager.VisitMode)
		{
			NeighborVisitManager.GotoVisitState();
		}
	}

	public void GotoCrafting(bool yes)
	{
		// The null argument binds to the slide vector, so this queues a 0.5-second disperse tween
		// with no slide and no callback.
		if (yes) HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		else HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
	}

	public void GotoQuestLog(bool yes)
	{
		if (yes) HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		else HUDTween.RaiseReset(HUDTweenType.disperse, null, 0.5f);
	}

	public void GoHome()
	{
		if (!NeighborVisitManager.VisitsAllowed())
		{
			return;
		}

		SVGameStateManager stateManager = SVGameStateManager.Instance;
		// Only a VisitState on top of the stack is popped; in any other state nothing happens.
		if (stateManager != null && stateManager.CurrentState() == VisitState.Instance)
		{
			//Order is important
			SVUIManager.Instance.CloseAllDialogs();
			stateManager.PopGameState();
		}
	}

	public static GameObject getHUDElementByName(string elementName)
	{
		if(SVUIManager.Instance.CurrentHud)
		{
			// Inactive children are searched too; the first collider whose object matches the path
			// wins, and null is returned when no HUD is current or nothing matches.
			Collider[] arrHudElements = SVUIManager.Instance.CurrentHud.GetComponentsInChildren<Collider>(true);

			foreach (Collider col in arrHudElements)
			{
				if (GameActionUtils.isValidPath(col.gameObject, elementName))
				{
					return col.gameObject;
				}
			}
		}

		return null;
	}

	#region HUD Art Schedule Helpers

	private GameObject CreateHudDisplayForResourceName(GameObject uiPrefab, UIAnchor.Side anchor, string anchorName)
	{
		if (uiPrefab == null)
		{
			return null;
		}

		// look for the anchor on the requested side
		UIAnchor[] anchors = GetComponentsInChildren<UIAnchor>(true);
		UIAnchor targetAnchor = null;
		// Only the first anchor on the requested side is used, inactive anchors included.
		foreach (UIAnchor a in anchors)
		{
			if (a.side == anchor)
			{
				targetAnchor = a;
				break;
			}
		}

		if (targetAnchor == null)
		{
			return null;
		}

		// look for named child widget
		GameObject anchorChild = null;
		if (anchorName.IsNotNullOrEmpty())
		{
			Transform namedWidget = targetAnchor.transform.FindChild(anchorName);
			if (namedWidget)
			{
				anchorChild = namedWidget.gameObject;
			}
		}

		// add to first hud element child if didn't find a named child
		if (anchorChild == null)
		{
			// The fallback is the first HUDTween in the anchor's subtree, which may be the anchor
			// itself; with none, creation returns null.
			HUDTween[] hudTweens = targetAnchor.GetComponentsInChildren<HUDTween>(true);
			HUDTween child0 = (hudTweens == null || hudTweens.Length <= 0 ? null : hudTweens[0]);
			if (child0 == null)
			{
				return null;
			}
			anchorChild = child0.gameObject;
		}

		GameObject additiveHud = NGUITools.AddChild(anchorChild, uiPrefab);
		additiveHud.transform.localPosition = Vector3.zero;

		SVHudResourceDisplay resDisplay = additiveHud.GetComponent<SVHudResourceDisplay>();
		if (resDisplay != null)
		{
			SVHud svHud = GetComponent<SVHud>();
			// Registering lets GetHudDisplayForResourceName, and so SetResourceAmount, reach the
			// new counter.
			svHud.ResourceDisplays.Add(resDisplay);
		}

		return additiveHud;
	}

	private void DeleteHudDisplayForResourceName(GameObject hudObject)
	{
		SVHudResourceDisplay resDisplay = hudObject.GetComponent<SVHudResourceDisplay>();
		if (resDisplay != null)
		{
			SVHud svHud = GetComponent<SVHud>();
			// Unregistering before DestroyImmediate keeps SVHud's list from holding a destroyed
			// display.
			svHud.ResourceDisplays.Remove(resDisplay);
		}
		DestroyImmediate(hudObject);
	}

	private void HandleOnActivateHudArtSchedule(string prefabName, UIAnchor.Side anchor, string anchorName, params object[] parameters)
	{
		// A repeat activation for a tracked prefab is ignored.
		if (_spawnedHuds.ContainsKey(prefabName))
		{
			return;
		}

		GameObject prefab = SVAssetManager.Load<GameObject>(prefabName);
		GameObject hudElem = CreateHudDisplayForResourceName(prefab, anchor, anchorName);
		// Failed creation records nothing, so a later activation with the same name tries again.
		if (hudElem != null)
		{
			_spawnedHuds.Add(prefabName, hudElem);

			// set up new hud with any callbacks
			SetupEventHUD(hudElem, parameters);
		}
	}

	private void SetupEventHUD(GameObject obj, params object[] parameters)
	{
		// Every IArtScheduleCallbacks in the subtree, inactive ones included, gets the parameters
		// with a null first argument.
		Component[] callbackComponents = obj.GetComponentsInChildren(typeof(IArtScheduleCallbacks), true);
		if (callbackComponents != null)
		{
			foreach (Component i in callbackComponents)
			{
				IArtScheduleCallbacks cb = i as IArtScheduleCallbacks;
				if (cb != null)
				{
					// Activate if the hud is instantiate because the hud wasn't loaded when the schedule
					// loaded, so it's not going to activate.
					cb.ArtScheduleActivate(null, parameters);
				}
			}
		}
	}

	private void HandleOnDeactivateHudArtSchedule(string prefabName)
	{
		// if not existent then exit
		if (!_spawnedHuds.ContainsKey(prefabName))
		{
			return;
		}

		// cleanup
		GameObject hudToDestroy = _spawnedHuds[prefabName];
		// The entry is removed even when the tracked object was already destroyed, which Unity
		// reports as null here.
		if (hudToDestroy != null)
		{
			DeleteHudDisplayForResourceName(hudToDestroy);
		}
		_spawnedHuds.Remove(prefabName);
	}

	#endregion
}
