/*
 * Serialized hero definition layered on ProtoMarketItem. It holds the hero's type, gender and sort
 * order, links to a ruin and a hero house, and special items. It also holds several visual paths
 * with alternate variants chosen by an expression, plus limited-time and lending settings. Its
 * Fields enum hides the inherited one with new, so tags here come from this enum or from the
 * literal numbers on the lending and purchase-confirm members. IsPet derives a pet classification
 * from heroType alone.
 */
using ProtoBuf;

[ProtoContract, ProtoHeroValidator]
[ProtoDerivedFromData(205, typeof(ProtoMarketItem))]
public class ProtoHero : ProtoMarketItem, IProtoItem, IProtoPrefab, IProtoVisual, IProtoMarketLimitedTime
{
	/// <summary>
	/// Tags must stay unique within this class, including the literals 24 to 28 used below. The
	/// listing is not in numeric order, so check values, not positions, before adding one.
	/// </summary>
	protected new enum Fields
	{
		ICON = 2,
		PREFAB = 3,
		VISUAL = 37,
		VISUAL_UI = 38,
		ALT_VISUAL = 39,
		ALT_VISUAL_UI = 40,
		ALT_VISUAL_EXPRESSION = 41,
		UI_HEAD_VISUAL = 42,
		OVERRIDE_HERO_ID = 43,
		UNLOCK_WITH_RUIN = 34,
		HERO_HOUSE = 35,
		RESERVED_POSITION_INDEX = 36,
		GENDER = 31,
		TYPE = 32,
		SORT_PRIORITY = 33,
		LIMITED_TIME_EXPRESSION = 21,
		SPECIAL_ITEMS = 22,
		MOTD_ID = 45,
		CUSTOM_PURCHASE_LOC_KEY = 46,
		IS_TEMP = 47,
		LIMITED_TIME_DURATION = 23
	}
	
	/// <summary>
	/// Has no ProtoMember attribute, so it is never serialized and only holds what code sets at run
	/// time.
	/// </summary>
	public string overridenByHeroId {get; set;}
	
	public ProtoHero()
	{
		// Starts empty, so a hero whose data lists no special items exposes an empty array instead
		// of null.
		specialItems = new string[0];
	}
	
	[ProtoMember((int)Fields.GENDER, IsRequired = false)]
	public string gender {get; set;}
	/// <summary>
	/// Required, so protobuf-net writes it even when it holds the enum's default value.
	/// </summary>
	[ProtoMember((int)Fields.TYPE, IsRequired = true)]
	public HeroType heroType {get; set;}
	[ProtoMember((int)Fields.SORT_PRIORITY, IsRequired = false)]
	public int sortPriority {get; set;}
	[ProtoMember((int)Fields.UNLOCK_WITH_RUIN, IsRequired=false), ProtoIdReferenceValidator((typeof(ProtoRuin)), false, typeof(IProtoMarketItem))]
	public string unlockWithRuin {get; set;}
	[ProtoMember((int)Fields.HERO_HOUSE, IsRequired=false), ProtoIdReferenceValidator(typeof(ProtoHeroHouse), false, typeof(ProtoRuin))]
	public string heroHouse {get; set;}
	[ProtoMember((int)Fields.RESERVED_POSITION_INDEX, IsRequired=false)]
	public int reservedHeroHousePosition {get; set;}
	
	[ProtoMember((int)Fields.OVERRIDE_HERO_ID, IsRequired=false)]
	public string overrideHeroId {get; set;}
	
