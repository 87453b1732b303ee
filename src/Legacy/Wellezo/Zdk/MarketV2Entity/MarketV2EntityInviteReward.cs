/*
 * Specializes the social gift for invite rewards whose tag encodes the sending player and a quest
 * number. After the social fields load, the first tag starting with "Invite" is split on
 * underscores and accepted only when it has three parts, the sender part equals the gift's OwnerId
 * and the quest number does not exceed the InvitesV2MaxStoryMoments setting; rejected senders and
 * quests are logged. IsActive layers this result and Invitesv2Manager checks on top of the social
 * gift checks, and GrantAndClose records the reward with Invitesv2Manager before the normal grant.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Model;

namespace Legacy.Wellezo.Zdk.MarketV2Entity
{
    public class MarketV2EntityInviteReward : MarketV2EntitySocial
    {
        string senderPID;
        int questID;
        string tag;
        /// <summary>
        /// Set only when a tag parses and passes both checks; GetQuestId and IsActive depend on it.
        /// </summary>
        bool isValid;

        public MarketV2EntityInviteReward(MarketDataModel parentItem) : base(parentItem)
        {

        }

        /// <summary>
        /// Defaults the entity type to 2 and leaves the parent unset, as the social constructor
        /// does.
        /// </summary>
        public MarketV2EntityInviteReward(string senderPlayerId, string recipientPlayerId, string itemId, int amount, List<string> tags, int entityType = 2) : base(senderPlayerId, recipientPlayerId, itemId, amount, tags, entityType)
        {
        }

        public int GetQuestId()
        {
            if (!isValid)
            {
                return -1;
            }
            return questID;
        }

        private void GetIDsFromTags()
        {
            tag = GetTagWithPrefix("Invite");
            if (tag.IsNullOrEmpty())
            {
                return;
            }

            // Example: "Invite_p1_4" splits into ["Invite", "p1", "4"], giving sender "p1" and
            // quest 4; any other part count returns without logging.
            string[] split = tag.Split('_');
            if (split == null || split.Length != 3 || !split[0].Contains("Invite"))
            {
                return;
            }

            this.senderPID = split[1];
            if (this.senderPID.IsNullOrEmpty() || this.senderPID != OwnerId)
            {
                //Invite derrived rewards must be sent from the person whose id is in the tag.
                SVDebugLog.SplunkLog("Invalid story moment invite reward detected from=" + OwnerId + " sender=" + senderPID + " tag=" + tag
                    , "InvitesV2InvalidSender", string.Empty, false);
                return;
            }

            if (int.TryParse(split[2], out this.questID))
            {
                // A quest id is accepted up to and including the setting's value.
                if (this.questID <= (int)SVProtoDatabase.GetSetting("InvitesV2MaxStoryMoments"))
                {
                    isValid = true;
                }
                else
                {
                    SVDebugLog.SplunkLog("Invalid story moment invite reward detected from=" + senderPID + " id=" + this.questID, "InvitesV2InvalidQuest", string.Empty, false);
                }
            }
            else
            {
                SVDebugLog.SplunkLog("Invalid story moment invite reward detected from=" + OwnerId + " tag=" + tag, "InvitesV2InvalidQuest", string.Empty, false);
            }
        }

        protected override bool LoadEntityFromDict(Dictionary<string, object> dict)
        {
            // The base LoadJson has already loaded the tags at this point, so parsing them here
            // sees the saved tags.
            var loaded = base.LoadEntityFromDict(dict);

            GetIDsFromTags();

            return loaded;
        }

        public override bool IsActive()
        {
            if (!base.IsActive())
            {
                return false;
            }
            
            var state = _parentItem.State;

            if (!state.HasValue || ParentItem.GetEntity<MarketV2EntityInviteReward>() != this)
            {
                return false;
            }

            if (!isValid)
            {
                return false;
            }

            // Both manager checks must pass; only then is the market id recorded for the tag, so
            // calling IsActive has that side effect.
            if (Invitesv2Manager.Instance.GiftIsValidMarketID(tag, ParentItem.MarketId) &&
                Invitesv2Manager.Instance.CanAcceptReward(senderPID, this.questID, tag, ParentItem.MarketId))
            {
                Invitesv2Manager.Instance.SetMarketIDForTag(tag, ParentItem.MarketId);
                return true;
            }

            return false;
        }

        public override void GrantAndClose(Action<MarketV2EntitySocial> callback = null)
        {
            // Does nothing when inactive, so the callback is not invoked in that case.
            if (IsActive())
            {
                Invitesv2Manager.Instance.AddRewardToDict(senderPID, this.questID);
                base.GrantAndClose(callback);
            }
        }
    }
}
