/*
 * Describes a level-up dialog as protobuf-serialized data: its level, dialog type, camera target,
 * zoom and pan settings, a button text, feature lists and a loot table id. The constructor starts
 * all three feature arrays empty, so a new instance reads as having zero features rather than
 * null.
 */
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(228, typeof(ProtoData))]
public class ProtoCustomLevelUpDialog : ProtoData
{
    public ProtoCustomLevelUpDialog()
        : base() 
    {
        featureIcons = new string[0];
        featureLocTexts = new string[0];
        featureEnabledExpressions = new ProtoExpression[0];
    }

    /// <summary>
    /// Each ProtoMember number is the field's wire tag, and protobuf-net matches fields only by it,
    /// so changing a number stops stored dialogs from filling that property.
    /// </summary>
    [ProtoMember(2, IsRequired = false)]
    public int level { get; set; }
    
    [ProtoMember(3, IsRequired = false)]
    public CustomLevelUpDialogType type { get; set; }
    
    [ProtoMember(4, IsRequired = false)]
    public string cameraTarget { get; set; }
    [ProtoMember(5, IsRequired = false)]
    [StringReferenceValidator("Dialogs", 0, true)]
    public string buttonLocText { get; set; }
    [ProtoMember(6, IsRequired = false)]
    public string[] featureIcons { get; set; }
    [ProtoMember(7, IsRequired = false)]
    public string[] featureLocTexts { get; set; }
    [ProtoMember(8, IsRequired = false)]
    public bool autoTapAfterPan { get; set;}
    [ProtoMember(9, IsRequired = false)]
    public int cameraZoom{ get; set;}
    [ProtoMember(10, IsRequired = false)]
    public ProtoExpression cameraPanEnabledExpression { get; set;}
    [ProtoMember(11, IsRequired = false)]
    public ProtoExpression[] featureEnabledExpressions { get; set;}
    [ProtoMember(12, IsRequired = false)]
    public string awardItemsLootTable { get; set;}
}
