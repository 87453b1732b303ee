/*
 * Writes one override value into one field of a config object, choosing the field by a numeric
 * path. Each extension method calls SplitField to take the leading field number off the path,
 * writing the rest back into field, and then switches on that number. It converts val with Convert
 * using invariant number formatting, or with a direct cast, stores it, and returns a name for what
 * it set; it returns null when the number is not handled. Keyed members take their key from the
 * path through SplitFieldString. Indexed elements and expression members hand the remaining path
 * to their own OverrideValue, so nested paths are resolved by recursion.
 */
using System.Collections.Generic;

public static partial class SVProtoSerializer2Overrides
{
	#region Overriding

	/// <summary>
	/// Sets one field of a habitat from the path. Numbers 2 to 13 are handled, except 8. Numbers 1
	/// and 8, like any other unlisted number, reach the default case and leave the habitat
	/// unchanged.
	/// </summary>
	public static string OverrideValue(this ProtoCritterHabitat pd, string field, object val)
	{
		// Stays null unless a case below assigns it, so a null return tells the caller that no
		// field was written.
		string name = null;

		// SplitField runs before the switch, so by the time a case executes, field already holds
		// only the remainder of the path after the leading number. Each nested call below depends
		// on that remainder.
		switch(SplitField(field, out field))
		{
			case 2:
				// The next segment of the remaining path is read as a dictionary key. It is also
				// appended to the returned name, so an override of key "a" reports "feeds.a".
				string fKey = SplitFieldString(field, out field);
				// This is a reference cast, not a conversion. val must already be a
				// ProtoCritterHabitatFeed, or null, which is stored as null; any other type throws
				// InvalidCastException.
				pd.feeds[fKey] = (ProtoCritterHabitatFeed) val;
				name = "feeds." + fKey;
				break;
			case 3:
				// Convert.ToString with a format provider returns an empty string for a null val.
				// It formats numbers with invariant rules, so 1.5 becomes "1.5" whatever the
				// current culture is.
				pd.icon = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "icon";
				break;
			case 4:
				pd.xpItem = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "xpItem";
				break;
			case 5:
				// The path here carries two more levels: an element index, then a field number
				// inside that level. SplitField strips the index, and the nested
				// ProtoCritterHabitatLevel overload consumes the rest.
				int levelsIndex = SplitField(field, out field);
				// The name returned by the nested call is not kept. Whichever level field was set,
				// or even if none was, this method reports only the fixed name below.
				pd.levels[levelsIndex].OverrideValue(field, val);
				// The name is a constant and includes neither the level index nor the inner field.
				name = "levels.5";
				break;
			case 6:
				string expansionCostsKey = SplitFieldString(field, out field);
				// This is an unboxing cast, so val must be a boxed System.Int32. A boxed long or a
				// numeric string throws InvalidCastException here, where Convert.ToInt32 would
				// accept either.
				pd.expansionCosts[expansionCostsKey] = (System.Int32)val;
				name = "expansionCosts." + expansionCostsKey;
				break;
			case 7:
				// Unboxing to an enum succeeds when val is a boxed value of the enum or of its
				// underlying integer type. A null val throws.
				pd.uiBackground = (ProtoCritterHabitat.UI_BACKGROUND)val;
				name = "uiBackground";
				break;
			case 9:
				// Convert.ToInt32 rounds a double to the nearest even integer, so 2.5 becomes 2
				// and 3.5 becomes 4. A string such as "2.5" throws FormatException, and a value
				// outside the int range throws OverflowException.
				pd.levelUnlock = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "levelUnlock";
				break;
			case 10:
				pd.constructionTimeSeconds = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "constructionTimeSeconds";
				break;
			case 11:
				pd.constructionAccelerationCashCost = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "constructionAccelerationCashCost";
				break;
			case 12:
				pd.constructionLoot = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "constructionLoot";
				break;
			case 13:
				pd.defaultCritterUIBackground = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "defaultCritterUIBackground";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Handles numbers 1 to 4 of a single habitat level. It is reached through the habitat's case 5
	/// with a path that has already lost the habitat field number and the index.
	/// </summary>
	public static string OverrideValue(this ProtoCritterHabitatLevel pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 1:
				// A null val gives 0 here, because Convert.ToInt32 returns zero for null.
				pd.xp = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "xp";
				break;
			case 2:
				pd.rewardLocKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardLocKey";
				break;
			case 3:
				pd.rewardIcon = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardIcon";
				break;
			case 4:
				pd.bonusLootTable = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "bonusLootTable";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Number 1 is not handled, so an override aimed at it returns null and changes nothing.
	/// Numbers 2 to 14 map one-to-one onto the critter fields below.
	/// </summary>
	public static string OverrideValue(this ProtoCritter pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.visual = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "visual";
				break;
			case 3:
				pd.visualUI = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "visualUI";
				break;
			case 4:
				pd.visualUIBackground = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "visualUIBackground";
				break;
			case 5:
				pd.visualController = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "visualController";
				break;
			case 6:
				pd.overrideController = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "overrideController";
				break;
			case 7:
				pd.lootTableId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "lootTableId";
				break;
			case 8:
				// The value must arrive as a boxed RARITY or its underlying integer type. Convert
				// is not used, so a string name of the rarity would throw.
				pd.rarity = (ProtoCritter.RARITY)val;
				name = "rarity";
				break;
			case 9:
				pd.habitatLevelRequired = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "habitatLevelRequired";
				break;
			case 10:
				pd.photoItem = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "photoItem";
				break;
			case 11:
				pd.favoriteFeedIcon = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "favoriteFeedIcon";
				break;
			case 12:
				// The next path segment is read as a numeric index. The element at that position
				// is replaced, and val must be a string or null.
				int specialDropIconsIndex = SplitField(field, out field);
				pd.specialDropIcons[specialDropIconsIndex] = (System.String)val;
				// The reported name is the constant "specialDropIcons.12", which does not say
				// which index changed.
				name = "specialDropIcons.12";
				break;
			case 13:
				pd.soundIdEnter = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "soundIdEnter";
				break;
			case 14:
				pd.lockScreenPriority = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "lockScreenPriority";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Applies overrides to one feed. It is reached either directly or after the habitat's case 2
	/// has stored a whole feed object under a key.
	/// </summary>
	public static string OverrideValue(this ProtoCritterHabitatFeed pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 1:
				pd.waitTime = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "waitTime";
				break;
			case 2:
				string critterWeightExpressionsKey = SplitFieldString(field, out field);
				// Both expression dictionaries take a ProtoExpression object as the whole value,
				// replacing the entry for the key. This differs from the single-expression members
				// elsewhere, which are edited field by field through recursion.
				pd.critterWeightExpressions[critterWeightExpressionsKey] = (ProtoExpression)val;
				name = "critterWeightExpressions." + critterWeightExpressionsKey;
				break;
			case 3:
				string critterFilterExpressionsKey = SplitFieldString(field, out field);
				pd.critterFilterExpressions[critterFilterExpressionsKey] = (ProtoExpression)val;
				name = "critterFilterExpressions." + critterFilterExpressionsKey;
				break;
			case 4:
				int uiCrittersIndex = SplitField(field, out field);
				// This replaces the string at the given index. As with the other indexed lists,
				// the index is not included in the returned name.
				pd.uiCritters[uiCrittersIndex] = (System.String)val;
				name = "uiCritters.4";
				break;
			case 5:
				pd.uiPhotos = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "uiPhotos";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Themed content mixes plain fields with expression members. Numbers 3, 4, 8 and 9 forward the
	/// remaining path into an expression and prefix the name that expression returns.
	/// </summary>
	public static string OverrideValue(this ProtoThemedContent pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.nameLocKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "nameLocKey";
				break;
			case 3:
				// If the nested call returns null, string concatenation treats it as empty, so the
				// caller still gets "startTimeExpression:" rather than null. A non-null return
				// here therefore does not prove that a field was written.
				name = "startTimeExpression:" + pd.startTimeExpression.OverrideValue(field, val);
				break;
			case 4:
				name = "endTimeExpression:" + pd.endTimeExpression.OverrideValue(field, val);
				break;
			case 5:
				pd.iconName = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "iconName";
				break;
			case 6:
				pd.eventOverLocKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "eventOverLocKey";
				break;
			case 7:
				pd.finalFTUEQuestId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "finalFTUEQuestId";
				break;
			case 8:
				name = "artOnOffExpression:" + pd.artOnOffExpression.OverrideValue(field, val);
				break;
			case 9:
				name = "questOnOffExpression:" + pd.questOnOffExpression.OverrideValue(field, val);
				break;
			case 10:
				pd.socialGiftItemId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "socialGiftItemId";
				break;
			// Numbers 11 and 12 are matched but assign nothing, so name stays null exactly as for
			// an unknown number.
			case 11:
				break;
			case 12:
				break;
			case 13:
				// Same indexed pattern: the next segment selects the element, and val must be a
				// string or null.
				int topSortedStoredItemsIndex = SplitField(field, out field);
				pd.topSortedStoredItems[topSortedStoredItemsIndex] = (System.String)val;
				name = "topSortedStoredItems.13";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// A phase has only a quest id and an icon, numbered 1 and 2. Both are converted to strings.
	/// </summary>
	public static string OverrideValue(this ProtoThemedContentPhase pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 1:
				pd.questId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "questId";
				break;
			case 2:
				pd.iconName = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "iconName";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Number 2 is parsed as an int, so a string such as "3" becomes 3 and a null val becomes 0.
	/// </summary>
	public static string OverrideValue(this ProtoThemedContentSocialGiftLoots pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 1:
				pd.lootTableId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "lootTableId";
				break;
			case 2:
				pd.socialGiftsNeeded = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "socialGiftsNeeded";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Number 1 is unhandled. Number 2 expects a boxed BoostModifierType or its underlying integer
	/// type.
	/// </summary>
	public static string OverrideValue(this ProtoBoostTemplate pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.type = (BoostModifierType)val;
				name = "type";
				break;
			case 3:
				string templateKey = SplitFieldString(field, out field);
				// The key comes from the path and the value must be a string or null. The returned
				// name carries the key, for example "template.k".
				pd.template[templateKey] = (System.String)val;
				name = "template." + templateKey;
				break;
			case 4:
				pd.applyOrder = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "applyOrder";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Boost configs include a list of key-value pairs, numbered 11, that can be edited one half at
	/// a time, as well as a nested type config, numbered 13, that is edited through recursion.
	/// </summary>
	public static string OverrideValue(this ProtoBoostConfig pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.item = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "item";
				break;
			case 3:
				pd.target = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "target";
				break;
			case 4:
				pd.template = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "template";
				break;
			case 5:
				string templateParamsKey = SplitFieldString(field, out field);
				pd.templateParams[templateParamsKey] = (System.String)val;
				name = "templateParams." + templateParamsKey;
				break;
			case 6:
				pd.groupType = (ProtoBoostConfig.Group)val;
				name = "groupType";
				break;
			case 7:
				pd.duration = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "duration";
				break;
			case 8:
				pd.rarity = (ProtoBoostConfig.Rarity)val;
				name = "rarity";
				break;
			case 9:
				pd.icon = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "icon";
				break;
			case 10:
				pd.vfxType = (ProtoBoostConfig.VFX_TYPE)val;
				name = "vfxType";
				break;
			case 11:
				// After the index is stripped, the remainder picks which half of the pair to set.
				// Exactly "0" means the key; any other remainder, including an empty one, means
				// the value.
				int additionalActivationCostsIndex = SplitField(field, out field);
				if (field == "0") {
					// KeyValuePair is immutable, so the element is rebuilt. The new key is
					// combined with the element's current value, so setting the key of a pair
					// ("x", 5) to "y" gives ("y", 5).
					pd.additionalActivationCosts[additionalActivationCostsIndex] = new System.Collections.Generic.KeyValuePair<System.String, System.Int32>((System.String)val, pd.additionalActivationCosts[additionalActivationCostsIndex].Value);
					name = "additionalActivationCosts." + additionalActivationCostsIndex + ".key";
				}
				else {
					// The key is kept and only the value is replaced. This Convert.ToInt32 call
					// passes no format provider, so string input is parsed with the current
					// culture rather than the invariant one used elsewhere.
					pd.additionalActivationCosts[additionalActivationCostsIndex] = new System.Collections.Generic.KeyValuePair<System.String, System.Int32>(pd.additionalActivationCosts[additionalActivationCostsIndex].Key, System.Convert.ToInt32(val));
					name = "additionalActivationCosts." + additionalActivationCostsIndex + ".value";
				}
				break;
			case 12:
				pd.socialboostType = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "socialboostType";
				break;
			case 13:
				// This forwards the remainder into the ProtoBoostTypeConfig overload below and
				// prefixes its result.
				name = "typeData:" + pd.typeData.OverrideValue(field, val);
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Reached through the boost config's number 13. Number 3 is an int weight and numbers 2 and 4
	/// are strings.
	/// </summary>
	public static string OverrideValue(this ProtoBoostTypeConfig pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.socialboostType = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "socialboostType";
				break;
			case 3:
				pd.toasterWeight = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "toasterWeight";
				break;
			case 4:
				pd.textKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "textKey";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// A buy offer is reached either directly or through the manager's buyOffers list. Its cost
	/// count is an expression edited by recursion.
	/// </summary>
	public static string OverrideValue(this SocialBoostBuyOffer pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.item = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "item";
				break;
			case 3:
				pd.costCurrency = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "costCurrency";
				break;
			case 4:
				// As elsewhere, a null result from the expression still produces the non-null
				// prefix alone.
				name = "costCountExpression:" + pd.costCountExpression.OverrideValue(field, val);
				break;
			case 5:
				pd.cooldown = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "cooldown";
				break;
			case 6:
				pd.scrollCount = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "scrollCount";
				break;
			case 7:
				// This field reuses the rarity enum of ProtoBoostConfig, so val must be a boxed
				// value of that enum or of its underlying integer type.
				pd.guaranteedType = (ProtoBoostConfig.Rarity)val;
				name = "guaranteedType";
				break;
			case 8:
				pd.guaranteedCount = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "guaranteedCount";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Number 2 takes an index and then a buy offer field number, so the path walks manager, offer
	/// index and offer field in that order.
	/// </summary>
	public static string OverrideValue(this ProtoSocialBoostManager pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				int buyOffersIndex = SplitField(field, out field);
				// The buy offer's own return value is discarded. Whatever the nested path set, or
				// if it set nothing, the result is the fixed name below.
				pd.buyOffers[buyOffersIndex].OverrideValue(field, val);
				name = "buyOffers.2";
				break;
			case 3:
				pd.levelLock = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "levelLock";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// News items have a typed enum, three string fields and a requirements expression that is
	/// edited through recursion.
	/// </summary>
	public static string OverrideValue(this ProtoGameNews pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.type = (ProtoGameNews.NEWSTYPE)val;
				name = "type";
				break;
			case 3:
				pd.icon = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "icon";
				break;
			case 4:
				pd.motdId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "motdId";
				break;
			case 5:
				pd.externalURL = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "externalURL";
				break;
			case 6:
				// The prefix is added even when the nested override matched nothing.
				name = "showRequirements:" + pd.showRequirements.OverrideValue(field, val);
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Number 3 is the only integer field here. A double val is rounded to even, so 7.5 becomes 8.
	/// </summary>
	public static string OverrideValue(this ProtoAvatar pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.currency = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "currency";
				break;
			case 3:
				pd.amount = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "amount";
				break;
			case 4:
				pd.icon = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "icon";
				break;
			case 5:
				name = "unlockExpression:" + pd.unlockExpression.OverrideValue(field, val);
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Matchmaking has the longest list, numbers 2 to 29. Most are strings, a few are int, and
	/// numbers 18 and 24 are stored as long.
	/// </summary>
	public static string OverrideValue(this ProtoMatchmaking pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.incentivizedKeyGrantFlag = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "incentivizedKeyGrantFlag";
				break;
			case 3:
				pd.coOpIncentiveReward = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "coOpIncentiveReward";
				break;
			case 4:
				pd.coOpIncentiveAmount = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "coOpIncentiveAmount";
				break;
			case 5:
				pd.incentivizedkeyGrantIcon = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "incentivizedkeyGrantIcon";
				break;
			case 6:
				pd.MADBuckets = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "MADBuckets";
				break;
			case 7:
				pd.LoginsBuckets = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "LoginsBuckets";
				break;
			case 8:
				pd.LevelBuckets = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "LevelBuckets";
				break;
			case 9:
				pd.masterOnOff = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "masterOnOff";
				break;
			case 10:
				pd.madBucketKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "madBucketKey";
				break;
			case 11:
				pd.loginBucketKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "loginBucketKey";
				break;
			case 12:
				pd.levelBucketKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "levelBucketKey";
				break;
			case 13:
				pd.timestampKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "timestampKey";
				break;
			case 14:
				pd.dataCollectionExperiment = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "dataCollectionExperiment";
				break;
			case 15:
				pd.medianMadBucketKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "medianMadBucketKey";
				break;
			case 16:
				pd.medianLoginBucketKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "medianLoginBucketKey";
				break;
			case 17:
				pd.medianLevelBucketKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "medianLevelBucketKey";
				break;
			case 18:
				// Convert.ToInt64 accepts values beyond the int range. For example, 3000000000 is
				// stored as is, where ToInt32 would throw OverflowException.
				pd.alliancePlayerValuesUpdateFrequency = System.Convert.ToInt64(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "alliancePlayerValuesUpdateFrequency";
				break;
			case 19:
				pd.coOpsFTUEID = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "coOpsFTUEID";
				break;
			case 20:
				pd.MADWeightFallback = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "MADWeightFallback";
				break;
			case 21:
				pd.LoginsWeightFallback = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "LoginsWeightFallback";
				break;
			case 22:
				pd.CurrentLevelWeightFallback = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "CurrentLevelWeightFallback";
				break;
			case 23:
				pd.coOpStateDuringRampFlag = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "coOpStateDuringRampFlag";
				break;
			case 24:
				pd.keyPickIncentiveCoolDown = System.Convert.ToInt64(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "keyPickIncentiveCoolDown";
				break;
			case 25:
				pd.keyPickIncentiveKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "keyPickIncentiveKey";
				break;
			case 26:
				pd.joinCoOpMOTDExperiment = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "joinCoOpMOTDExperiment";
				break;
			case 27:
				pd.minimumNumberOfMembers = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "minimumNumberOfMembers";
				break;
			case 28:
				pd.maximumNumberOfMembers = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "maximumNumberOfMembers";
				break;
			case 29:
				pd.guildInviteStatus = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "guildInviteStatus";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Number 2 needs a boxed Type value or its underlying integer type. Numbers 4 and 7 are int
	/// and the rest are strings.
	/// </summary>
	public static string OverrideValue(this ProtoLoginSeriesReward_Reward pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.type = (ProtoLoginSeriesReward_Reward.Type)val;
				name = "type";
				break;
			case 3:
				pd.rewardId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardId";
				break;
			case 4:
				pd.count = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "count";
				break;
			case 5:
				pd.titleKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "titleKey";
				break;
			case 6:
				pd.descriptionKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "descriptionKey";
				break;
			case 7:
				pd.duration = System.Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "duration";
				break;
			case 8:
				pd.iapId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "iapId";
				break;
			case 9:
				pd.titleActiveKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "titleActiveKey";
				break;
			case 10:
				pd.descriptionActiveKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "descriptionActiveKey";
				break;
			case 11:
				pd.bonusKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "bonusKey";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// The start and end times are expressions edited through recursion. The series and reward ids
	/// are plain strings.
	/// </summary>
	public static string OverrideValue(this ProtoLoginSeriesReward_Date pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.seriesId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "seriesId";
				break;
			case 3:
				name = "startTimeExpression:" + pd.startTimeExpression.OverrideValue(field, val);
				break;
			case 4:
				name = "endTimeExpression:" + pd.endTimeExpression.OverrideValue(field, val);
				break;
			case 5:
				pd.rewardId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardId";
				break;
			default:
				break;
		}
		return name;
	}

	/// <summary>
	/// Series fields are mostly text keys, plus a requirements expression (number 10) and a boolean
	/// flag (number 11).
	/// </summary>
	public static string OverrideValue(this ProtoLoginSeriesReward_Series pd, string field, object val)
	{
		string name = null;

		switch(SplitField(field, out field))
		{
			case 2:
				pd.rewardId = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardId";
				break;
			case 3:
				pd.titleKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "titleKey";
				break;
			case 4:
				pd.rewardPossibleDescriptionKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardPossibleDescriptionKey";
				break;
			case 5:
				pd.rewardImpossibleDescriptionKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardImpossibleDescriptionKey";
				break;
			case 6:
				pd.rewardImpossibleLastDateDescriptionKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "rewardImpossibleLastDateDescriptionKey";
				break;
			case 7:
				pd.cleanupTitleKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "cleanupTitleKey";
				break;
			case 8:
				pd.cleanupBonusDescriptionKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "cleanupBonusDescriptionKey";
				break;
			case 9:
				pd.cleanupNoBonusDescriptionKey = System.Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "cleanupNoBonusDescriptionKey";
				break;
			case 10:
				name = "requirementsExpression:" + pd.requirementsExpression.OverrideValue(field, val);
				break;
			case 11:
				// Convert.ToBoolean reads the strings "true" and "false" in any letter case and
				// treats a nonzero number as true, so 2 gives true and 0 gives false. Other
				// strings throw FormatException, and a null val gives false.
				pd.skipFinalReward = System.Convert.ToBoolean(val, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
				name = "skipFinalReward";
				break;
			default:
				break;
		}
		return name;
	}

	#endregion
}
