/*
 * Activates and fills one requirement cell for each upgrade requirement, passing the item looked
 * up by key together with the required count.
 */
using System.Collections.Generic;

public class BarnUpgradeGuide : UnityEngine.MonoBehaviour
{
    public StorageUpgradeRequirementCell[] UpgradeRequirements;

    public void Setup(KeyValuePair<string, int>[] requirements, FarmStorageType type)
    {
        if (requirements == null)
            return;
        
        // Cells past the number of requirements keep their current state. There must be no more
        // requirements than cells in UpgradeRequirements.
        for (int i = 0; i < requirements.Length; i++)
        {
            UpgradeRequirements[i].gameObject.SetActive(true);
            ProtoInventoryItem item = ItemManager.Instance.GetItem(requirements[i].Key);

            UpgradeRequirements[i].Setup(item, requirements[i].Value, type);
        }
    }
}
