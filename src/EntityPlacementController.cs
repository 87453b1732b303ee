using UnityEngine;

/// <summary>
/// Moves farm objects: it holds the object being placed (just bought in the market, or an object
/// of the farm picked up to edit), whether it may be sold, and where its UI sits above it.
/// SwitchEntityEnabled says whether another object may be picked meanwhile; JustDragFromMarket
/// marks an object dragged from the market, which may not be put away in storage.
/// While an object is held, PlacementUIPrefab (its buttons send Confirm, Cancel, Rotate, Store and
/// Sell here) follows it, and a finger on it drags it over the board. Confirming puts it down where
/// its cells are free and raises SVEngineNotifications.PlacementDone with true; cancelling puts an
/// edited object back where it was and raises it with false (a market purchase is then given up by
/// MarketController).
/// </summary>
public class EntityPlacementController : MonoBehaviour
{
	public static EntityPlacementController Instance { get; private set; }

	public bool SwitchEntityEnabled = true;

	public bool JustDragFromMarket;

	public GameObject PlacementUIPrefab;

	public GameObject SelectedEntity { get; private set; }

	public bool SellEnabled { get; private set; }

	/// <summary>True when the object was already on the farm (edited), false when just bought.</summary>
	public bool IsPlacedEntity { get; private set; }

	public int UIOffset { get; private set; }

	/// <summary>An edited object may be stored on the back porch; one just bought may not.</summary>
	public bool CanStore
	{
		get { return SelectedEntity != null && IsPlacedEntity && !JustDragFromMarket; }
	}

	public bool CanSell
	{
		get { return SelectedEntity != null && IsPlacedEntity && SellEnabled; }
	}

