/*
 * Holds a reward list and one donor install reward, with no logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class VilleRewardSettings
{
    public List<VilleReward> rewardsForOthers;
    public VilleReward donorInstallReward;
}
