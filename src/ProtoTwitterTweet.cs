/*
 * One tweet: a message checked against "Dialogs" with the value 0x5E (94), the same value as
 * MaxTweetMessageLength, plus a url and an icon.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoTwitterTweet {
    private const int MaxTweetMessageLength = 0x5E;

    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    [StringReferenceValidator("Dialogs", 0x5E, true)]
    public string message;
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string url;
    [IconReferenceValidator]
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string icon;
}
