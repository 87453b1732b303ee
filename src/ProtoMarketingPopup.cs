/*
 * Popup record with a requirements expression, a retry flag and an action expression; tags 4 to 6
 * are unassigned.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class ProtoMarketingPopup : ProtoData
{
    [ProtoMember(2, IsRequired = false)] public ProtoExpression requirements;
    [ProtoMember(3, IsRequired = false)] public bool retry;
    [ProtoMember(7, IsRequired = false)] public ProtoExpression action;
}
