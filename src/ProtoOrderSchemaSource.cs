/*
 * Points to an order schema by id, with an expression for its percent chance.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class ProtoOrderSchemaSource
{
    [ProtoMember(1, IsRequired=false)]
    public string schemaId { get; set; }

    [ProtoMember(2, IsRequired=false)]
    public ProtoExpression percentChanceExpression { get; set; }
}
