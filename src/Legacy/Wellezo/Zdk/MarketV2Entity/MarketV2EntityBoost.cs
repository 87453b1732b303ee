/*
 * Represents a boost attached to a market item, identified by a boost id and the player who
 * activated it. Loading reads both ids and records whether DynamicBoostManager knows a config for
 * the boost id. IsActive then combines that flag with the parent item's state, a connectivity
 * check and a start/end window measured on the "socialBoosts" server-authoritative clock. The
 * parent item must be set before the timing and activity checks run, since they read its start and
 * end times.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Model;

namespace Legacy.Wellezo.Zdk.MarketV2Entity
{
    public class MarketV2EntityBoost : MarketV2EntityBase
    {
        private const string KEY_BOOST = "boostId";
        private const string KEY_ACTIVATOR = "activatorId";
        /// <summary>
        /// Set only by LoadEntityFromDict; stays false for an entity that was never loaded.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// -1 means not yet read.
        /// </summary>
        private long _readTimestamp = -1;
        public String ActivatorId;

        public MarketV2EntityBoost(MarketDataModel parentItem) : base(parentItem)
        {

        }

        public string BoostId { get; private set; }

        public bool IsMine()
        {
            return ActivatorId == SVGameManager.PlayerIDString;
        }

        public bool IsExpired()
        {            
            long endTime = ParentItem.EndTime.Value;
            // Counts as expired one second before the end time: with an end time of 1000, a server
            // time of 999 already returns true.
            return NetStatus.GetServerAuthoritativeTime("socialBoosts") >= endTime - 1;
        }

        public bool NotStarted()
        {
            long startTime = ParentItem.StartTime.Value;
            // Allows ServerTimeThreshold of slack: with a start of 1000 and a threshold of 5, the
            // boost counts as started from server time 995.
            return NetStatus.GetServerAuthoritativeTime("socialBoosts") < startTime - NetStatus.ServerTimeThreshold;
        }

        public long GetReadTime()
        {
            return _readTimestamp;
        }

        public void MarkRead()
        {
            // Only the first call records a time; later calls keep the original timestamp.
            if (_readTimestamp < 0)
            {
                _readTimestamp = SVTime.CurrentUnix();
            }
        }

        public int SecondsUntilExpired()
        {
            long endTime = ParentItem.EndTime.Value;
            long currentTime = NetStatus.GetServerAuthoritativeTime("socialBoosts");
            
            // The difference is cast to int and then clamped, so any time past the end reports 0.
            return UnityEngine.Mathf.Max(0, (int)(endTime - currentTime));
        }

        protected override bool LoadEntityFromDict(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return false;
            }

            BoostId = WellezoUtil.GetOrDefault(dict, KEY_BOOST, string.Empty);
            ActivatorId = WellezoUtil.GetOrDefault(dict, KEY_ACTIVATOR, string.Empty);

            // An unknown boost id only clears _isValid; loading still returns true, and IsActive
            // will report false for this entity.
            BoostConfig boostConfig = DynamicBoostManager.Instance.GetConfigFromItem(BoostId);
            if (boostConfig != null)
            {
                _isValid = true;
            }
            else
            {
                _isValid = false;
            }
            return true;
        }

        protected override void SaveEntityToDict(Dictionary<string, object> dict)
        {
            if (BoostId != null)
            {
                dict[KEY_BOOST] = BoostId;
            }

            if (ActivatorId != null)
            {
                dict[KEY_ACTIVATOR] = ActivatorId;
            }
        }

        public virtual bool IsActive()
        {
            // Checks in order: the parent must hold this very entity, the config must have been
            // found, the parent must be ACTIVE, connectivity must pass, the boost must have
            // started and must not have expired.
            var state = _parentItem.State;
            
            // validity check. we need a parent item with expected states
            if (!state.HasValue || ParentItem.GetEntity<MarketV2EntityBoost>() != this)
            {
                return false;
            }

            if (!_isValid)
            {
                return false;
            }

            // the parent...MUST...BE...ACTIVE...
            if (state.Value != MarketV2ItemState.ACTIVE)
            {
                return false;
            }

            if (!SocialManager.FastConnectivityCheck())
            {
                return false;
            }

            // boost must have started
            if (NotStarted())
            {
                return false;
            }

            // boost still going strong
            if (IsExpired())
            {
                return false;
            }

            return true;
        }
    }
}
