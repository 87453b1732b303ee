/*
 * Backs one order cell in the cruise ship order list, wrapping a CruiseShipOrderModel and the
 * cell's position. Selection is shared through the static SelectedIndex: selecting a cell stores
 * its index and raises CruiseShipOrderModel.OnSelected. Every cell then re-notifies IsSelected,
 * unless a claim is in progress. While CruiseShipUpdateableOrderViewModel reports a claim,
 * IsSelected reads false for every cell. The visitor name and head visual are looked up in the
 * current cruise theme by the order's visitor id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

public class CruiseShipOrderCellViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 2;

	private CruiseShipManager _mgr;
	private CruiseShipOrderModel _model;
	private int _index;

	private bool _isClaimInProgress = false;

	public CruiseShipOrderCellViewModel()
	{
	}

	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize (parent, models);

		// Runs after base.Initialize. With anything other than exactly two models, or a first
		// model that is not an order, the cell keeps a null model and _mgr stays null.
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is CruiseShipOrderModel))
		{
			return;
		}
		
		_model = models[0] as CruiseShipOrderModel;
		_index = Convert.ToInt32(models[1]);
		
		// A cell created at the stored index reselects itself. With the default SelectedIndex of
		// 0, the first cell is selected on creation.
		if (_index == SelectedIndex)
		{
			OnSelectOrder();
		}
		
		_mgr = CruiseShipManager.Instance;
		
		// Removing the handler before adding it keeps one subscription per handler, even if
		// Initialize runs more than once.
		CruiseShipOrderModel.OnSelected -= CruiseShipOrderModel_OnSelected;
		CruiseShipOrderModel.OnSelected += CruiseShipOrderModel_OnSelected;
		CruiseShipUpdateableOrderViewModel.OnClaimingOrder -= CruiseShipUpdateableOrderViewModel_OnClaimingOrder;
		CruiseShipUpdateableOrderViewModel.OnClaimingOrder += CruiseShipUpdateableOrderViewModel_OnClaimingOrder;
	}

	protected override void OnDestroy () {	
		CruiseShipOrderModel.OnSelected -= CruiseShipOrderModel_OnSelected;
		CruiseShipUpdateableOrderViewModel.OnClaimingOrder -= CruiseShipUpdateableOrderViewModel_OnClaimingOrder;
		base.OnDestroy();
	}

	private void CruiseShipUpdateableOrderViewModel_OnClaimingOrder (bool isClaiming)
	{
		_isClaimInProgress = isClaiming;
	}

	private void CruiseShipOrderModel_OnSelected (CruiseShipOrderModel obj)
	{
		if (!_isClaimInProgress)
		{
			NotifyPropertyChanged("IsSelected");
		}
	}
	
	public List<OrderTask> GetTasks
	{
		get {
			if (_model != null)
			{
				return _model.Tasks;
			}

			return null;
		}
	}

	public int GetHappiness
	{
		get
		{
			if (_model != null)
			{
				return _model.HappinessAmount;
			}

			return 0;
		}
	}

	public int UnlockLevel
	{
		get
		{
			if (_model != null)
			{
				return _model.OrderUnlockLevel;
			}
			return _mgr.MaxLevel;
		}
	}

	public bool IsInCooldown
	{
		get
		{
			if (_model != null)
			{
				return _model.IsInCooldown;
			}

			return false;
		}
	}

	public bool IsAlreadyClaimed
	{
		get
		{
			if (_model != null && _model.GetMarketEntity() != null)
			{
				// An order counts as claimed once its market entity is no longer valid.
				return !_model.GetMarketEntity().IsValid();
			}
			
			return false;
		}
	}

	public bool IsFtueState
	{
		get 
		{ 
			return CruiseShipManager.Instance.IsIntroFtueState(); 
		}
	}

	public bool IsSelected
	{
		get
		{
			if (_isClaimInProgress)
			{
				return false;
			}

			return (_index == SelectedIndex);
		}
	}

	public bool IsLocked
	{
		get
		{
			if (_model != null)
			{
				return !_model.CanClaimOrder();
			}
			
			return false;
		}
	}

	public bool CanComplete
	{
		get
		{
			if (_model != null)
			{
				return _model.CanCompleteOrder ();
			}
			
			return false;
		}
	}
	
	public bool Fulfilled
	{
		get
		{
			if (_model != null)
			{
				return _model.Fulfilled;
			}

			// With no model, the order reads as fulfilled.
			return true;
		}
	}

	public string VisitorName
	{
		get
		{
			if (_mgr != null)
			{
				CruiseShip current = _mgr.MyContext.CurrentCruise;

				if (current != null)
				{
					int visitorId = _model.VisitorId;
					// Clamps the visitor id into the theme's visitor list: id 7 with three
					// visitors becomes 2, and -1 becomes 0.
					visitorId = Mathf.Clamp(visitorId, 0, current.ThemeData.visitors.Count-1);
					ProtoCruiseShipVisitor visitorData = current.ThemeData.visitors[visitorId];

					if (visitorData != null)
					{
						// Only the first listed name is used. It is a key that
						// VisitorNameLocalized looks up in the Dialogs table.
						return visitorData.visitorNames[0];
					}
				}
			}

			return string.Empty;
		}
	}

	public string VisitorNameLocalized
	{
		get
		{
			return Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", VisitorName);
		}
	}

	public string VisitorHeadVisual
	{
		get
		{
			if (_mgr != null)
			{
				CruiseShip current = _mgr.MyContext.CurrentCruise;
				
				if (current != null)
				{
					int visitorId = _model.VisitorId;
					visitorId = Mathf.Clamp(visitorId, 0, current.ThemeData.visitors.Count-1);
					ProtoCruiseShipVisitor visitorData = current.ThemeData.visitors[visitorId];
					
					if (visitorData != null)
					{
						return visitorData.visitorHeadVisual;
					}
				}
			}
			
			return string.Empty;
		}
	}

	[Observe(ObserveFrequency.Second)]
	public long CooldownTimeRemaining
	{
		get
		{
			if (_model != null)
			{
				return _model.TimeRemainingInCooldown;
			}

			return 0;
		}
	}

	private ProtoCruiseShipVisitor GetVisitorProtoData(string id)
	{
		return SVProtoDatabase.GetDataByTypeAndId<ProtoCruiseShipVisitor>(id);
	}

	public void OnSelectOrder () {
		
		SelectedIndex = _index;
		CruiseShipOrderModel.RaiseSelected(_model);
		
	}

	/// <summary>
	/// Static, so one selection is shared by all order cells.
	/// </summary>
	public static int SelectedIndex = 0;
}
