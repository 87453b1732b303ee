/*
 * Represents a gift or request sent between players through a market item: an item id and amount,
 * the sending and receiving player ids, a creation time and a numeric entity type. Activity and
 * expiry are judged from the parent item's state and buy count and from SocialGiftManager's limits
 * and expiration rules. Accepting a gift adds the currency, marks it accepted, saves, and then
 * buys the market item remotely to close it. IsItemIdValid checks the item and amount against
 * whitelist settings named from the gift's destination, its entity type and its tags.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Model;

namespace Legacy.Wellezo.Zdk.MarketV2Entity
{
    public class MarketV2EntitySocial : MarketV2EntityBase
    {
        /// <summary>
        /// Filled with the lowercase destination, and in the extended form a subtype, to name the
        /// whitelist setting.
        /// </summary>
        private const string kValidationSettingFormatBase = "Gift_WL_{0}";
        private const string kValidationSettingFormatExtended = "Gift_WL_{0}_{1}";

        private const string KEY_ITEM = "item";
        private const string KEY_AMOUNT = "quantity";
        private const string KEY_TARGET_PLAYER_ID = "targetPlayerId";
        private const string KEY_OWNER_PLAYER_ID = "ownerId";
        /// <summary>
        /// Same key string as the base ENTITY_ID_KEY, so this field and the base type code share
        /// one JSON slot.
        /// </summary>
        private const string KEY_ENTITY_TYPE = "entityType";
        private const string KEY_CREATION_TIME = "timestamp";
        
        private string _itemId;
        /// <summary>
        /// Hides the base EntityType property: through a MarketV2EntitySocial reference this int?
        /// is read, through a base reference the enum is.
        /// </summary>
        public int? EntityType;
        public bool IsFirstTimeGift;

        public string TargetPlayerId;
        public int Amount;
        public long CreationTime;
        public string OwnerId;

        private KeyValuePair<string, int> _cachedValidationSetting;

        public MarketV2EntitySocial(MarketDataModel parentItem) : base(parentItem)
        {
            
        }

        /// <summary>
        /// Uses the parameterless base constructor, so ParentItem stays null until SetParentItem;
        /// empty ids and a negative amount are skipped, leaving those fields at their defaults.
        /// </summary>
        public MarketV2EntitySocial(string senderPlayerId, string recipientPlayerId, string itemId, int amount, List<string> tags, int entityType = 0)
        {
            EntityType = entityType;
            CreationTime = SocialGiftManager.FeatureTime;

            if (!string.IsNullOrEmpty(recipientPlayerId))
            {
                TargetPlayerId = recipientPlayerId;
            }

            if (!string.IsNullOrEmpty(itemId))
            {
                _itemId = itemId;
            }

            if (!string.IsNullOrEmpty(senderPlayerId))
            {
                OwnerId = senderPlayerId;
            }

            if (amount >= 0)
            {
                Amount = amount;
            }

            if (tags != null)
            {
                SetTags(tags);
            }
        }

        public string ItemId
        {
            get { return _itemId; }
        }

        // Gift expiration handling
        public bool IsExpired()
        {
            return SocialGiftManager.Instance.IsEntityExpiredForReceiver(this);
        }

        public int SecondsUntilExpired()
        {
            var expireTime = SocialGiftManager.Instance.GetEntityExpirationForReceiver(this);
            // Clamped at zero, so an expired gift reports 0 seconds.
            return UnityEngine.Mathf.Max(0, (int)SVTime.SecondsUntilWithFeatureOffset("gifting", expireTime));
        }

        /// <summary>
        /// Puts expired gifts first, then orders by seconds remaining: a with 30 and b with 90
        /// gives -60, so a sorts ahead.
        /// </summary>
        public static int SortExpiring(MarketV2EntitySocial a, MarketV2EntitySocial b)
        {
            if (a.IsExpired() && !b.IsExpired())
            {
                return -1;
            }

            if (!a.IsExpired() && b.IsExpired())
            {
                return 1;
            }

            return a.SecondsUntilExpired() - b.SecondsUntilExpired();
        }

        // Remotely closes this order and awards the gift(s) to the player's local inventory.
        public virtual void GrantAndClose(Action<MarketV2EntitySocial> callback = null)
        {
            // Entity type 1 is never granted or closed here, and the callback is not called.
            if (EntityType.Value == 1)
            {
                return;
            }

            // The item is added, the gift marked accepted and the save requested before the remote
            // close, so the local grant does not wait on the network result.
            InventoryHelper.Currency.Add(ItemId, Amount, "Inbox Accept", true, GetTagString(), false);
            SocialGiftManager.Instance.MarkEntityAccepted(this);

            // SAVE!
            SVGameManager.RequestSaveUserBlob();

            if (SendGiftsPanel3X.experimentIsActive && IsFirstTimeGift)
            {
                FacebookGiftingManager.Instance.Claim3xReceiptFromFriend(this.OwnerId);
            }

            CloseRemotely(callback);
        }

        public virtual void CloseRemotely(Action<MarketV2EntitySocial> callback = null)
        {
            // The parent's owner closes through SocialGiftManager instead of buying its own item.
            if (ParentItem.OwnerId == SVGameManager.PlayerIDString)
            {
                SocialGiftManager.Instance.OwnerForceCloseRemotely(this, callback);
                return;
            }

            // An inactive or already bought item is not bought again; the callback receives null.
            if (ParentItem.State.Value != MarketV2ItemState.ACTIVE || HasBeenBought())
            {
                if (callback != null)
                {
                    callback(null);
                }

                return;
            }

            //Unity newer doesnt like what we've done with unnamed variable in the next lambda
            MarketV2EntitySocial thisEntity = this;
            // Buys a single unit, which is what marks the item bought; HasBeenBought and IsActive
            // read the resulting buy count.
            MarketV2.Item.Buy(_parentItem.MarketId, 1, delegate(MarketV2.CallbackArgs<MarketDataModel> cba)
            {
                MarketV2EntitySocial result = null;
                if (cba.Result == ErrorCode.SUCCESS && cba.ResponseContainer != null &&
                    cba.ResponseContainer.Data != null)
                {
                    MarketDataModel newModel = cba.ResponseContainer.Data;
                    // Reloads the existing parent object from the returned model through a
                    // save/load round trip, so every holder of that parent sees the new state.
                    _parentItem.LoadJson(newModel.SaveJson());
                    result = thisEntity;
                }

                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        protected override bool LoadEntityFromDict(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return false;
            }

            _itemId = WellezoUtil.GetOrDefault(dict, KEY_ITEM, string.Empty);

            // A missing quantity defaults to 1, while the entity type defaults to -1, so after a
            // load EntityType always has a value.
            Amount = WellezoUtil.GetNullableInt32(dict, KEY_AMOUNT, 1).Value;
            TargetPlayerId = WellezoUtil.GetOrDefault(dict, KEY_TARGET_PLAYER_ID, string.Empty);
            OwnerId = WellezoUtil.GetOrDefault(dict, KEY_OWNER_PLAYER_ID, string.Empty);
            CreationTime = WellezoUtil.GetOrDefault(dict, KEY_CREATION_TIME, 0);
            this.EntityType = WellezoUtil.GetNullableInt32(dict, KEY_ENTITY_TYPE, -1).Value;

            // A missing or zero timestamp falls back to the parent's start time, which also keeps
            // the check below from logging.
            if (CreationTime == 0)
            {
                CreationTime = ParentItem.StartTime.Value;
            }

            // Logs when creation and start times differ by more than 86400, e.g. 100000 against
            // 10000 differs by 90000 and logs.
            if (UnityEngine.Mathf.Abs((float)(CreationTime - ParentItem.StartTime.Value)) > 86400f)
            {
                SVDebugLog.SplunkLogDynamicSampled(
                    "Market item detected difference in creation time of greater than a day", 
                    "SocialGiftManager", 
                    "Owner=" + OwnerId + ", Target=" + TargetPlayerId,
                    SVDebugLog.SplunkSampleId.SocialGifting_Logs);
            }

            return true;
        }


        protected override void SaveEntityToDict(Dictionary<string, object> dict)
        {
            if (ItemId != null)
            {
                dict[KEY_ITEM] = ItemId;
            }

            if (Amount >= 0)
            {
                dict[KEY_AMOUNT] = Amount;
            }

            if (TargetPlayerId != null)
            {
                dict[KEY_TARGET_PLAYER_ID] = TargetPlayerId;
            }

            if (OwnerId != null)
            {
                dict[KEY_OWNER_PLAYER_ID] = OwnerId;
            }

            if (CreationTime > 0)
            {
                dict[KEY_CREATION_TIME] = CreationTime;
            }

            if (EntityType.HasValue)
            {
                // Writes to the key the base SaveJson already set, so this value replaces the base
                // type code in the saved JSON.
                dict[KEY_ENTITY_TYPE] = this.EntityType;
            }
        }

        public virtual bool IsActive()
        {
            // The parent must hold this exact entity and be ACTIVE, must have no buys, and the
            // gift must pass SocialGiftManager's gift limits.
            var state = _parentItem.State;
            
            // validity check. we need a parent item with expected states
            if (!state.HasValue || ParentItem.GetEntity<MarketV2EntitySocial>() != this)
            {
                return false;
            }

            // the parent...MUST...BE...ACTIVE...
            if (state.Value != MarketV2ItemState.ACTIVE)
            {
                return false;
            }

            // the item must not have been bought yet
            if (_parentItem.Buys.HasValue && _parentItem.Buys.Value > 0)
            {
                return false;
            }

            if (!SocialGiftManager.Instance.EntityPassesGiftLimits(this))
            {
                return false;
            }

            return true;
        }

        public bool HasBeenBought()
        {
            // A null buy count counts as not bought.
            return _parentItem != null && _parentItem.Buys != null && _parentItem.Buys > 0;
        }

        public bool IsItemIdValid()
        {
            // Anything short of a whitelist match, including an exception thrown below, yields
            // false.
            if (ParentItem == null || !SocialGiftManager.Instance.EntityHasValidDestination(this))
            {
                return false;
            }

            try
            {
                SocialGiftManager.DestinationType destinationType = SocialGiftManager.Instance.GetDestinationForEntity(this);
                
                // An event destination accepts the current event gift item outright; other items
                // fall through to the whitelist checks.
                if (destinationType == SocialGiftManager.DestinationType.EVENT)
                {
                    var eventGiftItemId = ThemedContentManager.GetSocialGiftItemId();
                    if (eventGiftItemId != null && ItemId == eventGiftItemId)
                    {
                        return true;
                    }
                }

                string settingDestination = WellezoConvert.ToStringInvariant(destinationType).ToLower();
                
                // test with the destination tags
                if (IsItemIdWhitelistedInSetting(settingDestination))
                {
                    return true;
                }
                
                // test with the destination and our entity type
                MarketV2EntityType entityType = ParentItem.GetEntityType();
                var settingSubType = WellezoConvert.ToStringInvariant(entityType);

                if (IsItemIdWhitelistedInSetting(settingDestination, settingSubType))
                {
                    return true;
                }

                // test with the destination and our OTHER tags!
                if (Tags != null && Tags.Count > 1)
                {
                    // Reached only with more than one tag, and skips destination tags starting
                    // with "dest_".
                    for (int i = 0; i < Tags.Count; ++i)
                    {
                        if (Tags[i] != null && !Tags[i].StartsWith("dest_") && IsItemIdWhitelistedInSetting(settingDestination, Tags[i]))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            
            return false;
        }

        private bool IsItemIdWhitelistedInSetting(string destination, string subType = null)
        {
            // Builds "Gift_WL_{destination}" without a subtype or
            // "Gift_WL_{destination}_{subtype}" with one.
            var settingKeyString = string.Format(subType == null ? kValidationSettingFormatBase : kValidationSettingFormatExtended, destination, subType);

            ProtoSetting setting = SVProtoDatabase.GetSetting(settingKeyString);
            if (setting != null)
            {
                var settingJson = setting.stringValue;
                if (SVExtensions.IsNotNullOrEmpty(settingJson))
                {
                    // The setting holds semicolon-separated entries of an item id and an optional
                    // comma-separated maximum; e.g. "wood,5;stone" allows wood up to 5 and stone
                    // up to 1.
                    var settingEntries = settingJson.Split(';');
                    for (int i = 0; i < settingEntries.Length; i++)
                    {
                        var itemIdAndAmount = settingEntries[i].Split(',');
                        // The first entry matching the item id decides the result; later
                        // duplicates are never reached.
                        if (itemIdAndAmount[0].Trim() == this.ItemId)
                        {
                            //Search for an optional amount.
                            int max = 1;
                            // A missing or unparsable maximum falls back to 1.
                            if (itemIdAndAmount.Length > 1 && !Int32.TryParse(itemIdAndAmount[1], out max))
                            {
                                max = 1;
                            }

                            // Exceeding the maximum is logged and rejects the gift; an amount
                            // equal to the maximum passes.
                            if (Amount > max)
                            {
                                SVDebugLog.SplunkLog("Social Gift with item id " + this.ItemId + " and amount " + this.Amount + "exceeds valid amount " + max, "SocialGiftValidationAmount", "from=" + this.OwnerId + ", to=" + this.TargetPlayerId, false);
                                return false;
                            }
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
