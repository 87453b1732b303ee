/*
 * Drives one requested item cell in the visitor request dialog: it shows the item's icon, name and
 * inventory progress, and lets the player drag the icon onto the dialog to fill the order. All
 * cells share a static icon chain and static Drag and DragEnd events. Dragging one cell pulls
 * every subscribed cell's icon into the chain, and the dragged cell's Update moves them toward the
 * pointer. On a drop, each cell checks the drop point and either flies its icon away or resets the
 * chain, which also happens when the dialog raises Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisitorRequestItemCellViewModel : ViewModelBase
{
	private OrderTask _order;
	private Vector3 _startPosition;
	private Vector3 _startScale;
	private Vector3 _target;
	private GameObject _iconObject;
	/// <summary>
	/// Shared by all cells: the icons gathered in the current drag, emptied by Reset or by any
	/// cell's OnDestroy.
	/// </summary>
	private static List<GameObject> _chain;
	private bool _dragging;	
	private VisitorRequestViewModel _visitorRequestDialog;

	public static event Action Drag;
	public static event Action<Vector3> DragEnd;
	
	public override void Initialize (ViewModelBase parent, params object[] models) 
	{	
		base.Initialize (parent, models);
		
		if(models != null && models.Length > 0)
		{
			_order = models[0] as OrderTask;
		}

		_visitorRequestDialog = parent as VisitorRequestViewModel;

		if(_visitorRequestDialog != null)
		{
			_visitorRequestDialog.Reset += OnResetAction;
		}

		// The first UISprite under the cell is the draggable icon; its local position and scale
		// are kept for Reset.
		UISprite icons = this.GetComponentInChildren<UISprite>();

		if(icons != null)
		{
			_iconObject = icons.gameObject;
			_startPosition = _iconObject.transform.localPosition;
			_startScale = _iconObject.transform.localScale;
		}

		SVEngineNotifications.ResourceChanged -= SVEngineNotifications_ResourceChanged;
		SVEngineNotifications.ResourceChanged += SVEngineNotifications_ResourceChanged;
		Drag += OnDragAction;
		DragEnd += DragEndAction;
	}
	
	public string GetOrderItemId
	{
		get
		{
			if(_order == null)
			{
				return string.Empty;
			}
				
			return _order.ItemId;
		}
	}
	
	public string GetOrderIcon
	{
		get
		{
			if(_order == null)
			{
				return string.Empty;
			}

			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_order.ItemId);

			if(item != null)
			{
				return item.icon;
			}
				
			return string.Empty;
		}
	}
	
	public bool IsComplete
	{
		get
		{
			if(_order == null)
			{
				return false;
			}

			// The order counts as complete once inventory holds at least the quantity: 5 held of 5
			// wanted is true, 3 held is false.
			return InventoryHelper.Currency.GetCount(_order.ItemId) >= _order.Quantity;
		}
	}

	public bool IsFtueState
	{
		get
		{
			return CruiseShipManager.Instance.IsIntroFtueState();
		}
	}
	
	public int GetQuantity
	{
		get
		{
			if(_order == null)
			{
				return 0;
			}
				
			return _order.Quantity;
		}
	}
	
	public int GetCount
	{
		get
		{
			if(_order == null)
			{
				return 0;
			}
				
			return InventoryHelper.Currency.GetCount(_order.ItemId);
		}
	}
	
	public string ItemName
	{
		get
		{
			if(_order == null)
			{
				return string.Empty;
			}
				
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_order.ItemId);

			return item.GetItemName();
		}
	}
	
	public string ItemDescription
	{
		get
		{
			if(_order == null)
			{
				return string.Empty;
			}
				
			ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_order.ItemId);

			return item.GetItemDescription();
		}
	}

	public void OnDrag()
	{
		SVTooltip.DismissAllTooltips();
		_dragging = true;
		_target = UICamera.lastHit.point;
		
		if(Drag != null)
		{
			Drag();
		}
	}
	
	public void OnDragEnd()
	{
		// DragEnd fires only if this cell started the drag, and the flag is cleared after, so
		// Update stops moving the icons.
		if(_dragging)
		{
			Vector3 dropLocation = UICamera.lastHit.point;
			if(DragEnd != null)
			{
				DragEnd(dropLocation);
			}
		}
		_dragging = false;
	}
	
	public void OnDragAction()
	{
		if(_chain == null)
		{
			_chain = new List<GameObject>(0);
		}
		
		_chain.Add(_iconObject);
		
		// Unsubscribing after adding puts each icon in the chain once per drag; Reset subscribes
		// it again.
		Drag -= OnDragAction;
	}
	
	public void DragEndAction(Vector3 pos)
	{
		// Every cell runs this with the same drop point and flies in only when the point is in the
		// dialog's active region and the order can be filled.
		if(_visitorRequestDialog.IsInActiveRegion(pos) && _visitorRequestDialog.CanFillOrder)
		{
			FlyIn(true);
		}
		else
		{
			Reset ();
		}
	}

	public void OnResetAction()
	{
		Reset();
	}

	private void Reset()
	{
		if(_chain != null)
		{
			foreach(GameObject go in _chain)
			{
				if(go != null)
				{
					// Each chained icon gets this cell's saved start position and scale and full
					// alpha.
					go.transform.localPosition = _startPosition;
					go.transform.localScale = _startScale;
					go.transform.GetComponent<UISprite>().alpha = 1;
				}
			}
			_chain.Clear();
		}

		Drag += OnDragAction;
	}

	void SVEngineNotifications_ResourceChanged (string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{	
		NotifyPropertyChanged("IsComplete");
		NotifyPropertyChanged("GetCount");
	}
	
	void Update()
	{
		if(_dragging)
		{
			if(_chain != null)
			{
				for(int i = 0; i < _chain.Count; i++)
				{
					if(_chain[i] != null)
					{
						float lerp = 0.2f;

						Vector3 position = _chain[i].transform.position;
						float storage = position.z;

						// Each frame moves every icon 20% of the remaining way to the target while
						// keeping its z: from x 0 toward 10 it goes 2, 3.6, 4.88.
						position = _chain[i].transform.position * (1 - lerp) + _target * (lerp);
						position.z = storage;

						_chain[i].transform.position = position;
					}
				}
			}
		}
	}
	
	protected override void OnDestroy() 
	{
		if(_chain != null)
		{
			_chain.Clear();
		}
		
		Drag -= OnDragAction;
		DragEnd -= DragEndAction;
		SVEngineNotifications.ResourceChanged -= SVEngineNotifications_ResourceChanged;

		base.OnDestroy();
	}
	
	private void FlyIn(bool notify)
	{		
		Vector3 parentPosition = this.transform.position;
		
		Camera cam = UICamera.currentCamera;		
		// Viewport point (0.5, 0.4) is horizontally centred and 40% up from the bottom; z is then
		// set to the cell's depth.
		Vector3 screenPosition = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.4f, 0.0f));
		
		screenPosition.z = parentPosition.z;
		
		Vector3 flightOriginOffset = _iconObject.transform.position;
		
		Vector3[] points = new Vector3[] {flightOriginOffset, screenPosition};
		Vector3 toScale = new Vector3(0.5f, 0.5f, 0.5f);
		
		// With 0.8 seconds in total, the four steps use durations 0.8, 0.72, 0.08 and 0.08 with
		// last arguments 0, 0.08, 0.64 and 0.72, and the final step moves the icon to x -50000.
		float totalflightTime = 0.8f;

		ZTween.Sequence sequence = ZTween.CreateSequence(true);
		ZTween.Group group = sequence.AddGroup();
		
		group.PathTo(_iconObject, points, totalflightTime, ZTween.Ease.Linear, 0.0f);
		group.ScaleTo(_iconObject, toScale, totalflightTime * 0.9f, ZTween.Ease.EaseInQuad, totalflightTime * 0.1f);
		group.FadeTo(_iconObject.gameObject, 0.0f, totalflightTime * 0.1f, ZTween.Ease.Linear, totalflightTime * 0.8f);
		group.MoveTo(_iconObject, new Vector3(-50000f, 0f, 0f), totalflightTime * 0.1f, ZTween.Ease.EaseInQuad, totalflightTime * 0.9f);

		if(notify)
		{
			sequence.WaitFor(0f, delegate (object data) {});
		}
	}
}
