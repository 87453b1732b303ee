/*
 * Runs a timed construction stage that completes once its start time plus the building's
 * constructionTimeSeconds has passed, unless the player pays to rush it. Setup takes the building
 * record and configures the FastFinish prompt with the hard currency and the acceleration cost.
 * OnActivated stamps the start time and hooks the pick and callbacks, then schedules a local
 * notification keyed by the building id. Save and Load persist only startTime.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeConstructionStage : ConstructionStage
{
    [SerializeField] public FastFinish _fastFinish;

    public FastFinish FastFinish { get { return _fastFinish; } set { _fastFinish = value; } }
    /// <summary>
    /// EndTime is 0 until Setup has supplied the building record.
    /// </summary>
    public long EndTime { get { return _protoData != null ? startTime + _protoData.constructionTimeSeconds : 0; } }

    protected override string saveName { get { return "time"; } }

    private IProtoMultiStageBuilding _protoData;
    private string _buildingId;
    private long startTime;

    public delegate void FastFinishHandler(string currency, int amount, string itemId, int remainingSeconds);
    public static event FastFinishHandler OnFastFinish;

    private static void RaiseFastFinish(string currency, int amount, string itemId, int remainingSeconds)
    {
        if (OnFastFinish != null)
        {
            OnFastFinish(currency, amount, itemId, remainingSeconds);
        }
    }

    public override void Setup(IProtoMultiStageBuilding protoData)
    {
        _protoData = protoData;
        _buildingId = (protoData as ProtoData).id;
        Dictionary<string, object> itemNameData = new Dictionary<string, object>();
        itemNameData["itemName"] = (protoData as ProtoData).GetItemNameToken(int.MinValue);
        string itemName = (protoData as ProtoData).GetItemName();
        // The rush prompt is priced in the HardCostCurrency setting at the building's
        // constructionAccelerationCashCost.
        _fastFinish.Setup("FastFinish_Constructing", (string)SVProtoDatabase.GetSetting("HardCostCurrency"), protoData.constructionAccelerationCashCost, itemNameData, null, itemName, false);
    }

    public override void OnInteract()
    {
        ShowPayToRushDialog();
    }

    public override void Save(Dictionary<string, object> data)
    {
        base.Save(data);
        // The base state is saved first, then startTime is written into the dictionary that
        // GetData returns.
        data = GetData(data);
        data["startTime"] = startTime;
    }

    public override void Load(Dictionary<string, object> data)
    {
        base.Load(data);
        data = GetData(data);
        // If no saved startTime is present, the current value is kept.
        startTime = data.GetOrDefault("startTime", startTime);
    }

    protected override void ActiveUpdate()
    {
        _fastFinish.CustomUpdate();
        // The stage completes as soon as no seconds remain until EndTime.
        if (SVTime.SecondsUntil(EndTime) <= 0)
        {
            CompleteStage();
        }
    }

    protected override void OnActivated()
    {
        // Something weird happening where start time hasn't been set and
        // the user is instantly having the stage complete before they
        // can see it and pay to rush it. Quick fix :\
        if (startTime <= 0)
        {
            startTime = SVTime.CurrentUnix();
        }

        FastFinish ff = _fastFinish;
        ff.SetupPick(transform, "currency_quicksand.psd", ShowPayToRushDialog, null, FastFinish.FastFinishType.CONSTRUCTION);
        ff.IsIdle = IsInIdle;
        ff.GetTime = GetTime;
        SetLocalNotif();
    }

    private void ShowPayToRushDialog()
    {
        _fastFinish.OnFastFinish = OnPayToRush;
        _fastFinish.SetupFastFinishType(FastFinish.FastFinishType.CONSTRUCTION);
        _fastFinish.ShowFastFinishPrompt("UIPrefabFolder/PickWindowFastFinish");
    }

    private void OnPayToRush(int remainingSeconds, int totalSeconds, int finishCost)
    {
        RaiseFastFinish((string)SVProtoDatabase.GetSetting("HardCostCurrency"), finishCost, _buildingId, remainingSeconds);
        // Paying to rush sets _skipSubsequentStages and cancels the pending notification before
        // completing the stage.
        _skipSubsequentStages = true;
        CancelLocalNotif();
        CompleteStage();
    }

    private void SetLocalNotif()
    {
        // Adding and removing use the same instance id, so cancelling first keeps a single pending
        // notification per building.
        CancelLocalNotif();
        if (_protoData.constructionTimeSeconds > 0)
        {
            string buildingId = ((ProtoData)_protoData).id;
            string notifInstanceId = "building_ready_" + buildingId;
            LocalNotificationManager.Instance.AddBatchedNotification(
                LocalNotifBatch.NotifBatchId.building_ready,
                0,
                notifInstanceId,
                buildingId,
                EndTime);
        }
    }

    private void CancelLocalNotif()
    {
        string buildingId = ((ProtoData)_protoData).id;
        string notifInstanceId = "building_ready_" + buildingId;
        LocalNotificationManager.Instance.RemoveBatchedNotification(LocalNotifBatch.NotifBatchId.building_ready, 0, notifInstanceId);
    }

    /// <summary>
    /// These out-parameter callbacks are handed to FastFinish so it can query the stage's idle
    /// state and timing.
    /// </summary>
    private void IsInIdle(out bool isIdle)
    {
        isIdle = !IsActive;
    }

    private void GetTime(out int duration, out long endTime)
    {
        duration = _protoData.constructionTimeSeconds;
        endTime = startTime + duration;
    }
}
