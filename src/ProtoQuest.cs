/*
 * Holds one quest's design data and, on the same object, the mutable state a running quest
 * carries. Serialized members describe requirements, tasks, rewards, reward groups, dialogs and
 * timing expressions. Members without ProtoMember, such as runtimeState, runtimeStartTime, spawns
 * and the action sequences, are never serialized and hold only what code assigns. The timing
 * methods read SVTime.CurrentUnix and share GetEndTime, which merges durationSeconds, counted from
 * runtimeStartTime, with finishBy; startAfter and startBy enter only timeValid. ProtoQuestReward
 * links to ProtoQuestGroup by a groupId that matches a group's id.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using ProtoBuf.Meta;

/// <summary>
/// Data store for ProtoQuestData.
/// </summary>
[ProtoContract]
[ProtoQuestValidator]
public class ProtoQuest
    : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public bool visible;

    [ProtoMember(3, IsRequired = false)]
    public ProtoExpression requirements;

    /// <summary>
    /// Validated as a reference to another ProtoQuest id.
    /// </summary>
    [ProtoIdReferenceValidator(typeof(ProtoQuest), false)]
    [ProtoMember(4, IsRequired = false)]
    public string spawnsFrom;

    [ProtoMember(5, IsRequired = false)]
    public string questLine;

    [ProtoMember(8, IsRequired = false)]
    public int durationSeconds;

    [ProtoMember(9, IsRequired = false)]
    public ProtoExpression startAfter;

    [ProtoMember(10, IsRequired = false)]
    public ProtoExpression startBy;

    [ProtoMember(11, IsRequired = false)]
    public ProtoExpression finishBy;

    /// <summary>
    /// A task counts as done once its runtimeProgress reaches its amount, as AreTasksComplete
    /// checks.
    /// </summary>
    [ProtoMember(12, IsRequired = false)]
    public ProtoQuestTask[] tasks;

    [ProtoMember(14, IsRequired = false)]
    public bool showIntroDialog;
    
    [ProtoMember(15, IsRequired = false)]
    [ResourcePathValidator] 
    public string introDialog;
    
    [ProtoMember(16, IsRequired = false)]
    [ResourcePathValidator]
    public string progressDialog;
    
    [ProtoMember(17, IsRequired = false)]
    [ResourcePathValidator]
    public string completeDialog;

    [ProtoMember(18, IsRequired = false)]
    [ResourcePathValidator]
    public string expiringDialog;

    [ProtoMember(19, IsRequired = false)]
    [ResourcePathValidator]
    public string expiredDialog;

    [ProtoMember(23, IsRequired = false)]
    [IconReferenceValidator]
    public string questIcon;

    [ProtoMember(25, IsRequired = false)]
    public string giverName;

    [ProtoMember(26, IsRequired = false)]
    public bool autoStart;

    [ProtoMember(27, IsRequired = false)]
    public bool autoSpawn;

    [ProtoMember(28, IsRequired = false)]
    public SVProtoAction[] onStartActions;

    [ProtoMember(29, IsRequired = false)]
    public SVProtoAction[] onCompleteActions;

    [ProtoMember(30, IsRequired = false)]
    public bool autoComplete;

    [ProtoMember(31, IsRequired = false)]
    public string giverIntroAnimation;

    [ProtoMember(32, IsRequired = false)]
    public string giverProgressAnimation;

    [ProtoMember(33, IsRequired = false)]
    public string giverCompletionAnimation;

    [ProtoMember(34, IsRequired = false)] public string completeSoundId;

    [ProtoMember(35, IsRequired = false)]
    public ProtoQuestReward[] rewards;

    /// <summary>
    /// spawns, questLineRewards, questLineIndex and questLineCount lack ProtoMember, so a
    /// deserialized quest starts with them null or 0.
    /// </summary>
    public List<ProtoQuest> spawns;
    public Dictionary<string, int> questLineRewards;
    public int questLineIndex;
    public int questLineCount;

    [IconReferenceValidator]
    [ProtoMember(37, IsRequired = false)]
    public string timerIcon;

    [ProtoMember(38, IsRequired = false)]
    [IconReferenceValidator]
    public string questLogCellBackground;

    [ProtoMember(39, IsRequired = false)]
    public ProtoQuestGroup[] rewardGroups;

    [ProtoMember(41, IsRequired = false)]
    public ProtoExpression showInUI;

    [ProtoMember(42, IsRequired = false)]
    public bool showQuestHudTimer;

    [ProtoMember(43, IsRequired = false)]
    public bool autoPopExpiring;

    [ProtoMember(44, IsRequired = false)]
    public bool autoPopExpired;

    [ProtoMember(45, IsRequired = false)]
    public bool inheritStartTime;

    [ProtoMember(46, IsRequired = false)]
    public float questLogCellBGScaleOverride;

    [ProtoMember(47, IsRequired = false)]
    public bool isFTUE;

    [ProtoMember(48, IsRequired = false)]
    public bool invisibleAutoComplete;

    [ProtoMember(49, IsRequired = false)]
    public bool expireSilently;

    [ProtoMember(50, IsRequired = false)]
    public bool markCompleteOnExpire;

    [ProtoMember(51, IsRequired = false)]
    public int logPriority;

    [ProtoMember(52, IsRequired = false)]
    public string rewardIconOverride;

    [ProtoMember(53, IsRequired = false)]
    public string rewardTextOverride;

    [ProtoMember(54, IsRequired = false)]
    public bool resetTimerOnFirstSight;

    [ProtoMember(55, IsRequired = false)]
    public bool showAfterCompleteUntilExpire;

    [ProtoMember(56, IsRequired = false)]
    public bool isStoryMoment;

    #region Runtime Data

    public ProtoQuestState runtimeState;
      
    /// <summary>
    /// A runtimeStartTime of 0 means not started: GetEndTime, finished and timeValid all test for 0
    /// before using it.
    /// </summary>
    public long runtimeStartTime;
    public long visibleTime;
    public bool logOpenedSinceActivation;

    public List<string> childQuests;

    /// <summary>
    /// Though they sit in the runtime region, questLogCellPrefab, consumeTaskItems and
    /// autoCompleteExpression carry ProtoMember tags and are serialized like the design fields.
    /// </summary>
    [ProtoMember(57, IsRequired = false)]
    public string questLogCellPrefab;

    [ProtoMember(58, IsRequired = false)]
    public bool consumeTaskItems;

    [ProtoMember(59, IsRequired = false)]
    public ProtoExpression autoCompleteExpression;

    /// <summary>
    /// lastGrantedRewards, isDynamic and the two action sequences have no tag and are not
    /// serialized.
    /// </summary>
    public List<KeyValuePair<string, int>> lastGrantedRewards;

    public bool isDynamic;

    public SVActionSequence onStartActionSequence;
    public SVActionSequence onCompleteActionSequence;

    #endregion Runtime Data

    public ProtoQuest()
    {
        // Starts the arrays empty rather than null, so the reward lookups can loop over a freshly
        // built quest; both action sequences start null.
        this.tasks = new ProtoQuestTask[0];
        this.rewards = new ProtoQuestReward[0];
        this.rewardGroups = new ProtoQuestGroup[0];
        this.onStartActionSequence = null;
        this.onCompleteActionSequence = null;
    }

    public override string ToString()
    {
        // Joins id, runtimeState and runtimeStartTime with " : ". A quest never started ends in ":
        // 0".
        return string.Format("{0} : {1} : {2}", this.id, this.runtimeState, this.runtimeStartTime);
    }

    public ProtoQuestTask[] getTasks()
    {
        return this.tasks;
    }

    public bool AreTasksComplete()
    {
        // A null or empty task list counts as complete. Otherwise every task needs runtimeProgress
        // of at least its amount: amount 5 with progress 5 passes, while progress 4 returns false
        // at once.
        if (this.tasks != null)
        {
            foreach (ProtoQuestTask task in this.tasks)
            {
                if (task.runtimeProgress < task.amount)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Retrieve a ProtoQuestGroup by id
    /// </summary>
    public ProtoQuestGroup GetRewardGroup(string groupID)
    {
        // A linear scan returning the first match, so with duplicate ids the earliest group wins;
        // returns null when none matches. It needs rewardGroups to be non-null.
        foreach (ProtoQuestGroup group in this.rewardGroups)
        {
            if (group.id == groupID)
            {
                return group;
            }
        }
        return null;
    }

    public ProtoQuestGroup GetRewardGroupByShortKey(string shortKey)
    {
        // The same first-match scan on shortKey; string == compares by value.
        foreach (ProtoQuestGroup group in this.rewardGroups)
        {
            if (group.shortKey == shortKey)
            {
                return group;
            }
        }
        return null;
    }

    public ProtoQuestReward GetFirstGroupReward(string groupID)
    {
        // Scans rewards, not groups, and returns the first whose groupId equals groupID. A null
        // groupID matches the first reward that has no group.
        foreach (ProtoQuestReward reward in this.rewards)
        {
            if (reward.groupId == groupID)
            {
                return reward;
            }
        }
        return null;
    }

    /// <summary>Seconds before its end at which a timed quest counts as almost expired.</summary>
    public const long kAlmostExpiredSeconds = 3600;

    /// <summary>A timed quest runs for durationSeconds from its start, or until finishBy.</summary>
    public bool isTimedQuest()
    {
        // A duration alone makes a quest timed even before it starts, though GetEndTime gives no
        // end until runtimeStartTime is set.
        return this.durationSeconds > 0 || !this.finishBy.IsNullOrEmpty();
    }

    /// <summary>
    /// The time stamp the quest ends at: the earlier of start + durationSeconds (once started) and
    /// finishBy; 0 when it has neither.
    /// </summary>
    private long GetEndTime()
    {
        long end = 0;
        // The duration counts only from a recorded start, so an unstarted quest has no duration
        // end.
        if (this.durationSeconds > 0 && this.runtimeStartTime != 0)
        {
            end = this.runtimeStartTime + this.durationSeconds;
        }
        long finish = this.finishBy.EvaluateOrDefault();
        // finishBy replaces the duration end when there is none or when it comes earlier. Example:
        // start 1000 with duration 600 gives 1600. A finishBy of 1500 makes it 1500, a finishBy of
        // 2000 leaves 1600, and a finishBy at or below 0 is ignored.
        if (finish > 0 && (end == 0 || finish < end))
        {
            end = finish;
        }
        return end;
    }

    /// <summary>True once the started quest's durationSeconds have run out.</summary>
    public bool finished()
    {
        // Looks only at the duration and ignores finishBy, unlike expired. Example: start 1000
        // with duration 600 gives true from 1600 on.
        return this.durationSeconds > 0 && this.runtimeStartTime != 0 &&
               SVTime.CurrentUnix() >= this.runtimeStartTime + this.durationSeconds;
    }

    /// <summary>True once the quest's end time (duration or finishBy) has passed.</summary>
    public bool expired()
    {
        long end = GetEndTime();
        // An end of 0 means no limit, so such a quest never expires. The end instant itself
        // already counts as expired.
        return end > 0 && SVTime.CurrentUnix() >= end;
    }

    /// <summary>True while the quest runs its last kAlmostExpiredSeconds.</summary>
    public bool almostExpired()
    {
        long end = GetEndTime();
        long now = SVTime.CurrentUnix();
        // The window is [end - 3600, end). With end 10000, now 6400 gives true, 6399 gives false,
        // and 10000 gives false because expired takes over.
        return end > 0 && now < end && end - now <= kAlmostExpiredSeconds;
    }

    /// <summary>
    /// True when now lies in the quest's window: after startAfter, not past finishBy, and, for a
    /// quest not yet started, not past startBy. An unset bound does not limit.
    /// </summary>
    public bool timeValid()
    {
        long now = SVTime.CurrentUnix();
        long after = this.startAfter.EvaluateOrDefault();
        // Being exactly at startAfter already passes.
        if (after > 0 && now < after)
        {
            return false;
        }
        long by = this.startBy.EvaluateOrDefault();
        // startBy blocks only quests that have not started; once runtimeStartTime is set, passing
        // startBy no longer matters. Being exactly at startBy still passes.
        if (by > 0 && now > by && this.runtimeStartTime == 0)
        {
            return false;
        }
        long finish = this.finishBy.EvaluateOrDefault();
        // At finishBy the quest is already outside its window, matching expired's >= test.
        return finish <= 0 || now < finish;
    }

    /// <summary>A timed quest with showAfterCompleteUntilExpire stays tracked after completion until it expires.</summary>
    public bool ShouldTrackAfterComplete()
    {
        return this.showAfterCompleteUntilExpire && isTimedQuest();
    }
}

/// <summary>
/// Quest rewards go here.
/// </summary>
[ProtoContract]
public class ProtoQuestReward
{
    /// <summary>
    /// Validated as an id reference to ProtoInventoryItem records, with IProtoMarketItem also given
    /// to the validator.
    /// </summary>
    [ProtoMember(1, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false, typeof(IProtoMarketItem))]
    public string item;

    [ProtoMember(2, IsRequired = false)] public int amount;

    /// <summary>
    /// Ties the reward to the ProtoQuestGroup with the same id; GetFirstGroupReward searches on
    /// this field.
    /// </summary>
    [ProtoMember(4, IsRequired = false)] public string groupId;

    [ProtoMember(5, IsRequired = false)] public string lootTable;

    [ProtoMember(6, IsRequired = false)] public bool ignoreStorageLimit;

    public ProtoQuestReward()
    {
    }

    /// <summary>
    /// Builds a reward in code; groupId and lootTable stay null and ignoreStorageLimit stays false.
    /// </summary>
    public ProtoQuestReward(string item, int amount)
    {
        this.item = item;
        this.amount = amount;
    }
}

/// <summary>
/// Quest groups go here.
/// </summary>
[ProtoContract]
public class ProtoQuestGroup
{
    /// <summary>
    /// GetRewardGroup matches on id, and GetRewardGroupByShortKey matches on shortKey.
    /// </summary>
    [ProtoMember(1, IsRequired = false)] public string id;

    [ProtoMember(2, IsRequired = false)] public ProtoExpression requirements;

    [ProtoMember(3, IsRequired = false)]
    [IconReferenceValidator]
    public string icon;

    [ProtoMember(4, IsRequired = false)]
    [StringReferenceValidator("Dialogs", 0, true)]
    public string locKey;

    [ProtoMember(5, IsRequired = false)] public string shortKey;

    [ProtoMember(6, IsRequired = false)] public ProtoExpression visibleExpression;
}
