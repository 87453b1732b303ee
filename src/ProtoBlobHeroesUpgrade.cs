using System.Collections.Generic;

[global::ProtoBuf.ProtoContract]
public class ProtoBlobHeroesUpgrade
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
	public Dictionary<string, string> mappings;

	/// <summary>
	/// mappings must not be null. Player owning at least one of the old hero item spawns the new
	/// hero; the old item is not removed.
	/// </summary>
	public void perform()
	{
		foreach (KeyValuePair<string, string> current in this.mappings)
		{
			SVPlayer instance = SVPlayer.Instance;
			// Without a player, every mapping is skipped.
			if (!(instance == null))
			{
				SVInventory inventory = instance.GetInventory("items");
				int count = inventory.GetCount(current.Key);
				if (count > 0)
				{
					HeroManager.Instance.SpawnAndIntroduceLocalHero(current.Value, -1L);
					SVDebugLog.SplunkLog("ProtoBlobHeroesUpgrade.perform old hero mapping.Key=" + current.Key + " found in inventory, introducing new hero mapping.Value=" + current.Value, string.Empty, string.Empty, false);
				}
			}
		}
	}
}
