/*
 * Holds a phase id; ToString prints it after the label "dataId: ", so a null id gives just the
 * label.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoCraftingEventV2AdaptiveTuning {

    [ProtoBuf.ProtoMember(8, IsRequired = false)]
    public string phaseId;
    public override string ToString() {
      return "dataId: " + phaseId;
    }
}
