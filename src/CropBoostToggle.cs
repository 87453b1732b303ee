/*
 * Adapts the boost toggle to a crop: it finds a crop stage on itself or a parent, matches boosts
 * by the crop id rather than the data id, rescans boosts when the stage's wait starts and clears
 * the tracked boosts on harvest. The crop stage is resolved before base.Start, so GetTargetId
 * already has it during the base class's initial scan.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Class to handle special case for harvesting boost visual controller.
/// </summary>
public class CropBoostToggle : BoostToggle
{
    private GenericCropStage _cropStage;

    #region startup

    protected override void Start()
    {
        _cropStage = GetComponent<GenericCropStage>();

        if (_cropStage == null)
        {
            _cropStage = NGUITools.FindInParents<GenericCropStage>(transform);
        }

        if (_cropStage != null)
        {
            _cropStage.MyCollect += OnCropHarvested;
            _cropStage.MyObjectWaitStarted += OnCropStarted;
        }

        base.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_cropStage != null)
        {
            _cropStage.MyCollect -= OnCropHarvested;
            _cropStage.MyObjectWaitStarted -= OnCropStarted;
        }
    }

    #endregion startup

    #region overrides
    public override string GetTargetId()
    {
        return _cropStage != null ? _cropStage.GetCropId() : null;
    }

    void OnCropStarted(GenericCropStage stage, string itemId)
    {
        InitializeBoosts();
    }

    void OnCropHarvested(string itemId, Dictionary<string, int>lootItems)
    {
        // Harvest empties the set without waiting for expiry events; after 100 ms
        // FindAndTriggerExpire shows the expired group and UpdateMode, finding no boosts, settles
        // on OFF.
        _activeBoosts.Clear();
        //schedule a short delay to give boost time to remove and timer to stop
        SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(100, FindAndTriggerExpire);
    }

    #endregion overrides

    void FindAndTriggerExpire()
    {
        FindControllers();
        TriggerJustExpired();
        UpdateMode();
    }
}
