/*
 * Base record for the EventV2 types, derived from ProtoData and extended by the Connect4, co-op,
 * crafting and leaderboard event records. It holds shared schedule data as start and end
 * expressions, requirements, an unlock level, gem tabs, quest ids, bonus quests, an experiment
 * reference and temporary buildings. Dialog names are virtual properties numbered 100–104, so
 * subclasses can override them and keep the same member numbers.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xED, typeof(ProtoData))]
public class ProtoEventV2 : ProtoData {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public ProtoEventV2State state;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public ProtoExpression startTimestamp;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public ProtoExpression endTimestamp;
    [ProtoBuf.ProtoMember(5, IsRequired = false)]
    public ProtoExpression requirements;
    /// <summary>
    /// The unset default of 0 lies outside the 1–1000 range, so the validator expects levelUnlock
    /// to be given.
    /// </summary>
    [IntRangeValidator(1, 1000)]
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public int levelUnlock;
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public ProtoEventV2GemTab[] gemTabs;
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public string introFTUEQuestId;
    [ProtoBuf.ProtoMember(9, IsRequired = false)]
    public string endFTUEQuestId;
    [ProtoBuf.ProtoMember(10, IsRequired = false)]
    public ProtoEventV2BonusQuest[] bonusQuests;
    [ProtoIdReferenceValidator(typeof(ProtoEosExperiment), false, null)]
    [ProtoBuf.ProtoMember(11, IsRequired = false)]
    public string experiment;
    [ProtoBuf.ProtoMember(12, IsRequired = false)]
    public ProtoEventV2TempBuilding[] tempBuildings;

    public string firstBonusQuestId {
        get {
            // Returns null when bonusQuests is null or empty; otherwise the questId of element 0,
            // which must not itself be null.
            if (bonusQuests != null && 0 < bonusQuests.Length) return bonusQuests[0].questId;
            return null;
        }
    }
    [ProtoUIPrefabValidator(false, typeof(EventV2_GEM_MainViewModel))]
    [ProtoBuf.ProtoMember(100, IsRequired = false)]
    public virtual string GemDialog { get; set; }
    [ProtoBuf.ProtoMember(101, IsRequired = false)]
    public virtual string RewardDialog { get; set; }
    [ProtoUIPrefabValidator(false, typeof(ItemsCleanedUpViewModel))]
    [ProtoBuf.ProtoMember(102, IsRequired = false)]
    public virtual string CleanupDialog { get; set; }
    [ProtoBuf.ProtoMember(103, IsRequired = false)]
    public virtual string BonusRewardDialog { get; set; }
    [ProtoBuf.ProtoMember(104, IsRequired = false)]
    public virtual string BonusQuestProgressPanel { get; set; }
}
