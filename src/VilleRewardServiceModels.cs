/*
 * Converts service responses, each a string-keyed dictionary, into typed fields through LoadJson,
 * whose result becomes the callback's Success or Failure. Each parser builds new collections,
 * skips entries that do not parse, and returns false on an exception. NoDataModel and
 * SessionDataModel accept a response that is not a dictionary, while the other models reject it.
 */
using Legacy.Wellezo.Zdk;
using System;
using System.Collections.Generic;

public class NoDataModel : ILoadJson
{
    public bool LoadJson(object obj)
    {
        return true;
    }
}

public class SessionDataModel : ILoadJson
{
    public Dictionary<string, int> sharedExperimentValues;

    public bool LoadJson(object obj)
    {
        // A response that is not a dictionary returns true with sharedExperimentValues left null,
        // which OnAuthenticate checks for.
        Dictionary<string, object> responseModel = obj as Dictionary<string, object>;
        if (responseModel != null)
        {
            try
            {
                sharedExperimentValues = new Dictionary<string, int>();

                foreach (KeyValuePair<string, object> kvp in responseModel)
                {
                    string key = kvp.Key;
                    Dictionary<string, object> valueMap = kvp.Value as Dictionary<string, object>;

                    if (valueMap == null)
                        continue;

                    // Each entry whose value is a dictionary maps the experiment name to its
                    // "variant", or to 0 when that is missing. For example,
                    // {"ville_shared_rewards_onoff": {"variant": 2}} stores 2, which isEligible
                    // accepts.
                    sharedExperimentValues[key] = valueMap.GetOrDefault("variant", 0);
                }
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }
        else
            return true;
    }
}

public class RewardDataModel : ILoadJson
{
    public List<VilleReward> rewardsEarned;
    public bool granted;
    public VilleReward onlineReward;
    public VilleReward offlineReward;
    public List<VilleReward> rewardsNext;
    public long expirationTime = -1;

    public bool LoadJson(object obj)
    {
        Dictionary<string, object> responseModel = obj as Dictionary<string, object>;
        if (responseModel != null)
        {
            try
            {
                // A missing expiry gives -1, which FetchRewardData treats as already past, so it
                // clears the cached data.
                expirationTime = responseModel.GetOrDefault<int>("expirationTime", -1);
                granted = responseModel.GetOrDefault<bool>("granted", false);

                rewardsNext = new List<VilleReward>();
                var next = responseModel.GetList("list");
                if (next != null)
                {
                    foreach (var rewardCandidate in next)
                    {
                        var item = rewardCandidate.GetDictionary("item");
                        // The weight defaults to 0, and candidates whose item FromJson returns
                        // null for are skipped.
                        var weight = rewardCandidate.GetOrDefault<int>("weight", 0);
                        var reward = VilleReward.FromJson(item, weight);
                        if (reward != null)
                        {
                            rewardsNext.Add(reward);
                        }
                    }
                }
                //End rewardsNext

                offlineReward = VilleReward.FromJson(responseModel.GetDictionary("offline"), 0);
                onlineReward = VilleReward.FromJson(responseModel.GetDictionary("online"), 0);

                rewardsEarned = new List<VilleReward>();
                var queue = responseModel.GetList("queue");
                if (queue != null)
                {
                    foreach (var rewardCandidate in queue)
                    {
                        var item = rewardCandidate.GetDictionary("item");
                        // Queued rewards keep their sender, with an empty string when none is
                        // given.
                        var sender = rewardCandidate.GetOrDefault<string>("sender", String.Empty);
                        var reward = VilleReward.FromJson(item, 0, sender);
                        if (reward != null)
                        {
                            rewardsEarned.Add(reward);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        else
            return false;
    }
}

public class InstallDataModel : ILoadJson
{
    public Dictionary<string, string> sentFrom;
    public VilleReward donorInstallReward;
    public VilleReward recipInstallReward;
    public List<VilleReward> installRewardsEarned;
    public Dictionary<string, VilleReward> recipInstallRewardForApp;
    public Dictionary<string, bool> installStatusForApp;
    public bool installGranted;

    public bool LoadJson(object obj)
    {
        Dictionary<string, object> responseModel = obj as Dictionary<string, object>;
        if (responseModel != null)
        {
            try
            {
                sentFrom = new Dictionary<string, string>();
                var senderStatus = responseModel.GetDictionary("sentFrom");
                if(senderStatus != null)
                {
                    foreach(var status in senderStatus)
                    {
                        var appKey = status.Value as string;
                        if(!String.IsNullOrEmpty(appKey) && !String.IsNullOrEmpty(status.Key))
                        {
                            sentFrom[status.Key] = appKey;
                        }
                    }
                }

                donorInstallReward = VilleReward.FromJson(responseModel.GetDictionary("donorIncentive"), 0);
                recipInstallReward = VilleReward.FromJson(responseModel.GetDictionary("recipientIncentive"), 0);
                // Defaults to true, so a response without "installed" does not lead FetchData to
                // request a grant.
                installGranted = responseModel.GetOrDefault<bool>("installed", true);

                installRewardsEarned = new List<VilleReward>();
                var queue = responseModel.GetList("queue");
                if(queue != null)
                {
                    foreach(var reward in queue)
                    {
                        var item = reward.GetDictionary("item");
                        var sender = reward.GetOrDefault<string>("sender", String.Empty);
                        var rwd = VilleReward.FromJson(item, 0, sender);
                        if (rwd != null)
                        {
                            installRewardsEarned.Add(rwd);
                        }
                    }
                }

                recipInstallRewardForApp = new Dictionary<string, VilleReward>();
                installStatusForApp = new Dictionary<string, bool>();
                var other = responseModel.GetDictionary("other");
                // "other" is optional. When it is missing, no per-app status or incentive is recorded.
                if(other != null)
                {
                    foreach(var kvp in other)
                    {
                        var key = kvp.Key;
                        var storeStatus = kvp.Value as Dictionary<string, object>;
                        if(!String.IsNullOrEmpty(key) && storeStatus != null)
                        {
                            // Each app listed under "other" counts as installed only when its
                            // "installed" flag is true. Its recipient incentive is stored only
                            // when it parses.
                            var installed = storeStatus.GetOrDefault<bool>("installed", false);
                            installStatusForApp[key] = installed;

                            var recipRwd = VilleReward.FromJson(storeStatus.GetDictionary("recipientIncentive"), 0);
                            if(recipRwd != null)
                            {
                                recipInstallRewardForApp[key] = recipRwd;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        return false;
    }
}

public class RedeemResultModel : ILoadJson
{
    public List<bool> results;

    public bool LoadJson(object obj)
    {
        Dictionary<string, object> responseModel = obj as Dictionary<string, object>;
        if (responseModel != null)
        {
            try
            {
                // Only the exact string "success" maps to true, so ["success", "failure"] gives
                // [true, false]. A missing "results" list makes the parse fail.
                var resultStrings = responseModel.GetList<string>("results");
                if(resultStrings != null)
                {
                    results = new List<bool>();
                    foreach(var resultStr in resultStrings)
                    {
                        results.Add(resultStr == "success");
                    }

                    return true;
                }
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        return false;
    }
}
