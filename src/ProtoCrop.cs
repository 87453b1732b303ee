/// <summary>
/// Describes a crop definition read from protobuf data. Its auto-properties use tags 2 to 13, and
/// their validator attributes check prefab and resource paths, icons, and references to loot table,
/// inventory item and sound entries. IsUnlocked compares the current player level from
/// SVLevelManager against levelUnlock.
/// </summary>
[global::ProtoBuf.ProtoContract]
[ProtoDerivedFromData(ProtoData.ProtoDataTypes.PROTO_CROP, typeof(ProtoData))]
public class ProtoCrop : ProtoData, IProtoItem, IProtoPrefab
{
    public ProtoCrop() : base()
    {
    }//ProtoCrop

    /// <summary>
    /// Minimum level read by IsUnlocked; an unset value stays at the int default of 0.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired=false)]
    public int levelUnlock
    {
        get;
        set;
    }//levelUnlock type : int

    [global::ProtoBuf.ProtoMember(3, IsRequired=false), PrefabMVBinderValidator, ResourcePathValidator(DataValidatorProblemSeverity.Warning), PrefabMeshValidator(100)]
    public string prefab
    {
        get;
        set;
    }//prefab type : string

    [global::ProtoBuf.ProtoMember(4, IsRequired=false), IconReferenceValidator]
    public string icon
    {
        get;
        set;
    }//icon type : string

    [global::ProtoBuf.ProtoMember(5, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoLootTable), true)]
    public string lootTableId
    {
        get;
        set;
    }//lootTableId type : string

    [global::ProtoBuf.ProtoMember(6, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false)]
    public string lootItem
    {
        get;
        set;
    }//lootItem type : string

    [global::ProtoBuf.ProtoMember(7, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoSound), false)]
    public string collectSound
    {
        get;
        set;
    }//collectSound type : string

    [global::ProtoBuf.ProtoMember(8, IsRequired=false)]
    public int waitTime
    {
        get;
        set;
    }//waitTime type : int

    /// <summary>
    /// Checked as a reference to an inventory item entry, and read together with costAmount as the
    /// cost.
    /// </summary>
    [global::ProtoBuf.ProtoMember(9, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoInventoryItem), true)]
    public string costType
    {
        get;
        set;
    }//costType type : string

    [global::ProtoBuf.ProtoMember(10, IsRequired=false)]
    public int costAmount
    {
        get;
        set;
    }//costAmount type : int

    [global::ProtoBuf.ProtoMember(11, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoSound), false)]
    public string onTapToolInteractSound
    {
        get;
        set;
    }//onTapToolInteractSound type : string

    [global::ProtoBuf.ProtoMember(12, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoSound), false)]
    public string onTapToolCompleteSound
    {
        get;
        set;
    }//onTapToolCompleteSound type : string

    [global::ProtoBuf.ProtoMember(13, IsRequired=false)]
    public bool allowKeyBuyout
    {
        get;
        set;
    }//allowKeyBuyout type : bool

    /// <summary>
    /// Uses an inclusive comparison: with levelUnlock 5, a player at level 5 is already unlocked.
    /// </summary>
    public bool IsUnlocked()
    {
        return SVLevelManager.Instance.Level >= this.levelUnlock;
    }//IsUnlocked
}//ProtoCrop
