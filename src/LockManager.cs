/*
 * Arbitrates named locks by priority: each key holds a list of PriorityLock requests, kept sorted
 * so the entry at index 0 is the current holder. Claim and Release compare the head before and
 * after changing the list, and only when the head changes do they call the old head's released
 * callback and then the new head's claimed callback. Lower numbers win, and ties go to the newest
 * request on keys that IsKeyStack accepts and to the oldest elsewhere.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LockManager
{
    public const string KEY_UI_HUD_BOTTOM = "UI_HUD_BOTTOM";
    public const string KEY_HUD = "UI_HUD";

    public const int MIN_PRIORITY = int.MaxValue; //A higher value value represents a lower priority
    public const int MAX_PRIORITY = int.MinValue; //A lower value value represents a higher priority

    private static LockManager          m_instance = null;

    /// <summary>
    /// Lists are re-sorted after every Claim so index 0 is the holder. A list stays in the
    /// dictionary, possibly empty, after its last lock is released.
    /// </summary>
    private Dictionary<string, List<PriorityLock>> _locks = new Dictionary<string, List<PriorityLock>>();
    
    /// <summary>
    /// Keys matched here break priority ties in favour of the newest lock, like a stack. Any other
    /// key, including null, matches no case and returns false.
    /// </summary>
    public static bool IsKeyStack(string key)
    {
        switch(key)
        {
            case LockManager.KEY_UI_HUD_BOTTOM:
            {
                return true;
            }
            case LockManager.KEY_HUD:
            {
                return true;
            }
        }  
        return false;
    }

    ///////////////////////////////////////////////
    
    public static LockManager Instance
    {
        get
        {
            // Created lazily on first access.
            if(m_instance == null)
                m_instance = new LockManager();

            return m_instance;
        }
    }

    ///////////////////////////////////////////////

    public class PriorityLock
    {
        public Action<PriorityLock> claimedCallback;
        public Action<PriorityLock, PriorityLock> releasedCallback;
        public int priority;
        public string lockKey;
        public long id;

        /// <summary>
        /// Shared by every PriorityLock across all keys, so ids are unique and rise with creation
        /// order, starting at 1. ComparePriority relies on this to order equal priorities.
        /// </summary>
        private static long _highestID = 0;

        public PriorityLock(string inLockKey, int inPriority, Action<PriorityLock> inClaimedCallback, Action<PriorityLock, PriorityLock> inReleasedCallback)
        {
            this.lockKey = inLockKey;
            this.priority = inPriority;
            this.claimedCallback = inClaimedCallback;
            this.releasedCallback = inReleasedCallback;

            PriorityLock._highestID += 1;
            this.id = PriorityLock._highestID;
        } 

        public void tryClaimedCallback(PriorityLock claimedLock)
        {
            if(this.claimedCallback != null)
            {   
                this.claimedCallback(claimedLock);
            }
        }

        public void tryReleasedCallback(PriorityLock releasedLock, PriorityLock newClaimedLock)
        {
            if(this.releasedCallback != null)
            {   
                this.releasedCallback(releasedLock, newClaimedLock);
            }
        }

        /// <summary>
        /// Comparison for List.Sort, where a negative result puts a first. Distinct locks never
        /// compare equal because their ids differ, so the unstable sort still yields one fixed
        /// order. Example: priorities 3 and 5 put the 3 first; two priority-5 locks with ids 7 and
        /// 9 put 9 first on a stack key and 7 first otherwise.
        /// </summary>
        public static int ComparePriority(PriorityLock a, PriorityLock b)
        {
            if(a == b)
                return 0;

            if(a.priority == b.priority)
            {
                if(LockManager.IsKeyStack(a.lockKey))
                    return a.id > b.id? -1 : 1;
                else
                    return a.id < b.id? -1 : 1;
            }
            return a.priority < b.priority? -1 : 1;
        }
    }

    ///////////////////////////////////////////////

    public PriorityLock Claim(string lockKey, int priority = int.MinValue, Action<PriorityLock> claimedCallback = null, Action<PriorityLock, PriorityLock> releasedCallback = null)
    {
        // Priority defaults to int.MinValue, the highest. The head is noted before adding, so a
        // newcomer that ranks lower just waits in the list and no callback fires.
        PriorityLock createdLock = new PriorityLock(lockKey, priority, claimedCallback, releasedCallback);
        List<PriorityLock> list = null; 

        if (false == _locks.TryGetValue(lockKey, out list))
        {
            list = new List<PriorityLock>();
            _locks[lockKey] = list;
        }

        PriorityLock oldLock = list != null && list.Count > 0? list[0] : null;
        list.Add(createdLock);
        list.Sort(PriorityLock.ComparePriority);

        PriorityLock newLock = list[0];

        if(newLock != oldLock)
        {
            // On the first claim of a key there is no previous holder, so only the claimed
            // callback fires.
            if(oldLock != null)
            {
                oldLock.tryReleasedCallback(oldLock, newLock);
            }
            newLock.tryClaimedCallback(newLock);
        }

        return createdLock;
    }

    public void Release(PriorityLock lockToRelease)
    {
        List<PriorityLock> list = null; 

        // Unknown keys and locks not in the list return without callbacks, so releasing the same
        // lock twice does nothing the second time.
        if (false == _locks.TryGetValue(lockToRelease.lockKey, out list))
        {
            return;
        }

        if(list != null && list.Count > 0)
        {
            PriorityLock oldLock = list[0];
            if (!list.Remove(lockToRelease))
            {
                return;
            }
            // Releasing a waiting lock leaves the head unchanged and fires nothing. Releasing the
            // head hands it to the next-ranked lock, and the released lock gets its own released
            // callback naming that successor.
            if(list.Count > 0)
            {
                PriorityLock newLock = list[0];
                if(newLock != oldLock)
                {
                    oldLock.tryReleasedCallback(oldLock, newLock);
                    newLock.tryClaimedCallback(newLock);
                }
            }
            else
            {
                // The list held only this lock, so its released callback receives null as the new
                // holder.
                oldLock.tryReleasedCallback(oldLock, null);
            }
        }
    }
}
