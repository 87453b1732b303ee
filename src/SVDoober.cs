/*
 * Spawns a collectible resource icon, flings it out from its spawn point, then flies it to a HUD
 * readout or world target and grants the resource when it arrives. Start reads the sprite and
 * destination from the prototype database and sizes the sprite. It then holds the amount in the
 * "doobers" inventory or grants it at once, adds effects, and calls Disperse or Collect. Collect
 * runs once per doober, whether from a click, from Update's timeout or from another doober's click
 * through the shared static active list. Its tween calls OnReachHudReadout, which moves the amount
 * into "currency", and then OnCollectAnimationComplete, which raises the arrival event and
 * destroys the object.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SVUIFollowTarget)), RequireComponent(typeof(BoxCollider))]
public class SVDoober : MonoBehaviour
{
	/// <summary>
	/// Listeners receive the seconds until a collect tween is halfway along its path, as computed
	/// in Collect.
	/// </summary>
	public delegate void DooberWaitHandler(float delayTime);

	/// <summary>
	/// Prototype id looked up at Start, where it may be replaced by the item's dooberOverride.
	/// </summary>
	public string ResourceType = "coin";

	public int Amount = 10;

	public float MinDistance = 1.2f;

	public float MaxDistance = 1.5f;

	public Vector2 DispersalAmount = new Vector2(128f, 64f);

	public float DispersalTime = 0.5f;

	public float CollectionTime = 0.7f;

	public Color TextColor = new Color(1f, 1f, 1f);

	private GameObject _dooberTarget;

	/// <summary>
	/// Position in a batch; it sets the dispersal offset, the 0.15 s per step dispersal and
	/// auto-collect stagger, the path bend and the travel time.
	/// </summary>
	public int Index;

	/// <summary>
	/// Cleared by the first Collect so later calls from clicks, Update or ProximityCollect do
	/// nothing.
	/// </summary>
	private bool _isCollectible = true;

	/// <summary>
	/// Seconds the doober waits and grows before flying off in Collect; Start adds any
	/// SVDooberDelay's delay to it.
	/// </summary>
	public float PauseTime;

	public bool grantImmediately;

	public bool disableGrant;

	public bool AllowMaxOverflow;

	public bool DisperseOnMap = true;

	[SerializeField]
	private Transform _anchor;

	[SerializeField]
	private UISprite _sprite;

	public bool EnableDooberSize = true;

	public bool ShowFlyoffText;

	public GameObject DooberTargetFallback;

	[HideInInspector]
	public float customSize;

	[HideInInspector]
	public bool DestinationIsHud;

	[HideInInspector]
	public bool DestinationIsSilo;

	public string description;

	public bool IsBoosted;

	public float boostedScaleMultiplier = 1.6f;

	/// <summary>
	/// A nonzero value replaces Amount in the fly-off text only; grants still use Amount.
	/// </summary>
	public int DisplayAmount;

	/// <summary>
	/// Holds the original resource id after Start swaps ResourceType to the item's override, and is
	/// null otherwise.
	/// </summary>
	private string dooberOverride;

	/// <summary>
	/// Counted up by Update toward the auto-collect timeout.
	/// </summary>
	private float _autoCollectTimeElapsed;

	/// <summary>
	/// Doobers shown and not yet collected, shared by all instances so that one click collects them
	/// all.
	/// </summary>
	private static List<SVDoober> _activeDoobers = new List<SVDoober>(0);

	private SVInventory _dooberInventory;

	private Collider _collider;

	/// <summary>
	/// Fallback destination set by SetDooberTarget, used when no SVDooberTarget matches the
	/// resource.
	/// </summary>
	private static GameObject _sDooberTarget = null;

	public static event ItemIdHandler DooberDropped;

	public static event ItemIdHandler DooberCollected;

	public static event ItemIdHandler DooberToHUDTweenComplete;

	public static event ItemIdHandler DooberToSiloTweenComplete;

	public static event SVDoober.DooberWaitHandler DooberTweenStarted;

	/// <summary>
	/// Each Raise method invokes its static event only when a listener is attached.
	/// </summary>
	public static void RaiseDooberDropped(string resourceType)
	{
		if (SVDoober.DooberDropped != null)
		{
			SVDoober.DooberDropped(resourceType);
		}
	}

	public static void RaiseDooberCollected(string resourceType)
	{
		if (SVDoober.DooberCollected != null)
		{
			SVDoober.DooberCollected(resourceType);
		}
	}

	public static void RaiseDooberToHUDTweenComplete(string resourceType)
	{
		if (SVDoober.DooberToHUDTweenComplete != null)
		{
			SVDoober.DooberToHUDTweenComplete(resourceType);
		}
	}

	public static void RaiseDooberToSiloTweenComplete(string resourceType)
	{
		if (SVDoober.DooberToSiloTweenComplete != null)
		{
			SVDoober.DooberToSiloTweenComplete(resourceType);
		}
	}

	public static void RaiseDooberTweenStarted(float delayTime)
	{
		if (SVDoober.DooberTweenStarted != null)
		{
			SVDoober.DooberTweenStarted(delayTime);
		}
	}

	/// <summary>
	/// Inventory items win over market items, and the soft currency setting swaps in the
	/// single-coin icon; an id found in neither gives an empty string.
	/// </summary>
	public static string GetSpriteForResource(string resourceType)
	{
		string result = string.Empty;
		ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(resourceType);
		ProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(resourceType);
		if (inventoryItem != null)
		{
			result = inventoryItem.Icon;
			if (resourceType == (string)SVProtoDatabase.GetSetting("SoftCostCurrency"))
			{
				result = "CoinIconsingle_01_icon";
			}
		}
		else if (marketItem != null)
		{
			result = marketItem.marketIcon;
		}
		return result;
	}

	private void Start()
	{
		this._collider = base.GetComponent<Collider>();
		string spriteForResource = string.Empty;
		// An id with no inventory item destroys the doober before it is tracked or granted
		// anything.
		ProtoInventoryItem inventoryItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(this.ResourceType);
		if (inventoryItem != null)
		{
			spriteForResource = inventoryItem.Icon;
			if (this.ResourceType == (string)SVProtoDatabase.GetSetting("SoftCostCurrency"))
			{
				spriteForResource = "CoinIconsingle_01_icon";
			}
			// The sprite stays that of the original item, while the destination lookup and grants
			// below use the override id.
			if (!string.IsNullOrEmpty(inventoryItem.dooberOverride))
			{
				this.dooberOverride = this.ResourceType;
				this.ResourceType = inventoryItem.dooberOverride;
			}
		}
		else
		{
			this.Remove();
			return;
		}
		SVDooberDelay dooberDelay = base.GetComponent<SVDooberDelay>();
		if (dooberDelay != null)
		{
			this.PauseTime += dooberDelay.Delay;
		}
		// With no matching target the static fallback is used, which may itself be null.
		this._dooberTarget = SVDooberTarget.GetDooberTargetForItem(this.ResourceType);
		if (this._dooberTarget == null)
		{
			this._dooberTarget = SVDoober._sDooberTarget;
		}
		else if (this._dooberTarget.name.ToString() == "Silo_01")
		{
			this.DestinationIsSilo = true;
		}
		// Without an atlas holding the sprite the doober is destroyed, again before any grant.
		UIAtlas atlasForSpriteName = SVUIManager.Instance.GetAtlasForSpriteName(spriteForResource, null);
		if (atlasForSpriteName == null)
		{
			this.Remove();
			return;
		}
		if (this._sprite == null)
		{
			this._sprite = NGUITools.AddSprite(base.gameObject, atlasForSpriteName, spriteForResource, 2147483647);
			this._sprite.MakePixelPerfect();
		}
		else
		{
			this._sprite.SetSprite(spriteForResource, false, true, false, atlasForSpriteName.name);
		}
		if (this._anchor == null)
		{
			this._anchor = this._sprite.cachedTransform;
		}
		// Scales the longer side to size and keeps the aspect ratio; e.g. 40x20 with size 30 gives
		// 30x15. The result is applied to the sprite.
		if (this.EnableDooberSize || this.customSize != 0f)
		{
			// A nonzero customSize applies even when EnableDooberSize is off and takes priority
			// over the UI manager's DooberSize.
			float size = (this.customSize != 0f) ? this.customSize : SVUIManager.Instance.DooberSize;
			Vector3 localScale = this._sprite.cachedTransform.localScale;
			if (localScale.x > localScale.y)
			{
				localScale.y *= size / localScale.x;
				localScale.x = size;
			}
			else
			{
				localScale.x *= size / localScale.y;
				localScale.y = size;
			}
			this._sprite.cachedTransform.localScale = localScale;
		}
		SVDoober._activeDoobers.Add(this);
		// grantImmediately credits currency now; otherwise the amount is held in the doobers
		// inventory until OnReachHudReadout moves it. disableGrant suppresses both.
		if (this.grantImmediately)
		{
			if (!this.disableGrant)
			{
				SVPlayer.Instance.GetInventory("currency").Add(this.ResourceType, this.Amount, "dooberImmediate", this.AllowMaxOverflow, this.description, true);
			}
		}
		else
		{
			this._dooberInventory = SVPlayer.Instance.GetInventory("doobers");
			if (this._dooberInventory != null && !this.disableGrant)
			{
				this._dooberInventory.Add(this.ResourceType, this.Amount, "dooberNormal", this.AllowMaxOverflow, this.description, true);
			}
		}
		SVParticleEffectManager effectManager = SVParticleEffectManager.Instance;
		GameObject prefab = effectManager.GetPrefab("Doober_Sparkle_03");
		if (prefab != null)
		{
			GameObject sparkle = UnityEngine.Object.Instantiate<GameObject>(prefab);
			Transform sparkleTransform = sparkle.transform;
			// The sparkle hangs off the doober root at the sprite's start position, while the
			// godrays below are children of the sprite and so move and scale with it.
			sparkleTransform.parent = base.transform;
			sparkleTransform.localPosition = this._sprite.cachedTransform.localPosition;
			sparkleTransform.localRotation = Quaternion.identity;
		}
		prefab = effectManager.GetPrefab("Doober_Godrays");
		if (prefab != null)
		{
			GameObject godrays = UnityEngine.Object.Instantiate<GameObject>(prefab);
			Transform godraysTransform = godrays.transform;
			godraysTransform.parent = this._sprite.cachedTransform;
			godraysTransform.localPosition = Vector3.zero;
			godraysTransform.localRotation = Quaternion.identity;
			godraysTransform.localScale = Vector3.one;
		}
		if (this.DisperseOnMap)
		{
			this.Disperse();
		}
		else
		{
			this.Collect();
		}
	}

	public void Disperse()
	{
		// Boosted doobers drop 100 to 150 units below the anchor and grow by
		// boostedScaleMultiplier on fixed 0.5 s and 1.1 s timings, with no stagger.
		if (this.IsBoosted)
		{
			// The x offset alternates sides and widens with Index, repeating every six: Index 0 to
			// 5 give 50, -50, 150, -150, 250, -250; z gets a random 0 to 0.999.
			Vector3 destination = this._anchor.localPosition + new Vector3((float)((this.Index % 2 != 0) ? (-(float)(50 * (this.Index % 6))) : ((float)(50 * ((this.Index + 1) % 6)))), UnityEngine.Random.Range(-100f, -150f), (float)UnityEngine.Random.Range(0, 1000) * 0.001f);
			Vector3 targetScale = this._anchor.localScale * this.boostedScaleMultiplier;
			float moveTime = 0.5f;
			float scaleTime = 1.1f;
			ZTween.Sequence sequence = ZTween.CreateSequence(true);
			ZTween.Group group = sequence.AddGroup();
			group.LocalMoveTo(base.gameObject, destination, moveTime, ZTween.Ease.EaseInOutCubic, 0f, null, null);
			group.ScaleTo(base.gameObject, targetScale, scaleTime, ZTween.Ease.EaseInOutCubic, 0f, null, null);
		}
		else
		{
			// Normal doobers start at a fifth of their scale and grow back to it while rising 70
			// to 150 units, using the same x pattern.
			float shrinkFactor = 0.2f;
			Vector3 localScale = this._anchor.localScale;
			this._anchor.localScale *= shrinkFactor;
			Vector3 destination = this._anchor.localPosition + new Vector3((float)((this.Index % 2 != 0) ? (-(float)(50 * (this.Index % 6))) : ((float)(50 * ((this.Index + 1) % 6)))), UnityEngine.Random.Range(70f, 150f), (float)UnityEngine.Random.Range(0, 1000) * 0.001f);
			ZTween.Sequence sequence = ZTween.CreateSequence(true);
			// Each index waits 0.15 s longer, so Index 4 starts after 0.6 s.
			if (this.Index > 0)
			{
				sequence.WaitFor((float)this.Index * 0.15f, null, null);
			}
			ZTween.Group group = sequence.AddGroup();
			group.LocalMoveTo(this._anchor.gameObject, destination, this.DispersalTime, ZTween.Ease.EaseInOutCubic, 0f, null, null);
			group.ScaleTo(this._anchor.gameObject, localScale, this.DispersalTime, ZTween.Ease.EaseInOutCubic, 0f, null, null);
		}
		SVDoober.RaiseDooberDropped(this.ResourceType);
	}

	public void Collect()
	{
		if (!this._isCollectible)
		{
			return;
		}
		// Leaving the list first keeps ProximityCollect from reaching this doober again.
		SVDoober._activeDoobers.Remove(this);
		this._isCollectible = false;
		if (this._collider != null)
		{
			this._collider.enabled = false;
		}
		base.GetComponent<SVUIFollowTarget>().enabled = false;
		Vector3 target = Vector3.zero;
		// A HUD readout for the resource supplies the destination; DestinationIsHud is set only
		// when that readout is actually on the HUD.
		ISVHudResourceDisplay hudDisplay = SVUIManager.Instance.CurrentHud.GetIHudDisplayForResourceName(this.ResourceType);
		if (hudDisplay != null)
		{
			GameObject dooberAnchor = hudDisplay.GetDooberAnchor();
			if (dooberAnchor != null && dooberAnchor.transform != null)
			{
				if (!hudDisplay.IsNotOnHUD())
				{
					this.DestinationIsHud = true;
				}
				target = dooberAnchor.transform.position;
			}
		}
		else
		{
			// Without a readout, DooberTargetFallback overrides the target found at Start. A world
			// target is projected from the main camera's viewport into HUD camera space, unless
			// DestinationIsHud marks it as already in HUD space.
			if (null != this.DooberTargetFallback)
			{
				this._dooberTarget = this.DooberTargetFallback;
			}
			if (this._dooberTarget != null)
			{
				if (this.DestinationIsHud)
				{
					target = this._dooberTarget.transform.position;
				}
				else
				{
					target = UnityEngine.Camera.main.WorldToViewportPoint(this._dooberTarget.transform.position);
					target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(target);
				}
			}
		}
		// When no destination was found, including a readout without an anchor, the doober flies
		// to the HUD camera's top-left corner (viewport 0,1).
		if (target == Vector3.zero)
		{
			target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(new Vector3(0f, 1f, SVUIManager.Instance.HudCamera.nearClipPlane));
		}
		Transform cachedTransform = this._sprite.cachedTransform;
		Vector3 one = Vector3.one;
		while (cachedTransform != this._anchor)
		{
			one = Vector3.Scale(one, cachedTransform.localScale);
			cachedTransform = cachedTransform.parent;
		}
		Vector3 baseScale = Vector3.one;
		Vector3 position = this._anchor.position;
		// The path bends through a point between two corners of the start-to-target rectangle. At
		// Index 0, curve 0.25 puts it a quarter of the way from the corner level with the start
		// toward the corner level with the target, rising to the 0.45 cap from Index 8.
		Vector3 horizontalCorner = new Vector3(target.x, position.y, position.z);
		Vector3 verticalCorner = new Vector3(position.x, target.y, position.z);
		float curve = Mathf.Min(0.45f, 0.25f + (float)this.Index * 0.025f);
		// The end point keeps the start z, so the doober stays at its own depth while flying.
		Vector3[] path = new Vector3[]
		{
			position,
			Vector3.Lerp(horizontalCorner, verticalCorner, curve),
			new Vector3
			{
				x = target.x,
				y = target.y,
				z = position.z
			}
		};
		ZTween.Sequence sequence = ZTween.CreateSequence(true);
		// The pause group holds for PauseTime while the anchor grows to 1.5 times its scale over
		// the first half of it.
		if (this.PauseTime > 0f)
		{
			ZTween.Group group = sequence.AddGroup();
			group.WaitFor(this.PauseTime, null, null);
			group.ScaleTo(this._anchor.gameObject, this._anchor.localScale * 1.5f, this.PauseTime * 0.5f, ZTween.Ease.EaseInOutCubic, 0f, null, null);
		}
		ZTween.Group travelGroup = sequence.AddGroup();
		// Later doobers travel faster, down to a floor of 75%: CollectionTime 0.7 gives 0.7 s at
		// Index 0 and 0.525 s from Index 5 onward.
		float travelTime = this.CollectionTime * Mathf.Max(0.75f, 1f - (float)this.Index * 0.05f);
		travelGroup.PathTo(this._anchor.gameObject, path, travelTime, ZTween.Ease.EaseInExpo, 0f, null, null);
		// The end of this scale marks arrival and triggers the grant in OnReachHudReadout.
		travelGroup.ScaleTo(this._anchor.gameObject, baseScale * 1.2f, travelTime, ZTween.Ease.EaseInExpo, 0f, new ZTween.OnTweenEnd(this.OnReachHudReadout), null);
		// With no pause and 0.7 s of travel this reports 0.35 s.
		SVDoober.RaiseDooberTweenStarted(this.PauseTime + travelTime / 2f);
		// After arrival the anchor returns to unit scale while every child sprite fades out over
		// 0.3 s.
		travelGroup = sequence.AddGroup();
		travelGroup.ScaleTo(this._anchor.gameObject, baseScale, 0.3f, ZTween.Ease.EaseInOutCubic, 0f, null, null);
		UISprite[] sprites = base.gameObject.GetComponentsInChildren<UISprite>();
		if (sprites != null)
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				UISprite sprite = sprites[i];
				if (!(sprite == null))
				{
					travelGroup.FadeTo(sprite.gameObject, 0f, 0.3f, ZTween.Ease.EaseInOutCubic, 0f, null, null);
				}
			}
		}
		// A zero wait appended last fires OnCollectAnimationComplete once the fade group ends.
		sequence.WaitFor(0f, new ZTween.OnTweenEnd(this.OnCollectAnimationComplete), null);
		// Rainbow coins always get text, showing Amount and named after the override id. Other
		// doobers get text only with ShowFlyoffText, using DisplayAmount when nonzero and the
		// original item's name. Both start at the doober's start position after PauseTime.
		if (this.dooberOverride == "coin_rainbow")
		{
			string text = ZLoc.T2("App", (this.Amount < 0) ? "doober_negative" : "doober_positive", new object[]
			{
				"count",
				this.Amount,
				"thing",
				ZLoc.TK("Item", this.ResourceType + "_name", string.Empty, this.Amount)
			});
			SVFlyOffTextManager.Instance.SpawnText(text, position, 1.5f, this.PauseTime, null, null, null, null, 1f, false);
		}
		else if (this.ShowFlyoffText)
		{
			int shownAmount = (this.DisplayAmount == 0) ? this.Amount : this.DisplayAmount;
			string shownText = ZLoc.T2("App", (shownAmount < 0) ? "doober_negative" : "doober_positive", new object[]
			{
				"count",
				shownAmount,
				"thing",
				ZLoc.TK("Item", (this.dooberOverride ?? this.ResourceType) + "_name", string.Empty, shownAmount)
			});
			SVFlyOffTextManager.Instance.SpawnText(shownText, position, 1.5f, this.PauseTime, null, null, null, null, 1f, false);
		}
		// Listeners get the original id when an override was applied.
		SVDoober.RaiseDooberCollected(this.dooberOverride ?? this.ResourceType);
	}

	public void ProximityCollect()
	{
		// Collect removes each doober from the list, so walking it backwards keeps the indices
		// valid; the final call does nothing if this doober was already collected in the loop.
		for (int i = SVDoober._activeDoobers.Count - 1; i >= 0; i--)
		{
			SVDoober doober = SVDoober._activeDoobers[i];
			if (doober != null)
			{
				doober.Collect();
			}
		}
		this.Collect();
	}

	private void OnReachHudReadout(object param)
	{
		// Only the deferred path grants here; with grantImmediately the currency was credited in
		// Start.
		if (!this.grantImmediately)
		{
			if (!this.disableGrant)
			{
				SVPlayer.Instance.GetInventory("currency").Add(this.ResourceType, this.Amount, "dooberAnimFinished", this.AllowMaxOverflow, this.description, true);
			}
			else
			{
				// With grants disabled only the HUD number is bumped. If the direct lookup fails,
				// every display is scanned, inactive ones included, and the last one that reports
				// the resource is kept.
				SVHud currentHud = SVUIManager.Instance.CurrentHud;
				if (currentHud != null)
				{
					ISVHudResourceDisplay hudDisplayForResourceName = currentHud.GetHudDisplayForResourceName(this.ResourceType);
					if (hudDisplayForResourceName == null)
					{
						ISVHudResourceDisplay[] displays = currentHud.GetComponentsInChildren<ISVHudResourceDisplay>(true);
						for (int i = 0; i < displays.Length; i++)
						{
							ISVHudResourceDisplay display = displays[i];
							if (display.DisplaysResource(this.ResourceType))
							{
								hudDisplayForResourceName = display;
							}
						}
					}
					if (hudDisplayForResourceName != null)
					{
						if (hudDisplayForResourceName is SVHudResourceDisplay)
						{
							// The display is raised by Amount only if the result does not exceed
							// the player's currency count; display 90, Amount 20 and count 100
							// leave it unchanged.
							int newAmount = (hudDisplayForResourceName as SVHudResourceDisplay).Amount + this.Amount;
							if (newAmount <= SVPlayer.Instance.GetInventory("currency").GetCount(this.ResourceType))
							{
								hudDisplayForResourceName.SetDisplayAmount(this.ResourceType, newAmount, 0);
							}
							else
							{
								SVDebugLog.SplunkLogSampled("SVDOOBER Did not update HUD since display value will exceed the inventory count.", string.Empty, string.Empty);
							}
						}
						else
						{
							hudDisplayForResourceName.SetDisplayAmount(this.ResourceType, -1, this.Amount);
						}
					}
				}
			}
			// The held amount leaves the doobers inventory after currency has received it,
			// mirroring the add in Start.
			if (this._dooberInventory != null && !this.disableGrant)
			{
				this._dooberInventory.Remove(this.ResourceType, this.Amount, "dooberAnimFinished", this.description);
			}
		}
	}

	private void OnCollectAnimationComplete(object param)
	{
		// HUD arrival takes precedence, so a doober marked for both raises only the HUD event.
		if (this.DestinationIsHud)
		{
			SVDoober.RaiseDooberToHUDTweenComplete(this.ResourceType);
		}
		else if (this.DestinationIsSilo)
		{
			SVDoober.RaiseDooberToSiloTweenComplete(this.ResourceType);
		}
		this.Remove();
	}

	private void Remove()
	{
		// The follow component's target object is destroyed along with the doober.
		SVUIFollowTarget followTarget = base.GetComponent<SVUIFollowTarget>();
		if (followTarget.Target != null)
		{
			UnityEngine.Object.Destroy(followTarget.Target.gameObject);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public static void SetDooberTarget(GameObject go)
	{
		SVDoober._sDooberTarget = go;
	}

	public static void RemoveDooberTarget(GameObject go)
	{
		// Only the object currently registered is cleared, so removing a replaced target leaves
		// the newer one in place.
		if (SVDoober._sDooberTarget == go)
		{
			SVDoober._sDooberTarget = null;
		}
	}

	private void OnClick()
	{
		// A click collects every active doober, not only this one.
		this.ProximityCollect();
	}

	private void Update()
	{
		if (this._collider != null)
		{
			// The box collider's centre tracks the anchor's local position as it is tweened.
			BoxCollider boxCollider = this._collider as BoxCollider;
			boxCollider.center = this._anchor.localPosition;
		}
		this._autoCollectTimeElapsed += Time.deltaTime;
		// Uncollected doobers collect themselves after DooberAutoCollectTime plus 0.15 s per
		// Index, matching the dispersal stagger.
		if (this._isCollectible && this._autoCollectTimeElapsed > SVUIManager.Instance.DooberAutoCollectTime + (float)this.Index * 0.15f)
		{
			this.Collect();
		}
	}
}
