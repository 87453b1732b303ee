using UnityEngine;

/// <summary>
/// A hero on the farm. Its record comes from the entity's SVDataScript. A hero may expire
/// (ExpirationTime, a Unix time; 0 or less means never) and may be away exploring a location. A
/// hero that a club member lends visits: it keeps who sent it (id, name and picture).
/// </summary>
public class HeroBehavior : MonoBehaviour
{
	public long ExpirationTime { get; set; }

	/// <summary>The location the hero is exploring; null or empty while at home.</summary>
	public string LocationId { get; set; }

	public ProtoHero ProtoData
	{
		get
		{
			SVDataScript dataScript = GetComponent<SVDataScript>();
			return dataScript != null ? dataScript.Data as ProtoHero : null;
		}
	}

	/// <summary>The club member who lent the hero; null or empty for the player's own.</summary>
	public string SenderId { get; set; }
	public string SenderName { get; set; }
	public string SenderPicture { get; set; }

	public bool IsVisiting
	{
		get { return !string.IsNullOrEmpty(SenderId); }
	}

	/// <summary>
	/// True when the player owns the hero, not when it only visits: a hero is owned through its
	/// count in the currency inventory, where a hero reward grants it.
	/// </summary>
	public bool IsPlayers
	{
		get
		{
			ProtoHero proto = ProtoData;
			return proto != null && !IsVisiting && InventoryHelper.Currency != null && InventoryHelper.Currency.GetCount(proto.id) > 0;
		}
	}

	public bool IsExploring
	{
		get { return !string.IsNullOrEmpty(LocationId); }
	}

	public bool IsExpired
	{
		get { return ExpirationTime > 0 && ExpirationTime <= SVTime.CurrentUnix(); }
	}

	/// <summary>True when the player's hero is at home and has not expired.</summary>
	public bool IsAvailable
	{
		get { return IsPlayers && !IsExploring && !IsExpired; }
	}
}
