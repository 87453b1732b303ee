/*
 * Describes a targeted purchase offer: an array of package-name wrappers, an offer type, a
 * requirements expression, and a purchase category and tier. The constructor starts IAPPackages
 * empty, so a new instance has zero packages rather than null.
 */
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

[ProtoContract()]
public class ProtoTargetedIAPInfo
{
    [ProtoMember(1, IsRequired = false)]
    public string IAPPackageName;
}

[ProtoContract()]
[ProtoDerivedFromData(224, typeof(ProtoData))]
public class ProtoTargetedIAP: ProtoData
{
    public ProtoTargetedIAP() : base() 
    {
        IAPPackages = new ProtoTargetedIAPInfo[0];
    }

    [ProtoMember(2, IsRequired = false)]
    public ProtoTargetedIAPInfo[] IAPPackages;

    [ProtoMember(3, IsRequired = false)]
    public TargetedIAPType IAPType;

    [ProtoMember(4, IsRequired = false)]
    public ProtoExpression requirements;

    [ProtoMember(5, IsRequired = false)]
    public PlayerPurchaseCategory category;

    [ProtoMember(6, IsRequired = false)]
    public PlayerPurchaseTier tier;
}
