using ProtoBuf;

// This boost is used by the A/B testing framework to alter asymmetric drop items;
[ProtoContract()]
[ProtoDerivedFromData(788, typeof(ProtoBoostModifier))]
public class BoostModAsymDrop : ProtoBoostModifier
{
    public BoostModAsymDrop()
    {
        type = BoostModifierType.AsymPartDrop;
    }

    public override string ApplyModifier(string valueToBoost, params object[] parameters)
    {
        // The override is read from a setting named after the item id with "_setting" appended.
        ProtoSetting overrideItemIdSetting = SVProtoDatabase.GetSetting(valueToBoost + "_setting");

        if (overrideItemIdSetting != null)
        {
            valueToBoost = overrideItemIdSetting.stringValue;

            // Fall back to the original value when the override does not name a known item.
            ProtoInventoryItem overrideItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(valueToBoost);
            if (overrideItem == null)
            {
                // An unknown item reverts to the setting's value cached at load time.
                valueToBoost = overrideItemIdSetting.originalStringValue;
                SVDebugLog.SplunkLogSampled("ProtoSetting: BoostModAsymDrop() " + overrideItemIdSetting.id + "has invalid values", "ParseFailure", string.Format("override {0} is invalid reverting to {1}", overrideItemIdSetting.stringValue, overrideItemIdSetting.originalStringValue));
            }
        }

        return valueToBoost;
    }
}
