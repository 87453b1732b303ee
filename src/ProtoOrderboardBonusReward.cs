/*
 * A reward entry with id, amount and chance, plus a cached pair of id and amount.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoOrderboardBonusReward {

    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string rewardId;
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public int rewardAmount;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public float chance;
    private KeyValuePair<string, int> _bonusReward = default(KeyValuePair<string, int>);

    private KeyValuePair<string, int> BonusReward {
        get {
            // Builds the pair on first read and reuses it, so later edits to rewardId or
            // rewardAmount are not reflected; a pair equal to the default (null id, amount 0) is
            // rebuilt on each read.
            if (_bonusReward.Equals(default(KeyValuePair<string, int>))) _bonusReward = new KeyValuePair<string, int>(
              rewardId, rewardAmount);
            return _bonusReward;
        }
    }
}
