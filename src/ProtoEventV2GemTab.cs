/*
 * One gem tab of an event, serialized as name, icon, prefab path and unlock expression.
 */
using ProtoBuf;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class ProtoEventV2GemTab {

    [ProtoBuf.ProtoMember(1, IsRequired = false)]
    public string name;
    [IconReferenceValidator]
    [ProtoBuf.ProtoMember(2, IsRequired = false)]
    public string icon;
    [ResourcePathValidator]
    [ProtoBuf.ProtoMember(3, IsRequired = false)]
    public string prefab;
    [ProtoBuf.ProtoMember(4, IsRequired = false)]
    public ProtoExpression unlockExpression;
    /// <summary>
    /// tabSelected and _runtimePrefab have no ProtoMember, so protobuf-net neither writes nor reads
    /// them.
    /// </summary>
    public bool tabSelected { get; set; }
    private GameObject _runtimePrefab;

    public GameObject RuntimePrefab {
        get {
            // Loads the prefab on first read and caches it; Unity's overloaded null check also
            // makes a destroyed object load again.
            if (_runtimePrefab == null) _runtimePrefab = SVAssetManager.Load<GameObject>(prefab);
            return _runtimePrefab;
        }
    }
}