	private GameObject _placementUI;
	private Vector3 _startPosition;
	private Quaternion _startRotation;
	private int _dragFinger = -1;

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
		if (SelectedEntity != null && SelectedEntity != entity)
		{
			Cancel();
		}
		SelectedEntity = entity;
		SellEnabled = sellEnabled;
		IsPlacedEntity = isPlacedEntity;
		UIOffset = uiOffset;
		JustDragFromMarket = false;
		_startPosition = entity.transform.position;
		_startRotation = entity.transform.rotation;
		// An object held to edit it is still under the finger that held it, and moves with it.
		_dragFinger = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1;
		// Its own cells are free while it is held, so it can be put down where it stood.
		SVObstruction obstruction = entity.GetComponent<SVObstruction>();
		if (obstruction != null)
		{
			obstruction.Remove();
		}
		ShowPlacementUI();
	}

	/// <summary>Moves the held object to the ground cell under position.</summary>
	public void Move(Vector3 position)
	{
		if (SelectedEntity == null)
		{
			return;
		}
		SelectedEntity.transform.position = new Vector3(Mathf.Round(position.x), SelectedEntity.transform.position.y, Mathf.Round(position.z));
	}

	/// <summary>Turns the held object a quarter turn; its footprint turns with it.</summary>
	public void Rotate()
	{
		if (SelectedEntity == null)
		{
			return;
		}
		SelectedEntity.transform.Rotate(0f, 90f, 0f);
		SVObstruction obstruction = SelectedEntity.GetComponent<SVObstruction>();
		if (obstruction != null)
		{
			int sizeX = obstruction.sizeX;
			obstruction.sizeX = obstruction.sizeZ;
			obstruction.sizeZ = sizeX;
		}
	}

	/// <summary>Whether the held object's cells are free where it stands now.</summary>
	public bool CanPlace
	{
		get
		{
			if (SelectedEntity == null)
			{
				return false;
			}
			SVObstruction obstruction = SelectedEntity.GetComponent<SVObstruction>();
			return obstruction == null || obstruction.CanPlaceHere();
		}
	}

	/// <summary>Puts the held object down where it stands; nothing happens while its cells are taken.</summary>
	public void Confirm()
	{
		if (!CanPlace)
		{
			return;
		}
		GameObject entity = SelectedEntity;
		bool placed = IsPlacedEntity;
		SVObstruction obstruction = entity.GetComponent<SVObstruction>();
		if (obstruction != null)
		{
			obstruction.Add();
		}
		Deselect();
		if (placed)
		{
			SVEntitiesManager.Instance.MoveEntity(entity);
			SVGameStateManager.Instance.PopGameState(EditState.Instance);
		}
		SVEngineNotifications.RaisePlacementDone(entity, true);
	}

	/// <summary>Gives up the move: an edited object goes back where it was.</summary>
	public void Cancel()
	{
		GameObject entity = SelectedEntity;
		if (entity == null)
		{
			return;
		}
		bool placed = IsPlacedEntity;
		if (placed)
		{
			entity.transform.position = _startPosition;
			entity.transform.rotation = _startRotation;
			SVObstruction obstruction = entity.GetComponent<SVObstruction>();
			if (obstruction != null)
			{
				obstruction.Add();
			}
		}
		Deselect();
		if (placed)
		{
			SVGameStateManager.Instance.PopGameState(EditState.Instance);
		}
		SVEngineNotifications.RaisePlacementDone(entity, false);
	}

	/// <summary>Puts the edited object away on the back porch; the market places it again for free.</summary>
	public void Store()
	{
		if (!CanStore)
		{
			return;
		}
		GameObject entity = SelectedEntity;
		Deselect();
		BackPorchManager.Instance.StoreItem(ProtoId(entity));
		Destroy(entity);
		SVGameStateManager.Instance.PopGameState(EditState.Instance);
	}

	/// <summary>Sells the edited object for its record's sell price in soft currency.</summary>
	public void Sell()
	{
		if (!CanSell)
		{
			return;
		}
		GameObject entity = SelectedEntity;
		string protoId = ProtoId(entity);
		Deselect();
		ProtoMarketItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoMarketItem>(protoId);
		if (item != null && item.sellPrice > 0)
		{
			InventoryHelper.Currency.Add(GameProtoDatabase.GetSoftCostCurrencyName(), item.sellPrice, "EntitySell", false, protoId);
		}
		SVEngineNotifications.RaiseEntitySell(protoId);
		Destroy(entity);
		SVGameStateManager.Instance.PopGameState(EditState.Instance);
	}

	/// <summary>
	/// A finger that goes down on the held object (not on the UI) drags it over the board, snapped to
	/// the ground cells under the finger, until it is lifted.
	/// </summary>
	private void FollowFinger()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && _dragFinger < 0 && !UICamera.Raycast(touch.position) && IsUnder(touch.position))
			{
				_dragFinger = touch.fingerId;
			}
			else if (touch.fingerId == _dragFinger)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					_dragFinger = -1;
				}
				else if (touch.phase == TouchPhase.Moved)
				{
					Move(SVTouchManager.GroundPositionFromScreen(touch.position));
				}
			}
		}
	}

	private bool IsUnder(Vector2 screenPosition)
	{
		Camera cam = Camera.main;
		RaycastHit hit;
		if (cam == null)
		{
			return false;
		}
		Ray ray = cam.ScreenPointToRay(screenPosition);
		foreach (Collider collider in SelectedEntity.GetComponentsInChildren<Collider>())
		{
			if (collider.Raycast(ray, out hit, float.MaxValue))
			{
				return true;
			}
		}
		return false;
	}

	private static string ProtoId(GameObject entity)
	{
		SVDataScript data = entity.GetComponent<SVDataScript>();
		return data == null ? null : data.ProtoInstanceName;
	}

	private void Deselect()
	{
		SelectedEntity = null;
		_dragFinger = -1;
		if (_placementUI != null)
		{
			_placementUI.SetActive(false);
		}
	}

	private void ShowPlacementUI()
	{
		if (_placementUI == null && PlacementUIPrefab != null && SVUIManager.Instance != null)
		{
			_placementUI = SVUIManager.Instance.CreateUIElement(PlacementUIPrefab);
			foreach (UIButtonMessage button in _placementUI.GetComponentsInChildren<UIButtonMessage>(true))
			{
				button.target = gameObject;
			}
		}
		if (_placementUI == null)
		{
			return;
		}
		SVUIFollowTarget follow = _placementUI.GetComponent<SVUIFollowTarget>();
		if (follow != null)
		{
			follow.Target = SelectedEntity.transform;
			follow.UIOffsetY = UIOffset;
		}
		_placementUI.SetActive(true);
		ShowStoreAndSell();
	}

	private void Update()
	{
		if (SelectedEntity == null)
		{
			return;
		}
		FollowFinger();
		ShowStoreAndSell();
	}

	/// <summary>Store and sell are offered only where they may be used.</summary>
	private void ShowStoreAndSell()
	{
		if (_placementUI == null)
		{
			return;
		}
		foreach (UIButtonMessage button in _placementUI.GetComponentsInChildren<UIButtonMessage>(true))
		{
			if (button.functionName == "Store")
			{
				button.gameObject.SetActive(CanStore);
			}
			else if (button.functionName == "Sell")
			{
				button.gameObject.SetActive(CanSell);
			}
		}
	}
}
