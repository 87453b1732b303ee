/*
 * A package of tweets with a requirements expression, a cogs string and an experiment variant
 * number.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
[ProtoDerivedFromData(0xEB, typeof(ProtoData))]
public class ProtoTwitterPackage : ProtoData {

    /// <summary>
    /// tweets starts as an empty array rather than null.
    /// </summary>
    public ProtoTwitterPackage() {
      tweets = new ProtoTwitterTweet[0];
    }
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public ProtoTwitterTweet[] tweets;
    [ProtoBuf.ProtoMember(6, IsRequired = false)]
    public ProtoExpression requirements;
    [ProtoBuf.ProtoMember(7, IsRequired = false)]
    public string cogs;
    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public int experimentVariant;
}
