/*
 * On spawn, opens a locked-panel dialog for an event, chosen by LockedPanelType, and then binds.
 * When the first bind property resolves to an IEventTypeV2Context that has a proto event, that
 * event's id plus an underscore prefixes every text key, and its levelUnlock becomes the required
 * level. Otherwise the level is 0 and the keys have no prefix. The EVENT_ types use the
 * SpecialEvent icon and unprefixed keys, while the EVENTV2_ types use the Length icon value and
 * the prefix. NONE opens no panel.
 */
using System;
using UnityEngine;

public class LockedPanelSpawnBinder : ViewModelBinder
{
    public enum LockedPanelTypes
    {
        NONE,
        EVENT_CLOSED,
        EVENT_LEVEL_LOCKED,
        EVENT_NOT_STARTED,
        EVENTV2_CLOSED,
        EVENTV2_LEVEL_LOCKED,
        EVENTV2_NOT_STARTED
    }

    public LockedPanelTypes LockedPanelType = LockedPanelTypes.NONE;

    private IEventTypeV2Context _context;

    protected override void OnSpawn()
    {
        string propertyPrefix = string.Empty; // For new V2 Events
        if (bindProperties.Length > 0)
        {
            _context = Invoke(hostViewModel, bindProperties[0].property) as IEventTypeV2Context;
            if (_context != null && _context.ProtoEventV2 != null)
            {
                // For an event id of "harvest", the level-locked title key becomes
                // "harvest_Event_Title".
                propertyPrefix = _context.ProtoEventV2.id + "_";
            }
        }

        // Only the level-locked variants use levelLock; the closed and not-started panels pass the
        // player's current level instead.
        int levelLock = _context != null && _context.ProtoEventV2 != null ? _context.ProtoEventV2.levelUnlock : 0;

        switch (LockedPanelType)
        {
            case LockedPanelTypes.EVENT_CLOSED:
                ShowEventClosedPanel();
                break;
            case LockedPanelTypes.EVENT_LEVEL_LOCKED:
                ShowEventLevelLockedPanel(levelLock);
                break;
            case LockedPanelTypes.EVENT_NOT_STARTED:
                ShowEventNotStarted();
                break;
            case LockedPanelTypes.EVENTV2_CLOSED:
                ShowEventClosedPanel(GenericLockedPanel.IconType.Length, propertyPrefix);
                break;
            case LockedPanelTypes.EVENTV2_LEVEL_LOCKED:
                ShowEventLevelLockedPanel(levelLock, GenericLockedPanel.IconType.Length, propertyPrefix);
                break;
            case LockedPanelTypes.EVENTV2_NOT_STARTED:
                ShowEventNotStarted(GenericLockedPanel.IconType.Length, propertyPrefix);
                break;

        }

        // Binding still runs for every panel type, including NONE.
        CheckAndBind();
    }

    void ShowEventLevelLockedPanel(int levelLock, GenericLockedPanel.IconType iconType = GenericLockedPanel.IconType.SpecialEvent, String propertyPrefix = "")
    {
        string titleProperty = propertyPrefix + "Event_Title";
        string messageProperty = propertyPrefix + "EventLocked_LevelRequired";
        string descriptionProperty = propertyPrefix + "EventLocked_Description";

        GenericLockedPanel.SpawnGenericLockedDialog(levelLock, titleProperty, messageProperty,
                                                    descriptionProperty, iconType, false, false, "event_locked", -1L, false);
    }

    void ShowEventClosedPanel(GenericLockedPanel.IconType iconType = GenericLockedPanel.IconType.SpecialEvent, String propertyPrefix = "")
    {
        string titleProperty = propertyPrefix + "EventNotAvailable_Title";
        string descriptionProperty = propertyPrefix + "EventNotAvailable_Description";

        // The closed and not-started panels pass an empty message key together with the player's
        // current level.
        GenericLockedPanel.SpawnGenericLockedDialog(SVLevelManager.Instance.Level, titleProperty, string.Empty, descriptionProperty, iconType, false, false, "event_closed", -1L, false);
    }

    void ShowEventNotStarted(GenericLockedPanel.IconType iconType = GenericLockedPanel.IconType.SpecialEvent, String propertyPrefix = "")
    {
        string titleProperty = propertyPrefix + "EventNotStarted_Title";
        string descriptionProperty = propertyPrefix + "EventNotStarted_Description";

        GenericLockedPanel.SpawnGenericLockedDialog(SVLevelManager.Instance.Level, titleProperty, string.Empty, descriptionProperty, iconType, false, false, "event_notstarted", -1L, false);
    }
}
