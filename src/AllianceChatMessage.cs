/*
 * Wraps a conversation message so that alliance chat fields are typed properties over the Meta
 * dictionary. One constructor builds an outgoing message stamped with the local player's details.
 * The other copies a received message, then localizes, hides or enriches it depending on its csOP
 * metadata value. The expiry helpers turn the message type and settings into an absolute expire
 * time, which AllianceChatManager uses to decide when a notification counts as read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class AllianceChatMessage : SVConversationMessage
{
    /// <summary>
    /// These values are stored in Meta under type; GetExpireTime and IsValid single out only the
    /// social buy and help request kinds.
    /// </summary>
    public const string kTypeChat = "chat";
    public const string kTypeRequestHero = "requestHero";
    public const string kTypeLendHero = "lendHero";
    public const string kTypePlayerJoined = "playerJoined";
    public const string kTypePlayerLeft = "playerLeft";
    public const string kTypePlayerKicked = "playerKicked";
    public const string kTypeNotifSocialBuy = "notifSocialBuy";
    public const string kTypeNotifHelpRequest = "notifSocialRequest";
    public const string kTypeBoost = "guildBoost";
    public const string kTypeNewMotd = "newMotd";

    /// <summary>
    /// Set only by RestoreObjectsFromMetadata, from the matching friend record.
    /// </summary>
    public bool IsFriend;

    public AllianceChatMessage( string type )
    {
        Meta = new Dictionary<string, object>();
        Type = type;
        FillInLocalPlayerDetails();
    }
    // only used when receiving message.
    public AllianceChatMessage(SVConversationMessage message)
    {
        MessageID = message.MessageID;
        FromZid = message.FromZid;
        ConversationID = message.ConversationID;
        CreationTime = message.CreationTime;
        Text = message.Text;
        Visibility = message.Visibility;
        // The received message's Meta is used by reference, so the property setters on this
        // wrapper write into that same dictionary.
        Meta = message.Meta == null ? new Dictionary<string, object>() : message.Meta;

        bool restoreMetaData = false;
        string msgOperation = Meta.GetOrDefault("csOP", String.Empty);
        string msgUser = Meta.GetOrDefault("csUSER", String.Empty);

        // locmessage: the text is a key looked up in the Dialogs table, with csUSER as the user
        // value, or an anonymous name when csUSER is empty. message: kept as is. removed: marked
        // blocked. Anything else, including no csOP at all, is filled in from friend data.
        switch (msgOperation)
        {
            case "locmessage":
                if (msgUser.Length < 1)
                {
                    msgUser = Friend.GetAnonymousName();
                }
                Text = ZLoc.T2("Dialogs", message.Text, "user", msgUser);
                break;
            case "message":
                break;
            case "removed":
                Visibility = MessageVisibility.MessageBlocked;
                break;
            default:
                restoreMetaData = true;
                break;
        }
        if (restoreMetaData == true)
        {
            RestoreObjectsFromMetadata();
        }
    }

    public string Type
    {
        get { return Meta.GetOrDefault("type", (string) null);  }
        set { Meta["type"] = value; }
    }

    public Int64 ReplyTo
    {
        get { return Meta.GetOrDefault("replyTo", (Int64) 0);  }
        set { Meta["replyTo"] = value; }
    }

    public string FromPlayerId
    {
        get { return Meta.GetOrDefault("fromId", (string)null); }
        set { Meta["fromId"] = value; }
    }

    public bool FromMyself
    {
        get
        { 
            string myId = SVGameManager.PlayerID.ToStringInvariant();
            return FromPlayerId == myId;
        }
    }

    public string ToPlayerId
    {
        get { return Meta.GetOrDefault("toId", (string) null);  }
        set { Meta["toId"] = value; }
    }

    public string LendHeroId
    {
        get { return Meta.GetOrDefault("lendHeroId", (string)null); }
        set { Meta["lendHeroId"] = value; }
    }

    public Int64 LendTimestamp
    {
        get { return Meta.GetOrDefault("lendTimestamp", (Int64)0); }
        set { Meta["lendTimestamp"] = value; }
    }

    public string PlayerName
    {
        // A message whose csOP is message or locmessage always shows the localized agent label,
        // whatever playerName holds.
        get { return FromCS ? ZLoc.T("Dialogs", "AllianceChatPanel_CS_Agent") : Meta.GetOrDefault("playerName", "<Unknown>"); }
        set { Meta["playerName"] = value; }
    }

    public string PlayerPicURL
    {
        get { return Meta.GetOrDefault("playerPicURL", (string)null); }
        set { Meta["playerPicURL"] = value; }
    }

    public List<string> ReadPlayerIds
    {
        get { return Meta.GetList<string>("readPlayerIds"); }
        set { Meta["readPlayerIds"] = value; }
    }

    public string Payload
    {
        get { return Meta.GetOrDefault("payload", (string)null); }
        set { Meta["payload"] = value; }
    }

    public int Level
    {
        get { return Meta.GetOrDefault("playerLevel", 0); }
        set { Meta["playerLevel"] = value; }
    }

    public bool IsLeader
    {
        get { return Meta.GetOrDefault("isLeader", false); }
        set { Meta["isLeader"] = value; }
    }

    public bool IsModerator
    {
        get { return Meta.GetOrDefault("isModerator", false); }
        set { Meta["isModerator"] = value; }
    }

    public string KickedName
    {
        get { return Meta.GetOrDefault("kickedName", "<Unknown>"); }
        set { Meta["kickedName"] = value; }
    }

    public bool FromCS
    {
        get
        {
            string[] csFlags = new[] {"message", "locmessage"};
            string msgOperation = Meta.GetOrDefault("csOP", String.Empty);
            return csFlags.Contains(msgOperation);
        }
        // The setter ignores its value; FromCS comes entirely from csOP.
        private set {}
    }

    void RestoreObjectsFromMetadata()
    {
        if (Meta == null)
        {
            Meta = new Dictionary<string, object>();
        }

        // Without a sender id nothing is filled in. Name and picture are overwritten only by
        // non-empty friend values, level always, and the local player's own messages get the
        // current farm name.
        if (!string.IsNullOrEmpty(FromPlayerId))
        {
            SocialManager socialManager = SocialManager.Instance;
            if (socialManager != null)
            {
                Friend friend = socialManager.GetFriendByPID(FromPlayerId, false);
                if (friend != null)
                {
                    IsFriend = friend.isFriend;
                    if (!String.IsNullOrEmpty(friend.FarmName))
                    {
                        PlayerName = friend.FarmName;
                    }
                    if (!String.IsNullOrEmpty(friend.Picture))
                    {
                        PlayerPicURL = friend.Picture;
                    }
                    Level = friend.Level;
                }
                if (FromPlayerId == SVGameManager.PlayerID.ToStringInvariant())
                {
                    PlayerName = SocialManager.Instance.FarmName;
                }
            }
        }
    }

    public override string ToString()
    {
        return string.Format("[AllianceChatMessage: Type={0}, ReplyTo={1}, FromPlayerId={2}, ToPlayerId={3}, LendHeroId={4}, LendTimestamp={5}]",
                             Type, ReplyTo, FromPlayerId, ToPlayerId, LendHeroId, LendTimestamp);
    }

    public void FillInLocalPlayerDetails()
    {
        SocialManager socialManager = SocialManager.Instance;
        SVLevelManager levelManager = SVLevelManager.Instance;

        // Stamps the sender id, name, picture, level and leader and moderator flags from the local
        // player, with null, 0 or false when a manager or alliance is missing.
        FromPlayerId = SVGameManager.PlayerID.ToStringInvariant();
        PlayerName = (socialManager != null) ? socialManager.FarmName : null;
        PlayerPicURL = (socialManager != null) ? socialManager.PictureURL : null;
        Level = (levelManager != null) ? levelManager.Level : 0;
        IsLeader = AllianceManager.CurrentAlliance != null ? AllianceManager.CurrentAlliance.LocalPlayerIsLeader : false;
        IsModerator = AllianceManager.CurrentAlliance != null ? AllianceManager.CurrentAlliance.LocalPlayerIsModerator : false;
    }

    public long GetExpireTime()
    {
        string ttl = null;
        switch (this.Type)
        {
            default:
                ttl = "AllianceChatNotifTTL_Default";
                break;
            case kTypeNotifSocialBuy:
                ttl = "AllianceChatNotifTTL_SocialBuy";
                break;
            case kTypeNotifHelpRequest:
                // Help request notifications expire at whichever comes first: the request's own
                // expiry, or creation time plus the help TTL. Example: creation 1000 and TTL 3600
                // give 2000 for a request expiring at 2000, but 4600 for one expiring at 9000.
                SocialHelpRequest request = new SocialHelpRequest();
                request.Deserialize(this.Payload);
                int helpTTL = (int) SVProtoDatabase.GetSetting("AllianceHelpNotifTTL");
                if (request._expires - CreationTime < helpTTL)
                {
                    return request._expires;
                }
                return (long)(CreationTime + helpTTL);
        }

        // A setting that fails to evaluate falls back to 0, so the message expires at its creation
        // time.
        long ttlValue = ProtoExpressionExtensions.EvaluateOrDefault(SVProtoDatabase.GetSetting(ttl).expressionValue, (long) 0);
            
        return ttlValue + Convert.ToInt64(CreationTime);
    }

    public bool IsValid()
    {
        switch (this.Type)
        {
            default:
                return true;
            // Social buy notifications are valid only while social buy is active; every other type
            // is always valid.
            case kTypeNotifSocialBuy:
            {
                return SocialBuyManager.IsSocialBuyActive();
            }
        }
    }

    public bool IsExpired()
    {
        // The comparison is strictly greater, so a message is still live at exactly its expire
        // time.
        return (SVTime.CurrentUnix() > this.GetExpireTime());
    }
}
