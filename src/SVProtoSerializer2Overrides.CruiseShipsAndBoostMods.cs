/*
 * Applies one overridden value to one field of a cruise-ship or boost-modifier data object,
 * choosing the field by the number that SplitField takes from the front of a path string. Each
 * OverrideValue overload switches on that number, converts the incoming object to the field's
 * type, assigns it, and returns the field's name as a label. A number with no case leaves the
 * object untouched and returns null. Text left in subfield is used only for list elements and
 * nested expression objects, where a second SplitField call or a recursive OverrideValue consumes
 * it. Every Convert call passes the invariant culture's number format, so parsed text does not
 * depend on the machine's locale.
 */
using System;
using System.Globalization;

public static partial class SVProtoSerializer2Overrides {
  /// <summary>
  /// Sets the cruise-ship field whose number leads the path, or recurses into a nested expression;
  /// returns the label of what was set, or null when the number has no case (1, 5, 6 and 7 among
  /// them).
  /// </summary>
  public static string OverrideValue(this ProtoCruiseShip pd, string field, object val) {
    string ret = null;
    string subfield;
    // SplitField returns the leading field number and puts the rest of the path into subfield,
    // which only the list and nested-expression cases read.
    switch (SplitField(field, out subfield)) {
    case 2:
      // Convert.ToString with the invariant format turns a numeric val into text without
      // locale-specific separators; a string val passes through as is.
      pd.themeId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "themeId";
      break;
    case 3:
      // A string such as "3600" parses to 3600 under invariant rules; non-numeric text throws
      // FormatException before the assignment, so the field keeps its old value and no label is
      // returned.
      pd.startTimestamp = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "startTimestamp";
      break;
    case 4:
      pd.durationSeconds = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "durationSeconds";
      break;
    case 8:
      pd.endDay = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "endDay";
      break;
    case 9:
      // The rest of the path is handed to the overload for the unlockExpression member's type; if
      // that call returns null, string concatenation treats it as empty and the label is just
      // "unlockExpression:".
      ret = "unlockExpression:" + OverrideValue(pd.unlockExpression, subfield, val);
      break;
    case 10:
      pd.orderCooldownSeconds = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "orderCooldownSeconds";
      break;
    case 11:
      pd.trashCooldownSeconds = Convert.ToInt64(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "trashCooldownSeconds";
      break;
    case 12:
      // Convert.ToInt32 rounds a fractional number to the nearest even integer (2.5 gives 2, 3.5
      // gives 4), and a value outside the Int32 range throws OverflowException.
      pd.personalGoal = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "personalGoal";
      break;
    case 13:
      pd.numExcursion = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "numExcursion";
      break;
    case 14:
      pd.skipCoolDownCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "skipCoolDownCost";
      break;
    case 15:
      pd.skipTrashCooldownCost = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "skipTrashCooldownCost";
      break;
    case 16:
      pd.startNumOrderSlots = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "startNumOrderSlots";
      break;
    case 17:
      pd.maxNumOrderSlots = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "maxNumOrderSlots";
      break;
    case 18:
      // Same nesting as unlockExpression: the label is the member name, a colon, then whatever the
      // nested overload reports for the remaining path.
      ret = "slotGemCostExpression:" + OverrideValue(pd.slotGemCostExpression, subfield, val);
      break;
    case 19:
      pd.bonusHappiness = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "bonusHappiness";
      break;
    case 20:
      pd.introFtueId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "introFtueId";
      break;
    case 21:
      pd.introMotd = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "introMotd";
      break;
    case 22:
      pd.mainDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "mainDialog";
      break;
    case 23:
      pd.cleanupDialog = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "cleanupDialog";
      break;
    case 24:
      // A second SplitField call takes the next path segment as the element key; for example, if
      // the path yields 24 and then 3, element 3 of rewardMilestoneLootIds is set.
      int key_24 = SplitField(subfield, out subfield);
      // A plain cast, not Convert: val must already be a string or null, and any other type throws
      // InvalidCastException.
      pd.rewardMilestoneLootIds[key_24] = (string)val;
      // The label carries the field number 24 rather than the element key, so two writes to
      // different elements return the same label.
      ret = "rewardMilestoneLootIds.24";
      break;
    case 25:
      pd.cruiseIcon = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "cruiseIcon";
      break;
    }
    // ret is still null here when no case matched, which tells the caller the path named no known
    // field.
    return ret;
  }
  /// <summary>
  /// Sets one of the three visual or bundle path strings on a cruise-ship theme; numbers 4 to 6
  /// write a field, and any other number returns null.
  /// </summary>
  public static string OverrideValue(this ProtoCruiseShipTheme pd, string field, object val) {
    string ret = null;
    string subfield;
    // Only the leading field number is used; subfield is assigned but no case here reads it.
    switch (SplitField(field, out subfield)) {
    case 4:
      pd.dockDressingVisualPath = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "dockDressingVisualPath";
      break;
    case 5:
      pd.shipVisualPath = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "shipVisualPath";
      break;
    case 6:
      pd.themeBundleName = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "themeBundleName";
      break;
    case 7:
      break;
    }
    return ret;
  }
  /// <summary>
  /// Sets a visitor's theme or visual strings directly, and writes single elements of its three
  /// string lists by key.
  /// </summary>
  public static string OverrideValue(this ProtoCruiseShipVisitor pd, string field, object val) {
    string ret = null;
    string subfield;
    // Number 3 has no case, so it falls through to the null result like any unknown number.
    switch (SplitField(field, out subfield)) {
    case 2:
      pd.themeId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "themeId";
      break;
    case 4:
      pd.visitorPrefab = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "visitorPrefab";
      break;
    case 5:
      pd.visitorVisual = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "visitorVisual";
      break;
    case 6:
      pd.visitorHeadVisual = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "visitorHeadVisual";
      break;
    case 7:
      // Same key step as in the cruise-ship lists: the segment after 7 selects which visitorNames
      // element is written.
      int key_7 = SplitField(subfield, out subfield);
      // The value must be a string or null; the cast throws on anything else.
      pd.visitorNames[key_7] = (string)val;
      ret = "visitorNames.7";
      break;
    case 8:
      int key_8 = SplitField(subfield, out subfield);
      pd.requestDialogKeys[key_8] = (string)val;
      // As with the other lists, the label holds the field number, not the element key.
      ret = "requestDialogKeys.8";
      break;
    case 9:
      int key_9 = SplitField(subfield, out subfield);
      pd.rewardDialogKeys[key_9] = (string)val;
      ret = "rewardDialogKeys.9";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Boost modifiers share field numbers 1 to 4 (id, boostId, type, amount); this type handles only
  /// those four.
  /// </summary>
  public static string OverrideValue(this BoostModAsymDrop pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      // Unboxing cast: it succeeds only when val is a boxed value of a matching type, and a string
      // such as the enum member's name throws InvalidCastException.
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      // Integer amount conversion; the same rounding and overflow rules as the other
      // Convert.ToInt32 calls apply.
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds currencyId (8) and an operation (9) to the four shared boost-modifier fields; numbers 5
  /// to 7 return null.
  /// </summary>
  public static string OverrideValue(this BoostModCost pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.currencyId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "currencyId";
      break;
    case 9:
      // The operation enum is a type nested in BoostModCost, distinct from the shared
      // BoostModifierType used at number 3.
      pd.operation = (BoostModCost.Operation)val;
      ret = "operation";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds a target itemId (8) and a waitTimeType string (9) to the four shared fields.
  /// </summary>
  public static string OverrideValue(this BoostModCraftingFrenzy pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    case 9:
      // waitTimeType is stored as free text; nothing here checks it against a fixed set of names.
      pd.waitTimeType = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "waitTimeType";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Has the most fields of the boost modifiers: the shared four plus a keyed sourceIds list, item
  /// fields, an operation, a filter and a float multiplier.
  /// </summary>
  public static string OverrideValue(this BoostModDoobers pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      // The segment after 8 is taken as the sourceIds element key.
      int key_8 = SplitField(subfield, out subfield);
      // As with the other lists, val must be a string or null, or the cast throws.
      pd.sourceIds[key_8] = (string)val;
      ret = "sourceIds.8";
      break;
    case 9:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    case 10:
      // The operation enum here is nested in BoostModDoobers and needs a value of matching type,
      // not a name string.
      pd.operation = (BoostModDoobers.OPERATION)val;
      ret = "operation";
      break;
    case 11:
      pd.amountFromItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amountFromItemId";
      break;
    case 12:
      // The filter expression is stored as raw text; it is not parsed or checked here.
      pd.filterExpression = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "filterExpression";
      break;
    case 13:
      // Invariant parsing reads "1.5" as 1.5 even on a machine whose locale uses a comma as the
      // decimal separator.
      pd.multiplier = Convert.ToSingle(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "multiplier";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Handles only the four shared boost-modifier fields; any other number returns null.
  /// </summary>
  public static string OverrideValue(this BoostModEventPoints pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Same layout as BoostModCraftingFrenzy: the shared four plus itemId at 8 and waitTimeType at 9.
  /// </summary>
  public static string OverrideValue(this BoostModGrowTime pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    case 9:
      pd.waitTimeType = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "waitTimeType";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Handles only the four shared boost-modifier fields.
  /// </summary>
  public static string OverrideValue(this BoostModHelpingHandInterval pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Handles only the four shared boost-modifier fields.
  /// </summary>
  public static string OverrideValue(this BoostModInstantFinish pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds loot-table, item, drop-rate expression and first-time flag strings at 8 to 11 to the
  /// shared four.
  /// </summary>
  public static string OverrideValue(this BoostModLTAddRandomDrop pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.lootTableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "lootTableId";
      break;
    case 9:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    case 10:
      // The drop rate is kept as an unevaluated expression string, so numeric formatting rules do
      // not apply unless val is itself a number.
      pd.dropRateExpression = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "dropRateExpression";
      break;
    case 11:
      pd.firstTimeFlag = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "firstTimeFlag";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds table, item, hero and replacement-item ids at 8 to 11 and an operation at 12 to the
  /// shared four.
  /// </summary>
  public static string OverrideValue(this BoostModLTBonusHeroDropRate pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.tableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "tableId";
      break;
    case 9:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    case 10:
      pd.heroId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "heroId";
      break;
    case 11:
      pd.replacementItemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "replacementItemId";
      break;
    case 12:
      // Needs a value of the operation type nested in BoostModLTBonusHeroDropRate; other types
      // throw InvalidCastException.
      pd.operation = (BoostModLTBonusHeroDropRate.Operation)val;
      ret = "operation";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds tableId (8) and itemId (9) to the shared four.
  /// </summary>
  public static string OverrideValue(this BoostModLTDropAmount pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.tableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "tableId";
      break;
    case 9:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds tableId (8), an itemIds string (9) and an amountIsPct flag (10) to the shared four.
  /// </summary>
  public static string OverrideValue(this BoostModLTDropMultiplier pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.tableId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "tableId";
      break;
    case 9:
      // itemIds is one string field, not a list, so the whole value replaces it and no element key
      // is read.
      pd.itemIds = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemIds";
      break;
    case 10:
      // Text "true" or "False" parses in any letter case, and a nonzero number gives true; the
      // string "1" is not accepted and throws FormatException.
      pd.amountIsPct = Convert.ToBoolean(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amountIsPct";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds orderboardId (8) and itemId (9) to the shared four.
  /// </summary>
  public static string OverrideValue(this BoostModOrderboardOfferBonus pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.orderboardId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "orderboardId";
      break;
    case 9:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds ruinId (8) and a waitTimeType string (9) to the shared four.
  /// </summary>
  public static string OverrideValue(this BoostModRuinWaitTime pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.ruinId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "ruinId";
      break;
    case 9:
      pd.waitTimeType = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "waitTimeType";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds a single itemId (8) to the shared four.
  /// </summary>
  public static string OverrideValue(this BoostModSellItemCoinBonus pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.itemId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "itemId";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Handles only the four shared boost-modifier fields.
  /// </summary>
  public static string OverrideValue(this BoostModSocialDailySpins pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    }
    return ret;
  }
  /// <summary>
  /// Adds heroId (8) to the shared four.
  /// </summary>
  public static string OverrideValue(this BoostModSpawnHero pd, string field, object val) {
    string ret = null;
    string subfield;
    switch (SplitField(field, out subfield)) {
    case 1:
      pd.id = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "id";
      break;
    case 2:
      pd.boostId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "boostId";
      break;
    case 3:
      pd.type = (BoostModifierType)val;
      ret = "type";
      break;
    case 4:
      pd.amount = Convert.ToInt32(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "amount";
      break;
    case 8:
      pd.heroId = Convert.ToString(val, CultureInfo.InvariantCulture.NumberFormat);
      ret = "heroId";
      break;
    }
    // Null here means the number matched none of the fields above, and the object is unchanged.
    return ret;
  }
}
