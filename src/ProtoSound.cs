/*
 * Sound record: one or more sound files with loop, volume, group, 3D and duplicate-limit settings,
 * checked by ProtoSoundValidator and SoundListValidator.
 */
using ProtoBuf;
using System.ComponentModel;

/// <summary>
/// Basic sound definition type, which uses <see cref="ProtoBuf.ProtoContractAttribute"/>.
/// </summary>
[ProtoContract]
[ProtoSoundValidator]
public class ProtoSound
    : ProtoData
{
    [ProtoMember(2, IsRequired = false)]
    [SoundListValidator]
    public string[] soundFiles { get; set; }

    [ProtoMember(3, IsRequired = false)]
    public bool loop { get; set; }

    [ProtoMember(4, IsRequired = false)]
    public float volume { get; set; }

    [ProtoMember(5, IsRequired = false)]
    public ProtoSoundGroup group { get; set; }

    [ProtoMember(6, IsRequired = false)]
    public bool forceStinger { get; set; }

    [ProtoMember(7, IsRequired = false)]
    public bool is3D { get; set; }

    /// <summary>
    /// IsRequired = true makes protobuf-net write this field even when it is 0. DefaultValue(0)
    /// gives the value an absent field takes.
    /// </summary>
    [DefaultValue(0)]
    [ProtoMember(8, IsRequired = true)]
    public int overrideMaxDuplicates;

    [ProtoMember(9, IsRequired = false)]
    public bool overrideDuplicateOverlapFrames { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public bool muteDuringGameLoad { get; set; }
}
