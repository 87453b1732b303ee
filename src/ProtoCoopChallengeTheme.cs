/*
 * Visual theme for a co-op challenge: a theme id, a merchant name and an icon name.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoCoopChallengeTheme {

    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string themeId;
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string merchantName;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public string themeIcon;
}
