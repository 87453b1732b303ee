/*
 * Holds a cruise ship order carried by a market item: a map of required items to quantities, a map
 * of rewards to amounts, the cruise it belongs to, a visitor id, a cooldown flag and a start/end
 * time pair. LoadEntityFromDict fills these from the market JSON, converting every task and reward
 * value to int, and SaveEntityToDict writes them back with a derived happiness figure.
 * ImplicitOrder turns the two maps into an Order on first use. IsValid and IsClaimed share checks
 * against the parent item, the current cruise in CruiseShipManager and the end time, differing in
 * whether the parent must be ACTIVE or CLOSED.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.MarketV2Model;

namespace Legacy.Wellezo.Zdk.MarketV2Entity
{
    public class MarketV2EntityCruiseShipOrder : MarketV2EntityBase
    {
        public const string TASKS_KEY = "tasks";
        public const string REWARDS_KEY = "rewards";
        /// <summary>
        /// Keys are task item ids and values are quantities; replaced wholesale on each load.
        /// </summary>
        private Dictionary<string, object> _taskDict = new Dictionary<string, object>(0);
        /// <summary>
        /// Keys are reward ids and values are amounts; the "happiness" and "xp" entries are also
        /// read by HappinessAmount and XpAmount.
        /// </summary>
        private Dictionary<string, object> _rewardDict = new Dictionary<string, object>(0);

        private bool _hasCooldown;
        private int _visitorId;
        private long _startTimeStamp;
        private long _endTimeStamp;
        private string _cruiseId = string.Empty;
        private string _leaderboardId = string.Empty;

        /// <summary>
        /// Built lazily by ImplicitOrder and then reused on every later access.
        /// </summary>
        private Order _implicitOrder;

        public MarketV2EntityCruiseShipOrder(MarketDataModel parentItem)
            : base(parentItem)
        {
        }

        /// <summary>
        /// Leaves the parent unset; SetParentItem must be called before methods that read
        /// ParentItem directly, such as IsValid, IsClaimedById or GetOwnerId.
        /// </summary>
        public MarketV2EntityCruiseShipOrder()
        {

        }

        public Order ImplicitOrder
        {
            get
            {
                // Each task becomes an OrderTask with its quantity and each reward an ItemReward
                // with a zero third argument; e.g. tasks {"x": 3} give one task needing 3.
                if (_implicitOrder == null && _taskDict != null && _rewardDict != null)
                {
                    List<OrderTask> tasks = new List<OrderTask>();
                    foreach (var kvp in _taskDict)
                    {
                        int quantityNeeded = System.Convert.ToInt32(kvp.Value);
                        tasks.Add(new OrderTask(kvp.Key, quantityNeeded, null));
                    }

                    List<ItemReward> rewards = new List<ItemReward>();
                    foreach (var kvp in _rewardDict)
                    {
                        int quantityAwarded = System.Convert.ToInt32(kvp.Value);
                        rewards.Add(new ItemReward(kvp.Key, quantityAwarded, 0));
                    }

                    _implicitOrder = new Order(tasks, rewards, null, 0);
                }
                return _implicitOrder;
            }
        }

        public int HappinessAmount
        {
            get
            {
                // Returns 0 when the reward map has no happiness entry.
                if (_rewardDict != null && _rewardDict.ContainsKey("happiness"))
                {
                    return System.Convert.ToInt32(_rewardDict["happiness"]);
                }
                return 0;
            }
        }

        public int XpAmount
        {
            get
            {
                if (_rewardDict != null && _rewardDict.ContainsKey("xp"))
                {
                    return System.Convert.ToInt32(_rewardDict["xp"]);
                }
                return 0;
            }
        }

        public bool HasCooldown()
        {
            return _hasCooldown;
        }

        public long GetStartTimestamp()
        {
            return _startTimeStamp;
        }

        /// <summary>
        /// The start timestamp doubles as the cooldown end: with start 1100 and server time 1000
        /// this returns 100, and once server time reaches 1100 it returns 0.
        /// </summary>
        public long GetTimeTillCooldownEnds()
        {
            long serverTime = NetStatus.GetServerAuthoritativeTime(null);
            return _startTimeStamp > serverTime ? _startTimeStamp - serverTime : 0;
        }

        public bool IsInCooldown()
        {
            // True only for orders flagged with a cooldown whose start time is still ahead.
            return HasCooldown() && GetTimeTillCooldownEnds() > 0;
        }

        public bool IsExpired()
        {
            // Uses NetStatus.ServerTime, not the authoritative clock that the cooldown check
            // reads.
            return NetStatus.ServerTime >= _endTimeStamp;
        }

        public bool IsClaimedById(string id)
        {
            // Needs both a claimed order and a buyer id equal to the given id.
            return IsClaimed() && ParentItem.BuyerId == id;
        }

        public string GetOwnerId()
        {
            return ParentItem.BuyerId;
        }

        public string GetOrderId()
        {
            // Returns an empty string when no parent is set, unlike GetOwnerId, which reads the
            // parent directly.
            return _parentItem == null ? string.Empty : _parentItem.MarketId;
        }

        public int GetVisitorId()
        {
            return _visitorId;
        }

        public bool IsValid()
        {
            // Valid means the parent is ACTIVE and still holds this exact entity, the order
            // belongs to the cruise currently loaded in CruiseShipManager, and the end time has
            // not passed.
            var state = _parentItem.State;

            if (!state.HasValue || ParentItem.GetEntity<MarketV2EntityCruiseShipOrder>() != this)
            {
                return false;
            }

            if (state.Value != MarketV2ItemState.ACTIVE)
            {
                return false;
            }

            if (CruiseShipManager.Instance == null || CruiseShipManager.Instance.MyContext == null ||
                CruiseShipManager.Instance.MyContext.CurrentCruise == null ||
                _cruiseId != CruiseShipManager.Instance.MyContext.CurrentCruise.Id)
            {
                return false;
            }

            if (IsExpired())
            {
                return false;
            }

            return true;
        }

        public bool IsClaimed()
        {
            if (_parentItem == null)
            {
                return false;
            }

            var state = _parentItem.State;
            if (!state.HasValue || ParentItem.GetEntity<MarketV2EntityCruiseShipOrder>() != this)
            {
                return false;
            }

            if (CruiseShipManager.Instance == null || CruiseShipManager.Instance.MyContext == null ||
                CruiseShipManager.Instance.MyContext.CurrentCruise == null ||
                _cruiseId != CruiseShipManager.Instance.MyContext.CurrentCruise.Id)
            {
                return false;
            }

            if (IsExpired())
            {
                return false;
            }

            // Passes the same cruise and expiry checks as IsValid, then requires the parent to be
            // CLOSED, so an order stops reporting claimed once it expires or another cruise is
            // current.
            return state.Value == MarketV2ItemState.CLOSED;
        }

        protected override bool LoadEntityFromDict(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return false;
            }

            try
            {
                // The map is replaced before reading, so a later failure leaves it empty or partly
                // filled rather than holding the previous load.
                _taskDict = new Dictionary<string, object>();
                // The indexer throws when the key is absent; the outer catch turns that into a
                // false return.
                object taskDictObj = dict[TASKS_KEY];
                // A value of any other shape is logged and leaves the task map empty.
                if (taskDictObj is Dictionary<string, object>)
                {
                    foreach (var kvp in taskDictObj as Dictionary<string, object>)
                    {
                        _taskDict[kvp.Key] = System.Convert.ToInt32(kvp.Value);
                    }
                }
                else
                {
                    CruiseShipManager.Error("Task dict was not in a readable format");
                }

                _rewardDict = new Dictionary<string, object>();
                object rewardDictObj = dict[REWARDS_KEY];
                if (rewardDictObj is Dictionary<string, object>)
                {
                    foreach (var kvp in rewardDictObj as Dictionary<string, object>)
                    {
                        _rewardDict[kvp.Key] = System.Convert.ToInt32(kvp.Value);
                    }
                }
                else
                {
                    CruiseShipManager.Error("Reward dict was not in a readable format");
                }

                _cruiseId = WellezoUtil.GetOrDefault(dict, "cruiseId", string.Empty);
                _leaderboardId = WellezoUtil.GetOrDefault(dict, "leaderboardId", string.Empty);
                _hasCooldown = WellezoUtil.GetOrDefault(dict, "hasCooldown", false);

                try
                {
                    // Has its own try so a bad visitorId leaves _visitorId unchanged without
                    // failing the whole load.
                    _visitorId = WellezoUtil.GetOrDefault(dict, "visitorId", 0);
                }
                catch (Exception)
                {
                }

                _startTimeStamp = WellezoUtil.GetOrDefault(dict, "startTime", 0);
                _endTimeStamp = WellezoUtil.GetOrDefault(dict, "endTime", 0);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses Add, which throws on a duplicate key; the base SaveJson passes a dictionary holding
        /// only the entity type key, so these names must stay distinct from it.
        /// </summary>
        protected override void SaveEntityToDict(Dictionary<string, object> dict)
        {
            dict.Add(TASKS_KEY, _taskDict);
            dict.Add(REWARDS_KEY, _rewardDict);
            dict.Add("cruiseId", _cruiseId);
            dict.Add("leaderboardId", _leaderboardId);
            dict.Add("hasCooldown", _hasCooldown);
            dict.Add("visitorId", _visitorId);
            dict.Add("startTime", _startTimeStamp);
            dict.Add("endTime", _endTimeStamp);
            // Saved as a top-level copy of the reward map's happiness entry, 0 when absent.
            dict.Add("happiness", HappinessAmount);
        }
    }
}
