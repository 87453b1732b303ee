using System.Collections.Generic;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.GAME_OF_CHANCE, typeof(ProtoData))]
[ProtoContract]
public class ProtoGameOfChance : ProtoData
{
	/// <summary>
	/// Tags 2 to 4 are implicit. CHANCE_REVEAL_ALL is pinned to 7, so tags 5 and 6 stay unused, and
	/// every later member counts up from 7. Inserting a member anywhere after it shifts the wire
	/// tags of all the fields that follow.
	/// </summary>
	private enum Fields
	{
	  WEIGHTEDLISTOFLOOTTABLES = 2,
	  ENABLEDEXPRESSION,
	  INITIAL_PICK_COUNT,
	  CHANCE_REVEAL_ALL = 7,
	  CAN_USE_CREDITS,
	  REVEAL_ALL_ICON,
	  PICK_COSTS,
	  PURCHASE_COSTS,
	  COST_MODIFIER_EXPRESSION,
	  NUMBER_OF_REWARDS,
	  PURCHASE_COST_RESET_DURATION,
	  FREE_GAME_COOLDOWN,
	  GAME_NAME,
	  VISIBLE_EXPRESSION,
	  LAST
	}

	// SECURITY FIELD
	[ProtoIdReferenceValidator(typeof(ProtoWeightedListOfProtoIds), true)]
	[ProtoMember((int) Fields.WEIGHTEDLISTOFLOOTTABLES, IsRequired = false)]
	public string weightedListOfLootTables;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.ENABLEDEXPRESSION, IsRequired = false)]
	public ProtoExpression enabledExpression;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.INITIAL_PICK_COUNT, IsRequired = false)]
	public int initialPickCount;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[FloatRangeValidator(0.0f, 1.0f)]
	[ProtoMember((int) Fields.CHANCE_REVEAL_ALL, IsRequired = false)]
	public float chanceOfRevealAll;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.CAN_USE_CREDITS, IsRequired = false)]
	public bool canUseCredits;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.REVEAL_ALL_ICON, IsRequired = false)]
	public string revealAllIcon;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.PICK_COSTS, IsRequired = false)]
	public PickCost[] pickCosts;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.PURCHASE_COSTS, IsRequired = false)]
	public List<PurchaseCost> purchaseCosts;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.COST_MODIFIER_EXPRESSION, IsRequired = false)]
	public ProtoExpression costModifierExpression;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.NUMBER_OF_REWARDS, IsRequired = false)]
	public int numberOfRewards;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.PURCHASE_COST_RESET_DURATION, IsRequired = false)]
	public long purchaseCostResetDuration;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.FREE_GAME_COOLDOWN, IsRequired = false)]
	public long freeGameCooldown;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.GAME_NAME, IsRequired = false)]
	public string gameName;  // all memebers of proto that are not properties are for security (encryption)

	// SECURITY FIELD
	[ProtoMember((int) Fields.VISIBLE_EXPRESSION, IsRequired = false)]
	public ProtoExpression visibleExpression;  // all memebers of proto that are not properties are for security (encryption)

	/// <summary>
	/// Only pickCosts gets an empty default. purchaseCosts is still null unless the serialized data
	/// supplies it.
	/// </summary>
	public ProtoGameOfChance()
	{
		pickCosts = new PickCost[0];
	}

	/// <summary>
	/// Both members are required, so a serialized entry missing either the item name or the amount
	/// is treated as invalid by protobuf-net.
	/// </summary>
	[ProtoContract]
	public class PickCost
	{
		private enum Fields
		{
		  PICK_COST_ITEM_NAME = 1,
		  PICK_COST_ITEM_VALUE,
		  LAST
		}

		[ProtoMember((int) Fields.PICK_COST_ITEM_NAME, IsRequired = true)]
		public string itemName;

		[ProtoMember((int) Fields.PICK_COST_ITEM_VALUE, IsRequired = true)]
		public int itemAmount;
	}

	/// <summary>
	/// Same layout as PickCost, but kept as its own contract type, so the two can change
	/// independently.
	/// </summary>
	[ProtoContract]
	public class PurchaseCost
	{
		private enum Fields
		{
		  PURCHASE_COST_ITEM_NAME = 1,
		  PURCHASE_COST_ITEM_VALUE,
		  LAST
		}

		[ProtoMember((int) Fields.PURCHASE_COST_ITEM_NAME, IsRequired = true)]
		public string itemName;

		[ProtoMember((int) Fields.PURCHASE_COST_ITEM_VALUE, IsRequired = true)]
		public int itemAmount;
	}
}
