/// <summary>
/// Shows the details of whichever order is selected on a parent orderboard view, and swaps its data
/// when the selection changes. Awake hooks HandleNewModelSelected into the parent's selection
/// handler. The first non-null selection initializes the view with that model, and later selections
/// are swapped in between DeregisterCallbacks and RegisterCallbacks. RefreshOrderProperties then
/// reloads the recipient and resets the speed-up button binder. CanFillOrder and DeliveryTimeLeft
/// are recomputed every second and use the shared orderboard that Initialize copies from the
/// parent.
/// </summary>
public class UpdateableOrderDetailViewModel : OrderDetailViewModel
{
    private const string RECIPIENT_LOC_KEY_PREFIX = "Orderboard_Recipient_";
    public OrderboardViewModel _parentOrderboard;

    // Observed properties
    private const string CAN_FILL_PROPERTY = "CanFillOrder";
    private const string RECIPIENT_NAME_PROPERTY = "RecipientNameLocKey";
    private const string RECIPIENT_ICON_PROPERTY = "RecipientIcon";

    public GemSpendFunctionBinder _speedUpOrderButtonBinder;

    // Main model
    Orderboard orderboard;

    /// <summary>
    /// Recipient data for the selected order's OrderRecipientId, replaced on each UpdateRecipient;
    /// both recipient properties return empty strings while it is null.
    /// </summary>
    ProtoOrderRecipient _recipient;

    public void Awake()
    {
        // Awake runs before any selection can arrive, so _parentOrderboard must already be
        // assigned in the inspector or this throws.
        _parentOrderboard.SelectionChangedHandler = HandleNewModelSelected;
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // Set before base.Initialize because, if that call reaches RefreshOrderProperties,
        // UpdateRecipient dereferences orderboard.
        orderboard = _parentOrderboard.OrderboardObject;

        base.Initialize(parent, models);
    }

    public override void OnDestroy()
    {
        DeregisterCallbacks();

        if (_parentOrderboard != null)
        {
            _parentOrderboard.SelectionChangedHandler = null;
        }

        _selectedModel = null;
    }

    protected override void RegisterCallbacks()
    {
        base.RegisterCallbacks();
    }

    protected override void DeregisterCallbacks()
    {
        base.DeregisterCallbacks();
    }

    protected override void RefreshOrderProperties()
    {
        // Runs before the base refresh so the recipient name and icon change along with the other
        // order properties.
        UpdateRecipient();

        base.RefreshOrderProperties();

        // Reset button countdown, since this only updates once
        if (_speedUpOrderButtonBinder != null)
        {
            _speedUpOrderButtonBinder.Reset();
        }
    }

    void HandleNewModelSelected(OrderModel orderModel)
    {
        if (orderModel != null)
        {
            // The first non-null selection initializes the view with the parent and model; it does
            // not deregister or refresh here. Null selections are ignored and keep the current
            // model.
            if (!IsInitialized)
            {
                Initialize(_parentOrderboard, orderModel);
            }
            else
            {
                // Callbacks come off the old model before _selectedModel is replaced and go onto
                // the new one afterward, so the view never listens to two orders at once.
                DeregisterCallbacks();

                _selectedModel = orderModel;

                RegisterCallbacks();

                RefreshOrderProperties();
            }
        }
    }

    private void UpdateRecipient()
    {
        if (_selectedModel != null && _selectedModel.CurrentOrder != null)
        {
            var recipientId = _selectedModel.CurrentOrder.OrderRecipientId;
            // Overwritten even if the lookup returns null, which blanks both recipient properties.
            _recipient = orderboard.GetRecipientData(recipientId);

            NotifyPropertyChanged(RECIPIENT_ICON_PROPERTY);
            NotifyPropertyChanged(RECIPIENT_NAME_PROPERTY);
        }
    }

    [Observe(ObserveFrequency.Second)]
    public bool CanFillOrder
    {
        get
        {
			bool canFillOrder = false;
			if (_selectedModel != null && orderboard != null)
			{
				// Asks whether the board as a whole can fill orders. It does not check the
				// selected order, so every selection gets the same answer.
				canFillOrder = orderboard.CanFillOrders();	
			}

			return canFillOrder;
        }
    }

    public string RecipientNameLocKey
    {
        get
        {
            // Builds the localization key from the recipient id, e.g. id "7" gives
            // "Orderboard_Recipient_7".
            return _recipient != null ? RECIPIENT_LOC_KEY_PREFIX + _recipient.orderRecipientId : string.Empty;
        }
    }

    public string RecipientIcon
    {
        get
        {
            return _recipient != null ? _recipient.icon : string.Empty;
        }
    }

    [Observe(ObserveFrequency.Second)]
    public float DeliveryTimeLeft
    {
        get
        {
            // Reports 0 whenever filling is possible or nothing is selected. Otherwise it counts
            // down to the board's fill cooldown end, in seconds.
            if (CanFillOrder || _selectedModel == null)
            {
                return 0f;
            }

            long endTimestamp = orderboard.FillCooldownEndTimeSeconds;
            return SVTime.SecondsUntil(endTimestamp);
        }
    }

    public string OrderSchemaId
    {
        get
        {
            if(_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                return _selectedModel.CurrentOrder.SchemaId;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public string OrderTaskString
    {
        get
        {
            if(_selectedModel != null && _selectedModel.CurrentOrder != null)
            {
                return _selectedModel.CurrentOrder.GetTaskItemString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
