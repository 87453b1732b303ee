using System.Collections.Generic;

using UnityEngine;

public class GenericCollectDialog : MonoBehaviour
{
  public UILabel Title;
  public GameObject RewardGroup, RewardCell;

  public SVLocLabel CollectLabel;
  public SVLocLabel OpenLabel;
  public SVDialog MyDialog;

  public Animation Anim;

  public bool spanVignette = true;

  bool _isCollecting;
  GameObject _dialogToClose;
  System.Action _onComplete;
  bool _isSetup = false;
  bool _isClosed = false;

  List<GenericCollectReward> _rewardControllers;

  // Rewards to show, item name to amount.
  public Dictionary<string, int> Rewards;
  public GameObject giftbox;

  void Awake()
  {
    MyDialog.AnimateOnOpen = true;
    MyDialog.AnimateOnClose = true;
  }

  // Use this for initialization
  void Start()
  {
    // Each change made here (HUD disperse, vignette push) is undone in OnDestroy. spanVignette
    // must not change in between, or the push and pop calls become unbalanced.
    HUDTween.RaiseTween( HUDTweenType.disperse );

    if (this.spanVignette)
    {
      Vignette.PushState(this.gameObject);
    }
    
    SVUIManager.Instance.AddFullScreenCollider(MyDialog);
  }

  void OnDestroy()
  {
    HUDTween.RaiseReset( HUDTweenType.disperse );
    
    if (this.spanVignette)
    {
      Vignette.PopState(this.gameObject);
    }
  }

  public void SetupGiftBox( System.Action onComplete )
  {
    _onComplete = onComplete;
    giftbox.SetActive( true );
  }

  /// <summary>
  /// Setup runs with the callback stored by SetupGiftBox. The optional dialog and grant arguments
  /// take their defaults.
  /// </summary>
  public void GiftBoxTapped()
  {
    giftbox.SetActive( false );
    Setup( _onComplete );
  }

  // Passing the null object for dialogToClose will result in THIS object being closed
  // Passing a gameobject for dialogToClose will close the specified object instead
  // The rewards are created with the given grantReward setting
  public void Setup(System.Action onComplete, GameObject dialogToClose = null, bool grantReward = true)
  {
    _onComplete = onComplete;
    // A null dialogToClose means this dialog's own object is closed when collection finishes.
    _dialogToClose = (dialogToClose == null) ? this.MyDialog.gameObject : dialogToClose;
    _isCollecting = false;
    _isClosed = false;
    if (CollectLabel != null) CollectLabel.gameObject.SetActive(false);
    if (OpenLabel != null) OpenLabel.gameObject.SetActive(false);

    // Call special destroy logic and remove the preview items.
    UIHelper.DestroyPlaceholders(gameObject);

    // Rewards must be non-null here, or this throws.
    _rewardControllers = new List<GenericCollectReward>(Rewards.Count);

    // Only a static amount of places is laid out: 7 for an odd count of rewards, 8 for an even one
    if (RewardGroup != null && Rewards.Count > 0)
    {
      // The layout child is picked by reward count parity: 7 for an odd count and 8 for an even
      // one. Only that many rewards are placed; for example, 9 rewards use layout 7 and show 7.
      int maxRewards = (Rewards.Count % 2 != 0) ? 7 : 8;

      GameObject placement = UIHelper.GetChildByNumber(RewardGroup, maxRewards); // I have to know total possible rewards

      if (placement != null)
      {
        placement.SetActive(true);

        int counter = 0;

        var targetLocations = new List<Vector3>(0);
        for (counter = 0; counter < Rewards.Count && counter < maxRewards; counter++)
        {
          GameObject spot = UIHelper.GetChildByNumber(placement, counter + 1);
          // A missing spot child falls back to the placement origin.
          Vector3 targetLocation = Vector3.zero;
          if (spot != null)
            targetLocation = spot.transform.localPosition;

          targetLocations.Add(targetLocation);
        }

        // Sort the target locations by X
        targetLocations.Sort(delegate( Vector3 a, Vector3 b )
                             {
                               return a.x.CompareTo(b.x);
                             });

        counter = 0;

        foreach (KeyValuePair<string, int> pair in Rewards)
        {
          string ident = pair.Key;

          // Create and add the reward, passing it the target location which was precalculated from above
          this.CreateAndAddReward(
            placement,  // the GO that was retrieved from UIHelper.GetChildByNumber()
            ident,      // Name of the item
            pair.Value, // Amount of the item granted
            targetLocations[counter], // Destination
            counter * 0.2f,           // Delay
            grantReward:grantReward);

          // Stops once maxRewards rewards are placed, keeping the index inside targetLocations.
          if (++counter >= maxRewards)
            break;
        }
      }
    }

    _isSetup = true;
  }

