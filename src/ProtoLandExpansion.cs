/*
 * Holds the data for one land-expansion plot, read through protobuf-net, covering unlock level,
 * coins, loot table, debris and the three part amounts that make up its cost. GetCostRequirements
 * returns either a critter habitat's own expansion costs or three item-and-amount pairs built from
 * database settings and this record's amounts. HasCostRequirements only checks this record's three
 * amounts and does not look at the habitat branch.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;

[ProtoLandExpansionValidator]
[ProtoDerivedFromData(207, typeof(ProtoData))]
[ProtoContract]
public class ProtoLandExpansion : ProtoData
{
	/// <summary>
	/// x, y and position carry no ProtoMember attribute, so protobuf-net neither writes nor reads
	/// them with the rest of the record.
	/// </summary>
	public int x;
	public int y;
	public Vector3 position;

	/// <summary>
	/// Only the non-habitat branch of GetCostRequirements writes this field, and it replaces it
	/// with a fresh array on every call.
	/// </summary>
	private KeyValuePair<string, int>[] _costRequirements;
	
	[ProtoMember(3, IsRequired = false)]
	public string hero { get; set; }

    [ProtoMember(8, IsRequired = false)]
    public int unlockLevel { get; set; }

    [ProtoMember(10, IsRequired = false)]
    public int unlockCoins { get; set; }

    /// <summary>
    /// This is the only member in the class marked IsRequired = true.
    /// </summary>
    [ProtoMember(12, IsRequired = true)]
    public string lootTableId { get; set; }

    [ProtoMember(13, IsRequired = false)]
    public string buildItem { get; set; }

    [ProtoMember(14, IsRequired = false)]
    public int buildAmount { get; set; }

    [ProtoMember(16, IsRequired = false)]
    public string dc_plotContains { get; set; }

    [ProtoMember(17, IsRequired = false)]
    public int minUnlockLevelBuyThrough { get; set; }

    [ProtoMember(18, IsRequired = false)]
    public string customPurchaseText { get; set; }

    [ProtoMember(19, IsRequired = false)]
    public string customErrorText { get; set; }
    
    [ProtoMember(20, IsRequired = false)]
    public string customIcon { get; set; }

    [ProtoMember(21, IsRequired = false)]
    public bool waterExpansion { get; set; }

    [ProtoMember(22, IsRequired = false)]
    public string debrisPrefab { get; set; }

    [ProtoMember(23, IsRequired = false)]
    public int aSymPartRareAmount { get; set; }

    [ProtoMember(24, IsRequired = false)]
    public int aSymPartUncommonAmount { get; set; }

    [ProtoMember(25, IsRequired = false)]
    public int aSymPartCommonAmount { get; set; }

    [ProtoMember(26, IsRequired = false)]
    public bool enforceAdjacency { get; set; }

    public KeyValuePair<string, int>[] GetCostRequirements()
    {
        // The null check comes first so that Contains never runs on a null string; Contains is a
        // substring match, so a value such as "CritterHabitat_2" also takes this branch.
        if (dc_plotContains != null && dc_plotContains.Contains("CritterHabitat"))
        {
            // Here the hero string is used as the id of the ProtoCritterHabitat record to look up.
            var critterHabitat = SVProtoDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(hero);
            return critterHabitat.expansionCosts.ToArray();
        }
        
        // The array always has three entries, in the order rare, uncommon, common, even when an
        // amount is zero.
        _costRequirements = new KeyValuePair<string, int>[3];

        // Each setting's stringValue becomes the item key of one pair.
        var rareSetting = SVProtoDatabase.GetSetting("AsymPartRare_exp_setting");
        var uncommonSetting = SVProtoDatabase.GetSetting("AsymPartUncommon_exp_setting");
        var commonSetting = SVProtoDatabase.GetSetting("AsymPartCommon_exp_setting");

        _costRequirements[0] = new KeyValuePair<string, int>(rareSetting.stringValue, aSymPartRareAmount);
        _costRequirements[1] = new KeyValuePair<string, int>(uncommonSetting.stringValue, aSymPartUncommonAmount);
        _costRequirements[2] = new KeyValuePair<string, int>(commonSetting.stringValue, aSymPartCommonAmount);

        return _costRequirements;
	}

    public bool HasCostRequirements()
    {
        // All three amounts must be positive; for example rare 2, uncommon 0 and common 5 gives
        // false.
        return aSymPartRareAmount > 0 && aSymPartUncommonAmount > 0 && aSymPartCommonAmount > 0;
    }
}
