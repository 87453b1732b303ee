/*
 * Base type for every record in the proto database. The ProtoInclude tags let protobuf-net write
 * and read each listed subclass through a ProtoData reference. Those tag numbers identify the
 * subclass on the wire, so changing one breaks data already stored.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
[ProtoInclude(105, typeof(ProtoSound))]
[ProtoInclude(110, typeof(ProtoInventoryItem))]
[ProtoInclude(111, typeof(ProtoLevel))]
[ProtoInclude(113, typeof(ProtoSetting))]
[ProtoInclude(114, typeof(ProtoMarketingPopup))]
[ProtoInclude(115, typeof(ProtoQuest))]
[ProtoInclude(119, typeof(ProtoMapZone))]
[ProtoInclude(120, typeof(ProtoUIManagerData))]
[ProtoInclude(122, typeof(ProtoMapObstruction))]
[ProtoInclude(123, typeof(ProtoLanguage))]
[ProtoInclude(125, typeof(ProtoAchievement))]
[ProtoInclude(126, typeof(ProtoMapDebris))]
[ProtoInclude(127, typeof(ProtoInventoryBundle))]
[ProtoInclude(128, typeof(ProtoEvent))]
[ProtoInclude(130, typeof(ProtoArtSchedule))]
[ProtoInclude(132, typeof(ProtoExperiment))]
public partial class ProtoData
{
    public string id;
    public ProtoData ()
    {
    }
}