  void Update()
  {
    // Labels are driven every frame: Open shows until Setup has run.
    if (OpenLabel != null) OpenLabel.gameObject.SetActive(!_isSetup);
    if (!_isSetup)
    {
      if (CollectLabel != null) CollectLabel.gameObject.SetActive(false);
      return;
    }

    if (_isCollecting)
    {
      bool isDone = true;
      foreach(var reward in _rewardControllers)
      {
        // Any reward that is still a prize box keeps the dialog open, even after the others are
        // collected.
        if (reward.IsPrizeBox) // Can't close if any prize boxes exist in the collected objects
        {
          isDone = false;
          break;
        }
        if (!reward.Collected)
        {
          isDone = false;
          break;
        }
      }
      // With an empty reward list, both checks pass at once, so the dialog moves straight to
      // collecting and then closes.
      if (isDone && !_isClosed)
      {
        _isClosed = true;
        if (CollectLabel != null) CollectLabel.gameObject.SetActive(false);
        // This runs once per Setup, even while the object stays alive.
        SVUIManager.Instance.CloseDialog(_dialogToClose, addingBack: false);

        if (_onComplete != null)
        {
          _onComplete();
        }
      }
    }
    else
    {
      bool isReadyToCollect = true;
      foreach(var reward in _rewardControllers)
      {
        if (! reward.ReadyToCollect)
        {
          isReadyToCollect = false;
          break;
        }
      }

      if (isReadyToCollect)
      {
        _isCollecting = true;
        if (CollectLabel != null) CollectLabel.gameObject.SetActive(true);
      }
    }

    if (Anim != null && !Anim.isPlaying)
      Anim.Play( "FarmSceneCollect_Idle" );
  }

  /// <summary>
  /// Uses the item's own doober prefab when it loads, and otherwise falls back to RewardCell. The
  /// instantiated prefab must carry GenericCollectReward.
  /// </summary>
  public void CreateAndAddReward(GameObject placement, string itemName, int amount, Vector3 target, float delay, Vector3 startVector = new Vector3(), bool grantReward = true)
  {
    GameObject goRewardCell = RewardCell;
    ItemManager itemManager = ItemManager.Instance;
    if (itemManager != null)
    {
      ProtoInventoryItem prtiitemItem = itemManager.GetItem(itemName);
      if (prtiitemItem != null)
      {
        if (prtiitemItem.poiDooberPrefab != null)
        {
          GameObject goRewardCellPrefab = SVAssetManager.Load<GameObject>(prtiitemItem.poiDooberPrefab);
          if (goRewardCellPrefab != null)
          {
            goRewardCell = goRewardCellPrefab;
          }
        }
      }
    }

    GameObject go = (GameObject)GameObject.Instantiate(goRewardCell);
    go.transform.parent = placement.transform;
    // Each reward starts at the placement origin. It is moved toward target by its own Setup.
    go.transform.localPosition = Vector3.zero;
    go.transform.localScale = Vector3.one;

    GenericCollectReward reward = go.GetComponent<GenericCollectReward>();
    reward.CollectDialog = this;
    reward.Setup( itemName, amount, target, delay, grantReward:grantReward );

    _rewardControllers.Add( reward );
  }

  public bool RemoveReward( GenericCollectReward reward )
  {
    return _rewardControllers.Remove( reward );
  }

  public int GetMaxRewards()
  {
    // The same parity rule, extended to 15 or 16 for more than 8 rewards. For example, 10 rewards
    // give 16.
    return Rewards.Count > 8 ? ( ( Rewards.Count % 2 != 0 ) ? 15 : 16 ) : ( ( Rewards.Count % 2 != 0 ) ? 7 : 8 );
  }

  public GameObject GetPlacement( int maxRewards )
  {
    var placement = UIHelper.GetChildByNumber(RewardGroup, maxRewards); // I have to know total possible rewards
    return placement;
  }

  public Vector3 GetSpot( GameObject placement, int which )
  {
    // Spot indices are zero-based here, while child numbering starts at 1.
    GameObject spot = UIHelper.GetChildByNumber(placement, which + 1);
    var spotPosition = Vector3.zero;

    if (spot != null)
      spotPosition = spot.transform.localPosition;
    return spotPosition;
  }
}
