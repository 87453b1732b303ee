/*
 * Serializable cruise ship theme data, registered as ProtoData subtype 285. It holds dock and ship
 * visual paths, an asset bundle name and the theme's visitor definitions.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(285, typeof(ProtoData))]
public class ProtoCruiseShipTheme : ProtoData
{
    public ProtoCruiseShipTheme()
    {
    }

    [ProtoMember(4)]
    public string dockDressingVisualPath { get; set; }

    [ProtoMember(5)]
    public string shipVisualPath { get; set; }

    [ProtoMember(6)]
    public string themeBundleName { get; set; }

    [ProtoMember(7)]
    public List<ProtoCruiseShipVisitor> visitors { get; set; }
}
