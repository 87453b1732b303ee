using UnityEngine;

/// <summary>
/// Moves farm objects: it holds the object being placed (just bought in the market, or an object
/// of the farm picked up to edit), whether it may be sold, and where its UI sits above it.
/// SwitchEntityEnabled says whether another object may be picked meanwhile; JustDragFromMarket
/// marks an object dragged from the market, which may not be put away in storage.
/// </summary>
public class EntityPlacementController : MonoBehaviour
{
	public static EntityPlacementController Instance { get; private set; }

	public bool SwitchEntityEnabled = true;

	public bool JustDragFromMarket;

	public GameObject SelectedEntity { get; private set; }

	public bool SellEnabled { get; private set; }

	/// <summary>True when the object was already on the farm (edited), false when just bought.</summary>
	public bool IsPlacedEntity { get; private set; }

	public int UIOffset { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Picks the object to move. While another object is held and switching is off, the held one
	/// stays selected.
	/// </summary>
	public void SelectEntity(GameObject entity, bool sellEnabled, bool isPlacedEntity, int uiOffset)
	{
		if (SelectedEntity != null && SelectedEntity != entity && !SwitchEntityEnabled)
		{
			return;
		}
		SelectedEntity = entity;
		SellEnabled = sellEnabled;
		IsPlacedEntity = isPlacedEntity;
		UIOffset = uiOffset;
		JustDragFromMarket = false;
	}
}
