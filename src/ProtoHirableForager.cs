/*
 * Configures a hirable forager as a ProtoData subtype for protobuf. It holds keys into
 * ProtoSetting entries for hire options, trial durations and rehire discounts, along with several
 * durations, a level lock, a part blacklist, localized text keys for each hire and cooldown state,
 * and an array of loot options. Attribute validators tie string members to settings, inventory
 * items and string tables, and bound the integer durations from below.
 */
using System;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.HIRABLE_FORAGER, typeof(ProtoData))]
[ProtoContract]
[ProtoHirableForagerValidator]
public class ProtoHirableForager : ProtoData
{
	private enum Fields
	{
	  HIRE_OPTIONS_GAME_SETTINGS_KEY = 2,
	  TRIAL_DURATIONS_GAME_SETTINGS_KEY,
	  REHIRE_DISCOUNT_GAME_SETTINGS_KEY,
	  COOLDOWN_DURATION,
	  LOOT_PRICE_DISCOUNT_PCT,
	  COOLDOWN,
	  REHIRE_DISCOUNT_DURATION,
	  LEVEL_LOCK,
	  BLACKLIST_PARTS,
	  LEVEL_LOCK_TITLE_KEY,
	  LEVEL_LOCK_DESCRIPTION_KEY,
	  LEVEL_LOCKED_ICON_TYPE,
	  HIRE_NONE_DESCRIPTION_KEY,
	  TRIAL_HIRE_DESCRIPTION_KEY,
	  HIRE_DESCRIPTION_KEY,
	  REHIRE_DISCOUNT_DESCRIPTION_KEY,
	  SEARCH_DESCRIPTION_KEY,
	  SEARCH_COMPLETE_DESCRIPTION_KEY,
	  COOLDOWN_DESCRIPTION_KEY,
	  COOLDOWN_DONE_LOCAL_NOTIF_KEY,
	  LOOT_OPTIONS,
	  LAST
	}

	/// <summary>
	/// The three settings keys are required on the wire, and validation checks that each one names
	/// an existing ProtoSetting id.
	/// </summary>
	[ProtoMember((int) Fields.HIRE_OPTIONS_GAME_SETTINGS_KEY, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting))]
	public string hireOptionsGameSettingsKey;

	[ProtoMember((int) Fields.TRIAL_DURATIONS_GAME_SETTINGS_KEY, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting))]
	public string trialDurationsGameSettingsKey;

	[ProtoMember((int) Fields.REHIRE_DISCOUNT_GAME_SETTINGS_KEY, IsRequired = true)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting))]
	public string rehireDiscountGameSettingsKey;

	/// <summary>
	/// The range validator from 0 to int.MaxValue rejects only negative values. The same bound
	/// recurs on cooldown, rehireDiscountDuration and levelLock.
	/// </summary>
	[IntRangeValidator(0, int.MaxValue)]
	[ProtoMember((int) Fields.COOLDOWN_DURATION, IsRequired = true)]
	public int cooldownDuration;

	/// <summary>
	/// This member is required, and no range validator is attached to it, so any int value passes
	/// validation.
	/// </summary>
	[ProtoMember((int) Fields.LOOT_PRICE_DISCOUNT_PCT, IsRequired = true)]
	public int lootPriceDiscountPct;

	[IntRangeValidator(0, int.MaxValue)]
	[ProtoMember((int) Fields.COOLDOWN, IsRequired = false)]
	public int cooldown;

	[IntRangeValidator(0, int.MaxValue)]
	[ProtoMember((int) Fields.REHIRE_DISCOUNT_DURATION, IsRequired = false)]
	public int rehireDiscountDuration;

	[IntRangeValidator(0, int.MaxValue)]
	[ProtoMember((int) Fields.LEVEL_LOCK, IsRequired = false)]
	public int levelLock;

	/// <summary>
	/// Under the array reference validator, each entry must be an existing ProtoInventoryItem id.
	/// </summary>
	[ProtoMember((int) Fields.BLACKLIST_PARTS, IsRequired = false)]
	[ProtoIdArrayReferenceValidator(typeof(ProtoInventoryItem))]
	public string[] blacklistedParts;

	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.LEVEL_LOCK_TITLE_KEY, IsRequired = false)]
	public string levelLockedTitleKey;

	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.LEVEL_LOCK_DESCRIPTION_KEY, IsRequired = false)]
	public string levelLockedDescriptionKey;

	[ProtoMember((int) Fields.LEVEL_LOCKED_ICON_TYPE, IsRequired = false)]
	public GenericLockedPanel.IconType levelLockedIconType;

	/// <summary>
	/// From here through cooldownDescriptionKey, the ProtoMember attributes omit IsRequired. That
	/// leaves protobuf-net's default of false, so these members behave like the explicitly optional
	/// ones.
	/// </summary>
	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.HIRE_NONE_DESCRIPTION_KEY)]
	public string hireNoneDescriptionKey;

	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.TRIAL_HIRE_DESCRIPTION_KEY)]
	public string trialHireDescriptionKey;
	
	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.HIRE_DESCRIPTION_KEY)]
	public string hireDescriptionKey;

	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.REHIRE_DISCOUNT_DESCRIPTION_KEY)]
	public string rehireDiscountDescriptionKey;

	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.SEARCH_DESCRIPTION_KEY)]
	public string searchDescriptionKey;

	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.SEARCH_COMPLETE_DESCRIPTION_KEY)]
	public string searchCompleteDescriptionKey;

	[StringReferenceValidator("Dialogs")]
	[ProtoMember((int) Fields.COOLDOWN_DESCRIPTION_KEY)]
	public string cooldownDescriptionKey;

	/// <summary>
	/// This key is validated against the App string table, whereas the other text keys here are
	/// checked against Dialogs.
	/// </summary>
	[StringReferenceValidator("App")]
	[ProtoMember((int) Fields.COOLDOWN_DONE_LOCAL_NOTIF_KEY, IsRequired = false)]
	public string cooldownDoneLocalNotifKey;

	[ProtoMember((int) Fields.LOOT_OPTIONS, IsRequired = false)]
	public Range<int>[] lootOptions;
}
