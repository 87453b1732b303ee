/*
 * Holds the per-event runtime data that an event type manager and its states share: identity,
 * proto data, time window, requirements, gem tabs and bonus quest manager. Subclasses supply the
 * machine and the blob save and restore pair.
 */
using System.Collections.Generic;
using UnityEngine;
using Wellezo;

public abstract class EventTypeV2Context : IEventTypeV2Context
{
    public string ID { get; set; }
    public EventTypeV2Manager manager { get; set; }
    public ProtoEventV2 ProtoEventV2 { get; set; }
    public long StartTimestamp { get; set; }
    public long EndTimestamp { get; set; }
    public abstract object Machine { get; set; }
    public ProtoExpression Requirements { get; set; }
    public ProtoEventV2GemTab[] GemTabs { get; set; }
    public EventV2BonusQuestManager BonusQuestManager { get; set; }

    /// <summary>
    /// False when the proto data or the level manager is missing. Otherwise the event is unlocked
    /// once the player level reaches levelUnlock, e.g. level 10 with levelUnlock 10 gives true.
    /// </summary>
    public bool isUnlockedByLevel()
    {
        if (ProtoEventV2 == null || SVLevelManager.Instance == null)
        {
            return false;
        }
        return SVLevelManager.Instance.Level >= ProtoEventV2.levelUnlock;
    }

    public abstract BlobSaveDictionary GetBlobDataToSave();
    public abstract void RestoreFromBlobData(Dictionary<string, object> savedData);

    public bool HasBonusQuests()
    {
        return BonusQuestManager != null && BonusQuestManager.HasBonusQuests;
    }

    public virtual string GetStatsGenus()
    {
        return ID;
    }

}
