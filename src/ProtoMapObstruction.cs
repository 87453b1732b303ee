/*
 * Obstruction record with two required lists, fields 2 and 3: integer coordinate keys and
 * SVObstructionManager terrain types.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class ProtoMapObstruction : ProtoData
{
    [ProtoMember(2, IsRequired = true)]
    public List<int> coordinateKeys { get; set; }
    [ProtoMember(3, IsRequired = true)]
    public List<SVObstructionManager.TerrainType> terrainData { get; set; }
}
