/*
 * Holds one row of a table for merchant stack sizes, keyed by difficulty and merchant type. It
 * gives start sizes, the levels after which each one grows, the growth per step and a cap.
 */
using ProtoBuf;

[ProtoDerivedFromData(220, typeof(ProtoData))]
[ProtoContract]
public class ProtoMerchantStackSizeCalculationTable : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    public int difficulty { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public int startMinSize { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public int levelToMaxInc { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public int levelToMinInc { get; set; }

    /// <summary>
    /// The growth values are floats while the sizes they change are ints.
    /// </summary>
    [ProtoMember(6, IsRequired = false)]
    public float minSizeInc { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public int startMaxSize { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public float maxSizeInc { get; set; }

    [ProtoMember(9, IsRequired = false)]
    public string merchantType { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public int max { get; set; }
}
