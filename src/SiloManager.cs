/*
 * Tracks the silo's placed and built flags and its upgrade level, and persists all three through
 * the user blob it registers for in Start. Placement and construction-complete notifications
 * change the flags only for the silo proto id, and each change requests a save. Once the silo is
 * built, a tap on it opens its storage dialog, except in visit mode. Missing blob keys restore as
 * level 1, not placed and not built.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The silo building: whether it stands on the farm (set when a silo is placed), whether its
/// construction is done (when a silo that needs none is placed, or its construction completes),
/// and its upgrade level, kept in the player's blob. A tap on a built silo opens its storage.
/// </summary>
public class SiloManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kSiloProtoId = "Silo_01";
	private const string kLevelKey = "lvl";
	private const string kPlacedKey = "placed";
	private const string kBuiltKey = "built";

	public static SiloManager Instance { get; private set; }

	private bool _placed;
	private bool _built;

	public int Level { get; internal set; } = 1;

	public static int SiloUnlockLevel()
	{
		IProtoMarketItem proto = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(kSiloProtoId);
		// A missing proto reads as unlock level 0.
		return (proto == null) ? 0 : proto.levelUnlock;
	}

	public bool isSiloPlaced()
	{
		return _placed;
	}

	public bool isSiloBuilt()
	{
		return _built;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
		SVEngineNotifications.PlacementDone += OnPlacementDone;
		SVGameNotifications.BuildingConstructionComplete += OnBuildingConstructionComplete;
		SVTouchManager.Gesture += OnGesture;
	}

	private void OnGesture(SVGestureEvent gesture)
	{
		SVDataScript data = gesture.Target == null ? null : gesture.Target.GetComponentInParent<SVDataScript>();
		// The tap is claimed only if no earlier handler took it. The target is matched through the
		// nearest SVDataScript above it, so a tap on a child of the silo counts.
		if (gesture is SVTapEvent && !gesture.Handled && _built && data != null && data.ProtoInstanceName == kSiloProtoId && !SVGameManager.VisitMode)
		{
			gesture.Handled = true;
			SVUIManager.Instance.OpenDialogByName("Silo-New");
			SVGameNotifications.RaiseOpenStorageUI(FarmStorageType.Silo);
		}
	}

	private void OnPlacementDone(GameObject entity, bool success)
	{
		SVDataScript data = entity == null ? null : entity.GetComponent<SVDataScript>();
		// Once _placed is set, later silo placements are ignored, so the built flag is judged from
		// the first placement only.
		if (!success || data == null || data.ProtoInstanceName != kSiloProtoId || _placed)
		{
			return;
		}
		_placed = true;
		IProtoMultiStageBuilding building = data.Data as IProtoMultiStageBuilding;
		// The OR-assignment keeps a built flag that is already true. A proto that is not a
		// multi-stage building, or whose construction time is 0 or less, counts as built at once.
		_built |= building == null || building.constructionTimeSeconds <= 0;
		SVGameManager.RequestSaveUserBlob();
	}

	private void OnBuildingConstructionComplete(string itemId)
	{
		if (itemId == kSiloProtoId)
		{
			_built = true;
			SVGameManager.RequestSaveUserBlob();
		}
	}

	private void OnDestroy()
	{
		SVEngineNotifications.PlacementDone -= OnPlacementDone;
		SVGameNotifications.BuildingConstructionComplete -= OnBuildingConstructionComplete;
		SVTouchManager.Gesture -= OnGesture;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary()
		{
			{ kLevelKey, Level },
			{ kPlacedKey, _placed },
			{ kBuiltKey, _built },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		Level = membersAndValues.GetOrDefault(kLevelKey, 1);
		_placed = membersAndValues.GetOrDefault(kPlacedKey, false);
		_built = membersAndValues.GetOrDefault(kBuiltKey, false);
	}
}
