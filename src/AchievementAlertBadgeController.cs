/*
 * Keeps an alert badge showing how many achievements are ready to be claimed. Start subscribes to
 * resource-change notifications and refreshes once, each notification triggers another refresh,
 * and OnDestroy unsubscribes. Every refresh recounts from the achievement data and the achievement
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementAlertBadgeController : MonoBehaviour
{
    public SVAlertBadge alertBadge;

    private void Start()
    {
        SVEngineNotifications.ResourceChanged += ResourceChangedCallback;

        AlertUpdate();
    }

    private void OnDestroy()
    {
        SVEngineNotifications.ResourceChanged -= ResourceChangedCallback;
    }

    private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        AlertUpdate();
    }

    public void AlertUpdate()
    {
        // Unity makes a destroyed component compare equal to null, so a notification that arrives
        // late does not touch a destroyed badge.
        if (this == null)
        {
            return;
        }
        if (alertBadge != null)
        {
            alertBadge.UpdateNumAlerts(TotalNewItemAlerts());
        }
    }

    public static int TotalNewItemAlerts()
    {
        int newAchievementItems = 0;

        Dictionary<string, ProtoAchievement> achievements = SVProtoDatabase.GetDataByType<ProtoAchievement>();
        if (achievements == null)
        {
            return 0;
        }

        SVAchievementManager achiManager = SVAchievementManager.Instance;
        if (achiManager == null)
        {
            return 0;
        }

        // An achievement counts only if it is complete, unlocked and not yet collected. For
        // example, three such entries give a badge count of 3.
        foreach (ProtoAchievement data in achievements.Values)
        {
            if (achiManager.IsCollected(data.id))
            {
                continue;
            }

            if (!achiManager.IsComplete(data.id))
            {
                continue;
            }

            if (!achiManager.IsUnlocked(data.id))
            {
                continue;
            }

            ++newAchievementItems;
        }

        return newAchievementItems;
    }
}
