/*
 * A collectible reward animates into place and waits for a tap or a collision. It then either
 * flies to a HUD point or, for a prize box, plays a transition effect and hands its contents to a
 * collect dialog. Setup looks up the item record by id, fills the icon and labels, and picks
 * DropReward or PrizeBoxReward by whether startVector is effectively zero. Both paths set
 * _animTransform, which the collect step later moves, so Setup must run first. Taps and collisions
 * reach CollectReward, which the Collecting flag lets run once; currency is added there when
 * _grantReward is true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization;

public class GenericCollectReward : MonoBehaviour
{
	/// <summary>
	/// Child named "AnimationController", assigned in DropReward or PrizeBoxReward; CollectReward
	/// and DelayedPrizeBoxHide read it, so it stays null until Setup has run one of those.
	/// </summary>
	private Transform _animTransform;
	public SVButtonCallDelegate Button;
	public CollisionCallDelegate CollisionTrigger;
	public Animation IdleAnimation;
	public ParticleSystem TransitionEffect;
	public GameObjectSwitch BoostSwitch;
	public UISprite Icon;
	public UILabel Amount;
	public UILabel BoostedAmount;
	public ParticleSystem SparkleEffect;
	public GameObject FlyOffTextPrefab;
	/// <summary>
	/// Count shown in both labels, granted as currency on collect and used in the fly-off text.
	/// </summary>
	private int _amount = 0;
	/// <summary>
	/// Local-space position the animation child ends at when the drop tween finishes.
	/// </summary>
	private Vector3 _target = Vector3.zero;
	/// <summary>
	/// Multiplies the collision trigger's local scale for the "xp" item only, e.g. a scale of 1
	/// becomes 1.25.
	/// </summary>
	private const float XPScale = 1.25f;
	/// <summary>
	/// When false, CollectReward still animates and raises the collected event but adds no
	/// currency.
	/// </summary>
	private bool _grantReward = true;
	
	public ProtoInventoryItem Item
	{
		get;
		private set;
	}
	
	public IProtoItem IItem
	{
		get;
		private set;
	}
	
	public ProtoData ProtoItem
	{
		get;
		private set;
	}

	public GameObject DooberTarget { get; set; }
	/// <summary>
	/// True only for inventory items that pass IsPrizeBoxV2 and whose prize box record has an empty
	/// dialog prefab; set in Setup.
	/// </summary>
	public bool IsPrizeBox { get; private set; }
	public GenericCollectDialog CollectDialog { get; set; }
	
	public bool Collected
	{
		get;
		private set;
	}

	public bool Collecting
	{
		get;
		private set;
	}

	/// <summary>
	/// Set true when the drop tween ends, and set again in OnReachHudReadout.
	/// </summary>
	public bool ReadyToCollect
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Raised only through SetReadyToCollect, which only the prize box path calls; DropReward sets
	/// ReadyToCollect directly and raises nothing.
	/// </summary>
	public event Action OnReadyToCollect;
	
	public virtual void Setup(string itemName, int amount, Vector3 target, float delay, bool isBoosted = false, 
	                          bool grantReward = true, Vector3 startVector = default(Vector3))
	{
		// With no ItemManager instance Setup returns before touching any state or handler, so the
		// reward cannot be collected.
		ItemManager instance = ItemManager.Instance;
		if (instance == null)
		{
			return;
		}
		IItem = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(itemName);
		ProtoItem = IItem as ProtoData;
		// The one record is held under three types; Item stays null when the record is not an
		// inventory item, which keeps IsPrizeBox false.
		Item = IItem as ProtoInventoryItem;

        _amount = amount;
		_target = target;
        _grantReward = grantReward;
        
        // reward icon
		UIHelper.SetIcon(IItem.icon, Icon, true);
		if (ProtoItem.id == "xp")
		{
			CollisionTrigger.transform.localScale  *= XPScale;
		}

		// amount label
		if (Amount != null)
		{
			// Labels are hidden for zero or negative amounts, but their text is still written.
			Amount.gameObject.SetActive(amount > 0);
			Amount.text = WellezoConvert.ToStringInvariant(amount);
		}

		if (BoostedAmount != null)
		{
			BoostedAmount.gameObject.SetActive(amount > 0);
			BoostedAmount.text = WellezoConvert.ToStringInvariant(amount);
		}
		
		// Handle boost
		if (BoostSwitch != null)
		{
			BoostSwitch.SetState((isBoosted) ? "boost" : "noboost");
		}

        IsPrizeBox = (
            Item != null &&
            PrizeBoxUtilities.IsPrizeBoxV2(Item) &&
            SVExtensions.IsNullOrEmpty(
                SVProtoDatabase.GetDataByTypeAndId<ProtoPrizeBox>(Item.prizeBoxId).prizeBoxDialogPrefab));
		
		Animation animation = GetComponent<Animation>();
		
		if (animation != null)
		{
			animation.Stop();
		}
		
		SparkleEffect.Play();
        // default(Vector3) has zero squared length, so omitting startVector takes the normal drop;
        // any nonzero start selects the prize box path and the "prizebox" boost state.
        if(startVector.sqrMagnitude < Mathf.Epsilon)
        {
		    DropReward(delay);
        }
        else
        {
            BoostSwitch.SetState("prizebox");
            PrizeBoxReward(delay, startVector);
        }
		
		// Handlers are attached right after the tween starts, and CollectReward does not check
		// ReadyToCollect, so a tap during the flight still collects.
		Button.OnActivateMethod = OnTapReward;

		if (CollisionTrigger != null)
		{
			CollisionTrigger.OnActivateMethod = OnCollide;
		}
	}
	
	public void OnCollide(CollisionCallDelegate dispatchingComponent)
	{
		// A collision is handled exactly like a tap, with no button passed.
		OnTapReward(null);
	}
	
	protected virtual void OnTapReward(SVButtonCallDelegate dispatchingComponent)
	{
		// Detaching the button stops further taps; the collision handler stays attached, and the
		// Collecting flag covers that path.
		Button.OnActivateMethod = null;
		
		CollectReward();
	}
	
    private void PrizeBoxReward(float delay, Vector3 start)
    {
        // The peak is 10 units left of and below the start, e.g. a start of (40, 60, 5) gives a
        // peak of (30, 50, 0).
        Vector3 peakVector = new Vector3(start.x - 10f, start.y - 10f, 0f);
        
        if (IdleAnimation != null && IdleAnimation.clip != null)
        {
            // Starts the idle clip at a random point in its cycle.
            AnimationState animationState = IdleAnimation[IdleAnimation.clip.name];
            animationState.normalizedTime = UnityEngine.Random.value;
        }
        
        _animTransform = transform.FindChild("AnimationController");
        _animTransform.localPosition = start;
        _animTransform.localScale = Vector3.one * 0.8f;
        
        // Sequence: wait delay, then move to the peak and scale from 0.8 to 1 together over 0.1s,
        // then move to _target over 0.45s, then mark ready and raise OnReadyToCollect.
        ZTween.Sequence tween = ZTween.CreateSequence(true);
        tween.WaitFor(delay);
        
        ZTween.Group unrollTween = tween.AddGroup();
        unrollTween.LocalMoveTo(_animTransform.gameObject, peakVector, 0.1f, ZTween.Ease.EaseOutQuad);
        unrollTween.ScaleTo(_animTransform.gameObject, Vector3.one * 1.0f, 0.1f, ZTween.Ease.Linear);
        
        tween.LocalMoveTo(_animTransform.gameObject, _target, 0.45f, ZTween.Ease.EaseBezierCubic);
        tween.WaitFor(0.0f, delegate(object data)
        {
            SetReadyToCollect(true);
        });
        // Raised when the tween is built, not when it ends.
        SVDoober.RaiseDooberDropped(this.ProtoItem.id);
    }

    private void DropReward(float delay)
	{
		// Fixed local start; the peak x lies midway to the target, e.g. a target x of 100 gives a
		// peak of (50, 85.57, 0).
		Vector3 start = new Vector3(0.0f,-47.65f,0.0f);
		Vector3 peak = new Vector3((start.x + _target.x)/ 2, 85.57f, 0.0f);
		
		if (IdleAnimation != null && IdleAnimation.clip != null)
		{
			AnimationState animationState = IdleAnimation[IdleAnimation.clip.name];
			animationState.normalizedTime = UnityEngine.Random.value;
		}
		
		_animTransform = transform.FindChild("AnimationController");
		_animTransform.localPosition = start;
		// Starts almost invisible at 0.1 scale and grows to 0.8 during the rise.
		_animTransform.localScale = Vector3.one * 0.1f;
		
		ZTween.Sequence tween = ZTween.CreateSequence(true);
		tween.WaitFor(delay);
		
		ZTween.Group unrollTween = tween.AddGroup();
		unrollTween.LocalMoveTo(_animTransform.gameObject, peak, 0.2f, ZTween.Ease.EaseOutQuad);
		unrollTween.ScaleTo(_animTransform.gameObject, Vector3.one * 0.8f, 0.8f, ZTween.Ease.Linear);
		
		tween.LocalMoveTo(_animTransform.gameObject, _target, 0.6f, ZTween.Ease.EaseInQuad);
		tween.WaitFor(0.0f, delegate(object data)
					   {
			ReadyToCollect = true;
	    });
		SVDoober.RaiseDooberDropped(this.ProtoItem.id);		
	}

	/// <summary>
	/// Listeners run before the flag is stored, so they still read the previous ReadyToCollect.
	/// </summary>
	private void SetReadyToCollect(bool ready)
	{
		if (ready && OnReadyToCollect != null)
		{
			OnReadyToCollect();
		}
		ReadyToCollect = ready;
	}

	/// <summary>
	/// Both collect paths end here: the whole object is hidden and the HUD-tween-complete event
	/// carries the item id.
	/// </summary>
	private void OnReachHudReadout(object data)
	{
		Collected = true;
		this.ReadyToCollect = true;
		gameObject.SetActive(false);
		
		SparkleEffect.Stop();
		
		SVDoober.RaiseDooberToHUDTweenComplete(ProtoItem.id);
	}

	private void SpawnFlyOffText()
	{
		string flyOffText;

		// xp and mastery show "+" and the amount before the item name, e.g. 50 gives "+50 "
		// followed by the name; other items use a localized template with the count and the item's
		// "<id>_name" key.
		if (ProtoItem.id == "xp" || ProtoItem.id == "mastery")
		{
			flyOffText = "+" + WellezoConvert.ToStringInvariant(_amount) + " " + Item.GetItemName();
		}
		else
		{
			flyOffText = ZLoc.T2("App", "doober_positive", "count", _amount, "thing", ZLoc.TK("Item", ProtoItem.id + "_name", "", _amount));
		}

		// Parented to this object's parent, so hiding this object later does not hide the text.
		SVFlyOffTextManager.Instance.SpawnText(flyOffText, Icon.transform.position, 1.5f, 0.0f, transform.parent);
	}

	private void CollectReward()
	{
		if (Collecting)
		{
			return;
		}
		Collecting = true;
		
		if (!IsPrizeBox) 
		{
			// HUDCamera position based
			Vector3 target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, SVUIManager.Instance.HudCamera.nearClipPlane));
			if (DooberTarget != null)
			{
				// The target's world position is projected to viewport space by the current UI
				// camera, then back to world space by the HUD camera, so the reward flies to where
				// that target appears on screen.
				target = UICamera.currentCamera.WorldToViewportPoint(DooberTarget.transform.position);
				target.z = SVUIManager.Instance.HudCamera.nearClipPlane;
				target = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(target);
			}
			
			SVSoundManager.Instance.PlaySoundEvent("sndUIDooberCollect", null);
			ZTween.Sequence tween = ZTween.CreateSequence(true);
			// A 0.6s pause, then a 0.5s flight ending in OnReachHudReadout; the fly-off text
			// spawns at once, not after the flight.
			tween.WaitFor(0.6f);
			tween.MoveTo(_animTransform.gameObject, target, 0.5f, ZTween.Ease.EaseInQuad, 0.0f, OnReachHudReadout);
			SpawnFlyOffText();
		}
		else
		{
	        float effectLifetime = TransitionEffect.startLifetime;
	        // The box hides at a quarter of the particle lifetime and the collect finishes at the
	        // full lifetime, e.g. a lifetime of 2s hides it at 0.5s and finishes at 2s.
	        float prizeBoxHideDelay = effectLifetime * 0.25f;
	        TransitionEffect.gameObject.SetActive(true);
	        TransitionEffect.Play();
	        StartCoroutine(DelayedPrizeBoxHide(prizeBoxHideDelay));
            StartCoroutine(DelayedTransitionEffect(effectLifetime));
		}

        // Currency is added when the reward is tapped, before either animation or the prize reveal
        // ends.
        if(_grantReward)
		{
			InventoryHelper.Currency.Add(ProtoItem.id, _amount, "thankyou_gift", false);
        }
		SVDoober.RaiseDooberCollected(this.ProtoItem.id);
	}

    private IEnumerator DelayedTransitionEffect(float wait)
    {
        yield return new WaitForSeconds(wait);
        OnReachHudReadout(null);
    }

    private IEnumerator DelayedPrizeBoxHide(float wait)
    {
        yield return new WaitForSeconds(wait);
        // Clears the boost visuals and hides the icon so that only the revealed prizes remain.
        BoostSwitch.SetState(String.Empty);
        Icon.gameObject.SetActive(false);
        ProtoPrizeBox prizeBox = SVProtoDatabase.GetDataByTypeAndId<ProtoPrizeBox>(Item.prizeBoxId);
        List<KeyValuePair<string, int>> prizeBoxRewards = PrizeBoxUtilities.PeekNonStackedNextPrizes(prizeBox);
        int rewardCount = prizeBoxRewards.Count;
        // At most two of the upcoming prizes are shown.
        if(rewardCount > 2)
        {
            rewardCount = 2;
        }
        Vector3 dooberPosition = _animTransform.localPosition;
        if(CollectDialog != null)
        {
            int maxRewards = CollectDialog.GetMaxRewards();
            GameObject holder = CollectDialog.GetPlacement(maxRewards);
            // With two rewards the slots start one past maxRewards, otherwise at maxRewards, then
            // step by one, e.g. maxRewards 3 with two rewards uses spots 4 and 5; each reward
            // starts 0.2s after the last, from the doober's position.
            int offset = (rewardCount == 2 ? 1 : 0);
            float delay = 0f;
            for (int i = 0; i < rewardCount; i++)
            {
                KeyValuePair<string, int> reward = prizeBoxRewards[i];
                Vector3 position = CollectDialog.GetSpot(holder, maxRewards + offset);
                CollectDialog.CreateAndAddReward(holder, reward.Key, reward.Value, position, delay, dooberPosition, true);
                CollectDialog.RemoveReward(this);
                offset++;
                delay += 0.2f;
            }
        }
    }
}
