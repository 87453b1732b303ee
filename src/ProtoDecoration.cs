/*
 * Serialized decoration market item with an icon, a prefab path and a group-limit expression,
 * tagged 2 to 4. Validator attributes on icon and prefab run during data validation.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(202, typeof(ProtoMarketItem))]
public class ProtoDecoration : ProtoMarketItem, IProtoItem, IProtoPrefab
{
	protected enum Fields
	{
		ICON = 2,
		PREFAB = 3,
		GROUP_LIMIT_EXPRESSION = 4
	}
	
	[ProtoMember((int)Fields.ICON, IsRequired = false), IconReferenceValidator()]
	public string icon { get; set; }
	/// <summary>
	/// A bad prefab path is reported at Error severity.
	/// </summary>
	[ProtoMember((int)Fields.PREFAB, IsRequired = false), ResourcePathValidator(DataValidatorProblemSeverity.Error),
	  PrefabMeshValidator(new string[] { "FV2_Buildings", "FV2_Buildings2", "FV2_Buildings3" }, 40)]
	public string prefab { get; set; }
	
	[ProtoMember((int)Fields.GROUP_LIMIT_EXPRESSION, IsRequired=false)]
	public ProtoExpression groupLimitExpression {get; set;}
}
