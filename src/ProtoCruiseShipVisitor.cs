/*
 * Describes one cruise ship visitor: its prefab, body and head visuals, candidate names, and
 * request and reward dialog keys. It has no ProtoDerivedFromData attribute and is serialized
 * nested, as in ProtoCruiseShipTheme.visitors.
 */
using ProtoBuf;

[ProtoContract()]
public class ProtoCruiseShipVisitor
{
    public ProtoCruiseShipVisitor()
    {
    }

    [ProtoMember(2)]
    public string themeId { get; set; }

    [ProtoMember(4)]
    public string visitorPrefab { get; set; }

    [ProtoMember(5)]
    public string visitorVisual { get; set; }

    [ProtoMember(6)]
    public string visitorHeadVisual { get; set; }

    [ProtoMember(7)]
    public string[] visitorNames { get; set; }

    [ProtoMember(8)]
    public string[] requestDialogKeys { get; set; }

    [ProtoMember(9)]
    public string[] rewardDialogKeys { get; set; }
}
