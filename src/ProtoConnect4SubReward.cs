/*
 * A points entry paired with a prize box id, used as an element of
 * ProtoConnect4EventV2.subRewards.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoConnect4SubReward {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string pointsId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public int pointsAmount;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string prizeBoxId;

    /// <summary>
    /// protobuf-net creates instances through this parameterless constructor when reading.
    /// </summary>
    public ProtoConnect4SubReward() {
    }

    public ProtoConnect4SubReward(string pointsId, int pointsAmount, string prizeBoxId) {
      this.pointsId = pointsId;
      this.pointsAmount = pointsAmount;
      this.prizeBoxId = prizeBoxId;
    }
}
