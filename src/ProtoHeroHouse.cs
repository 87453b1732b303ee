/*
 * Serialized hero-house building with an icon, a prefab, construction time, cash cost and loot,
 * and a list of hero types it houses. Each list entry is a TypeOfHero contract wrapping one
 * HeroType, so heroTypes is a repeated message rather than a repeated enum. IsPetHouse and
 * IsTempHouse derive classifications from these fields.
 */
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract(), ProtoDerivedFromData(231, typeof(ProtoMarketItem))]
public class ProtoHeroHouse : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoMultiStageBuilding
{
	protected new enum Fields
	{
		ICON = 2,
		PREFAB = 3,
		CONSTRUCTION_TIME_SEC = 21,
		CONSTRUCTION_CASH_COST = 22,
		CONSTRUCTION_LOOT = 24,
		HERO_TYPES = 25,
		VISUAL_UNLOCK_EXPRESSION = 26,
		CUSTOM_INTRO_MOTD = 29,
		IS_TEMP_HERO = 30
	}

	[ProtoContract]
	public class TypeOfHero
	{
		[ProtoMember(1, IsRequired = true)]
		public HeroType heroType { get; set; }
	}

	/// <summary>
	/// No constructor creates this list, so heroTypes stays null when the data holds none.
	/// </summary>
	[ProtoMember((int)Fields.HERO_TYPES)]
	public List<TypeOfHero> heroTypes;
		
	[ProtoMember((int)Fields.ICON, IsRequired = false), IconReferenceValidator()]
	public string icon { get; set; }
	[ProtoMember((int)Fields.PREFAB, IsRequired = false), ResourcePathValidator(DataValidatorProblemSeverity.Error), PrefabMeshValidator(180)]
	public string prefab { get; set; }
   
	/// <summary>
	/// A null list gives false. Otherwise the result is true unless some entry is Gopher, so an
	/// empty list counts as a pet house and [Dog, Gopher] does not.
	/// </summary>
	public bool IsPetHouse
	{
		get
		{
			bool pet = true;
			if (heroTypes == null)
			{
				return false;
			}
			else
			{
				foreach (TypeOfHero type in heroTypes)
				{
					if(type.heroType == HeroType.Gopher)
					{
						pet = false;
						break;
					}
				}
			}
			return pet;
		}
	}
	
	public bool IsTempHouse
	{
		get
		{
			return isTempHero;
		}
	}
	
	[ProtoMember((int)Fields.CUSTOM_INTRO_MOTD, IsRequired=false)]
	public string customIntroMotd {get; set;}
	[ProtoMember((int)Fields.IS_TEMP_HERO, IsRequired=false)]
	public bool isTempHero {get; set;}
	
	/// <summary>
	/// A public field rather than a property like the other members; protobuf-net serializes both.
	/// </summary>
	[ProtoMember((int)Fields.VISUAL_UNLOCK_EXPRESSION, IsRequired=false)]
	public ProtoExpression visualUnlockExpression;
	[ProtoMember((int)Fields.CONSTRUCTION_TIME_SEC, IsRequired = false)]
	public int constructionTimeSeconds { get; set; }
	[ProtoMember((int)Fields.CONSTRUCTION_CASH_COST, IsRequired = false)]
	public int constructionAccelerationCashCost { get; set; }
	[ProtoMember((int)Fields.CONSTRUCTION_LOOT, IsRequired = false), ProtoIdReferenceValidator(typeof(ProtoLootTable))]
	public string constructionLoot { get; set; }
}
