/*
 * Carries a source version range and a target version alongside four upgrade parts. perform runs
 * the parts in a fixed order: expansions, entities, heroes, then entity transforms, and it skips
 * any part that is null. Because entities run before transforms, names set by entitiesUpgrade are
 * already in place when entityTransformsUpgrade looks objects up by name.
 */
using System;

[global::ProtoBuf.ProtoContract]
[ProtoDerivedFromData(259, typeof(ProtoData))]
public class ProtoBlobUpgrade : ProtoData
{
	[RangeValidator(RangeValidator.RangeType.intType)]
	[global::ProtoBuf.ProtoMember(2, IsRequired = true)]
	public Range<int> fromVersions { get; set; }

	[global::ProtoBuf.ProtoMember(3, IsRequired = true)]
	public int toVersion { get; set; }

	[global::ProtoBuf.ProtoMember(4, IsRequired = true)]
	public ProtoBlobExpansionsUpgrade expansionsUpgrade;

	[global::ProtoBuf.ProtoMember(5, IsRequired = true)]
	public ProtoBlobEntitiesUpgrade entitiesUpgrade;

	[global::ProtoBuf.ProtoMember(6, IsRequired = true)]
	public ProtoBlobHeroesUpgrade heroesUpgrade;

	[global::ProtoBuf.ProtoMember(7, IsRequired = true)]
	public ProtoBlobEntityTransformsUpgrade entityTransformsUpgrade;

	public void perform()
	{
		if (this.expansionsUpgrade != null)
		{
			this.expansionsUpgrade.perform();
		}
		if (this.entitiesUpgrade != null)
		{
			this.entitiesUpgrade.perform();
		}
		if (this.heroesUpgrade != null)
		{
			this.heroesUpgrade.perform();
		}
		if (this.entityTransformsUpgrade != null)
		{
			this.entityTransformsUpgrade.perform();
		}
	}
}
