/*
 * Turns leaderboard service JSON into typed models. ResponseContainer<T>.FromJson parses a JSON
 * string with Json.Deserialize into nested dictionaries and reads the status code. It then
 * searches the error_data node recursively for an error object and passes the "data" node to T
 * through its ILoadJson implementation. Each ILoadJson class expects a different nesting of
 * leaderboard, tier, bucket or player keys around lists of score objects. Each score object
 * becomes a LeaderboardPlayerData. That class can write itself back to a dictionary, sort by
 * score, and hold a FriendHelper built from its PlayerId.
 */
using Legacy.Wellezo.Zdk.ZMiniJSON;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.LeaderboardsV2Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Legacy.Wellezo.Zdk.LeaderboardsV2Model
{
    /// <summary>
    /// Wraps one service reply. T must read itself through ILoadJson and needs a parameterless
    /// constructor, because the data node is loaded into a new instance of it.
    /// </summary>
    public class ResponseContainer<T> where T : ILoadJson, new()
    {
        /// <summary>
        /// Because this is a struct, ErrorData always exists. When no error object is found, its
        /// strings stay null and Code is the enum's zero value.
        /// </summary>
        public struct ErrorDataInfo
        {
            public string Category;
            public LeaderboardErrorCode Code;
            public string Msg;

            public override string ToString()
            {
                return string.Format("{0} : {1} : {2}", Category, Code, Msg);
            }
        }

        public static ResponseContainer<T> FromJson(string json)
        {
            // A null or empty string yields null without attempting a parse.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            Dictionary<string, object> res;
            // If the parsed value is not a dictionary, for example a top-level array, res is null
            // and the overload below returns null.
            res = Json.Deserialize(json) as Dictionary<string, object>;

            return FromJson(res);
        }

        public static ResponseContainer<T> FromJson(Dictionary<string, object> json)
        {
            if (json == null)
            {
                return null;
            }
            ResponseContainer<T> retVal = new ResponseContainer<T>();

            // A missing status_code leaves StatusCode null.
            retVal.StatusCode = json.GetOrDefault<string>("status_code", null);
            // ErrorData is a struct field, so it is passed by ref so the search writes straight
            // into retVal. The bool result is ignored, and an absent error leaves the default
            // struct.
            UnburyErrorData(json.GetDictionary("error_data"), ref retVal.ErrorData);

            object res;
            // Without a "data" key, Data stays default(T), which is null for class models. With
            // one, Data is whatever LoadJsonOrDefault assigned to the out parameter.
            if (json.TryGetValue("data", out res))
            {
                T dataInstance;
                DataModelHelpers.LoadJsonOrDefault(res, out dataInstance);
                retVal.Data = dataInstance;
            }

            return retVal;
        }

        #region Helper Function

        /// <summary>
        /// Does a depth-first search for the first dictionary that has all of "category", "code"
        /// and "msg". For example, {"lb":{"category":"c","code":7,"msg":"m"}} fails at the top
        /// level and then matches one level down. Siblings are tried in the dictionary's
        /// enumeration order, and the first match stops the search.
        /// </summary>
        private static bool UnburyErrorData(Dictionary<string, object> dictionary, ref ErrorDataInfo errorData)
        {
            if (dictionary == null)
            {
                return false;
            }
            if (dictionary.ContainsKey("category") && dictionary.ContainsKey("code") && dictionary.ContainsKey("msg"))
            {
                errorData.Category = dictionary.GetOrDefault("category", default(string));
                // The code is read as a long and narrowed to int before the enum cast, so 7L
                // becomes (LeaderboardErrorCode)7.
                errorData.Code = (LeaderboardErrorCode)(int)dictionary.GetOrDefault("code", 0L);
                errorData.Msg = dictionary.GetOrDefault("msg", default(string));
                return true;
            }
            // Values that are not dictionaries become null through the cast and make the recursive
            // call return false at once, so only nested objects are explored.
            foreach (KeyValuePair<string, object> kvp in dictionary)
            {
                if (UnburyErrorData(kvp.Value as Dictionary<string, object>, ref errorData))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        public string StatusCode;
        public ErrorDataInfo ErrorData;
        public T Data;
    }

    /// <summary>
    /// Keeps the raw data node untouched for callers that interpret it themselves. Loading fails
    /// only when the node is null.
    /// </summary>
    public class GenericDataModel : ILoadJson
    {
        public object Data;

        public bool LoadJson(object json)
        {
            Data = json;
            return json != null;
        }
    }

    /// <summary>
    /// Equality and hashing use only PlayerId, so the same player on two leaderboards counts as
    /// equal in sets and dictionaries. Ordering puts higher scores first. IsRealPlayer starts true
    /// and is cleared only by MarkNotRealPlayer.
    /// </summary>
    public class LeaderboardPlayerData : ILoadJson, IComparable<LeaderboardPlayerData>
    {
        public bool IsRealPlayer = true;
        public string PlayerId;
        public string Leaderboard;
        public string Extra;
        public string Tier;
        public string Bucket;
        public long Rank;
        public long Score;
        public long PeriodOffset;

        /// <summary>
        /// Creates the helper lazily on first read. Returns null for entries marked as not real, or
        /// when no helper could be made because PlayerId is empty.
        /// </summary>
        public Friend FriendData
        {
            get
            {
                if (IsRealPlayer == false)
                {
                    return null;
                }
                if (FriendHelperInstance == null)
                {
                    SetFriendHelper();
                }
                return FriendHelperInstance != null ? FriendHelperInstance.FriendData : null;
            }
        }

        public FriendHelper FriendHelperInstance { get; private set; }

        /// <summary>
        /// Copies the data fields but not IsRealPlayer, so the target keeps its own flag. It then
        /// rebuilds the helper for the new PlayerId.
        /// </summary>
        public bool Load(LeaderboardPlayerData otherData)
        {
            if (otherData == null)
            {
                return false;
            }
            PlayerId = otherData.PlayerId;
            Leaderboard = otherData.Leaderboard;
            Extra = otherData.Extra;
            Tier = otherData.Tier;
            Bucket = otherData.Bucket;
            Rank = otherData.Rank;
            Score = otherData.Score;
            PeriodOffset = otherData.PeriodOffset;
            SetFriendHelper();
            return true;
        }

        public bool LoadJson(object data)
        {
            Dictionary<string, object> infoDict = data as Dictionary<string, object>;
            if (infoDict == null)
            {
                return false;
            }
            // The "id", "name" and "extra" lookups fall back to the current values. This lets
            // callers preset PlayerId or Leaderboard from surrounding keys, while the node's own
            // values still win when present.
            PlayerId = infoDict.GetOrDefault("id", PlayerId);
            Leaderboard = infoDict.GetOrDefault("name", Leaderboard);
            Rank = (long)infoDict.GetOrDefault("rank", (Int64)0);
            // The numeric fields fall back to 0, and "tier" and "bucket" fall back to null. A
            // reload therefore clears values that the node omits, including any Tier or Bucket set
            // before the call.
            Score = infoDict.GetOrDefault("score", (Int64)0);
            PeriodOffset = infoDict.GetOrDefault("period_offset", (Int64)0);
            Extra = infoDict.GetOrDefault("extra", Extra);
            Tier = infoDict.GetOrDefault("tier", (string)null);
            Bucket = infoDict.GetOrDefault("bucket", (string)null);
            // PlayerId may have just changed, so the helper is rebuilt to match it.
            SetFriendHelper();
            return true;
        }

        /// <summary>
        /// Writes the same keys that LoadJson reads. "id", "name", "rank" and "score" are always
        /// written. "period_offset" is written only when positive, and "extra", "tier" and "bucket"
        /// only when non-null. On a round trip the omitted ones come back as 0 or null.
        /// </summary>
        public Dictionary<string, object> SaveJson()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("id", PlayerId);
            dict.Add("name", Leaderboard);
            dict.Add("rank", Rank);
            dict.Add("score", Score);
            if (PeriodOffset > 0L)
            {
                dict.Add("period_offset", PeriodOffset);
            }
            if (Extra != null)
            {
                dict.Add("extra", Extra);
            }
            if (Tier != null)
            {
                dict.Add("tier", Tier);
            }
            if (Bucket != null)
            {
                dict.Add("bucket", Bucket);
            }
            return dict;
        }

        /// <summary>
        /// Disposes and drops the helper. Afterwards FriendData returns null and SetFriendHelper
        /// does nothing.
        /// </summary>
        public void MarkNotRealPlayer()
        {
            IsRealPlayer = false;
            if (FriendHelperInstance != null)
            {
                FriendHelperInstance.Dispose();
            }
            FriendHelperInstance = null;
        }

        /// <summary>
        /// Skips non-real players entirely. For the others, any existing helper is disposed first,
        /// and a new one is created only when PlayerId is non-empty.
        /// </summary>
        public void SetFriendHelper()
        {
            if (IsRealPlayer == false)
            {
                return;
            }
            if (FriendHelperInstance != null)
            {
                FriendHelperInstance.Dispose();
            }
            if (PlayerId.IsNullOrEmpty())
            {
                return;
            }
            FriendHelperInstance = new FriendHelper(PlayerId);
        }

        public override string ToString()
        {
            return string.Format("PlayerId={0} Leaderboard={1} Extra={2} Tier={3} Bucket={4} Rank={5} Score={6} PeriodOffset={7} ", PlayerId, Leaderboard, Extra, Tier, Bucket, Rank, Score, PeriodOffset);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, which also compares PlayerId alone.
            return PlayerId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            LeaderboardPlayerData other = obj as LeaderboardPlayerData;
            return other != null ? other.PlayerId == PlayerId : false;
        }

        /// <summary>
        /// Sorts by score descending. Ties are broken by PlayerId, also descending, and a null
        /// other sorts after this entry. Example: Score 100 against other.Score 250 gives diff 150
        /// and returns 1, so this entry sorts after the higher score. The sign is computed from
        /// diff rather than returned directly because diff is a long and the method must return an
        /// int.
        /// </summary>
        public int CompareTo(LeaderboardPlayerData other)
        {
            if (other == null)
            {
                return -1;
            }
            long diff = other.Score - Score;
            if (diff == 0)
            {
                return other.PlayerId.CompareTo(PlayerId);
            }
            return diff > 0 ? 1 : diff < 0 ? -1 : 0;
        }
    }

    /// <summary>
    /// Expects {"metadata": {...}, "&lt;leaderboard&gt;": {"&lt;key&gt;": [score objects]}}. It
    /// overrides the base walk entirely, because the outer key here is the leaderboard rather than
    /// the player.
    /// </summary>
    public class GetScoresForPlayerData : GetPlayerDataResult
    {
        public long Cardinality;
        public string Bucket;

        public override bool LoadJson(object json)
        {
            Dictionary<string, object> jsonDict = json as Dictionary<string, object>;
            if (jsonDict == null)
            {
                return false;
            }

            foreach (var kvp in jsonDict)
            {
                if (kvp.Key == "metadata")
                {
                    var data = kvp.Value as Dictionary<string, object>;
                    // Each nested metadata object overwrites Cardinality and Bucket, so the last
                    // one enumerated wins. A missing "card" becomes 0 and a missing "bucket"
                    // becomes null.
                    foreach (var pair in data)
                    {
                        var nested = pair.Value as Dictionary<string, object>;
                        if (nested != null)
                        {
                            Cardinality = nested.GetOrDefault("card", 0L);
                            Bucket = nested.GetOrDefault<string>("bucket", null);
                        }
                    }
                    continue;
                }
                var dict = kvp.Value as Dictionary<string, object>;
                // Every inner value must be a list of score objects. Any other value fails the
                // whole load, but entries already added stay in PlayerData. The inner key itself
                // is not used.
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    List<object> scoreList = pair.Value as List<object>;
                    if (scoreList == null)
                    {
                        return false;
                    }
                    foreach (object obj in scoreList)
                    {
                        // Leaderboard is preset from the outer key, but a "name" field in the
                        // score object replaces it during LoadJson.
                        LeaderboardPlayerData scoreData = new LeaderboardPlayerData { Leaderboard = kvp.Key };
                        if (!scoreData.LoadJson(obj))
                        {
                            return false;
                        }
                        PlayerData.Add(scoreData);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Expects a "metadata" entry with period timing, plus player entries per leaderboard. MetaData
    /// keeps the raw metadata dictionary for callers.
    /// </summary>
    public class LeaderboardData : GetPlayerDataResult
    {
        public Dictionary<string, object> MetaData;
        public long startTime;
        public long endTime;
        public long remainingTime;
        public long periodNumber;
        public bool isActive;
        public long activeStartTime;
        public long activeEndTime;

        public override bool LoadJson(object json)
        {
            Dictionary<string, object> jsonDict = json as Dictionary<string, object>;
            if (jsonDict == null)
            {
                return false;
            }

            foreach (var kvp in jsonDict)
            {
                if (kvp.Key == "metadata")
                {
                    MetaData = kvp.Value as Dictionary<string, object>;
                    foreach (var pair in MetaData)
                    {
                        var nested = pair.Value as Dictionary<string, object>;
                        if (nested != null)
                        {
                            // Each timing field falls back to its previous value, so across
                            // several nested objects the last one holding a key wins. is_active
                            // resets to false for every object that lacks it.
                            remainingTime = nested.GetOrDefault<long>("time_left", remainingTime);
                            endTime = nested.GetOrDefault<long>("end_time", endTime);
                            startTime = nested.GetOrDefault<long>("start_time", startTime);
                            periodNumber = nested.GetOrDefault<long>("period_number", periodNumber);
                            isActive = nested.GetOrDefault<bool>("is_active", false);

                            // The current time is derived from the period end minus the time left.
                            // Example: end_time 10000 and time_left 2500 give now = 7500.
                            long now = endTime - remainingTime;
                            if (nested.ContainsKey("in_windows"))
                            {
                                List<object> inWindows = nested["in_windows"] as List<object>;
                                if (inWindows != null)
                                {
                                    // Stops at the relevant window. When active, that is the first
                                    // window containing now. When inactive, it is the first window
                                    // that starts after now, which is the next one. Example with
                                    // now = 7500 and windows 1000-2000, 7000-8000, 9000-9500:
                                    // active stops at 7000-8000, and inactive stops at 9000-9500.
                                    // If no window qualifies, the last window's bounds remain. A
                                    // window missing "start" or "end" keeps the previous value.
                                    foreach (var window in inWindows)
                                    {
                                        Dictionary<string, object> dict = window as Dictionary<string, object>;
                                        if (dict != null)
                                        {
                                            activeStartTime = dict.GetOrDefault<long>("start", activeStartTime);
                                            activeEndTime = dict.GetOrDefault<long>("end", activeEndTime);
                                            if (isActive)
                                            {
                                                if (now >= activeStartTime && now <= activeEndTime)
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                if (now < activeStartTime)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    continue;
                }

                // A player value may be a dictionary keyed by player id or a plain list of score
                // objects. Any other shape fails the load, leaving the entries added so far in
                // PlayerData.
                var dict1 = kvp.Value as Dictionary<string, object>;
                var list = kvp.Value as List<object>;
                if (dict1 != null)
                {
                    foreach (KeyValuePair<string, object> pair in dict1)
                    {
                        // PlayerId comes from the dictionary key, but an "id" field inside the
                        // score object replaces it.
                        LeaderboardPlayerData scoreData = new LeaderboardPlayerData
                        {
                            PlayerId = pair.Key,
                            Leaderboard = kvp.Key
                        };
                        if (!scoreData.LoadJson(pair.Value))
                        {
                            return false;
                        }
                        PlayerData.Add(scoreData);
                    }
                }
                else if (list != null)
                {
                    foreach (object obj in list)
                    {
                        LeaderboardPlayerData scoreData = new LeaderboardPlayerData { Leaderboard = kvp.Key };
                        if (!scoreData.LoadJson(obj))
                        {
                            return false;
                        }
                        PlayerData.Add(scoreData);
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// The default walk expects {"&lt;playerId&gt;": {"&lt;leaderboard&gt;": [score objects]}},
    /// with both keys preset on each entry. Unlike the subclasses, it skips values of the wrong
    /// shape instead of failing. Only a score node that is not a dictionary fails the load.
    /// </summary>
    public class GetPlayerDataResult : ILoadJson
    {
        /// <summary>
        /// Loads append here and never clear it, so calling LoadJson twice on one instance
        /// accumulates entries.
        /// </summary>
        public List<LeaderboardPlayerData> PlayerData = new List<LeaderboardPlayerData>(0);

        public virtual bool LoadJson(object json)
        {
            Dictionary<string, object> jsonDict = json as Dictionary<string, object>;
            if (jsonDict == null)
            {
                return false;
            }

            foreach (var kvp in jsonDict)
            {
                var dict = kvp.Value as Dictionary<string, object>;
                if (dict == null)
                {
                    continue;
                }
                foreach (KeyValuePair<string, object> pair in dict)
                {
                    List<object> scoreList = pair.Value as List<object>;
                    if (scoreList == null)
                    {
                        continue;
                    }
                    foreach (object obj in scoreList)
                    {
                        LeaderboardPlayerData scoreData = new LeaderboardPlayerData { Leaderboard = pair.Key, PlayerId = kvp.Key };
                        if (!scoreData.LoadJson(obj))
                        {
                            return false;
                        }
                        PlayerData.Add(scoreData);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Counts players per leaderboard and tier, or per leaderboard, tier and bucket. Bucket is null
    /// for tier-level counts, and ToString then leaves it out.
    /// </summary>
    public class LeaderboardCardinalityInfo : ILoadJson
    {
        public struct Entry
        {
            public string Leaderboard;
            public string Tier;
            public string Bucket;
            public long Count;

            public Entry(string leaderboard, string tier, string bucket, long count)
            {
                Leaderboard = leaderboard;
                Tier = tier;
                Bucket = bucket;
                Count = count;
            }

            public override string ToString()
            {
                if (Bucket != null)
                {
                    return string.Format("LB {0}, Tier {1}, Bucket {2}, Count = {3}", Leaderboard, Tier, Bucket, Count);
                }
                return string.Format("LB {0}, Tier {1}, Count = {2}", Leaderboard, Tier, Count);
            }
        }

        public List<Entry> Entries = new List<Entry>(0);

        public bool LoadJson(object data)
        {
            Dictionary<string, object> cardDict = data as Dictionary<string, object>;
            if (cardDict == null)
            {
                return false;
            }

            foreach (var lb in cardDict)
            {
                Dictionary<string, object> tierData = lb.Value as Dictionary<string, object>;
                if (tierData == null)
                {
                    return false;
                }

                // Example: {"weekly":{"gold":{"b1":12,"b2":9},"silver":40}} yields the entries
                // (weekly, gold, b1, 12), (weekly, gold, b2, 9) and (weekly, silver, null, 40).
                foreach (var tier in tierData)
                {
                    Dictionary<string, object> bucketData = tier.Value as Dictionary<string, object>;
                    if (bucketData != null)
                    {
                        foreach (var bucket in bucketData)
                        {
                            // Bucket counts must be boxed longs, since the unboxing cast throws
                            // for any other type. Tier-level counts are type-checked first and
                            // simply fail the load instead.
                            Entries.Add(new Entry(lb.Key, tier.Key, bucket.Key, (Int64)bucket.Value));
                        }
                    }
                    else if (tier.Value is Int64)
                    {
                        Entries.Add(new Entry(lb.Key, tier.Key, null, (Int64)tier.Value));
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Collects score entries listed per leaderboard and tier, optionally split by bucket. Values
    /// of other shapes at any level are skipped rather than failing.
    /// </summary>
    public class LeaderboardTierBucketInfo : ILoadJson
    {
        public List<LeaderboardPlayerData> Entries = new List<LeaderboardPlayerData>(0);

        public bool LoadJson(object data)
        {
            Dictionary<string, object> cardDict = data as Dictionary<string, object>;
            if (cardDict == null)
            {
                return false;
            }

            foreach (var lb in cardDict)
            {
                Dictionary<string, object> tierData = lb.Value as Dictionary<string, object>;
                if (tierData == null)
                {
                    continue;
                }

                foreach (var tier in tierData)
                {
                    List<object> scoreList = tier.Value as List<object>;
                    Dictionary<string, object> bucketData = tier.Value as Dictionary<string, object>;
                    if (scoreList != null)
                    {
                        foreach (var score in scoreList)
                        {
                            var scoreToApppend = new LeaderboardPlayerData();
                            if (!scoreToApppend.LoadJson(score))
                            {
                                return false;
                            }
                            // These are set after LoadJson because LoadJson resets Tier and
                            // Bucket. The structure's keys therefore override any "name", "tier"
                            // or "bucket" inside the score object.
                            scoreToApppend.Leaderboard = lb.Key;
                            scoreToApppend.Tier = tier.Key;
                            Entries.Add(scoreToApppend);
                        }
                    }
                    else if (bucketData != null)
                    {
                        foreach (var bucket in bucketData)
                        {
                            scoreList = bucket.Value as List<object>;
                            if (scoreList != null)
                            {
                                foreach (var score in scoreList)
                                {
                                    var scoreToApppend = new LeaderboardPlayerData();
                                    if (!scoreToApppend.LoadJson(score))
                                    {
                                        return false;
                                    }
                                    scoreToApppend.Leaderboard = lb.Key;
                                    scoreToApppend.Tier = tier.Key;
                                    scoreToApppend.Bucket = bucket.Key;
                                    Entries.Add(scoreToApppend);
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Keeps the settings node as a raw dictionary. Loading fails when the node is not one.
    /// </summary>
    public class LeaderboardSettings : ILoadJson
    {
        public Dictionary<string, object> Settings;

        public bool LoadJson(object data)
        {
            Settings = data as Dictionary<string, object>;
            return Settings != null;
        }
    }
}
