/*
 * HUD counter that shows the combined amount of the special-cost currencies named by
 * GameProtoDatabase. Awake finds the lowest unlock level among those items and shows the display
 * only once the player reaches it, checking again on every level-up. It registers with the current
 * SVHud while enabled and active, and unregisters when disabled or destroyed. SetDisplayAmount
 * keeps one amount per currency, sums them and tweens the label to the new total over half a
 * second. SetExpanded swaps this object for an expanded variant.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using System;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public class HudDPDisplay : MonoBehaviour, ISVHudResourceDisplay
{
    string[] ResourceNames;
    int _minLevel;

    public GameObject DooberAnchor;
    public UILabel AmountLabel;

    public GameObject DPExpanded;

    private SVHud svHud;

    ZTween.Sequence FinishTweener = ZTween.CreateSequence(true);

    /// <summary>
    /// Unity methods
    /// </summary>
    void Awake()
    {
        // Starting at 99 means that if no currency item is found, the display stays hidden until
        // level 99. For example, items unlocking at 12 and 8 give 8.
        _minLevel = 99;
        ResourceNames = GameProtoDatabase.GetSpecialCostCurrencyNames();
        for (int i = 0; i < ResourceNames.Length; ++i)
        {
            ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(ResourceNames[i]);
            if (item != null)
            {
                _minLevel = Mathf.Min(_minLevel, item.levelUnlock);
            }
        }

        SVLevelManager.LevelUp += OnLevelUp;

        // SetExpanded(false) then applies the same unlock check to the collider as well.
        gameObject.SetActive(Unlocked);
        SetExpanded(false);
    }

    void Start()
    {
        if (SVUIManager.Instance != null &&
            SVUIManager.Instance.CurrentHud != null)
        {
            svHud = SVUIManager.Instance.CurrentHud.GetComponent<SVHud>();  // Caching in a class field directly fails sometimes if the object we're looking for isn't correctly initialized.
            AddToHud();
        }
    }

    bool Unlocked
    {
        get
        {
            return SVLevelManager.Instance.Level >= _minLevel;
        }
    }

    void OnEnable()
    {
        AddToHud();
    }

    private void AddToHud()
    {
        // Registers only when enabled, active in the hierarchy and svHud is set. OnEnable runs
        // before Start has set svHud, which is why Start calls this again.
        if ((enabled) && (gameObject.activeInHierarchy) && (svHud != null))
        {
            svHud.AddHudResourceDisplay(this);
        }
    }

    void OnDisable()
    {
        RemoveFromHud();
    }

    private void RemoveFromHud()
    {
        if (svHud != null)
        {
            svHud.RemoveHudResourceDisplay(this);
        }
    }

    void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        gameObject.SetActive(Unlocked);
        // Re-applies the current expanded state so the expanded panel and the collider follow the
        // new unlock result.
        SetExpanded(_expanded);
    }

    void OnDestroy()
    {
        SVLevelManager.LevelUp -= OnLevelUp;
        RemoveFromHud();
    }

    private bool _expanded = false;
    public void SetExpanded(bool expanded)
    {
        // Without an expanded object nothing changes, not even _expanded.
        if (DPExpanded == null) { return; }

        _expanded = expanded;
        if (_expanded)
        {
            DPExpanded.SetActive(Unlocked);
            // While expanded, this compact object is hidden, and the expanded one is shown only if
            // unlocked.
            gameObject.SetActive(false);
        }
        else
        {
            DPExpanded.SetActive(false);
            gameObject.SetActive(Unlocked);

            Collider c = GetComponent<Collider>();
            if (c != null)
            {
                c.enabled = Unlocked;
            }
        }
    }

    /// <summary>
    /// Amount holds one value per entry in ResourceNames, at the same index. TotalAmount is the
    /// label's current tweened value, and FinishTweenAmount is the final sum the label is set to
    /// when the tween completes.
    /// </summary>
    private int[] Amount;
    private int TotalAmount;
    private int FinishTweenAmount;

    public int tweenedAmount
    {
        get
        {
            return TotalAmount;
        }

        set
        {
            TotalAmount = value;
            AmountLabel.text = TotalAmount.ToStringInvariant();
        }
    }

    private void FinishTween(object data)
    {
        // Setting the exact sum at the end means truncation of the eased values cannot leave the
        // label short of the total.
        tweenedAmount = FinishTweenAmount;
    }

    public virtual void SetDisplayAmount(string resource, int totalAmount, int deltaAmount)
    {
        // A negative total means "use the amount already stored for this resource", or 0 if none
        // is stored, as the base. For example, stored 40 and delta 5 give 45. A non-negative total
        // is used as given, plus delta.
        if (totalAmount < 0)
        {
            totalAmount = 0;
            if (Amount != null)
            {
                for (int i = 0; i < ResourceNames.Length; i++)
                {
                    if (ResourceNames[i] == resource && Amount.Length > i) { totalAmount = Amount[i]; }
                }
            }
        }

        SetDisplayAmount(resource, totalAmount + deltaAmount);
    }

    public bool SetDisplayAmount(string resourceName, int changedAmount)
    {
        // Before Awake fills ResourceNames there is nothing to match, so this reports not found.
        if (ResourceNames == null)
        {
            return false;
        }

        if (Amount == null)
        {
            Amount = new int[ResourceNames.Length];
        }

        bool found = false;
        int backupTotalAmount = 0;
        for (int i = 0; i < ResourceNames.Length; i++)
        {
            if (ResourceNames[i] == resourceName)
            {
                // Every matching name is updated, and the sum covers all currencies. For example,
                // amounts [10, 5] with the first set to 20 give a total of 25.
                Amount[i] = changedAmount;
                found = true;
            }

            backupTotalAmount += Amount[i];
        }

        if (found)
        {
            // Dropping any running tween makes the new one start from the label's current value,
            // read through tweenedAmount.
            FinishTweener.Reset();

            FinishTweenAmount = backupTotalAmount;
            ((ZTween.SequenceGroupInterface)FinishTweener).Custom(
                gameObject, (float)backupTotalAmount,
                0.5f,
                (GameObject go, object to) => { return (float)tweenedAmount; },
                (GameObject go, object from, object to, ZTween.EaseFunction ease, float ratio) =>
                {
                    // Unity's null comparison is true for a destroyed component, so a tween that
                    // outlives the display skips the label update.
                    if (this != null)
                    {
                        float fromValue = (float)from;
                        float toValue = (float)to;
                        // The eased value between the start and the target at this ratio is
                        // truncated to an int.
                        tweenedAmount = (int)ease.Invoke(fromValue, toValue, ratio);
                    }
                },
                ZTween.Ease.Linear,
                0.0f,
                FinishTween,
                null
            );
        }

        return found;
    }

    public virtual bool DisplaysResource(string resourceName)
    {
        if (ResourceNames == null)
        {
            return false;
        }

        // A resource belongs to this display only if its name is in ResourceNames.
        return Array.IndexOf(ResourceNames, resourceName) >= 0;
    }

    public GameObject GetDooberAnchor()
    {
        return DooberAnchor;
    }

    public bool IsNotOnHUD()
    {
        // This display always reports that it is on the HUD.
        return false;
    }
}