	/// <summary>
	/// The validator checks each id against ProtoInventoryItem entries.
	/// </summary>
	[ProtoMember((int)Fields.SPECIAL_ITEMS, IsRequired=false), ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem))]
	public string[] specialItems {get; set;}
	[ProtoMember((int)Fields.MOTD_ID, IsRequired=false)]
	public string expirationMotdId {get; set;}
	
	[StringReferenceValidator("Dialogs", 0, true)]
	[ProtoMember((int)Fields.CUSTOM_PURCHASE_LOC_KEY, IsRequired=false)]
	public string customPurchaseLocKey {get; set;}
	
	[ProtoMember((int)Fields.ICON, IsRequired = false), IconReferenceValidator()]
	public string icon {get; set;}
	
	//IProtoPrefab stuff
	[ProtoMember((int)Fields.PREFAB, IsRequired = false), ResourcePathValidator(DataValidatorProblemSeverity.Error)]
	public string  prefab {get; set;}
	
	//IProtoVisual stuff
	[PrefabMeshValidator(600)]
	[ProtoMember((int)Fields.VISUAL, IsRequired = false), ResourcePathValidator()]
	public string visual {get; set;}
	/// <summary>
	/// Required, like visualHeadUI below, unlike the optional world visual above it.
	/// </summary>
	[ProtoMember((int)Fields.VISUAL_UI, IsRequired = true), ResourcePathValidator()]
	public string visualUI {get; set;}
	
	bool _isTemp = false;
	[ProtoMember((int)Fields.IS_TEMP, IsRequired = false)]
	public bool		isTemp
	{
		get { return _isTemp; }
		set { _isTemp = value; }
	}
	
	[ProtoMember((int)Fields.ALT_VISUAL, IsRequired = false), ResourcePathValidator()]
	public string altVisual {get; set;}
	[ProtoMember((int)Fields.ALT_VISUAL_UI, IsRequired = false), ResourcePathValidator()]
	public string altVisualUI {get; set;}
	[ProtoMember((int)Fields.ALT_VISUAL_EXPRESSION, IsRequired=false)]
	public ProtoExpression altVisualExpression { get; set; }
	[ProtoMember((int)Fields.UI_HEAD_VISUAL, IsRequired = true), ResourcePathValidator()]
	public string visualHeadUI {get; set;}
	
	[ProtoMember((int)Fields.LIMITED_TIME_EXPRESSION, IsRequired=false)]
	public ProtoExpression limitedTimeExpression {get; set;}
	[ProtoMember((int)Fields.LIMITED_TIME_DURATION, IsRequired=false)]
	public ProtoExpression limitedTimeDuration{get; set;}
	
	private ProtoExpression _lendingEligibilityExpression;
	/// <summary>
	/// Tags 24 to 28 are literals that fill the gap between LIMITED_TIME_DURATION (23) and GENDER
	/// (31) in Fields.
	/// </summary>
	[ProtoMember((int)24, IsRequired=false)]
	public ProtoExpression lendingEligibilityExpression
	{
		get { return _lendingEligibilityExpression; }
		set { _lendingEligibilityExpression = value;	}
	}
	
	private bool _canLend;
	[ProtoMember((int)25, IsRequired=false)]
	public bool canLend
	{
		get { return _canLend; }
		set { _canLend = value;	}
	}
	
	private string _nameColor;
	[ProtoMember((int)26, IsRequired=false)]
	public string nameColor
	{
		get { return _nameColor; }
		set { _nameColor = value;	}
	}
	
	private string _purchaseConfirmPrefab;
	[ProtoMember((int)27, IsRequired=false)]
	public string purchaseConfirmPrefab
	{
		get { return _purchaseConfirmPrefab; }
		set { _purchaseConfirmPrefab = value;	}
	}
	
	private float _purchaseConfirmAnchorScale;
	[ProtoMember((int)28, IsRequired=false)]
	public float purchaseConfirmAnchorScale
	{
		get { return _purchaseConfirmAnchorScale; }
		set { _purchaseConfirmAnchorScale = value;	}
	}
	
	/// <summary>
	/// True for Dog, Cat, Collectible and LimitedTime. Any other heroType, such as Gopher, yields
	/// false, so a new pet type must be added to this check.
	/// </summary>
	public bool IsPet
	{
		get 
		{ 
			return heroType == HeroType.Dog || 
			       heroType == HeroType.Cat || 
			       heroType == HeroType.Collectible ||
			       heroType == HeroType.LimitedTime; 
		}
	}
}
