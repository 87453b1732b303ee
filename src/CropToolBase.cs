/*
 * A drag-and-drop tool item driven by a small state machine. It sits IDLE in a list. A drag moves
 * it into DRAGGING, where it is reparented into a model container that follows the last UI hit,
 * and Update raycasts the mouse against the map objects and hands each hit delegate to the
 * subclass's OnEntityInteraction. Release sends it smoothly back to its list parent, and Attach
 * can dock it on another object instead. Update does nothing until a subclass has called _Setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class CropToolBase : MonoBehaviour
{	
	public GameObject DragArrow;
    private bool _forceHideArrow;
	
	/// <summary>
	/// Static, so shared by every tool instance; CropSeedTool writes the plot it last planted on.
	/// </summary>
	public static GenericCropStage lastPlanted = null;
	public GameObject CropCount;
	public GameObject ModelContainerPrefab;
	public UISprite ModelSprite;
	public GameObject _targetObject;
    /// <summary>
    /// Set on the first interaction and never reset here; until then, with a target set, a hit on
    /// any other object ends that frame's scan.
    /// </summary>
    bool targetInteracted = false;
    protected bool shouldInterruptDrag = false;

    private HashSet<GameObject> _mapObjects;
    private Vector3 _dragColliderSize = new Vector3(1000, 1000, 1);
    private Vector3 _defaultColliderSize = new Vector3(110, 110, 1);
	private GameObject _model = null;
	protected GameObject _modelContainer = null;
	private BoxCollider _modelCollider;
	private Transform _parentContainer;
	private Vector3 _prevPos;
    /// <summary>
    /// Stays true until the item has moved more than 0.2 units from its original parent, blocking
    /// interactions right at the list; nothing here sets it back.
    /// </summary>
    private bool _disableInteractUntilTraveledFarEnuf = true;
    private Transform _transform;
	private UIForwardEvents _forwarder;
	private Transform _originalParent;
	private Vector3 _currentVelocity;
	private GameObject _attachPoint;
	public bool locked = false;
	
	private State _state = State.IDLE;
	
	private enum State 
	{
		IDLE,
 		SCROLLING,
		DRAGGING,
		ATTACHING,
		ATTACHED,
		RETURNING
	};
	
	private const float AttachScale = 1.5f;
	private const int DragDepth = -150;

	public GameObject ModelContainer
	{
		get { return _modelContainer; }
	}
	
	public delegate void DragEvent(bool start);
	public DragEvent OnDragEvent;

    public delegate void DragAnyEvent(CropToolBase tool, bool started);
    public static DragAnyEvent OnDragAnyEvent;
	
	public void RaiseDragStart(bool started)
	{
		if (OnDragEvent != null)
		{
			OnDragEvent(started);
		}
	}

    public static void RaiseDragAnyStart(CropToolBase tool, bool started)
    {
        if (OnDragAnyEvent != null)
        {
            OnDragAnyEvent(tool, started);
        }
    }
	
	/// <summary>
	/// Records the current parent as the return destination and subscribes to the
	/// end-of-interaction events of four drag controllers. Update needs _transform and
	/// _originalParent, so nothing moves before this runs.
	/// </summary>
	protected void _Setup(Transform _parent, HashSet<GameObject> mapObjects, GameObject targetObject, bool forceHideArrow)
	{
		_originalParent = gameObject.transform.parent;
		_mapObjects = mapObjects;
		_parentContainer = _parent;
		_transform = gameObject.transform;
		_targetObject = targetObject;
        _forceHideArrow = forceHideArrow;
        
        // handling destruction for windows that dont use CropSeedWindow for their parent
        SeedDragController.OnEndInteractionMode += HandleOnEndInteractionMode;
        MillRecipeDragController.OnEndInteractionMode += HandleOnEndInteractionMode;
        ObstacleDragController.OnEndInteractionMode += HandleOnEndInteractionMode;
        CritterHabitatDragController.OnEndInteractionMode += HandleOnEndInteractionMode;

		SetState(State.IDLE);
	}

    /// <summary>
    /// Unsubscribes from all four controllers before destroying the container, so only the first
    /// end event acts.
    /// </summary>
    void HandleOnEndInteractionMode()
    {
        SeedDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
        MillRecipeDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
        ObstacleDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
        CritterHabitatDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
        Destroy(_modelContainer);
    }
	
	/// <summary>
	/// The forwarder relays press and click to the scroll target; Update enables drag forwarding
	/// only while SCROLLING.
	/// </summary>
	public void SetScrollTarget(GameObject scrollTarget)
	{
		_forwarder = gameObject.AddComponent<UIForwardEvents>();

		_forwarder.onDrag = false;
		_forwarder.onPress = true;
		_forwarder.onClick = true;
		_forwarder.target = scrollTarget;
	}
	
	/// <summary>
	/// Creates the container once, beside the list's parent at this item's parent position, and
	/// points its forwarder back at this tool; the prefab must carry a UIForwardEvents component.
	/// Later calls only reparent this item to local zero.
	/// </summary>
	private void AttachCrop()
	{
		if (_modelContainer == null)
		{
			_modelContainer = (GameObject)Instantiate(ModelContainerPrefab);
			_modelContainer.transform.parent = _parentContainer.parent;
			_modelContainer.layer = _parentContainer.gameObject.layer;
			_modelContainer.transform.position = transform.parent.position;
			_modelContainer.transform.localScale = Vector3.one;
			
			UIForwardEvents forwarder = _modelContainer.GetComponent<UIForwardEvents>();
			forwarder.target = gameObject;
			
			_modelCollider = _modelContainer.GetComponent<BoxCollider>();
		}
		
		_model = gameObject;
		_model.transform.parent = _modelContainer.transform;

		_model.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// IDLE and SCROLLING disable this item's collider and leave it in the list; every other state
	/// enables it, moves the item into the container, and sets the container collider to 1000 by
	/// 1000 while DRAGGING or 110 by 110 otherwise.
	/// </summary>
	private void SetState(State newState)
	{
        if (newState != _state)
        {
            // Clearing only on a real change keeps an interrupt in force while repeated OnDrag
            // calls re-enter DRAGGING.
            shouldInterruptDrag = false;
        }
		_state = newState;

		bool isIntersectedState = true;
        
        if (_state == State.IDLE || _state == State.SCROLLING)
		{
			isIntersectedState = false;
		}
		
		Collider col = GetComponent<Collider>(); 
        
        if (col != null)
        {
            col.enabled = !isIntersectedState;
        }

        if (null == _targetObject) // no target to interact to
        {
            switch (newState)
            {
                case State.IDLE:
                case State.ATTACHING:
                case State.ATTACHED:
                case State.RETURNING:
                    if (DragArrow != null) DragArrow.SetActive(true);
                    break;

                default:
                    if (DragArrow != null) DragArrow.SetActive(false || _forceHideArrow);
                    break;
            }
        }
        else
        {
            switch (newState)
            {
                case State.DRAGGING:
                case State.RETURNING:
                    if (DragArrow != null) DragArrow.SetActive(false);
                    break;

                case State.IDLE:
                    if (DragArrow != null) DragArrow.SetActive(true && !_forceHideArrow);
                    break;

                default:
                    break;
            }
        }

		if (isIntersectedState)
		{
			AttachCrop();
			
			if (_modelCollider != null) 
			{
				if (_state == State.DRAGGING)
				{
					_modelCollider.size = _dragColliderSize;
				}
				else
				{
					_modelCollider.size = _defaultColliderSize;
				}
			}
			
			// Toggling the sprite off and on makes its disable and enable handlers run again after
			// the reparent.
			if (ModelSprite != null)
			{
				ModelSprite.gameObject.SetActive(false);
				ModelSprite.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Only the locked flag refuses a drag.
	/// </summary>
	private bool OkToDrag(Vector2 delta)
	{
		if (locked)
		{
			return false;
		}
		
		if (_forwarder == null)
		{
			return true;
		}
		
        return true; // Drag wins out right now.
	}
	
	/// <summary>
	/// Starting from IDLE, or continuing from DRAGGING or ATTACHED, each drag event re-enters
	/// DRAGGING, shows the count, raises both drag-start events and moves the container to the last
	/// UI hit. Since OkToDrag returns true unless locked, SCROLLING is reached only when locked and
	/// a forwarder exists.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		if(_state == State.DRAGGING || _state == State.ATTACHED ||
           (_state == State.IDLE && OkToDrag(delta)))
		{
			SetState(State.DRAGGING);
			if (CropCount != null) CropCount.SetActive(true);
			RaiseDragStart(true);
			RaiseDragAnyStart(this, true);
            
            _modelContainer.transform.position = UICamera.lastHit.point;
		}
		else if(_state == State.IDLE && _forwarder != null)
		{
			SetState(State.SCROLLING);
		}
	}
	
    /// <summary>
    /// Set once the drag has interacted with a map object; after that, returning destroys the
    /// container and ends three controllers' interaction modes.
    /// </summary>
    bool _pastPointOfNoReturn = false;
	/// <summary>
	/// Acts only from ATTACHED, ATTACHING or DRAGGING: switches to RETURNING, hides the count,
	/// zeroes the damping velocity and plays the item's UIPlayAnimation forward, which must be
	/// present.
	/// </summary>
	public void ReturnToList()
	{
		if (ModelSprite != null)
		{
			ModelSprite.gameObject.SetActive(false);
			ModelSprite.gameObject.SetActive(true);
		}

        if (_pastPointOfNoReturn)
        {
            Destroy(_modelContainer);
        }

		if(_state == State.ATTACHED || _state == State.ATTACHING || _state == State.DRAGGING)
		{
			SetState(State.RETURNING);

			if (CropCount != null) CropCount.SetActive(false);

			_currentVelocity = Vector3.zero;
			gameObject.GetComponent<UIPlayAnimation>().PlayForward();

            if (_pastPointOfNoReturn)
            {
                SeedDragController.Instance.EndInteractionMode();
                MillRecipeDragController.Instance.EndInteractionMode();
                CritterHabitatDragController.Instance.EndInteractionMode();
            }
		}
	}
	
	public void Attach(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		
		// Starts attaching from DRAGGING or RETURNING, or retargets from ATTACHING or ATTACHED
		// when go differs from the current point; the same point is ignored.
		if(_state == State.DRAGGING || _state == State.RETURNING || (go != _attachPoint && (_state == State.ATTACHED || _state == State.ATTACHING)))
		{
			SetState(State.ATTACHING);
			_attachPoint = go;
			_currentVelocity = Vector3.zero;
		}
	}
	
    protected virtual void OnEntityInteraction(IToolInteractDelegate interactDelegate, GameObject targetObject)
    {
    }
    
	private void Update()
	{
        if ((null == _transform) || (null == _originalParent))
        {
            return;
        }
        if(_forwarder != null)
		{
			_forwarder.onDrag = _state == State.SCROLLING;
		}
		
		// During DRAGGING, the first hit with an IToolInteractDelegate hides all four seed
		// windows, passes the point of no return and calls OnEntityInteraction.
		if(_state == State.DRAGGING)
		{
            if (shouldInterruptDrag)
            {
                return;
            }
			// Scans run only when the item moved since the last completed scan; an early return
			// leaves _prevPos unchanged, so the next frame scans again.
			if(_prevPos != _transform.position)
			{
                if (Vector3.Distance(_originalParent.position, _transform.position) > 0.2f){
                    _disableInteractUntilTraveledFarEnuf = false;
                }
               
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
                RaycastHit hit; 
                foreach (GameObject go in _mapObjects)
                {
                    if (go != null)
                    {
                        if (!_disableInteractUntilTraveledFarEnuf)
                        {
                            // Every map object needs a Collider, since GetComponent<Collider>() is
                            // used without a null check.
                            if (go.GetComponent<Collider>().Raycast(ray, out hit, Mathf.Infinity))
                            {
                                IToolInteractDelegate interactDelegate = go.GetComponent(typeof(IToolInteractDelegate)) as IToolInteractDelegate;
                                if(interactDelegate != null)
                                {
                                    if (!targetInteracted && go != _targetObject && null != _targetObject)
                                    {
                                        return;
                                    }
                                    
                                    //break free of the seed window :)
                                    SeedDragController.Instance.HideSeedWindow();
                                    MillRecipeDragController.Instance.HideSeedWindow();
                                    CritterHabitatDragController.Instance.HideSeedWindow();
                                    ObstacleDragController.Instance.HideSeedWindow();
                                    _pastPointOfNoReturn = true;
                                    
                                    targetInteracted = true;
                                    OnEntityInteraction(interactDelegate, go);
                                    // After an interrupt the sprite is hidden and the scan stops;
                                    // later frames return at the shouldInterruptDrag check until
                                    // the state changes.
                                    if (shouldInterruptDrag && null != ModelSprite)
                                    {
                                        ModelSprite.gameObject.SetActive(false);
                                        //break out of here because we might have interrupted the drag on interact
                                        return;
                                    }
                                }
                            }
                        }    
                    }
                }
                _prevPos = _transform.position;
            }
		}

		if(_state == State.RETURNING || _state == State.ATTACHING)
		{
			Vector3 pos = _originalParent.position;
			if(_state == State.ATTACHING)
			{
				pos = _attachPoint.transform.position;
			}
			// SmoothDamp with a 0.1 second smooth time moves the container toward the list parent
			// or the attach point; within 0.001 squared distance, about 0.03 units, it snaps
			// there.
			_modelContainer.transform.position = Vector3.SmoothDamp(_modelContainer.transform.position, pos, ref _currentVelocity, 0.1f);

			if((_modelContainer.transform.position - pos).sqrMagnitude < 0.001f)
			{
				_modelContainer.transform.position = pos;
				// Arriving home restores the list parent and scale, destroys the container and
				// goes IDLE; arriving at an attach point goes ATTACHED. Both raise drag-end
				// events.
				if(_state == State.RETURNING)
				{
					gameObject.transform.parent = _originalParent;
					gameObject.transform.localScale = Vector3.one;
					Destroy(_modelContainer);
					SetState(State.IDLE);
				}
				else if (_state == State.ATTACHING)
				{
					SetState(State.ATTACHED);
				}
				RaiseDragStart(false);
				RaiseDragAnyStart(this, false);
			}
		}
	}
	
	private void OnPress(bool pressed)
	{
		// Simplifies to pressed || !_forceHideArrow, so only a release with forced hiding hides
		// the arrow.
		if (DragArrow != null) DragArrow.SetActive(pressed || (!pressed && !_forceHideArrow));
		
		if(_state == State.SCROLLING && !pressed)
		{
			
			SetState(State.IDLE);
		}
		
		// Releasing mid-drag sends the item back to the list.
		if(_state == State.DRAGGING && !pressed)
		{
			ReturnToList();
		}
	}
}
