/*
 * Introduces replacement heroes. For each mapping whose key item is held in the player's "items"
 * inventory, the hero named by the value is spawned through HeroManager and the change is logged.
 */
using System.Collections.Generic;

[global::ProtoBuf.ProtoContract]
public class ProtoBlobHeroesUpgrade
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
	public Dictionary<string, string> mappings;

	public void perform()
	{
		foreach (KeyValuePair<string, string> mapping in this.mappings)
		{
			SVPlayer player = SVPlayer.Instance;
			// Without a player instance, the mapping is skipped.
			if (!(player == null))
			{
				SVInventory inventory = player.GetInventory("items");
				int count = inventory.GetCount(mapping.Key);
				if (count > 0)
				{
					HeroManager.Instance.SpawnAndIntroduceLocalHero(mapping.Value, -1L);
					SVDebugLog.SplunkLog("ProtoBlobHeroesUpgrade.perform old hero mapping.Key=" + mapping.Key + " found in inventory, introducing new hero mapping.Value=" + mapping.Value, string.Empty, string.Empty, false);
				}
			}
		}
	}
}
